/*
 * Exercises three pages reached from the profile: edit profile, change password and report a
 * problem. Open signs in and taps the profile button on the page SignIn returns, then taps the
 * given button. It waits for any page other than the profile to be on top and returns that page.
 * Each case fills entries, taps the action button and waits for the alert text expected for that
 * input.
 */
using AlnoTo.Pages;
using Xamarin.Forms;
using Xunit;

namespace AlnoTo.Tests
{
    /// <summary>Edit profile, change password and report a problem, opened from the profile.</summary>
    public class ProfilePagesTests
    {
        static Page Open(AppHost host, string button)
        {
            host.Start();
            AppHost.Tap(AppHost.Find<Button>(host.SignIn(), "ButtonProfile"));
            var profile = AppHost.WaitForPage<ProfilePage>();
            AppHost.Tap(AppHost.Find<Button>(profile, button));
            // Waiting for the top page to change, rather than for a page type, lets one helper
            // serve all three buttons.
            return AppHost.WaitFor(() => AppHost.Top, p => p != profile, button);
        }

        /// <summary>
        /// A valid email, one with no @ and an empty one, each with the alert it must raise.
        /// </summary>
        [Theory]
        [InlineData("m.perez@universidad.edu", "Nombre actualizado.")]
        [InlineData("sin-arroba", "El correo electrónico no es válido.")]
        [InlineData("", "Todos los datos son obligatorios.")]
        public void EditProfileShowsTheServersMessages(string email, string message)
        {
            using var host = new AppHost();
            var page = Open(host, "ButtonEditProfile");
            // The form starts filled with the signed-in student's name.
            Assert.Equal("María Fernanda Pérez Gómez", AppHost.Find<Entry>(page, "EntryName").Text);
            AppHost.Type(page, "EntryPhone", "809-555-0199");
            AppHost.Type(page, "EntryEmail", email);
            AppHost.Tap(AppHost.Find<Button>(page, "ButtonSave"));

            host.WaitForAlert(message);
        }

        [Fact]
        public void ChangedPasswordWorksAtTheNextSignIn()
        {
            using var host = new AppHost();
            var page = Open(host, "ButtonChangePassword");
            AppHost.Type(page, "EntryCurrent", AppHost.Password);
            AppHost.Type(page, "EntryNew", "nueva789");
            AppHost.Type(page, "EntryConfirm", "nueva789");
            AppHost.Tap(AppHost.Find<Button>(page, "ButtonChange"));

            host.WaitForAlert("Contraseña cambiada correctamente.");
            // A successful change goes back to the profile.
            AppHost.WaitForPage<ProfilePage>();
            AppHost.Tap(AppHost.Find<Button>(AppHost.Top, "ButtonLogout"));
            AppHost.WaitForPage<LoginPage>();
            // Signing in again with the new password proves it was kept, and none of the recorded
            // requests may contain it as plain text.
            host.SignIn(AppHost.Student, "nueva789");
            Assert.DoesNotContain(host.Requests, r => r.Contains("nueva789"));
        }

        /// <summary>
        /// A mismatched confirmation, an empty current password and a wrong current password, each
        /// refused with its own message.
        /// </summary>
        [Theory]
        [InlineData("clave123", "otra1", "otra2", "no coinciden")]
        [InlineData("", "otra1", "otra1", "Todos los datos son obligatorios.")]
        [InlineData("equivocada", "otra1", "otra1", "La contraseña actual no es correcta.")]
        public void ChangePasswordRefusals(string current, string newPassword, string confirm, string message)
        {
            using var host = new AppHost();
            var page = Open(host, "ButtonChangePassword");
            AppHost.Type(page, "EntryCurrent", current);
            AppHost.Type(page, "EntryNew", newPassword);
            AppHost.Type(page, "EntryConfirm", confirm);
            AppHost.Tap(AppHost.Find<Button>(page, "ButtonChange"));

            host.WaitForAlert(message);
            // A refused change leaves the same page on top.
            Assert.Same(page, AppHost.Top);
        }

        [Theory]
        [InlineData("No carga el horario", "Su reporte fue enviado correctamente.")]
        [InlineData("", "Todos los datos son obligatorios.")]
        public void ReportAProblem(string title, string message)
        {
            using var host = new AppHost();
            var page = Open(host, "ButtonReport");
            AppHost.Type(page, "EntryTitle", title);
            AppHost.Type(page, "EditorContent", "El horario del sábado sale vacío.");
            AppHost.Tap(AppHost.Find<Button>(page, "ButtonSend"));

            host.WaitForAlert(message);
            // Only a report that was sent goes back to the profile.
            if (title != "")
                AppHost.WaitForPage<ProfilePage>();
        }
    }
}
