using System.Collections.Generic;
using AutoMapper;

namespace DALRETRO.Domain.Mapping
{
    /// <summary>
    /// Fills a localized *Values collection with one row mapped from the same source object (the
    /// source has one text per row, in the default language).
    /// </summary>
    public class SingleValueCollectionResolver<TSource, TDestination, TValue> : IValueResolver<TSource, TDestination, ICollection<TValue>>
    {
        public ICollection<TValue> Resolve(TSource source, TDestination destination, ICollection<TValue> destMember, ResolutionContext context)
        {
            return new List<TValue> { context.Mapper.Map<TValue>(source) };
        }
    }
}
