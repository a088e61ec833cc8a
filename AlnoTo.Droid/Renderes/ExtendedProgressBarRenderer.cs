/*
 * Android renderer that tints the native progress bar with the element's BarColor and maps
 * ProgressValue against TotalValue onto a fixed 0–100 native scale. Colour is applied when an
 * element is attached and on every BarColor change. Progress is written only when ProgressValue
 * changes, and each such write is followed by a fresh tint.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(AlnoTo.CustomControls.ExtendedProgressBar), typeof(AlnoTo.Droid.Renderes.ExtendedProgressBarRenderer))]
namespace AlnoTo.Droid.Renderes
{
    using System;
    using System.ComponentModel;
    using Android.Graphics;
    using AlnoTo.CustomControls;
    using Xamarin.Forms.Platform.Android;

    /// <summary>
    /// Renderização customizada do <see cref="ExtendedProgressBar"/>.
    /// </summary>
    public class ExtendedProgressBarRenderer : ProgressBarRenderer
    {
        /// <inheritdoc />
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.ProgressBar> e)
        {
            base.OnElementChanged(e);

            // At teardown the element goes away while the control stays: nothing to colour then.
            if (this.Control != null && e.NewElement != null)
            {
                this.UpdateBarColor();
            }
        }

        /// <inheritdoc />
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ExtendedProgressBar.BarColorProperty.PropertyName)
            {
                this.UpdateBarColor();
            }

            if (e.PropertyName == ExtendedProgressBar.ProgressValueProperty.PropertyName)
            {
                this.UpdateProgressValue();
                this.UpdateBarColor();
            }
        }

        private void UpdateBarColor()
        {
            ExtendedProgressBar element = this.Element as ExtendedProgressBar;

            // SrcIn keeps each drawable's shape and alpha but replaces its colour, so both the
            // indeterminate and the determinate drawables show BarColor.
            this.Control.IndeterminateDrawable.SetColorFilter(element.BarColor.ToAndroid(), PorterDuff.Mode.SrcIn);
            this.Control.ProgressDrawable.SetColorFilter(element.BarColor.ToAndroid(), PorterDuff.Mode.SrcIn);
        }

        private void UpdateProgressValue()
        {
            ExtendedProgressBar element = this.Element as ExtendedProgressBar;

            try
            {
                // Max is pinned to 100 so that Progress holds a percentage of TotalValue.
                this.Control.Max = 100;
                this.Control.Progress = Convert.ToInt32((element.ProgressValue / element.TotalValue) * 100);
            }
            catch (Exception e)
            {
                // Any failure in the conversion, such as one from a zero TotalValue, is absorbed
                // here, and the previous Progress stays on screen.
                _ = e.Message;
            }
        }
    }
}
