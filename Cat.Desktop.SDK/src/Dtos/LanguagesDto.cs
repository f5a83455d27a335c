namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Языки
    /// </summary>
    public class LanguagesDto
    {
        /// <summary>
        /// Идентификатор <see cref="int"/>
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Наименование языка
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Код ISO6391
        /// </summary>
        public string ISO6391 { get; set; }

        /// <summary>
        /// Код ISO6392
        /// </summary>
        public string ISO6392 { get; set; }

        /// <summary>
        /// Код ISO6393
        /// </summary>
        public string ISO6393 { get; set; }

        /// <summary>
        /// Код ГОСТ 7.75-97
        /// </summary>
        public string GOST77597 { get; set; }

        /// <summary>
        /// Nullable. The bulk insert helper writes null as NULL.
        /// </summary>
        public int? Orderindex { get; set; }

        /// <summary>
        /// Stored as INTEGER 0 or 1 by the bulk insert helper.
        /// </summary>
        public bool ShowInCombo { get; set; }
    }
}
