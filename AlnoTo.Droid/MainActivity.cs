/*
 * Android launcher activity that starts Xamarin.Forms and hands control to the shared App.
 */
namespace AlnoTo.Droid
{
    using Android.App;
    using Android.OS;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;

    [Activity(Label = "AlnoTo", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <inheritdoc />
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Forms.Init must run before App is created, because App builds Xamarin.Forms pages in
            // its constructor.
            Forms.Init(this, savedInstanceState);
            this.LoadApplication(new App());
        }
    }
}
