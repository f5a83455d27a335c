namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Base over which additional expenses are spread on the products.
    /// </summary>
    public enum VskladAllocateAdditionalExpensesMode
    {
        /// <summary>By invoice cost.</summary>
        AllocateByCost,
        /// <summary>By gross weight.</summary>
        AllocateByWeight,
        /// <summary>By quantity.</summary>
        AllocateByPieces
    }
}
