namespace DALRETRO.AppServices.Renneria
{
    /// <summary>
    /// What a pasted column holds when a position is split into details.
    /// </summary>
    public enum DetailColumn
    {
        None,
        Quantity,
        /// <summary>Identifier of the detail.</summary>
        IdentificationDetail,
        /// <summary>Marking code.</summary>
        MarketingCode,
        /// <summary>Serial numbers.</summary>
        ListSerials
    }
}
