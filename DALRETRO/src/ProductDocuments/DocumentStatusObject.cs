/*
 * Pairs a document status with a display name and a 16x16 status image. Img picks one of three
 * shared images for Actual, Warning and Error, and returns null for None and any other value.
 * ToString returns Name, so Name is the text shown wherever the object is listed.
 */
using System;
using System.Windows.Media.Imaging;
using DALRETRO.Domain.Enum;

namespace DALRETRO.ProductDocuments
{
    public class DocumentStatusObject
    {
        public DocumentStatus Status { get; set; }
        public string Name { get; set; }
        public BitmapImage Img
        {
            get
            {
                switch (Status)
                {
                    case DocumentStatus.Actual:
                        return imgActual;
                    case DocumentStatus.Warning:
                        return imgWarning;
                    case DocumentStatus.Error:
                        return imgError;
                    // None returns null on purpose, the same as unknown values, so a status with
                    // nothing to report shows no icon.
                    case DocumentStatus.None:
                        return null;
                    default:
                        return null;
                }
            }

        }

        /// <summary>
        /// Loaded once per type from DALRETRO assembly resources and shared by every instance.
        /// </summary>
        private static BitmapImage imgActual = new BitmapImage(new Uri("/DALRETRO;component/Images/ok_16x16.png", UriKind.Relative));
        private static BitmapImage imgWarning = new BitmapImage(new Uri("/DALRETRO;component/Images/warning_16x16.png", UriKind.Relative));
        private static BitmapImage imgError = new BitmapImage(new Uri("/DALRETRO;component/Images/error_16x16.png", UriKind.Relative));

        public override string ToString()
        {
            // If Name was never set, the displayed text is null.
            return Name;
        }
    }
}
