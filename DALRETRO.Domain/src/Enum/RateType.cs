namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Ставка платежа
    /// </summary>
    public enum RateType
    {
        /// <summary>
        /// Не задано
        /// </summary>
        None = 0,
        /// <summary>
        /// Ставка импортной пошлины
        /// </summary>
        ImpTax = 1,

        /// <summary>
        /// Ставка импортного акциза
        /// </summary>
        ImpExise = 2,

        /// <summary>
        /// Ставка экспортной пошлин
        /// </summary>
        ExpTax = 3,


        /// <summary>
        /// Ставка экспортного акциза
        /// </summary>
        ExpExcise = 4,


        /// <summary>
        /// Ставка импортной пошлины гарантийного типа
        /// </summary>
        ImpTaxSafe = 5,

        /// <summary>
        /// Антидемпинговая пошлина
        /// </summary>
        Antideping = 6,


        /// <summary>
        /// Специальная пошлина
        /// </summary>
        Special = 7,

        /// <summary>
        /// Ставка НДС
        /// </summary>
        NDS = 9,
    }
}
