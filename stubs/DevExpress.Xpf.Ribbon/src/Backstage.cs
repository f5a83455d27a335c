// Stand-in for the DevExpress 12.2 WPF ribbon backstage (BackstageViewControl and its tab, button and separator items):
// the menu holds its items, open state and selected tab and raises Click / SelectedTabChanged when they change; nothing is drawn.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace DevExpress.Xpf.Ribbon
{
    public delegate void RibbonPropertyChangedEventHandler(object sender, RibbonPropertyChangedEventArgs e);

    public class RibbonPropertyChangedEventArgs : EventArgs
    {
        public RibbonPropertyChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; }
    }

    public abstract class BackstageItemBase : ContentControl
    {
    }

    public class BackstageSeparatorItem : BackstageItemBase
    {
    }

    public class BackstageButtonItem : BackstageItemBase
    {
        public event EventHandler Click;

        public void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BackstageTabItem : BackstageItemBase
    {
        public static readonly DependencyProperty ControlPaneProperty =
            DependencyProperty.Register(nameof(ControlPane), typeof(object), typeof(BackstageTabItem));

        public object ControlPane { get => GetValue(ControlPaneProperty); set => SetValue(ControlPaneProperty, value); }
    }

    [ContentProperty(nameof(Items))]
    public class BackstageViewControl : Control
    {
        /// <summary>
        /// IsOpen is only stored here, so setting it shows no backstage view, unlike DevExpress,
        /// where setting it opens or closes the backstage over the window.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(BackstageViewControl));
        public static readonly DependencyProperty SelectedTabProperty =
            DependencyProperty.Register(nameof(SelectedTab), typeof(BackstageTabItem), typeof(BackstageViewControl),
                new PropertyMetadata(null, OnSelectedTabChanged));

        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public BackstageTabItem SelectedTab { get => (BackstageTabItem)GetValue(SelectedTabProperty); set => SetValue(SelectedTabProperty, value); }

        /// <summary>Index of the selected tab among the tab items, or -1.</summary>
        public int SelectedTabIndex
        {
            get => System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<BackstageTabItem>(Items)).IndexOf(SelectedTab);
            set
            {
                var tabs = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<BackstageTabItem>(Items));
                SelectedTab = value >= 0 && value < tabs.Count ? tabs[value] : null;
            }
        }
        public ObservableCollection<BackstageItemBase> Items { get; } = new ObservableCollection<BackstageItemBase>();

        public event RibbonPropertyChangedEventHandler SelectedTabChanged;

        private static void OnSelectedTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (BackstageViewControl)d;
            control.SelectedTabChanged?.Invoke(control, new RibbonPropertyChangedEventArgs(e.OldValue, e.NewValue));
        }
    }
}
