/*
 * Settings panel whose controls edit the Vsklad settings held by the session's user settings
 * manager. Reload copies each stored value into its control. Each change handler then writes one
 * value back and saves at once, so there is no separate apply step. The cloud-sync toggle also
 * updates document status through VskladDataContext after saving.
 */
using System.Windows;
using System.Diagnostics;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Vsklad;
using DALRETRO.Domain.Settings;
using DALRETRO.Info;

namespace DALRETRO.UserConfiguration
{
    public partial class VVskladSettings
    {
        public VVskladSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Resolved through Context on every access rather than cached, so handlers act on whatever
        /// settings object the session manager currently holds.
        /// </summary>
        VskladSettings VskladSettings => Context.SessionManager.UserSettingsManager.VskladSettings;

        /// <summary>
        /// Passes true to VskladSettings.Save; every change handler below calls this right after
        /// changing a single value.
        /// </summary>
        public void Save()
        {
            VskladSettings.Save(true);
        }
        /// <summary>
        /// Each control follows the same pattern: detach its handlers, assign the stored value,
        /// then reattach. Without the detach, setting IsChecked, Text or NumericValue would raise
        /// Checked, Unchecked or EditValueChanged, and every field would be written back and saved
        /// again during loading. Checkboxes detach both events because one method handles both
        /// directions.
        /// </summary>
        public void Reload()
        {
            chkRoundPayments.Checked -= ChkRoundPayments_Checked;
            chkRoundPayments.Unchecked -= ChkRoundPayments_Checked;
            chkRoundPayments.IsChecked = VskladSettings.RoundPayments;
            chkRoundPayments.Checked += ChkRoundPayments_Checked;
            chkRoundPayments.Unchecked += ChkRoundPayments_Checked;

            chkAddVinToName.Checked -= ChkAddVinToName_Checked;
            chkAddVinToName.Unchecked -= ChkAddVinToName_Checked;
            chkAddVinToName.IsChecked = VskladSettings.AddVinToName;
            chkAddVinToName.Checked += ChkAddVinToName_Checked;
            chkAddVinToName.Unchecked += ChkAddVinToName_Checked;

            chkAddCommercialName.Checked -= ChkAddCommercialName_Checked;
            chkAddCommercialName.Unchecked -= ChkAddCommercialName_Checked;
            chkAddCommercialName.IsChecked = VskladSettings.AddCommercialName;
            chkAddCommercialName.Checked += ChkAddCommercialName_Checked;
            chkAddCommercialName.Unchecked += ChkAddCommercialName_Checked;

            eSeparatorCommercialName.EditValueChanged -= ESeparatorCommercialName_EditValueChanged;
            // The separator saves on every EditValueChanged, so typing it character by character
            // saves each intermediate value.
            eSeparatorCommercialName.Text = VskladSettings.SeparatorCommercialName;
            eSeparatorCommercialName.EditValueChanged += ESeparatorCommercialName_EditValueChanged;

            chkNotAddModelToName.Checked -= ChkNotAddModelToName_Checked;
            chkNotAddModelToName.Unchecked -= ChkNotAddModelToName_Checked;
            chkNotAddModelToName.IsChecked = VskladSettings.NotAddModelToName;
            chkNotAddModelToName.Checked += ChkNotAddModelToName_Checked;
            chkNotAddModelToName.Unchecked += ChkNotAddModelToName_Checked;
            eRateNDS.EditValueChanged -= ERateNDS_EditValueChanged;
            eRateNDS.NumericValue = VskladSettings.RateNDS;
            eRateNDS.EditValueChanged += ERateNDS_EditValueChanged;
            chkSyncCloudEnabled.Checked -= ChkSyncCloudEnabled_Checked;
            chkSyncCloudEnabled.Unchecked -= ChkSyncCloudEnabled_Checked;
            chkSyncCloudEnabled.IsChecked = VskladSettings.SyncCloudEnabled;
            chkSyncCloudEnabled.Checked += ChkSyncCloudEnabled_Checked;
            chkSyncCloudEnabled.Unchecked += ChkSyncCloudEnabled_Checked;

            chkAddFullDescriptionToNameAuto.Checked -= ChkAddFullDescriptionToNameAuto_Checked;
            chkAddFullDescriptionToNameAuto.Unchecked -= ChkAddFullDescriptionToNameAuto_Checked;
            chkAddFullDescriptionToNameAuto.IsChecked = VskladSettings.AddFullDescriptionToNameAuto;
            chkAddFullDescriptionToNameAuto.Checked += ChkAddFullDescriptionToNameAuto_Checked;
            chkAddFullDescriptionToNameAuto.Unchecked += ChkAddFullDescriptionToNameAuto_Checked;

            chkAddArticleToName.Checked -= ChkchkAddArticleToName_Checked;
            chkAddArticleToName.Unchecked -= ChkchkAddArticleToName_Checked;
            chkAddArticleToName.IsChecked = VskladSettings.AddArticleToName;
            chkAddArticleToName.Checked += ChkchkAddArticleToName_Checked;
            chkAddArticleToName.Unchecked += ChkchkAddArticleToName_Checked;
        }

