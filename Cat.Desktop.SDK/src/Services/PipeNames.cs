namespace Cat.Desktop.SDK.Services;

/// <summary>
///     Централизованное хранение имён Named Pipe для STS и DALRETRO.
///     Изменения вносить только здесь.
/// </summary>
public static class PipeNames
{
    private const string Prefix = "Sector";

    /// <summary>
    /// Both pipe ends must build identical names, e.g. "Sector.ToDALRETRO".
    /// </summary>
    public static string ToDALRETRO => $"{Prefix}.ToDALRETRO";
    public static string ToSTS => $"{Prefix}.ToSTS";
}
