/*
 * Pairs a document icon type with a shared 16x16 image and a display text, so a list of these
 * objects can show an icon next to a description. Img maps each of the five icon types to one of
 * the static images. ToString supplies the text through the GetEnumDescription extension on the
 * enum value.
 */
using DALRETRO.Core;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using System;
using System.Windows.Media.Imaging;

namespace DALRETRO.ProductDocuments
{
    public class DocumentIconTypeObject
    {
        public DocumentIconType DocumentIconType { get; set; }

        public BitmapImage Img
        {
            get
            {
                // Any value outside the five listed cases yields null, so a bound image shows
                // nothing instead of throwing.
                switch (DocumentIconType)
                {
                    case DocumentIconType.IconType1:
                        return imgIcon1;

                    case DocumentIconType.IconType2:
                        return imgIcon2;

                    case DocumentIconType.IconType3:
                        return imgIcon3;

                    case DocumentIconType.IconType4:
                        return imgIcon4;

                    case DocumentIconType.IconType5:
                        return imgIcon5;

                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Static, so each image is loaded once and shared by all instances; the pack URIs point to
        /// resources in the DALRETRO assembly.
        /// </summary>
        private static readonly BitmapImage imgIcon1 = new BitmapImage(new Uri("/DALRETRO;component/Images/doc_type1_16x16.png", UriKind.Relative));
        private static readonly BitmapImage imgIcon2 = new BitmapImage(new Uri("/DALRETRO;component/Images/doc_type2_16x16.png", UriKind.Relative));
        private static readonly BitmapImage imgIcon3 = new BitmapImage(new Uri("/DALRETRO;component/Images/doc_type3_16x16.png", UriKind.Relative));
        private static readonly BitmapImage imgIcon4 = new BitmapImage(new Uri("/DALRETRO;component/Images/doc_type4_16x16.png", UriKind.Relative));
        private static readonly BitmapImage imgIcon5 = new BitmapImage(new Uri("/DALRETRO;component/Images/doc_type5_16x16.png", UriKind.Relative));

        public override string ToString()
        {
            // List controls show ToString when no display member is set, so this text is what
            // appears beside the icon.
            return this.DocumentIconType.GetEnumDescription();
        }
    }
}
