using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DALRETRO.AppServices;

namespace DALRETRO
{
	/// <summary>
	/// Логика взаимодействия для VRibbon.xaml
	/// </summary>
	public partial class VRibbon : UserControl
	{
		#region variables

#if false // repeat: isReadOnly stands in VRibbon.ReadOnlyAndPages.xaml.cs
		private bool isReadOnly;
#endif

		private DocumentsManagerWindow documentsManagerWindow;
		private VDocumentsManager vDocumentsManager = new VDocumentsManager();
		private global::DALRETRO.Search.SearchReplaceWindow replaceWindow;
#if false // repeat: nomenclatureWindow stands in VRibbon.OpenFileAndWarnings.xaml.cs
		private global::DALRETRO.Spr.NomenclatureWindow nomenclatureWindow;
#endif

		private CheckBox chkFilterWarnings;

		private ToggleButton buttonLicense;
		private TextBlock textLicenseInfo;
		private Popup popupLicenseInfo;
		public VLicenseInfo vLicenseInfo;
		private Image imgHasp;
		private Image imgComputer;

		private readonly BitmapImage imgExpand;
		private readonly BitmapImage imgCollapsed;

		private FSFindByIdentifierWindow fsFindByIdentifierWindow;

		#endregion

		#region vsclad variables

#if false // repeat: searchVskladReplaceWindow stands in VRibbon.OpenFileAndWarnings.xaml.cs
		private global::DALRETRO.Vsklad.SearchReplaceWindow searchVskladReplaceWindow;
#endif

		private TextBlock tbVskladErrors;
		private TextBlock tbVskladWarnings;
		private ProgressBarEdit vskladProgressBar;

		#endregion

		#region methods

		public VRibbon()
		{
			InitializeComponent();
			statusServer.Content = String.Format("Сервер: {0}", Context.Server);
			statusDB.Content = String.Format("База данных: {0}", Context.Database);
			// The backstage menu starts open, so the user first sees the main menu rather than an
			// empty ribbon.
			mainMenu.IsOpen = true;
			ribbon.BackstageOpened += ribbon_BackstageOpened;
			ribbon.BackstageClosed += ribbon_BackstageClosed;

			// The handler is attached for the lifetime of this control and is never detached here,
			// so the licence context keeps this ribbon referenced.
			Info.LicContext.LicenseDataChanged += LicContext_LicenseDataChanged;
			// Pack URIs load images embedded as resources in the DALRETRO assembly; a missing resource
			// throws here, during construction.
			imgExpand = new BitmapImage(new Uri("pack://application:,,,/DALRETRO;component/Images/expand_32x32.png"));
			imgCollapsed = new BitmapImage(new Uri("pack://application:,,,/DALRETRO;component/Images/collapse_32x32.png"));

			// Gives the create view a back-reference to this ribbon.
			vCreate.VRibbon = this;
		}

		void LicContext_LicenseDataChanged(object sender, EventArgs e)
		{
			// The licence event can be raised off the UI thread, so the refresh is marshalled to
			// the dispatcher; ApplicationIdle defers it until pending input and layout work is
			// done, and BeginInvoke returns without waiting.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
			{
				RefreshButtonRights();

				// Only the selected tab is refreshed, and only if it is one of the listed types;
				// any other tab type, or no selection, skips this step without error.
				if (tabs.SelectedItem is Components.FormatDTComponents.VFormatDTTabItem)
				{
					((Components.FormatDTComponents.VFormatDTTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}
				else if (tabs.SelectedItem is VGoodsTSTabItem)
				{
					((VGoodsTSTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}
				else if (tabs.SelectedItem is VNomenclatureTabItem)
				{
					((VNomenclatureTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}
				else if (tabs.SelectedItem is VExpressDTTabItem)
				{
					((VExpressDTTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}
				else if (tabs.SelectedItem is VPurchaseInvoiceTabItem)
				{
					((VPurchaseInvoiceTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}
				else if (tabs.SelectedItem is VPurchaseInvoicePTTabItem)
				{
					((VPurchaseInvoicePTTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}
				else if (tabs.SelectedItem is VExpenseInvoiceTabItem)
				{
					((VExpenseInvoiceTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}
				else if (tabs.SelectedItem is Components.FreeStoreComponents.VFSReceiptTabItem)
				{
					((Components.FreeStoreComponents.VFSReceiptTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}
				else if (tabs.SelectedItem is Components.FreeStoreComponents.VFSExpenseTabItem)
				{
					((Components.FreeStoreComponents.VFSExpenseTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}
				else if (tabs.SelectedItem is VCSReceiptTabItem)
				{
					((VCSReceiptTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}
				else if (tabs.SelectedItem is VskladGTDTabItem)
				{
					((VskladGTDTabItem)(object)tabs.SelectedItem).RefreshLicButtons();
				}

				// Runs last so the licence display reflects the same data the button rights and
				// tab buttons were just refreshed from.
				RefreshLicenseInfo();
			}));
		}

		#endregion
	}
}
