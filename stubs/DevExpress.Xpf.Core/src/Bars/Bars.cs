// Stand-in for the DevExpress 12.2 WPF bars used by DALRETRO (DevExpress.Xpf.Bars): BarManager, bar items, links, pop-up
// menus and menu customizations hold their content and raise ItemClick / CheckedChanged when asked; nothing is drawn.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;

namespace DevExpress.Xpf.Bars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : RoutedEventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link)
        {
            Item = item;
            Link = link;
        }

        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public enum RibbonItemStyles
    {
        Default = 0,
        Large = 1,
        SmallWithText = 2,
        SmallWithoutText = 4,
        All = 7
    }

    public class BarItemCollection : ObservableCollection<BarItem>
    {
    }

    public class BarItemLinkCollection : ObservableCollection<BarItemLinkBase>
    {
        /// <summary>Adds a link to the item and returns it.</summary>
        public BarItemLink Add(BarItem item)
        {
            // This stub always makes a plain BarItemLink; DevExpress lets the item create its own
            // link type, such as BarButtonItemLink for a BarButtonItem.
            var link = new BarItemLink { Item = item };
            Add(link);
            return link;
        }

        /// <summary>Inserts a link to the item at the index and returns it.</summary>
        public BarItemLink Insert(int index, BarItem item)
        {
            var link = new BarItemLink { Item = item };
            Insert(index, link);
            return link;
        }
    }

    /// <summary>A change that a grid view applies to one of its built-in menus.</summary>
    public interface IBarManagerControllerAction
    {
    }

    /// <summary>Names a built-in menu item that the menu is to leave out.</summary>
    public class RemoveBarItemAndLinkAction : DependencyObject, IBarManagerControllerAction
    {
        public static readonly DependencyProperty ItemNameProperty =
            DependencyProperty.Register(nameof(ItemName), typeof(string), typeof(RemoveBarItemAndLinkAction));

        /// <summary>
        /// Only holds the name here; in DevExpress the grid's menu controller removes the named
        /// item and its links when it applies this action.
        /// </summary>
        public string ItemName { get => (string)GetValue(ItemNameProperty); set => SetValue(ItemNameProperty, value); }
    }

    public class BarItemActionCollection : ObservableCollection<IBarManagerControllerAction>
    {
    }

    /// <summary>A pop-up menu; the stand-in records where it was asked to open and shows nothing.</summary>
    public class BarPopupBase : FrameworkContentElement
    {
        public UIElement PlacementTarget { get; private set; }

        public void ShowPopup(UIElement control)
        {
            // Only records the target; DevExpress opens the menu at that control.
            PlacementTarget = control;
        }
    }

    public class PopupMenu : BarPopupBase
    {
    }

    public class BarManager : System.Windows.Controls.ContentControl
    {
        public BarItemCollection Items { get; } = new BarItemCollection();
    }

    public abstract class BarItemLinkBase : FrameworkContentElement
    {
    }

    public class BarItemLinkSeparator : BarItemLinkBase, IBarManagerControllerAction
    {
    }

    public class BarItemLink : BarItemLinkBase
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(BarItemLink), new PropertyMetadata(true));

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }

        public static readonly DependencyProperty BarItemNameProperty =
            DependencyProperty.Register(nameof(BarItemName), typeof(string), typeof(BarItemLink));

        public string BarItemName { get => (string)GetValue(BarItemNameProperty); set => SetValue(BarItemNameProperty, value); }

        public static readonly DependencyProperty RibbonStyleProperty =
            DependencyProperty.Register(nameof(RibbonStyle), typeof(RibbonItemStyles), typeof(BarItemLink));

        public RibbonItemStyles RibbonStyle { get => (RibbonItemStyles)GetValue(RibbonStyleProperty); set => SetValue(RibbonStyleProperty, value); }
        public BarItem Item { get; set; }
    }

    public class BarButtonItemLink : BarItemLink
    {
    }

    public class BarStaticItemLink : BarItemLink
    {
    }

    public abstract class BarItem : FrameworkContentElement, IBarManagerControllerAction
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(object), typeof(BarItem));
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register(nameof(ContentTemplate), typeof(DataTemplate), typeof(BarItem));
        public static readonly DependencyProperty GlyphProperty =
            DependencyProperty.Register(nameof(Glyph), typeof(System.Windows.Media.ImageSource), typeof(BarItem));
        public static readonly DependencyProperty LargeGlyphProperty =
            DependencyProperty.Register(nameof(LargeGlyph), typeof(System.Windows.Media.ImageSource), typeof(BarItem));
        public static readonly DependencyProperty RibbonStyleProperty =
            DependencyProperty.Register(nameof(RibbonStyle), typeof(RibbonItemStyles), typeof(BarItem));
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(BarItem), new PropertyMetadata(true));

        public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
        public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }
        public System.Windows.Media.ImageSource Glyph { get => (System.Windows.Media.ImageSource)GetValue(GlyphProperty); set => SetValue(GlyphProperty, value); }
        public System.Windows.Media.ImageSource LargeGlyph { get => (System.Windows.Media.ImageSource)GetValue(LargeGlyphProperty); set => SetValue(LargeGlyphProperty, value); }
        public RibbonItemStyles RibbonStyle { get => (RibbonItemStyles)GetValue(RibbonStyleProperty); set => SetValue(RibbonStyleProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }

        /// <summary>
        /// Nothing in this stub raises ItemClick; in DevExpress it fires when the item is clicked.
        /// </summary>
        public event ItemClickEventHandler ItemClick;

    }

    public class BarButtonItem : BarItem
    {
        public static readonly DependencyProperty CloseSubMenuOnClickProperty =
            DependencyProperty.Register(nameof(CloseSubMenuOnClick), typeof(bool), typeof(BarButtonItem), new PropertyMetadata(true));

        public bool CloseSubMenuOnClick { get => (bool)GetValue(CloseSubMenuOnClickProperty); set => SetValue(CloseSubMenuOnClickProperty, value); }
    }

    public class BarStaticItem : BarItem
    {
    }

    public class BarCheckItem : BarItem
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(BarCheckItem), new PropertyMetadata(false, OnIsCheckedChanged));

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

        public event ItemClickEventHandler CheckedChanged;

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (BarCheckItem)d;
            item.CheckedChanged?.Invoke(item, new ItemClickEventArgs(item, null));
        }
    }

    public class BarSubItem : BarItem
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }
}
