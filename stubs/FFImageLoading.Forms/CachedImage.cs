// Stand-in for the Xamarin.FFImageLoading.Forms package (not served here): a plain Forms Image.
using System;

namespace FFImageLoading
{
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Xamarin.Forms.Image
    {
    }

    public static class CachedImageEvents
    {
        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(Exception exception) => Exception = exception;

            public Exception Exception { get; }
        }
    }
}
