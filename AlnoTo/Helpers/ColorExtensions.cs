/*
 * Darkens a Xamarin.Forms color by scaling its luminosity to seventy percent.
 */
using Xamarin.Forms;

namespace AlnoTo.Helpers
{
    public static class ColorExtensions
    {
        public static Color Darken(this Color color)
        {
            return color.WithLuminosity(color.Luminosity * 0.70);
        }
    }
}
