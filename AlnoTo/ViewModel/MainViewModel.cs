namespace AlnoTo.ViewModel
{
    /// <summary>
    /// Holds the view model of each page. The pages bind to these through the InstanceLocator, so
    /// the navigation sets the one a page needs just before it creates the page.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        static MainViewModel instance;
        AcademicHistoryViewModel academicHistoryViewModel;

        public MainViewModel()
        {
            instance = this;
            LoginViewModel = new LoginViewModel();
        }

        public static MainViewModel GetInstance()
        {
            return instance ?? new MainViewModel();
        }

        /// <summary>
        /// Announced when replaced: AcademicHistorialPage creates its view model after its own
        /// bindings are made.
        /// </summary>
        public AcademicHistoryViewModel AcademicHistoryViewModel
        {
            get { return academicHistoryViewModel; }
            set { SetProperty(ref academicHistoryViewModel, value); }
        }

        public BillingMainViewModel BillingMainViewModel { get; set; }
        public BookSpaceViewModel BookSpaceViewModel { get; set; }
        public ChagePasswordPageViewModel ChagePasswordPageViewModel { get; set; }
        public CustonToolBarViewModel CustonToolBarViewModel { get; set; }
        public DashBoardViewModel DashBoardViewModel { get; set; }
        public ForgotPaswordPageViewModel ForgotPaswordPageViewModel { get; set; }
        public HomeViewModel HomeViewModel { get; set; }
        public LoginViewModel LoginViewModel { get; set; }
        public NotificationDetailViewModel NotificationDetailViewModel { get; set; }
        public NotificationPageViewModel NotificationPageViewModel { get; set; }
        public PensumPageViewModel PensumPageViewModel { get; set; }
        public ProfileEditViewModel ProfileEditViewModel { get; set; }
        public ProfilePageViewMdel ProfilePageViewMdel { get; set; }
        public QualificationMedioPageViewModel QualificationMedioPageViewModel { get; set; }
        public QualificationPageViewModel QualificationPageViewModel { get; set; }
        public RecordPageViewModel RecordPageViewModel { get; set; }
        public ReportPageViewModel ReportPageViewModel { get; set; }
        public RetreatsPageViewModel RetreatsPageViewModel { get; set; }
        public SubjectsViewModel SubjectsViewModel { get; set; }
    }
}
