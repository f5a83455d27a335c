namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// How a rounding difference left after an allocation is placed on the products.
    /// </summary>
    public enum AllocateDiffMode
    {
        /// <summary>The difference is left as it is.</summary>
        None,
        /// <summary>The sums are allocated exactly, with no rounding difference.</summary>
        Exact,
        /// <summary>The sums are rounded and the difference is accepted.</summary>
        Approximated,
        /// <summary>The difference goes to the product with the larger amount.</summary>
        ByLargerAmount,
        /// <summary>The difference is spread evenly over the products.</summary>
        Evenly
    }
}
