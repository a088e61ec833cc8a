/*
 * Builds the billing screen's grouped list: a billed-charges group and a payments group, each a
 * header with detail rows, plus formatted previous-balance, current-balance and amount-to-pay
 * strings. Loadata runs from the constructor and from the refresh command. It reads the statement
 * from the Akavache LocalMachine cache when the key is present. Otherwise it fetches the statement
 * from the API, which also caches it for five minutes. Both paths fill Groups with every row, then
 * copy each group into ExpandedGroups, the bound list, as a header without rows. A tap toggles a
 * group's Expanded flag, and UpdateList swaps the matching header, so both lists must keep the
 * same order.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Akavache;
using AlnoTo.Helpers;
using AlnoTo.Model;
using AlnoTo.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using System.Linq;
using System.Reactive.Linq;
using AlnoTo.Pages;
using Xamarin.Forms;

namespace AlnoTo.ViewModel
{
    public class BillingMainViewModel : BaseViewModel
    {
        DialogServices dialogServices;
        ApiServices apiServices;
        /// <summary>
        /// What the view shows: one header per entry of Groups at the same index, holding rows only
        /// while that group is expanded.
        /// </summary>
        private ObservableCollection<BillingPageViewModel> _expandedGroups;
        /// <summary>
        /// The source groups with all detail rows; index 0 is billed charges and index 1 is
        /// payments, because of the order the loaders add them.
        /// </summary>
        private ObservableCollection<BillingPageViewModel> Groups;
        private Command tapExpandItemCommand;
        private Command refreshCommand;
        private bool isRefreshing;
        private string balanceTotal;
        private string paymentTotal;
        private string balanceAnterior;
        private string lastUpdate;

        public BillingMainViewModel()
        {
            dialogServices = new DialogServices();
            apiServices = new ApiServices();

            // Loadata is async void, so the constructor returns at its first await and the lists
            // fill in later.
            Loadata();
        }

        async void Loadata()
        {
            // Both lists are replaced before loading, so a refresh starts from an empty Groups and
            // the fixed indexes 0 and 1 used by the loaders hold.
            ExpandedGroups = new ObservableCollection<BillingPageViewModel>();
            var cache = Akavache.BlobCache.LocalMachine;
            Groups = new ObservableCollection<BillingPageViewModel>();
            var connected = CrossConnectivity.Current;
            IsBusy = true;

            try
            {
                // When the key is listed, the cached statement is used and no request is made;
                // otherwise the API is called only if the device is online.
                var billingsDataCache = await cache.GetAllKeys();

                if (billingsDataCache.Contains("billingsDataCache"))
                {
                    var billingsData = await cache.GetObject<BillsModel>("billingsDataCache");

                    LoandOfflineBills(billingsData);

                }
                else
                {
                    // With no cached statement and no connection, the message is shown and nothing
                    // is loaded.
                    if (connected.IsConnected == false)
                    {
                        await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                        return;
                    }

                    await LoandOnlineBills();
                }
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                // Reached when the cache read throws KeyNotFoundException; it falls back to the
                // same connectivity check and online load as the missing-key branch.
                if (connected.IsConnected == false)
                {
                    await dialogServices.ShowMessage("Mensaje", CommonMessageUI.NotInternetAccess);
                    return;
                }

                await LoandOnlineBills();

            }
            catch (Exception)
            {

            }
            finally
            {
                // The finally also runs after the offline early returns, so LastUpdate is stamped
                // with today's date in es-MX long date format even when nothing was loaded.
                IsBusy = false;
                LastUpdate = "Actualizado " + DateTime.Now.ToString("D", new System.Globalization.CultureInfo("es-MX"));
            }


        }

        /// <summary>
        /// Adds the payments header to Groups and its rows to Groups[1], so it must run after
        /// LoandBillingBillableCharges for the new header to sit at index 1. The header's
        /// BalanceAnterior and RealAmout both get the currency code joined to MontoFormatted, and
        /// Amount gets the raw Monto.
        /// </summary>
        void LoandBillingPaymentsMade(BillsModel billingsData)
        {
            Groups.Add(
              new BillingPageViewModel(
                  billingsData.PagosRealizados.Description,
                  "",
                  billingsData.PagosRealizados.CurrencyCode + billingsData.PagosRealizados.MontoFormatted,
                  billingsData.PagosRealizados.CurrencyCode + billingsData.PagosRealizados.MontoFormatted,
                  billingsData.PagosRealizados.Monto,
                  false));

            // A null Detail list yields one placeholder row with only a Description, so the group
            // is never empty.
            if (billingsData.PagosRealizados.Detail != null)
            {

                foreach (BillsModel.Detail1 billing in billingsData.PagosRealizados.Detail)
                {
                    Groups[1].Add(new Model.BillingtModel()
                    {
                        Amount = billing.CurrencyCode + billing.MontoFormatted,
                        NumCredids = billing.Credits,
                        Description = billing.Concept,
                        RealAmout = billing.Monto
                    });
                }

            }
            else
            {
                Groups[1].Add(new Model.BillingtModel()
                {
                    Description = "No hay información para mostrar."
                });
            }
        }
        /// <summary>
        /// Must be the first group added after Groups is replaced, because its rows are written to
        /// Groups[0].
        /// </summary>
        void LoandBillingBillableCharges(BillsModel billingsData)
        {

            string realAmout = billingsData.CargosFacturados.MontoFormatted;

            Groups.Add(
              new BillingPageViewModel(
                  billingsData.CargosFacturados.Description,
                   "",
                  billingsData.CargosFacturados.CurrencyCode + realAmout,
                  billingsData.CargosFacturados.CurrencyCode + realAmout,
                  billingsData.CargosFacturados.Monto,
                  false));

            if (billingsData.CargosFacturados.Detail != null)
            {

                foreach (BillsModel.Detail billing in billingsData.CargosFacturados.Detail)
                {
                    Groups[0].Add(new Model.BillingtModel()
                    {
                        Amount = billing.CurrencyCode + billing.MontoFormatted,
                        NumCredids = billing.Credits,
                        Description = billing.Concept,
                        RealAmout = billing.Monto
                    });
                }

            }
            else
            {
                Groups[0].Add(new Model.BillingtModel()
                {
                    Description = "No hay información para mostrar."
                });
            }

        }
        /// <summary>
        /// Requests the statement for the logged-in student with the stored bearer token. On
        /// success it caches the statement, sets the summary strings, fills Groups and builds
        /// ExpandedGroups, the same steps LoandOfflineBills takes on cached data.
        /// </summary>
        async Task LoandOnlineBills()
        {
            var cache = Akavache.BlobCache.LocalMachine;

            var _response = await apiServices.Get<BillsModel>($"api/Student/GetBalanceStatement?studentId=" + AppCommonData.StudenIdLoggin, "Bearer ", AppCommonData.TokenUserLoggin);
            if (_response.IsSuccess)
            {
                var listbillsResult = (BillsModel)_response.Result;

                // The entry expires five minutes after this call, so loads within that window read
                // the cache instead of the API.
                await cache.InsertObject(
                     "billingsDataCache",
                     listbillsResult,
                     DateTimeOffset.Now.AddMinutes(5));

                // BalanceAnterior and BalanceTotal are shown only when negative: a Monto of -150
                // shows the currency code plus its MontoFormatted, while 0 or 150 leaves the
                // string empty.
                if (Convert.ToDouble(listbillsResult.BalanceAnterior.Monto) >= 0)
                {
                    BalanceAnterior = "";
                }
                else
                {
                    BalanceAnterior = listbillsResult.BalanceAnterior.CurrencyCode + listbillsResult.BalanceAnterior.MontoFormatted;
                }


                LoandBillingBillableCharges(listbillsResult);
                LoandBillingPaymentsMade(listbillsResult);
                if (Convert.ToDouble(listbillsResult.BalanceActual) >= 0)
                {
                    BalanceTotal = "";
                }
                else
                {
                    // BalanceTotal and PaymentTotal both take their currency code from
                    // BalanceAnterior.
                    BalanceTotal = listbillsResult.BalanceAnterior.CurrencyCode + listbillsResult.BalanceActualFormatted;
                }

                // This test is strictly greater than zero, unlike the two above: a TotalPagar of 0
                // shows the formatted total, and only a positive one blanks it.
                if (Convert.ToDouble(listbillsResult.TotalPagar) > 0)
                {
                    PaymentTotal = "";
                }
                else
                {
                    PaymentTotal = listbillsResult.BalanceAnterior.CurrencyCode + listbillsResult.TotalPagarFormatted;
                }

                // Every group was created with Expanded false, so each copy added here is a header
                // with no rows; rows appear only after a tap expands it.
                foreach (var group in Groups)
                {
                    BillingPageViewModel itm = new BillingPageViewModel(
                                                                      group.SubjectName,
                                                                      group.ImageProfesor,
                                                                      group.BalanceAnterior,
                                                                     group.RealAmout,
                                                                     group.Amount,
                                                                      group.Expanded);
                    if (group.Expanded)
                    {
                        foreach (var details in group)
                        {
                            itm.Add(details);
                        }
                    }
                    ExpandedGroups.Add(itm);
                }
            }
            else if (_response.Message.Contains("Unauthorized"))
            {
                // An unauthorized response closes any Acr.UserDialogs loading overlay before
                // asking the user to log in again.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                await dialogServices.ShowMessage("Mensaje", "Su sesión ha expirado, inicie sesión nuevamente.");
            }


        }
        /// <summary>
        /// Same steps as the success branch of LoandOnlineBills, applied to a cached statement and
        /// without writing the cache again.
        /// </summary>
        void LoandOfflineBills(BillsModel bills)
        {
            if (Convert.ToDouble(bills.BalanceAnterior.Monto) >= 0)
            {
                BalanceAnterior = "";
            }
            else
            {
                BalanceAnterior = bills.BalanceAnterior.CurrencyCode + bills.BalanceAnterior.MontoFormatted;
            }

            LoandBillingBillableCharges(bills);
            LoandBillingPaymentsMade(bills);
            if (Convert.ToDouble(bills.BalanceActual) >= 0)
            {
                BalanceTotal = "";
            }
            else
            {
                BalanceTotal = bills.BalanceAnterior.CurrencyCode + bills.BalanceActualFormatted;
            }

            if (Convert.ToDouble(bills.TotalPagar) > 0)
            {
                PaymentTotal = "";
            }
            else
            {
                PaymentTotal = bills.BalanceAnterior.CurrencyCode + bills.TotalPagarFormatted;
            }

            foreach (var group in Groups)
            {
                BillingPageViewModel itm = new BillingPageViewModel(
                                                                               group.SubjectName,
                                                                               group.ImageProfesor,
                                                                               group.BalanceAnterior,
                                                                              group.RealAmout,
                                                                              group.Amount,
                                                                               group.Expanded);
                if (group.Expanded)
                {
                    foreach (var details in group)
                    {
                        itm.Add(details);
                    }
                }
                ExpandedGroups.Add(itm);
            }
        }
        /// <summary>
        /// Replaces the header at index in ExpandedGroups with a fresh copy whose Expanded is exp.
        /// Expanding copies every row of Groups[index] into the copy; collapsing leaves it empty.
        /// Removing and reinserting at the same index keeps the position, so index still matches
        /// Groups for later taps.
        /// </summary>
        void UpdateList(int index, BillingPageViewModel itm, bool exp)
        {
            BillingPageViewModel expandedGroup = new BillingPageViewModel(
                                                            itm.SubjectName,
                                                            itm.ImageProfesor,
                                                            itm.BalanceAnterior,
                                                            itm.RealAmout,
                                                            itm.Amount,
                                                            exp);
            if (exp)
            {
                foreach (var items in Groups[index])
                {
                    expandedGroup.Add(items);
                }
                ExpandedGroups.RemoveAt(index);
                ExpandedGroups.Insert(index, expandedGroup);


            }
            else
            {
                ExpandedGroups.RemoveAt(index);
                ExpandedGroups.Insert(index, expandedGroup);


            }
        }

        /// <summary>
        /// Keeps a second tap from being handled while one is in progress; it is set and cleared
        /// under a lock.
        /// </summary>
        bool isInCall = false;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                SetProperty(ref isRefreshing, value);
            }
        }
        public string BalanceAnterior
        {
            get { return balanceAnterior; }
            set
            {
                SetProperty(ref balanceAnterior, value);
            }

        }
        public string LastUpdate
        {
            get { return lastUpdate; }
            set
            {
                SetProperty(ref lastUpdate, value);
            }

        }
        public string BalanceTotal
        {
            get { return balanceTotal; }
            set
            {
                SetProperty(ref balanceTotal, value);
            }

        }
        public string PaymentTotal
        {
            get { return paymentTotal; }
            set
            {
                SetProperty(ref paymentTotal, value);
            }

        }
        public ObservableCollection<BillingPageViewModel> All { get; set; }
        public ObservableCollection<BillingPageViewModel> ExpandedGroups
        {
            get { return _expandedGroups; }
            set { SetProperty(ref _expandedGroups, value); }
        }
        public Command RefreshCommand
        {
            // Each command is created on first read and reused afterwards.
            get { return refreshCommand ?? (refreshCommand = new Command(ExecuteRefreshCommand)); }
        }
        public Command TapExpandItemCommand
        {
            get { return tapExpandItemCommand ?? (tapExpandItemCommand = new Command(ExecuteTapExpandItemCommand)); }
        }
        /// <summary>
        /// Loadata is async void, so this call returns at its first await. The finally clears
        /// IsRefreshing and IsBusy as soon as the load has started, and Loadata's own finally
        /// clears IsBusy again when it ends. Exceptions after that first await do not reach this
        /// catch.
        /// </summary>
        void ExecuteRefreshCommand()
        {
            IsBusy = true;
            IsRefreshing = true;
            try
            {
                Loadata();
            }
            catch (Exception ex)
            {


            }
            finally
            {
                IsRefreshing = false;
                IsBusy = false;
            }
        }
        async void ExecuteTapExpandItemCommand(object s)
        {
            // The lock is taken on the tapped item, and the check and the set of isInCall both
            // happen inside it.
            lock (s)
            {
                if (isInCall)
                {
                    return;
                }
                isInCall = true;
            }
            var item = (BillingPageViewModel)s;
            IsBusy = true;

            try
            {
                // The tapped object is the header shown in ExpandedGroups, so its position there
                // is the index into Groups. If it is not found, the index is -1, Groups[-1]
                // throws, and the catch shows the error only in debug mode.
                var index = ExpandedGroups.IndexOf(item);
                // The flag on Groups is toggled first so it keeps the state for the next tap, and
                // UpdateList gets the new value. For example, a collapsed charges group at 0
                // becomes Expanded true, and its header is replaced by one holding all of its
                // rows.
                if (Groups[index].Expanded)
                {
                    Groups[index].Expanded = false;
                    UpdateList(index, item, false);
                }
                else
                {
                    Groups[index].Expanded = true;
                    UpdateList(index, item, true);
                }

            }
            catch (Exception ex)
            {
                if (AppCommonData.DebugMode)
                {
                    await dialogServices.ShowMessage("Error debug mode on Subjectsviewmodel: ", ex.Message);
                }
            }
            finally
            {
                lock (s)
                {
                    isInCall = false;
                }
                IsBusy = false;
            }
        }
    }
}
