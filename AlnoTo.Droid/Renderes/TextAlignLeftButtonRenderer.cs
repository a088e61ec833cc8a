// The app has no Button subclass for this renderer, so it serves every Button.
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Button), typeof(AlnoTo.Droid.Renderes.TextAlignLeftButtonRenderer))]
namespace AlnoTo.Droid.Renderes
{
    using Android.Graphics;
    using Android.Views;
    using Xamarin.Forms.Platform.Android;

    /// <summary>
    /// Define o renderer de uma butão que deve ficar com o texto alinhado na esquerda.
    /// </summary>
    public class TextAlignLeftButtonRenderer : ButtonRenderer
    {
        /// <inheritdoc />
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);

            // Either can be null while the renderer is being torn down, and there is then nothing
            // to style.
            if (this.Element == null || this.Control == null)
            {
                return;
            }

            // Gravity Left moves the text to the left edge; the transparent background removes the
            // default button fill.
            this.Control.Gravity = GravityFlags.Left;
            this.Control.SetBackgroundColor(Color.Transparent);
        }
    }
}
