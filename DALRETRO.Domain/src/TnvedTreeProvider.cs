/*
 * Builds a dictionary of Tnved tree nodes keyed by ID. Nodes come from the tree service and are
 * converted to TnvedTree through a supplied mapper. Each node then gets every unit from the
 * session catalog and the additional codes, loaded through Dapper and grouped by parent code. The
 * factory methods choose the mapper: one copies TnvedDto fields and the other passes TnvedTree
 * items through unchanged.
 */
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Services;
using Dapper;
using DALRETRO.Domain.Models.Catalogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETRO.Domain
{
	public class TnvedTreeProvider<TSource> : ITnvedTreeProvider
	{
		protected readonly ITreeService _treeService;
		protected readonly SessionManager _session;
		protected readonly Func<TSource, TnvedTree> _mapper;

		public TnvedTreeProvider(ITreeService treeService, SessionManager session, Func<TSource, TnvedTree> mapper)
		{
			_treeService = treeService;
			_session = session;
			_mapper = mapper;
		}

		public async Task<Dictionary<Guid, TnvedTree>> GetTree()
		{
			var dopValues = _session.Connection.Query<TnvedDopCodeValue>("select * from Catalogs.TnvedDopCodeValues").ToList();
			var dopCodes = _session.Connection.Query<TnvedDopCode>("select * from Catalogs.TnvedDopCodes").ToList();
			// Every dop code receives the whole value list, not only the values that belong to it.
			dopCodes.ForEach((item) => item.TnvedDopCodeValues = dopValues);
			var dopCodesDict = dopCodes.GroupBy(dc => dc.ParentCode).Select(g => g).ToDictionary(k => k.Key, v => v.ToList());

			var unitValues = _session.Catalogs.Unit.Values;
			var flat = await GetFlatTree();
			// ToDictionary throws if the flat tree contains a duplicate ID.
			var dict = flat.ToDictionary(kvp => kvp.ID, kvp => kvp);
			foreach (var kvp in dict)
			{
				// The code is trimmed before the lookup, so surrounding whitespace does not stop
				// it from matching a ParentCode key.
				if (kvp.Value.Code != null) kvp.Value.Code = kvp.Value.Code.Trim();
				kvp.Value.Units = unitValues;
				if (!string.IsNullOrEmpty(kvp.Value.Code) && dopCodesDict.TryGetValue(kvp.Value.Code, out var dopCode))
				{
					kvp.Value.DopCodes = dopCode;
				}
			}
			return dict;
		}

		protected async Task<List<TnvedTree>> GetFlatTree()
		{
			// Cast throws InvalidCastException if the service returns items that are not of type
			// TSource.
			return (await _treeService.GetFlatTree())
				.Cast<TSource>()
				.Select(_mapper)
				.ToList();
		}
	}

	public static class TnvedTreeProviderFactory
	{
		public static ITnvedTreeProvider CreateProvider<TSource>(
			ITreeService treeService,
			SessionManager session,
			Func<TSource, TnvedTree> mapper)
		{
			return new TnvedTreeProvider<TSource>(treeService, session, mapper);
		}

		public static ITnvedTreeProvider CreateCatTnvedTreeProvider(ITreeService treeService, SessionManager session)
		{
			return new TnvedTreeProvider<TnvedDto>(treeService, session, x => new TnvedTree
			{
				Key = x.Key,
				Code = x.Code,
				StartDate = x.StartDate,
				StopDate = x.EndDate,
				Name = x.Name,
				TreeName = x.TreeName,
				UnitID = x.UnitId ?? Guid.Empty,
				Is10 = x.Is10,
				Parent = x.Parent,
				ViewOrder = x.ViewOrder
			});
		}

		public static ITnvedTreeProvider CreateCatCompatibilityTreeProdivder(ITreeService treeService, SessionManager session)
		{
			return new TnvedTreeProvider<TnvedTree>(treeService, session, x => x);
		}
	}
}
