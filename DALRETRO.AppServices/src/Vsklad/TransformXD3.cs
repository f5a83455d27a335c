using System.Xml.Linq;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Name under which callers reach <see cref="TransformXD3ToElCopy"/>.
    /// </summary>
    public static class TransformXD3
    {
        public static XDocument Transform(string path)
        {
            return TransformXD3ToElCopy.Transform(path);
        }

        public static XDocument Transform(XDocument xd3)
        {
            return TransformXD3ToElCopy.Transform(xd3);
        }
    }
}
