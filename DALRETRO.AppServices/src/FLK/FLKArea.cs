namespace DALRETRO.AppServices.FLK
{
    /// <summary>
    /// Which stage of format-logical control found a result: FLK1 checks the document itself,
    /// FLK2 checks it against the warehouse registry.
    /// </summary>
    public enum FLKArea
    {
        FLK1 = 1,
        FLK2 = 2
    }
}
