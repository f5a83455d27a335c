/*
 * Catalog supplier record that adds a settable Name to EntityBase.
 */
using DALRETRO.Core;

namespace DALRETRO.Domain.Models.Catalogs
{
    public class Supplier : EntityBase
    {
        public string Name
        {
            get; set;
        }
    }
}
