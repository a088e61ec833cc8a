/*
 * Shows alerts on the current main page and awaits them, so callers continue only after the user
 * closes the dialog. ShowConfirm returns true for "Aceptar" and false for "Cancelar".
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlnoTo.Services
{
    public class DialogServices
    {
        public async Task ShowMessage(string title, string message)
        {
            await Application.Current.MainPage.DisplayAlert(title, message, "Aceptar");
        }

        public async Task<bool> ShowConfirm(string title, string message)
        {
            return await Application.Current.MainPage.DisplayAlert(title, message, "Aceptar", "Cancelar");
        }
    }
}
