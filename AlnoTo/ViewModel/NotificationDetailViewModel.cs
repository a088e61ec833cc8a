/*
 * Loads one notification's detail for display, marks it read on the server, then refreshes the
 * global unread count. The constructor starts LoandData without awaiting it. LoandData checks
 * connectivity and awaits LoandOnlineNotificationDetail, which fetches the detail and posts
 * SetRead. Only when both calls succeed does it fill TitleNotification and ContentNotification and
 * start LoadOnlineDataCoutNotification. That method recounts unread items into
 * AppCommonData.CountNotification and broadcasts through MessagingCenter. Every server call sends
 * AppCommonData.TokenUserLoggin as a Bearer token, and an error message containing "Unauthorized"
 * ends the session.
 */
using Acr.UserDialogs;
using AlnoTo.Model;
using AlnoTo.Services;
using Plugin.Connectivity;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    public class NotificationDetailViewModel : BaseViewModel
    {
        #region atributos
        private DialogServices dialogServices;
        private NavigationServices navigationServices;
        private ApiServices apiServices;
        
        string contentNotification;
        string titleNotification;
        #endregion

        #region propiedades
        public string TitleNotification
        {
            get { return titleNotification; }set 
            {
                SetProperty(ref titleNotification, value); 
            }
        }
        public string ContentNotification
        {
            get { return contentNotification; }
            set 
            {
                SetProperty(ref contentNotification, value);
            }
        }
        #endregion

        /// <summary>
        /// The id goes unchanged into the notificationId query values. The services must exist
        /// before LoandData runs: as an async void method it runs synchronously up to its first
        /// await, and by then apiServices.Get has already been called.
        /// </summary>
        public NotificationDetailViewModel(string idNotification)
        {
            dialogServices = new DialogServices();
            navigationServices = new NavigationServices();
            apiServices = new ApiServices();
            LoandData(idNotification);
        }


        /// <summary>
        /// When offline this returns without showing any message. Any exception from the detail
        /// load is swallowed. IsBusy is cleared once the awaited detail load ends, but the count
        /// refresh that load starts is not awaited and sets and clears IsBusy on its own, so IsBusy
        /// can go false while that refresh is still running.
        /// </summary>
        async void LoandData(string idNotification)
        {
            var connectivity = CrossConnectivity.Current;
            IsBusy = true;

            try
            {
                if (!connectivity.IsConnected)
                {
                    return;
                }

                await LoandOnlineNotificationDetail(idNotification);
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Refetches the student's whole notification list and counts the items whose Readed is
        /// false; for example, Readed values true, false, false give a count of 2. The
        /// MessagingCenter message is sent after success and after either failure branch, but not
        /// when offline or when an exception is thrown.
        /// </summary>
        async void LoadOnlineDataCoutNotification()
        {
            var connectivity = CrossConnectivity.Current;
            IsBusy = true;

            try
            {
                if (!connectivity.IsConnected)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }

                var _notificationes = await apiServices.Get<ObservableCollection<NotificationModel>>("api/Notification/GetList?studentId=" + AppCommonData.StudenIdLoggin
                   , "Bearer ",
                   AppCommonData.TokenUserLoggin);

                if (_notificationes.IsSuccess)
                {
                    AppCommonData.CountNotification = ((ObservableCollection<NotificationModel>)_notificationes.Result).Where(fnotifications => fnotifications.Readed == false).Count();
                }
                else
                {
                    if (_notificationes.Message.Contains("Unauthorized"))
                    {
                        UserDialogs.Instance.HideLoading();
                        await dialogServices.ShowMessage("Mensaje", CommonMessageUI.ExpiredTokenMessage);
                        navigationServices.ExitSession();
                    }
                    else
                    {
                        await dialogServices.ShowMessage("Mensaje", "Ha ocurrido un inconveniente, favor intentarlo mas tarde.");
                    }
                }
                MessagingCenter.Send(this, "UpdateNotificationFromDetailViewModelNotification");
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// SetRead is posted only after the detail fetch succeeds, and the bound title and content
        /// are set only after SetRead also succeeds, so a failed SetRead leaves both properties
        /// unset and shows an error instead.
        /// </summary>
        async Task LoandOnlineNotificationDetail(string idNotification)
        {
            var response = await apiServices.Get<NotificationModelDetail>("api/Notification/GetDetail?notificationId=" + idNotification
                , "Bearer ",
                AppCommonData.TokenUserLoggin);

            if (response.IsSuccess)
            {
                var responseSetRead = await apiServices.Post<object>(null,"api/Notification/SetRead?notificationId=" + idNotification
                , "Bearer ",
                AppCommonData.TokenUserLoggin);

                if (responseSetRead.IsSuccess)
                {
                    var _notificacionDetail = (NotificationModelDetail)response.Result;
                    ContentNotification = _notificacionDetail.Message;
                    TitleNotification = _notificacionDetail.Subject;
                    // Started without awaiting, so this method returns before the recount and its
                    // broadcast complete.
                    LoadOnlineDataCoutNotification();
                }
                else
                {
                    if (responseSetRead.Message.Contains("Unauthorized"))
                    {
                        UserDialogs.Instance.HideLoading();
                        await dialogServices.ShowMessage("Mensaje", "Su sesión ha expirado, inicie sesión nuevamente.");
                        navigationServices.ExitSession();
                        return;
                    }
                    else
                    {
                        await dialogServices.ShowMessage("Mensaje", "Ha ocurrido un inconveniente, favor intentarlo mas tarde.");
                        return;
                    }
                }
               
            }
            else
            {
                // A failed detail fetch stops here: SetRead is never posted, so the notification
                // stays unread on the server.
                if (response.Message.Contains("Unauthorized"))
                {
                    UserDialogs.Instance.HideLoading();
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.ExpiredTokenMessage);
                    navigationServices.ExitSession();
                    return;
                }
                else
                {
                    await dialogServices.ShowMessage("Mensaje", "Ha ocurrido un inconveniente, favor intentarlo mas tarde.");
                    return;
                }
            }
        }
    }
}
