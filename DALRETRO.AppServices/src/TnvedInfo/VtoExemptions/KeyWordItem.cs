namespace DALRETRO.AppServices.TnvedInfo.VtoExemptions
{
    /// <summary>
    /// How well a word of the search text was found.
    /// </summary>
    public enum KeyWordQualityEnum
    {
        None = 0,
        Partial = 1,
        FullyMatch = 2
    }

    /// <summary>
    /// A word of the search text as the service recognised it.
    /// </summary>
    public class KeyWordItem
    {
        public string value { get; set; }

        public KeyWordQualityEnum wordQuality { get; set; }

        /// <summary>Place of the word in the search text.</summary>
        public int index { get; set; }
    }
}
