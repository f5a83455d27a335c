/*
 * Localized name row for a PackingView, keyed by OwnerId and LanguageId.
 */
using System;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class PackingViewValue : EntityBase
		{
			public Guid OwnerId { get; set; }
			public Guid LanguageId { get; set; }
			public string Name { get; set; }
			
			public virtual Language Language { get; set; }
			public virtual PackingView PackingView { get; set; }
		}
}
