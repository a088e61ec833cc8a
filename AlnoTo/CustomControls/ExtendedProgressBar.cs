/*
 * Adds three bindable properties to a Xamarin.Forms ProgressBar. Each CLR property reads and
 * writes through GetValue and SetValue, so XAML bindings, styles and code all see the same stored
 * value.
 */
using Xamarin.Forms;

namespace AlnoTo.CustomControls
{
    /// <summary>
    /// A progress bar drawn in BarColor that shows ProgressValue out of TotalValue; the platform
    /// renderer turns the two into a percentage.
    /// </summary>
    public class ExtendedProgressBar : ProgressBar
    {
        public static readonly BindableProperty BarColorProperty =
            BindableProperty.Create(nameof(BarColor), typeof(Color), typeof(ExtendedProgressBar), Color.Default);

        public static readonly BindableProperty ProgressValueProperty =
            BindableProperty.Create(nameof(ProgressValue), typeof(double), typeof(ExtendedProgressBar), 0d);

        /// <summary>
        /// TotalValue defaults to 1 rather than 0, so an unset total is never zero. With
        /// ProgressValue 0.5 and the default total, the ratio is 0.5.
        /// </summary>
        public static readonly BindableProperty TotalValueProperty =
            BindableProperty.Create(nameof(TotalValue), typeof(double), typeof(ExtendedProgressBar), 1d);

        public Color BarColor
        {
            get => (Color)GetValue(BarColorProperty);
            set => SetValue(BarColorProperty, value);
        }

        public double ProgressValue
        {
            get => (double)GetValue(ProgressValueProperty);
            set => SetValue(ProgressValueProperty, value);
        }

        public double TotalValue
        {
            get => (double)GetValue(TotalValueProperty);
            set => SetValue(TotalValueProperty, value);
        }
    }
}
