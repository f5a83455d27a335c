// Stand-in for DevExpress.Xpf.Core.DXSplashScreen (DevExpress 12.2): records whether a splash screen was asked for; shows nothing.
namespace DevExpress.Xpf.Core
{
    public static class DXSplashScreen
    {
        public static bool IsActive { get; private set; }

        public static void Show<T>()
        {
            IsActive = true;
        }

        public static void Close()
        {
            IsActive = false;
        }
    }
}
