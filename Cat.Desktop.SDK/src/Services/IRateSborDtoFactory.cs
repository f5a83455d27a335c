using System.Collections.Generic;
using Cat.Desktop.SDK.Catalogs.Abstract;
using Cat.Desktop.SDK.Dtos;

namespace Cat.Desktop.SDK.Services
{
    /// <summary>
    /// Фабрика для обогащения данных о сборе валютной информацией.
    /// </summary>
    public interface IRateSborDtoFactory
    {
        /// <summary>
        /// Обогащает данные о сборе информацией о валюте.
        /// </summary>
        /// <param name="sbor">Объект сбора.</param>
        RateSborDto EnrichWithCurrency(RateSborDto sbor);

        /// <summary>
        /// Обогащает коллекцию сборов информацией о валюте.
        /// </summary>
        /// <param name="sborRates">Список объектов для обогащения информацией о валюте.</param>
        List<RateSborDto> EnrichWithCurrency(IEnumerable<RateSborDto> sborRates);
    }
}
