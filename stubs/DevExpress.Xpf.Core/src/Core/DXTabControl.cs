// Stand-in for DevExpress.Xpf.Core.DXTabControl / DXTabItem / TabControlSelectionChangedEventArgs (DevExpress 12.2): a WPF TabControl.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core
{
    public delegate void TabControlSelectionChangedEventHandler(object sender, TabControlSelectionChangedEventArgs e);

    public class TabControlSelectionChangedEventArgs : RoutedEventArgs
    {
        public TabControlSelectionChangedEventArgs(int oldSelectedIndex, int newSelectedIndex, object oldSelectedItem, object newSelectedItem)
        {
            OldSelectedIndex = oldSelectedIndex;
            NewSelectedIndex = newSelectedIndex;
            OldSelectedItem = oldSelectedItem;
            NewSelectedItem = newSelectedItem;
        }

        public int OldSelectedIndex { get; }
        public int NewSelectedIndex { get; }
        public object OldSelectedItem { get; }
        public object NewSelectedItem { get; }
    }

    public class DXTabControl : TabControl
    {
        public DXTabItem SelectedTabItem => SelectedItem as DXTabItem ?? ItemContainerGenerator.ContainerFromItem(SelectedItem) as DXTabItem;

        public new event TabControlSelectionChangedEventHandler SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            object newItem = e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
            SelectionChanged?.Invoke(this, new TabControlSelectionChangedEventArgs(Items.IndexOf(oldItem), SelectedIndex, oldItem, newItem));
        }
    }

    public class DXTabItem : TabItem
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(object), typeof(DXTabItem));

        public object Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }
    }
}
