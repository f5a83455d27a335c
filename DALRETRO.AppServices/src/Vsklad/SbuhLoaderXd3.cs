using System.Xml.Linq;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Loads an XD3 file already transformed by <see cref="TransformXD3"/>; the load is that of
    /// <see cref="SbuhLoader"/>.
    /// </summary>
    public static class SbuhLoaderXd3
    {
        public static Document LoadDTElCopy(XDocument xdoc, bool addVINInDescription, bool AddArticleToDescription,
            bool Add_FullDescriptionCom_ToDescription, bool Add_CommercialName_ToDescription,
            bool not_AddModelName_ToDescription, string separator_CommercialName_Name, decimal RateNDS)
        {
            return SbuhLoader.LoadDTElCopy(xdoc, addVINInDescription, AddArticleToDescription, Add_FullDescriptionCom_ToDescription,
                Add_CommercialName_ToDescription, not_AddModelName_ToDescription, separator_CommercialName_Name, RateNDS,
                false, false, null);
        }
    }
}
