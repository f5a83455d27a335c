/*
 * Window that hosts the vMNR view. SetData forwards every argument to vMNR unchanged, and the
 * Loaded handler hides the minimize button through WindowHelper.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.Domain;
using DALRETRO.Helpers;
using DALRETRO.ProductInformation;

namespace DALRETRO.MNR
{
    public partial class MMRWindow : DXWindow
    {
        public MMRWindow()
        {
            InitializeComponent();
            DALRETRO.Helpers.WindowHelper.SetSmallIcon(this);
        }

        public void SetData(List<IMNRProduct> products, Guid documentID, string documentName, DateTime date, IRegime regime,
            string documentNumber)
        {
            // MNRStarter calls this right after Show(), so the window is already open when the
            // products and document details reach the view.
            vMNR.SetData(products, documentID, documentName, date, regime, documentNumber);
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeButton(this);
        }
    }
}
