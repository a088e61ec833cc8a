using SkiaSharp;

namespace AlnoTo
{
    /// <summary>
    /// State shared by the pages while the app runs: the signed-in student, the token and what the
    /// dashboard loaded for the other pages.
    /// </summary>
    public static class AppCommonData
    {
        public static string StudenIdLoggin { get; set; }
        public static string TokenUserLoggin { get; set; }
        public static bool IsStudentLogin { get; set; }
        public static string StudenProgramCode { get; set; }
        public static bool DebugMode { get; set; } = false;
        public static SKBitmap tbitmap { get; set; }
        public static string StudentStatusCache { get; set; }
        public static string StudenNameCache { get; set; }
        public static string StudentCarrer { get; set; }
        /// <summary>Push registration is a host service; nothing here sets it, so it stays empty.</summary>
        public static string DeviceToken { get; set; }
        public static int CountNotification { get; set; }
        public static string MessageTokenExpire { get; set; } = CommonMessageUI.ExpiredTokenMessage;
    }

    public static class CommonMessageUI
    {
        public const string NotInternetAccess = "No tiene conexión a internet, favor verificar su conexión.";
        public const string ExpiredTokenMessage = "Su sesión ha expirado, inicie sesión nuevamente.";
        public const string Error500Message = "Ha ocurrido un inconveniente, favor intentarlo mas tarde.";
        public const string DataEqualToZeroMessage = "No hay datos para mostrar.";
    }
}
