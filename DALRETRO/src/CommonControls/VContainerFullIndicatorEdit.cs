/*
 * Provides a read-only, non-nullable combo whose bound value is a bool: code "1" maps to false and
 * code "2" maps to true. The edit box shows only the code, while the drop-down rows show the full
 * Title. Every instance shares the same static two-item list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Xpf.Editors;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Признак "полный / не полный": "1 — весь контейнер; 2 — часть контейнера".
    /// </summary>
    public class VContainerFullIndicatorEdit : ComboBoxEdit
    {
        public const string Hint = "1 — весь контейнер; 2 — часть контейнера";

        private static readonly List<ContainerFullIndicatorItem> items = new List<ContainerFullIndicatorItem>
        {
            new ContainerFullIndicatorItem(false, "1", "весь контейнер"),
            new ContainerFullIndicatorItem(true, "2", "часть контейнера")
        };

        public VContainerFullIndicatorEdit()
        {
            IsTextEditable = false;
            AllowNullInput = false;
            DisplayMember = "Code";
            ValueMember = "Value";
            ItemsSource = items;
            ToolTip = Hint;

            // The template is built in code so that drop-down rows show the item's Title, such as
            // "2 — часть контейнера", instead of the Code display member.
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Title"));
            ItemTemplate = new DataTemplate { VisualTree = text };
        }
    }
}
