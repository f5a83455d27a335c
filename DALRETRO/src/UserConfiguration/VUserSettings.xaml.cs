/*
 * A settings panel that loads the session's user settings into its editors and writes every later
 * edit straight back. Each handler copies the editor value into FileDTSettings or
 * DocumentsSettings and saves at once with Save(false). Bind is not called by the constructor, so
 * the host calls it after creating the panel. The two item-count editors use two-way bindings
 * instead of handlers. A confirmed button press resets the tips settings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;

namespace DALRETRO.UserConfiguration
{
	/// <summary>
	/// Логика взаимодействия для VUserSettings.xaml
	/// </summary>
	public partial class VUserSettings : UserControl
	{
		public VUserSettings()
		{
			InitializeComponent();
		}

		public Window OwnerWindow;

		/// <summary>
		/// Each editor gets its stored value before its handler is attached, so loading does not
		/// trigger a save. Handlers are added on every call, so each call adds another save per
		/// change.
		/// </summary>
		public void Bind()
		{
			// The two-way binding writes the edited number directly into FileDTSettings. This
			// panel calls no Save for these two values.
			this.eMaxCountProductsDT.SetBinding(CommonControls.VIntEdit.NumericValueProperty, new System.Windows.Data.Binding("MaxCountProductsDT")
			{
				Source = Context.SessionManager.UserSettingsManager.FileDTSettings,
				Mode = System.Windows.Data.BindingMode.TwoWay
			});

			this.eMaxCountProductsExpressDT.SetBinding(CommonControls.VIntEdit.NumericValueProperty, new System.Windows.Data.Binding("MaxCountProductsExpressDT")
			{
				Source = Context.SessionManager.UserSettingsManager.FileDTSettings,
				Mode = System.Windows.Data.BindingMode.TwoWay
			});

			this.eNoticeExpirationDocumentsInDays.EditValue = Context.SessionManager.UserSettingsManager.DocumentsSettings.NoticeExpirationDocumentsInDays;
			this.eNoticeExpirationDocumentsInDays.EditValueChanged += eNoticeExpirationDocumentsInDays_EditValueChanged;

			this.chkCopyDocumentNameEnabled.IsChecked = Context.SessionManager.UserSettingsManager.DocumentsSettings.CopyDocumentNameEnabled;
			this.chkCopyDocumentNameEnabled.Checked += chkCopyDocumentNameEnabled_Checked;
			this.chkCopyDocumentNameEnabled.Unchecked += chkCopyDocumentNameEnabled_Unchecked;
            this.chkExportColonName.IsChecked = Context.SessionManager.UserSettingsManager.FileDTSettings.ExportColonName;
            this.chkExportColonName.Checked += chkExportColonName_Checked;
            this.chkExportColonName.Unchecked += chkExportColonName_Unchecked;

			#region IsPacking

			this.vIsPacking.EditValue = Context.SessionManager.UserSettingsManager.FileDTSettings.IsPacking;
			this.vIsPacking.EditValueChanged += vIsPacking_EditValueChanged;

			#endregion

			#region Настройки по умолчанию в детриальной информации

			// Each preference list holds only the given kind as of today's date. The stored
			// preference is then set as the selected value.
			this.vPreferenceSbor.ItemsSource = Context.SessionManager.Catalogs.Preference.GetByKind(Domain.Enum.PreferenceKind.Sbor, DateTime.Today);
			this.vPreferenceSbor.EditValue = Context.SessionManager.UserSettingsManager.FileDTSettings.PreferenceSbor;
			this.vPreferenceSbor.EditValueChanged += vPreferenceSbor_EditValueChanged;

			this.vPreferenceDuty.ItemsSource = Context.SessionManager.Catalogs.Preference.GetByKind(Domain.Enum.PreferenceKind.Duty, DateTime.Today);
			this.vPreferenceDuty.EditValue = Context.SessionManager.UserSettingsManager.FileDTSettings.PreferenceDuty;
			this.vPreferenceDuty.EditValueChanged += vPreferenceDuty_EditValueChanged;

			this.vPreferenceExcise.ItemsSource = Context.SessionManager.Catalogs.Preference.GetByKind(Domain.Enum.PreferenceKind.Excise, DateTime.Today);
			this.vPreferenceExcise.EditValue = Context.SessionManager.UserSettingsManager.FileDTSettings.PreferenceExcice;
			this.vPreferenceExcise.EditValueChanged += vPreferenceExcise_EditValueChanged;

			this.vPreferenceNDS.ItemsSource = Context.SessionManager.Catalogs.Preference.GetByKind(Domain.Enum.PreferenceKind.NDS, DateTime.Today);
			this.vPreferenceNDS.EditValue = Context.SessionManager.UserSettingsManager.FileDTSettings.PreferenceNds;
			this.vPreferenceNDS.EditValueChanged += vPreferenceNDS_EditValueChanged;

			#endregion
		}

        /// <summary>
        /// This handler and the Checked one are identical because both read IsChecked instead of
        /// assuming the new state.
        /// </summary>
        private void chkExportColonName_Unchecked(object sender, RoutedEventArgs e)
        {
            Context.SessionManager.UserSettingsManager.FileDTSettings.ExportColonName = (this.chkExportColonName.IsChecked == true);
            Context.SessionManager.UserSettingsManager.FileDTSettings.Save(false);
        }

        private void chkExportColonName_Checked(object sender, RoutedEventArgs e)
        {
            Context.SessionManager.UserSettingsManager.FileDTSettings.ExportColonName = (this.chkExportColonName.IsChecked == true);
            Context.SessionManager.UserSettingsManager.FileDTSettings.Save(false);
        }

        private void vPreferenceNDS_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			// The `as` cast stores null when the editor is cleared or holds something other than a
			// Preference. The same holds for the excise, duty and sbor handlers below.
			Context.SessionManager.UserSettingsManager.FileDTSettings.PreferenceNds = this.vPreferenceNDS.EditValue as Domain.Models.Catalogs.Preference;
			Context.SessionManager.UserSettingsManager.FileDTSettings.Save(false);
		}

		void vPreferenceExcise_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			Context.SessionManager.UserSettingsManager.FileDTSettings.PreferenceExcice = this.vPreferenceExcise.EditValue as Domain.Models.Catalogs.Preference;
			Context.SessionManager.UserSettingsManager.FileDTSettings.Save(false);
		}

		void vPreferenceDuty_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			Context.SessionManager.UserSettingsManager.FileDTSettings.PreferenceDuty = this.vPreferenceDuty.EditValue as Domain.Models.Catalogs.Preference;
			Context.SessionManager.UserSettingsManager.FileDTSettings.Save(false);
		}

		void vPreferenceSbor_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			Context.SessionManager.UserSettingsManager.FileDTSettings.PreferenceSbor = this.vPreferenceSbor.EditValue as Domain.Models.Catalogs.Preference;
			Context.SessionManager.UserSettingsManager.FileDTSettings.Save(false);
		}

		void vIsPacking_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			// The direct cast to byte? gives null for an empty editor, but it throws
			// InvalidCastException if EditValue holds a boxed type other than byte, such as an
			// int.
			Context.SessionManager.UserSettingsManager.FileDTSettings.IsPacking = (byte?)this.vIsPacking.EditValue;
			Context.SessionManager.UserSettingsManager.FileDTSettings.Save(false);
		}

		private void chkCopyDocumentNameEnabled_Unchecked(object sender, RoutedEventArgs e)
		{
			this.SaveDocumentSettings();
		}

		private void chkCopyDocumentNameEnabled_Checked(object sender, RoutedEventArgs e)
		{
			this.SaveDocumentSettings();
		}

		private void eNoticeExpirationDocumentsInDays_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
		{
			this.SaveDocumentSettings();
		}

		/// <summary>
		/// Both document settings are written together whichever control fired, so one save always
		/// stores the current pair.
		/// </summary>
		private void SaveDocumentSettings()
		{
			// Convert.ToInt32 turns a null EditValue into 0 and a string such as "7" into 7. A
			// non-numeric string throws FormatException.
			Context.SessionManager.UserSettingsManager.DocumentsSettings.NoticeExpirationDocumentsInDays = Convert.ToInt32(this.eNoticeExpirationDocumentsInDays.EditValue);
			Context.SessionManager.UserSettingsManager.DocumentsSettings.CopyDocumentNameEnabled = this.chkCopyDocumentNameEnabled.IsChecked == true;
			Context.SessionManager.UserSettingsManager.DocumentsSettings.Save(false);
		}

		private void bShowAllHidenTips_Click(object sender, RoutedEventArgs e)
		{
			// TipsSettings.Reset runs only when the user answers Yes.
			if (DXMessageBox.Show(this.OwnerWindow, "Вы действительно хотите показать в программе все скрытые советы?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				Context.SessionManager.UserSettingsManager.TipsSettings.Reset();
			}
		}
	}
}
