using System;
using AutoMapper;

namespace DALRETRO.Domain.Mapping
{
    /// <summary>
    /// Holds the one mapper built from the <see cref="AutoMapper"/> profile; Initialize must run
    /// before the catalogs are loaded.
    /// </summary>
    public static class AutoMapperConfig
    {
        public static IMapper Mapper { get; private set; }

        public static void Initialize(Guid defaultLanguageId)
        {
            var options = new MappingOptions { DefaultLanguageId = defaultLanguageId };
            var configuration = new MapperConfiguration(cfg => cfg.AddProfile(new AutoMapper(options)));
            Mapper = configuration.CreateMapper();
        }
    }
}
