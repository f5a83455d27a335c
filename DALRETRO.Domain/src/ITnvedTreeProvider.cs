using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain
{
	/// <summary>
	/// Returns the tree asynchronously, as TnvedTree entries keyed by Guid.
	/// </summary>
	public interface ITnvedTreeProvider
	{
		/// <summary>
		/// Получение списка кодов ТНВЭД, реализованных в дереве
		/// </summary>
		Task<Dictionary<Guid, TnvedTree>> GetTree();
	}
}
