namespace Sector.Registry
{
    /// <summary>
    /// Logger of the registry library. The program names it (DALRETRO.Domain imports it under this
    /// name) but calls no member of it.
    /// </summary>
    public interface ILogger
    {
    }
}
