/*
 * Defines queries over non-tariff regulation data: views filtered by date, code, direction and
 * regime, code exceptions by date, goods lists, matched products and known document types.
 */
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Models;
using System;
using System.Collections.Generic;

namespace Cat.Desktop.SDK.Services
{
	public interface IMNRService
	{
		List<MnrNotTariffViewDto> GetNotTariffView(
			DateTime date, 
			String tnved,
		    Int32 direction, // 1 - Import, 2 - Export
			String regime, // Может быть Null
		    Boolean allRegimes);

		List<MnrCodeExceptionsDto> GetCodeExceptions(DateTime date);

		List<MnrGoodsRopDto> GetGoodsRop();

		/// <summary>
		/// Each result row is a named tuple pairing a code string with its code entry, normative
		/// act and document.
		/// </summary>
		List<(String TnvedIt, IMNRDocsTnvedCode Codes, IMNRNormAct Norm, IMNRDocument Doc)> GetMNRProducts(MNRRequest request);

		/// <summary>
		/// Returns an integer and string pair for each document type.
		/// </summary>
		List<(Int32, String)> GetExistingDocumentTypes();
	}
}
