using System;
using System.Collections.Generic;
using System.Windows;
using DALRETRO.Domain;

namespace DALRETRO.MNR
{
    /// <summary>
    /// Entry point for the window that lists a document's goods with their checks.
    /// </summary>
    public static class MNRStarter
    {
        /// <summary>
        /// Окно МНР.
        /// </summary>
        /// <param name="owner">Родительское окно.</param>
        /// <param name="products">Список товаров с МНР.</param>
        /// <param name="documentID">Идентификатор документа.</param>
        /// <param name="documentName">Имя документа. Прим.: ДТ ЭД231121/140378</param>
        /// <param name="date">Dата проверки МНР.</param>
        /// <param name="regime">Режим.</param>
        /// <param name="documentNumber">Номер документа. Прим: ДТ #00259</param>
        // ReSharper disable once UnusedMember.Global
        public static void OpenMNR(Window owner, List<IMNRProduct> products, Guid documentID, string documentName,
            DateTime date, IRegime regime, string documentNumber)
        {
            var w = new MMRWindow
            {
                Owner = owner
            };

            // Shown modelessly before the data is set; OpenMNR returns at once without waiting for
            // the window to close.
            w.Show();

            w.SetData(products, documentID, documentName, date, regime, documentNumber);
        }
    }
}
