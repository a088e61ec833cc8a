/*
 * Backs the notification list: it fetches the logged-in student's notifications, shows them in
 * AllNotifications with read items first, and handles opening and deleting entries. Loadata
 * replaces the collection and starts LoadOnlineNotifications. For an empty server list, that
 * method adds one placeholder entry with Id 19940601, which both command handlers recognise and
 * ignore. Deleting posts SetRead then Delete, removes the entry locally, recomputes
 * AppCommonData.CountNotification and broadcasts through MessagingCenter. Opening stores a new
 * NotificationDetailViewModel on MainViewModel.GetInstance() before navigating, and that view
 * model starts loading as soon as it is constructed.
 */
using Acr.UserDialogs;
using Akavache;
using AlnoTo.Model;
using AlnoTo.Services;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    public class NotificationPageViewModel : BaseViewModel
    {
        #region Attributes

        DialogServices dialogServices;
        ApiServices apiServices;

        private NavigationServices navigationServices;
        /// <summary>
        /// Created lazily by the property getters below, so every read of a property returns the
        /// same Command instance.
        /// </summary>
        Command goToNotificationDetailsCommand;
        Command deleteNotificationCommand;

        private bool showNaviteBar;
        private bool showOwnBar;
        private bool showTempleteNotification;

        ObservableCollection<NotificationModel> allNotifications;
        /// <summary>
        /// Shared by all items, so only one delete can be in progress at a time; a second tap
        /// during a delete returns immediately.
        /// </summary>
        bool isInCall;

        #endregion

        #region Properties

        public Command DeleteNotificationCommand
        {
            get { return deleteNotificationCommand ?? (deleteNotificationCommand = new Command(ExecuteDeleteNotificationCommand)); }
        }

        public Command GoToNotificationDetailsCommand
        {
            get { return goToNotificationDetailsCommand ?? (goToNotificationDetailsCommand = new Command(ExecuteGoToNotificationDetailsCommand)); }
        }
        public bool ShowTempleteNotification 
        {
            get { return showTempleteNotification; }
            set
            {
                SetProperty(ref showTempleteNotification, value);
            }
        }
        public bool ShowOwnBar
        {
            get { return showOwnBar; }
            set
            {
                SetProperty(ref showOwnBar, value);
            }
        }

        public bool ShowNaviteBar
        {
            get { return showNaviteBar; }
            set
            {
                SetProperty(ref showNaviteBar, value);

            }
        }

        public ObservableCollection<NotificationModel> AllNotifications
        {
            get { return allNotifications; }
            set { SetProperty(ref allNotifications, value); }
        }
        
        #endregion


        /// <summary>
        /// Nothing is loaded here; AllNotifications stays null until Loadata runs.
        /// </summary>
        public NotificationPageViewModel(bool showNaviteBar = false)
        {
            navigationServices = new NavigationServices();
            apiServices = new ApiServices();
            dialogServices = new DialogServices();
        }

        /// <summary>
        /// A fresh empty collection is assigned first, so repeated calls do not append duplicates.
        /// LoadOnlineNotifications is async void and not awaited, so this try/finally ends at that
        /// method's first await. That method sets and clears IsBusy itself and handles its own
        /// exceptions.
        /// </summary>
        public async void Loadata()
        {
            IsBusy = true;
            AllNotifications = new ObservableCollection<NotificationModel>();
            try
            {
                LoadOnlineNotifications();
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

        async void LoadOnlineNotifications()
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
                    // The sort key is Readed == false, and false orders before true, so read
                    // notifications come first and unread ones follow. OrderBy is stable, so each
                    // group keeps the server's order; for example read A, unread B, read C becomes
                    // A, C, B.
                    var _fnotifications = ((ObservableCollection<NotificationModel>)_notificationes.Result).OrderBy(x => x.Readed == false);
                    if (!_fnotifications.Any())
                    {
                        // The placeholder gives the list one visible row carrying a message; its
                        // Id is the marker the command handlers check before doing anything.
                        AllNotifications.Add(new NotificationModel() { Id = 19940601, Template = new Template() { Subject = "No hay notificaciones para mostrar.", ShowTempleteNotification= false } });
                    }
                    else
                    {
                        foreach (var item in _fnotifications)
                        {
                            AllNotifications.Add(item);
                        }
                    }
                    return;
                }
                else
                {
                    // Failures are classified only by whether the message text contains
                    // "Unauthorized". In that case any loading dialog is hidden before the
                    // expired-session message is shown and the session is ended.
                    if (_notificationes.Message.Contains("Unauthorized"))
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
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        #region Local data
        /// <summary>
        /// Reads the list cached under "NotificationListLocal" and writes it back with an expiry
        /// ten minutes from now, then adds its items. A missing key makes GetObject throw, and that
        /// or any other error is swallowed without adding anything.
        /// </summary>
        async void LoadOfflineData()
        {
            try
            {
                var allElemtents = await BlobCache.LocalMachine.GetObject<ObservableCollection<NotificationModel>>("NotificationListLocal");
                await BlobCache.LocalMachine.InsertObject("NotificationListLocal", allElemtents, DateTimeOffset.Now.AddMinutes(10));

                foreach (var item in allElemtents)
                {
                    AllNotifications.Add(item);
                }
            }
            catch (Exception)
            {
            }


        }

        #endregion


        #region MyRegion
        async void ExecuteDeleteNotificationCommand(object sender)
        {
            // isInCall is checked and set as one step under a lock on the tapped item. This return
            // happens before the try, so the finally does not clear the flag that the running call
            // owns.
            lock (sender)
            {
                if (isInCall)
                    return;

                isInCall = true;
            }

            IsBusy = true;
            try
            {
                var notification = (NotificationModel)sender;
                // Returning here still runs the finally, so isInCall and IsBusy are reset.
                if (notification.Id.ToString() == "19940601")
                    return;

                // The notification is marked read before it is deleted, and Delete is posted only
                // when SetRead succeeds; a failed SetRead leaves the item in the list and shows a
                // message.
                var responseSetRead = await apiServices.Post<GenericResponseApi>(null, "api/Notification/SetRead?notificationId=" + notification.Id
                , "Bearer ",
                AppCommonData.TokenUserLoggin);

                if (responseSetRead.IsSuccess)
                {
                    var response = await apiServices.Post<GenericResponseApi>(null, "api/Notification/Delete?notificationId=" + notification.Id
                , "Bearer ",
                AppCommonData.TokenUserLoggin);

                    if (response.IsSuccess)
                    {
                        AllNotifications.Remove(notification);
                        // Recounted from the local list after the removal, with no server call;
                        // for example, if the remaining items have Readed values false, true,
                        // false, the count becomes 2.
                        AppCommonData.CountNotification = AllNotifications.Where(fnotifications => fnotifications.Readed == false).Count();
                        MessagingCenter.Send(this, "UpdateCountNotificationFromNotificationHome");
                        return;
                    }
                    else
                    {
                        if (response.Message.Contains("Unauthorized"))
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
            catch (ArgumentOutOfRangeException)
            {
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Cleared in the finally so that every path through the try, including caught
                // exceptions, lets the next delete start.
                lock (sender)
                {
                    isInCall = false;
                }
                IsBusy = false;
            }
        }

        async void ExecuteGoToNotificationDetailsCommand(object sender)
        {
            IsBusy = true;
            try
            {
                var notificationModel = (NotificationModel)sender;
                if (notificationModel.Id.ToString() == "19940601")
                    return;

                // Assigned before navigating, and its constructor already starts the detail fetch
                // and the SetRead call. The id reaches the detail view only through this object,
                // because GotoNotificationPageDetail receives an empty string.
                MainViewModel.GetInstance().NotificationDetailViewModel = new NotificationDetailViewModel(notificationModel.Id.ToString());

                await navigationServices.GotoNotificationPageDetail("");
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
        #endregion

    }
}
