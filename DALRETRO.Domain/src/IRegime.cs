using System;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain
{
    /// <summary>
    /// Both members are settable, and GtdRegimeId is nullable, so a regime may be absent.
    /// </summary>
    public interface IRegime

    {
        /// <summary>
        /// Навигационное свойство (для печати)
        /// </summary>
        GtdRegime GtdRegime { get; set; }

        /// <summary>
        /// Идентификатор режима
        /// </summary>
        Guid? GtdRegimeId { get; set; }
    }
}
