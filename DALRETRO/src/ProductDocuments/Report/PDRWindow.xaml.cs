/*
 * Hosts the report view in a DevExpress window. The constructor builds the XAML and sets the small
 * icon, and the Loaded handler hides the minimize button. ShowData hands the document parameters
 * unchanged to the embedded vPDR control, which does all loading and display.
 */
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Helpers;
using DALRETRO.Domain.Models.Documents;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.ProductDocuments.Report {
	/// <summary>
	/// Логика взаимодействия для PDRWindow.xaml
	/// </summary>
	public partial class PDRWindow : DXWindow {
		public PDRWindow() {
			InitializeComponent();
			WindowHelper.SetSmallIcon(this);
		}

		private void DXWindow_Loaded(object sender, RoutedEventArgs e) {
			WindowHelper.HideMinimizeButton(this);
		}

		public void ShowData(DocHeader docHeader, Guid documentID, string documentName, DateTime date, string documentNumber) {
			vPDR.ShowPD(docHeader, documentID, documentName, date, documentNumber);
		}
	}
}
