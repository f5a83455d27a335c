using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DALRETRO
{
	/// <summary>
	/// Логика взаимодействия для VRibbon.xaml
	/// </summary>
	public partial class VRibbon : UserControl, IComponentConnector, IStyleConnector
	{
		private enum ExportDocType
		{
			FormatDT = 1,
			ExpenseDT,
			ExpressDT
		}

		public enum ExpressDTTab
		{
			Tab1,
			Tab2,
			Other
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IStyleConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 4:
					((System.Windows.Controls.Primitives.ToggleButton)target).Loaded += buttonLicense_Loaded;
					break;
				case 5:
					((TextBlock)target).Loaded += textLicenseInfo_Loaded;
					break;
				case 6:
					((System.Windows.Controls.Image)target).Loaded += imgHasp_Loaded;
					break;
				case 7:
					((System.Windows.Controls.Image)target).Loaded += imgComputer_Loaded;
					break;
				case 8:
					((FrameworkElement)target).Loaded += Popup_Loaded;
					((System.Windows.Controls.Primitives.Popup)target).Opened += Popup_Opened;
					break;
				case 181:
					((FrameworkElement)target).PreviewMouseLeftButtonDown += tbCatSyncStatusPlaceholder_PreviewMouseLeftButtonDown;
					break;
				case 183:
					((TextBlock)target).Loaded += tbWarningsCount_Loaded;
					break;
				case 184:
					((System.Windows.Controls.Button)target).Click += bMovePrevWarning_Click;
					break;
				case 185:
					((System.Windows.Controls.Button)target).Click += bMoveNextWarning_Click;
					break;
				case 186:
					((System.Windows.Controls.CheckBox)target).Loaded += chkFilterWarnings_Loaded;
					break;
				case 193:
					((TextBlock)target).Loaded += tbVskladErrors_Loaded;
					break;
				case 194:
					((System.Windows.Controls.Button)target).Click += bVskladMovePrevError_Click;
					break;
				case 195:
					((System.Windows.Controls.Button)target).Click += bVskladMoveNextError_Click;
					break;
				case 197:
					((TextBlock)target).Loaded += tbVskladWarnings_Loaded;
					break;
				case 198:
					((System.Windows.Controls.Button)target).Click += bVskladMovePrevWarning_Click;
					break;
				case 199:
					((System.Windows.Controls.Button)target).Click += bVskladMoveNextWarning_Click;
					break;
				case 201:
					((FrameworkElement)target).Loaded += VksklaProgressBarEdit_Loaded;
					break;
			}
		}
	}
}
