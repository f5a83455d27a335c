namespace DALRETRO.AppServices
{
    /// <summary>
    /// Contractor data used when a product is filled from the registry. The contractor of a
    /// party travels with the registry record itself (its attributes), and this program keeps no
    /// contractor list in memory, so a refresh has nothing to reload.
    /// </summary>
    public static class ContractorContext
    {
        public static void Refresh()
        {
        }
    }
}
