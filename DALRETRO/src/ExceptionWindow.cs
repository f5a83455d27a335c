/*
 * Shows an unhandled exception to the user, writes it to the file log and counts it in metrics.
 * The constructor fills the text box with every message in the InnerException chain, outermost
 * first. It then logs the exception, closes an active DevExpress splash screen and increments a
 * counter. The Details button builds a longer report with message, source and stack trace for each
 * exception in the chain and shows it in ExceptionDetailWindow.
 */
namespace DALRETRO
{
    using System;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using AppServices;
    using DevExpress.Xpf.Core;
    using DALRETRO.Helpers;
    using Infrastructure.Logger;

    /// <summary>
    /// Окно для отображения исключений.
    /// </summary>
    public partial class ExceptionWindow : DXWindow
    {
        private readonly Exception exception;

        /// <summary>
        /// Конструктор окна для отображения исключений.
        /// </summary>
        /// <param name="exception">Объект исключения.</param>
        public ExceptionWindow(Exception exception)
        {
            // Thrown before InitializeComponent, so no window is built for a null exception.
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception), "exception is null.");
            }

            this.exception = exception;
            this.InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            this.textError.Text = this.JoinTextMessage();
            this.DoLogging();
            // An active splash screen is closed here so it does not remain alongside this window.
            if (DXSplashScreen.IsActive)
            {
                DXSplashScreen.Close();
            }

            Metrics.Inc("dalretro_unhandled_exception");
        }

        private string JoinTextMessage()
        {
            Exception ex = this.exception;
            StringBuilder sb = new StringBuilder();
            while (ex != null)
            {
                sb.AppendLine(ex.Message);
                ex = ex.InnerException;
            }

            return sb.ToString();
        }

        private string GetDetailMessage()
        {
            StringBuilder sb = new StringBuilder();
            var ex = this.exception;
            // Each exception in the chain gets all three headings even when a value is empty,
            // followed by a separator line with two blank lines on each side.
            while (ex != null)
            {
                sb.AppendLine("Сообщение:");
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    sb.AppendLine(ex.Message);
                }

                sb.AppendLine("Источник:");
                if (!string.IsNullOrEmpty(ex.Source))
                {
                    sb.AppendLine(ex.Source);
                }

                sb.AppendLine("Стек вызовов:");
                if (!string.IsNullOrEmpty(ex.StackTrace))
                {
                    sb.AppendLine(ex.StackTrace);
                }

                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine("====================================================");
                sb.AppendLine();
                sb.AppendLine();

                ex = ex.InnerException;
            }

            return sb.ToString();
        }

        private void DoLogging()
        {
            try
            {
                // Logging failures are swallowed so the error window still appears; the
                // application version from Context is logged with the exception.
                FileLogger.GetLogger().LogException(this.exception, DALRETRO.AppServices.Context.GetVersion());
            }
            catch
            {
            }
        }

        private void bOK_Click(object sender, RoutedEventArgs e) => this.DialogResult = true;

        private void bDetail_Click(object sender, RoutedEventArgs e)
        {
            // Owner ties the detail window to this one, and ShowDialog blocks until the detail
            // window is closed.
            Window details = new ExceptionDetailWindow(this.GetDetailMessage())
            {
                Owner = this,
            };
            details.ShowDialog();
        }
    }
}
