/*
 * Picks a Xamarin.Forms data template per list item; OnSelectTemplate ignores the item and
 * container and returns ValidTemplate every time.
 */
using Xamarin.Forms;

namespace AlnoTo.Helpers
{
    public class BillingDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ValidTemplate { get; set; }

        public DataTemplate InvalidTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return ValidTemplate;
        }

    }
}
