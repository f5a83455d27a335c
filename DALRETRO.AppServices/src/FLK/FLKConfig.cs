namespace DALRETRO.AppServices.FLK
{
    /// <summary>
    /// Options of one format-logical control run.
    /// </summary>
    public class FLKConfig
    {
        /// <summary>
        /// The run only checks; it is not the step before a save or a post.
        /// </summary>
        public bool OnlyFlk { get; set; }

        /// <summary>
        /// Check the third part of the registration number.
        /// </summary>
        public bool CheckRegNum3 { get; set; } = true;
    }
}
