/*
 * Code-behind for a page that activates a license from a typed code. The activate button, or Enter
 * in the code box, normalizes the text, calls LicContext.ActivatePaymentLicense and then checks
 * the profile state. Two known error texts are shown inline under the box. Any other failure opens
 * an error dialog owned by ActivationProgramWindow. On success the window switches to its success
 * page. The host must set ActivationProgramWindow before the user can trigger activation.
 */
using DALRETRO.AppServices;
using DALRETRO.Info;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DALRETRO.ActivationProgram.Pages {
    public partial class ActivateByCode : UserControl {
        /// <summary>
        /// Set only when the text box's Loaded event fires; until then FocusActivateCode does
        /// nothing.
        /// </summary>
        TextBox eActivateCodeTemplate;
        public ActivateByCode() {
            InitializeComponent();
        }

        private void BGetDemo_Click(object sender, EventArgs e) {
            Process.Start(Urls.DemoUrl);
        }
        private void BActivate_Click(object sender, EventArgs e) {
            // Hides any earlier inline error first, so an old message does not stay visible during
            // a new attempt or after a different failure.
            txtInvalidMsg.Visibility = Visibility.Collapsed;
            // Trimmed and upper-cased, so " ab12 " is sent as "AB12".
            var activationCode = eActivationCode.Text.Trim().ToUpper();
            try {
                LicContext.ActivatePaymentLicense(activationCode);
                // A call that returns without throwing can still leave a rejected profile.
                // Throwing here sends that case through the catch below, where it matches neither
                // known text and falls to the dialog branch.
                if (LicContext.LicenseData.Profile != null &&
                    LicContext.LicenseData.Profile.ProfileState == Sector.Account.TicketState.Rejected) {
                    /* Подставляем свою ошибку, так как от сервера это случается только в случае когда код активации валиден, а профиль нет.
                       Такая ошибка подходит только для показа пользователю*/
                    throw new Exception("Лицензия не валидная.");
                }

            }
            catch (Exception ex) {
                // Matched by exact message text, so only these two texts become inline hints; any
                // change in wording sends them to the dialog instead.
                if (ex.Message == "Рабочее место уже активировано на другом устройстве.") {
                    txtInvalidMsg.Text = "Данная лицензия уже используется на другом компьютере.\r\nВведите другой код активации.";
                    txtInvalidMsg.Visibility = Visibility.Visible;
                    return;
                }
                else if(ex.Message == "cant found demo!") {
                    txtInvalidMsg.Text = "Лицензия не найдена.";
                    txtInvalidMsg.Visibility = Visibility.Visible;
                    return;
                }
                else {
                    // Every other exception, including the rejected-profile one thrown above, is
                    // shown in a modal box whose owner is ActivationProgramWindow.
                    var message = Context.JoinExceptionMessage(ex);
                    MessageBox.Show(this.ActivationProgramWindow, message, "Ошибка активации лицензии", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            // Reached only when activation raised no exception.
            ActivationProgramWindow.ShowActivationSuccessfulPage();
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e) {
            // Keeps the loaded box so the info button can return focus to it later.
            eActivateCodeTemplate = (TextBox)sender;
            FocusActivateCode();
        }

        private void FocusActivateCode() {
            if (eActivateCodeTemplate != null) {
                eActivateCodeTemplate.Focus();
            }
        }
        private void EActivationCode_PreviewTextInput(object sender, TextCompositionEventArgs e) {
        }
        private void EActivationCode_PreviewKeyDown(object sender, KeyEventArgs e) {
            // Space is swallowed, so typed spaces never reach the code. Enter starts activation
            // with null sender and args, which the click handler does not read.
            if(e.Key == Key.Space) {
                e.Handled = true;
            }
            if(e.Key == Key.Return) {
                BActivate_Click(null, null);
            }
        }

        public ActivationProgramWindow ActivationProgramWindow { get; set; }//нужно для того чтобы окно стало на чем нибудь модальным

        private void LinkMy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            Process.Start(Urls.MyUrl);
        }
        private void BActivateCodeInfo_Click(object sender, EventArgs e) {
            FocusActivateCode();
        }
        private void EActivationCode_LostFocus(object sender, RoutedEventArgs e) {
        }
        private bool IsLatinOrDigit(char c){
            return (c >= 'A' && c <= 'Z') || (Char.IsDigit(c));
        }

    }
}