        /// <summary>
        /// Shared by Checked and Unchecked; IsChecked == true turns an indeterminate null into
        /// false. The flag is saved first. Enabling sync then calls
        /// UpdateDocumentStatusToProcessedCloud and disabling calls
        /// UpdateDocumentStatusToProcessed, so each toggle also triggers a document status update.
        /// </summary>
        private void ChkSyncCloudEnabled_Checked(object sender, RoutedEventArgs e)
        {
            VskladSettings.SyncCloudEnabled = chkSyncCloudEnabled.IsChecked == true;
            Save();
            if (VskladSettings.SyncCloudEnabled)
                VskladDataContext.UpdateDocumentStatusToProcessedCloud();
            else
                VskladDataContext.UpdateDocumentStatusToProcessed();
        }

        private void ERateNDS_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // An empty editor gives a null NumericValue, which is stored as 0.
            VskladSettings.RateNDS = eRateNDS.NumericValue ?? 0;
            Save();
        }

        private void ChkNotAddModelToName_Checked(object sender, RoutedEventArgs e)
        {
            // As in the other checkbox handlers, an indeterminate (null) state is stored as false.
            VskladSettings.NotAddModelToName = chkNotAddModelToName.IsChecked == true;
            Save();
        }

        private void ESeparatorCommercialName_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            VskladSettings.SeparatorCommercialName = eSeparatorCommercialName.Text;
            Save();
        }

        private void ChkAddCommercialName_Checked(object sender, RoutedEventArgs e)
        {
            VskladSettings.AddCommercialName = chkAddCommercialName.IsChecked == true;
            Save();
        }

        private void ChkAddVinToName_Checked(object sender, RoutedEventArgs e)
        {
            VskladSettings.AddVinToName = chkAddVinToName.IsChecked == true;
            Save();
        }

        private void ChkRoundPayments_Checked(object sender, RoutedEventArgs e)
        {
            VskladSettings.RoundPayments = chkRoundPayments.IsChecked == true;
            Save();
        }

        private void LinkInstr1C_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the URL to the shell, which opens it with the registered default
            // handler.
            Process.Start(Urls.ManualUrl1C);
        }

        private void ChkAddFullDescriptionToNameAuto_Checked(object sender, RoutedEventArgs e)
        {
            VskladSettings.AddFullDescriptionToNameAuto = chkAddFullDescriptionToNameAuto.IsChecked == true;
            Save();
        }

        /// <summary>
        /// Handles both Checked and Unchecked for the article checkbox and saves its state
        /// immediately.
        /// </summary>
        private void ChkchkAddArticleToName_Checked(object sender, RoutedEventArgs e)
        {
            VskladSettings.AddArticleToName = chkAddArticleToName.IsChecked == true;
            Save();
        }
    }
}
