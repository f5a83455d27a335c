namespace DALRETRO.Infrastructure.Import
{
    /// <summary>The state of an imported cell after validation.</summary>
    public enum ErrortType
    {
        /// <summary>Not checked, or nothing to report.</summary>
        None,
        NoError,
        Ok,
        /// <summary>The value was recognised and converted.</summary>
        Success,
        Warning,
        Error
    }
}
