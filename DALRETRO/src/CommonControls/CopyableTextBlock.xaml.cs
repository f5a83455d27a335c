/*
 * User control that copies its Text to the clipboard on a left click and then briefly shows a
 * confirmation popup. Its appearance and messages are exposed as dependency properties.
 * PopupDuration, in seconds, drives a single DispatcherTimer created in the constructor, and a
 * change callback keeps the timer's interval in step with it. A click opens the popup and starts
 * the timer, and the first tick stops the timer and closes the popup.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DALRETRO.CommonControls
{
    public partial class CopyableTextBlock : UserControl
    {
        public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CopyableTextBlock));

        public static DependencyProperty TextWrappingProperty = DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(CopyableTextBlock), new PropertyMetadata(TextWrapping.NoWrap));

        public static DependencyProperty TextTrimmingProperty = DependencyProperty.Register("TextTrimming", typeof(TextTrimming), typeof(CopyableTextBlock), new PropertyMetadata(TextTrimming.None));

        /// <summary>
        /// The default tooltip and popup strings are Russian, and callers can override both through
        /// their properties.
        /// </summary>
        public static DependencyProperty ToolTipTextProperty = DependencyProperty.Register("ToolTipText", typeof(string), typeof(CopyableTextBlock), new PropertyMetadata("Скопировать в буфер обмена"));

        public static DependencyProperty PopupTextProperty = DependencyProperty.Register("PopupText", typeof(string), typeof(CopyableTextBlock), new PropertyMetadata("Скопировано в буфер обмена"));

        /// <summary>
        /// Only this property has a change callback, because it alone feeds the timer; for example,
        /// setting 2.5 keeps the popup open for 2.5 s.
        /// </summary>
        public static DependencyProperty PopupDurationProperty = DependencyProperty.Register("PopupDuration", typeof(double), typeof(CopyableTextBlock), new PropertyMetadata(1.0,PopupDurationProperty_Changed));


        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        public TextTrimming TextTrimming
        {
            get { return (TextTrimming)GetValue(TextTrimmingProperty); }
            set { SetValue(TextTrimmingProperty, value); }
        }

        public string ToolTipText
        {
            get { return (string)GetValue(ToolTipTextProperty); }
            set { SetValue(ToolTipTextProperty, value); }
        }

        public string PopupText
        {
            get { return (string)GetValue(PopupTextProperty); }
            set { SetValue(PopupTextProperty, value); }
        }

        public double PopupDuration
        {
            get { return (double)GetValue(PopupDurationProperty); }
            set { SetValue(PopupDurationProperty, value); }
        }

        DispatcherTimer _popupTimer;

        public CopyableTextBlock()
        {
            InitializeComponent();

            _popupTimer = new DispatcherTimer();
            // Takes the value at construction time, 1 s by default, and
            // PopupDurationProperty_Changed applies any later change.
            _popupTimer.Interval = TimeSpan.FromSeconds(PopupDuration);
            _popupTimer.Tick += (sender, e) =>
            {
                // Stopping on the first tick makes the timer one-shot, so it closes the popup once
                // per click.
                _popupTimer.Stop();
                CopyPopup.IsOpen = false;
            };
        }

        private void copyValueToClipboard_MouseLeftButtonClick(object sender, MouseButtonEventArgs e)
        {
            // Empty or whitespace-only text is ignored, so nothing is copied and no popup appears.
            if (!string.IsNullOrWhiteSpace(Text))
            {
                SetClipboardTextWithRetry(Text);
                CopyPopup.IsOpen = true;
                _popupTimer.Start();
            }
        }

        private static void PopupDurationProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CopyableTextBlock)d)._popupTimer.Interval = TimeSpan.FromSeconds((double)e.NewValue);
        }

        /// <summary>
        /// Calls Clipboard.SetText at most twice, because the clipboard can be held briefly by
        /// another process and then throws COMException. After a first failure it waits 30 ms and
        /// tries again. A second failure is swallowed, so the caller still opens the popup. A
        /// success leaves the loop at once.
        /// </summary>
        private void SetClipboardTextWithRetry(string text)
        {
            for (int i = 0; i < 2; i++)
            {
                try
                {
                    Clipboard.SetText(text);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    if (i == 0)
                        Thread.Sleep(30);
                    continue;
                }
                break;
            }
        }
    }
}
