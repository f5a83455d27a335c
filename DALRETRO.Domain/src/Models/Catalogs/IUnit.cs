using System;

namespace DALRETRO.Domain.Models.Catalogs
{
    /// <summary>
    /// Описывает единицу измерения
    /// </summary>
    public interface IUnit
    {
        /// <summary>
        /// Name has no setter here, unlike Code, so implementers derive or fix it themselves.
        /// </summary>
        Guid ID { get; set; }
        string Name { get; }

        /// <summary>
        /// Код
        /// </summary>
        string Code { get; set; }

        /// <summary>
        /// Для выпадающих списков
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Дата начала действия
        /// </summary>
        DateTime StartDate { get; set; }

        /// <summary>
        /// Дата окончания действия
        /// </summary>
        DateTime? StopDate { get; set; }

        /// <summary>
        /// Для получения строкового представления единицы измерения
        /// </summary>
        /// <returns></returns>
        string ToString();

        /// <summary>
        /// Тип единицы измерения
        /// </summary>
        UnitTypeEnum Type { get; }
    }
}
