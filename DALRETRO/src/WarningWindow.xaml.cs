/*
 * Shows a warning window with a title and a message whose lines are trimmed and set as separate
 * runs, and lets the user copy both to the clipboard.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DALRETRO.CommonControls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DALRETRO
{
    public partial class WarningWindow : DXWindow
    {
        private readonly string _message;
        private readonly string _title;

        public WarningWindow(string title, string message)
        {
            this.InitializeComponent();

            _title = title;
            _message = message;

            txtTitle.Text = title;
            if (!string.IsNullOrEmpty(message))
            {
                var span = new Span();
                // Splitting on newline leaves any carriage returns in place, and Trim removes
                // them. Blank lines add no run but keep their line break, so a, empty, b gives a,
                // two breaks, b.
                var lines = message.Split('\n');
                foreach (var line in lines)
                {
                    var cuttedLine = line.Trim();
                    if (cuttedLine.Length > 0)
                    {
                        span.Inlines.Add(new Run { Text = cuttedLine });
                    }
                    if (!ReferenceEquals(line, lines.Last()))
                    {
                        span.Inlines.Add(new LineBreak());
                    }
                }
                txtMessage.Inlines.Add(span);
            }
        }

        private void bShare_Click(object sender, EventArgs e)
        {
            // Copies the untrimmed message, separated from the title by a blank line.
            Clipboard.SetText(_title + "\r\n\r\n" + _message);
        }
    }
}
