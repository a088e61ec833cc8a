// Stand-in for the Acr.UserDialogs package (not served here): the loading indicator is a line on stdout.
using System;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogs();

        public void ShowLoading(string title = null) => Console.WriteLine($"[loading] {title}");

        public void HideLoading() => Console.WriteLine("[loading done]");
    }
}
