namespace DALRETRO.Common
{
    /// <summary>
    /// Вид сборки: отладочная работает с тестовыми серверами (Urls.SetBuildType(0)), рабочая — с рабочими
    /// </summary>
    public enum BuildType
    {
        Debug = 0,
        Release = 1
    }
}
