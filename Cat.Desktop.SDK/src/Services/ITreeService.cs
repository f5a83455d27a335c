using Cat.Desktop.SDK.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Services
{
	/// <summary>
	/// Сервис с методами для загрузки дерева ТН ВЭД
	/// </summary>
	public interface ITreeService
	{
		/// <summary>
		/// Описание ТН ВЭД из таблицы <see cref="Tnv_Txt"/>.
		/// </summary>
		/// <param name="tnved">Код (никакие проверки ни регулярным выражением, ни по существованию кода в ТН ВЭД не делаются)</param>
		List<TnvedDescriptionDto> GetDescription(DateTime date, string tnved);

		/// <summary>
		/// Получить количество элементов дерева ТН ВЭД кодов, которые действуют на указанную
		/// дату.
		/// </summary>
		/// <param name="date">Текущая дата.</param>
		int GetExpiredCount(DateTime date);

		/// <summary>
		/// Получить дерево кодов ТН ВЭД, действующих на указанную дату
		/// </summary>
		/// <param name="date">Текущая дата.</param>
		List<ITnved> GetExpired(DateTime date);

		/// <summary>
		/// Получить количество элементов дерева ТН ВЭД, которые действуют на указанную дату.
		/// </summary>
		/// <param name="date">Текущая дата.</param>
		int GetCount(DateTime date);

		/// <summary>
		/// Получить дерево кодов ТН ВЭД, действующих на указанную дату
		/// </summary>
		/// <param name="date">Текущая дата.</param>
		List<ITnved> GetActual(DateTime date);

		/// <summary>
		/// Получить кол-во доп. кодов ЕТТ ЕАЭС
		/// </summary>
		/// <param name="date">Текущая дата.</param>
		int GetAdditionalCount(DateTime date);

		/// <summary>
		/// Получить доп. коды ЕТТ ЕАЭС
		/// </summary>
		/// <param name="date">Текущая дата.</param>
		List<TnvedAdditionalCodes> GetAdditional(DateTime date);

		/// <summary>
		/// Асинхронно получает полный список кодов тнвэд без древовидной структуры
		/// </summary>
		Task<List<ITnved>> GetFlatTree();
	}
}
