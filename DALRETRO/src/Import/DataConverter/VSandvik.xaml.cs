/*
 * User control for the fields dialog: a header paragraph, then a table with one row for each list
 * item split on '|' into cells, then a footer paragraph.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DALRETRO.Import.DataConverter
{
    /// <summary>
    /// Логика взаимодействия для VSandvik.xaml
    /// </summary>
    public partial class VSandvik : UserControl
    {
        List<string> listData;
        private string text;
        private string postText;

        public VSandvik()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each assignment appends rows for the new list without removing earlier ones, so
        /// assigning twice shows both lists. A null value throws at the foreach.
        /// </summary>
        public List<string> ListData
        {
            get {
                return listData;
            }
            set {
                listData = value;
                foreach (string row in listData)
                {
                    TableRow r = new TableRow();
                    foreach (string cell in row.Split('|'))
                    {
                        r.Cells.Add(new TableCell(new Paragraph(new Run(cell))));
                    }
                    table.RowGroups[0].Rows.Add(r);
                }
            }
        }

        /// <summary>
        /// Each assignment clears the header paragraph and puts the new text in as a single run;
        /// PostText does the same for the footer.
        /// </summary>
        public string PreText {
            get {
                return text;
            }
            set {
                pHeader.Inlines.Clear();
                pHeader.Inlines.Add(new Run(value));
                text = value;
            }
        }

        public string PostText
        {
            get {
                return postText;
            }
            set {
                pFooter.Inlines.Clear();
                pFooter.Inlines.Add(new Run(value));
                postText = value;
            }
        }

    }
}
