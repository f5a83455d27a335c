using System;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain
{
    /// <summary>
    /// Product record whose MNR is the only member that can be set through this interface.
    /// </summary>
    public interface IMNRProduct
    {
        /// <summary>
        /// Product identifier.
        /// </summary>
        Guid ID { get; }

        /// <summary>
        /// Порядковый номер товара
        /// </summary>
        int? Position { get; }

        /// <summary>
        /// Код ТНВЭД
        /// </summary>
        string TnvedCode { get; }

        /// <summary>
        /// Наименование товара
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// Код страны происхождения
        /// </summary>
        Country Country { get; }

        /// <summary>
        /// Артикул производителя
        /// </summary>
        string Article { get; }

        /// <summary>
        /// Артикул покупателя
        /// </summary>
        string ArticleDT { get; }

        /// <summary>
        /// Модель (Товар)
        /// </summary>
        string Model { get; }

        /// <summary>
        /// Бренд (Товар, Доп)
        /// </summary>
        string Brand { get; }

        /// <summary>
        /// Производитель (Товар)
        /// </summary>
        string Manufacturer { get; }

		/// <summary>
		/// Минроторг идентификатор ДТ
		/// </summary>
        string MNR { get; set; }
    }
}
