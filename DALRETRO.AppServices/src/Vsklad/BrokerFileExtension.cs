namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Kind of broker file chosen by its extension.
    /// </summary>
    public enum BrokerFileExtension
    {
        /// <summary>No file name, or a document file of the program itself (*.spec).</summary>
        None = 0,
        /// <summary>Declaration file of the declaration module (zip).</summary>
        Xd3,
        /// <summary>Electronic copy of a DT or KDT, or a Keden goods declaration.</summary>
        Xml,
        /// <summary>Accountant report.</summary>
        Sbuh,
        /// <summary>Specification file.</summary>
        Xc3,
        Unsupported
    }
}
