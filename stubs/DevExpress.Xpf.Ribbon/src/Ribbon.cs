// Stand-in for the DevExpress 12.2 WPF ribbon (DXRibbonWindow, RibbonControl, page categories, pages, page groups, status bar):
// see Backstage.cs for the application menu.
// they hold the pages, groups and items that XAML and code put in; nothing is drawn.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Ribbon
{
    public class DXRibbonWindow : DXWindow
    {
    }

    public enum RibbonQuickAccessToolbarShowMode
    {
        Default,
        ShowAbove,
        ShowBelow,
        ShowAboveRibbon,
        ShowBelowRibbon,
        Hide
    }

    [ContentProperty(nameof(Categories))]
    public class RibbonControl : Control
    {
        public static readonly DependencyProperty ShowApplicationButtonProperty =
            DependencyProperty.Register(nameof(ShowApplicationButton), typeof(bool), typeof(RibbonControl), new PropertyMetadata(true));
        public static readonly DependencyProperty ToolbarShowModeProperty =
            DependencyProperty.Register(nameof(ToolbarShowMode), typeof(RibbonQuickAccessToolbarShowMode), typeof(RibbonControl));
        public static readonly DependencyProperty SelectedPageProperty =
            DependencyProperty.Register(nameof(SelectedPage), typeof(RibbonPage), typeof(RibbonControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ApplicationMenuProperty =
            DependencyProperty.Register(nameof(ApplicationMenu), typeof(object), typeof(RibbonControl));

        public bool ShowApplicationButton { get => (bool)GetValue(ShowApplicationButtonProperty); set => SetValue(ShowApplicationButtonProperty, value); }
        public RibbonQuickAccessToolbarShowMode ToolbarShowMode { get => (RibbonQuickAccessToolbarShowMode)GetValue(ToolbarShowModeProperty); set => SetValue(ToolbarShowModeProperty, value); }
        public RibbonPage SelectedPage { get => (RibbonPage)GetValue(SelectedPageProperty); set => SetValue(SelectedPageProperty, value); }
        public object ApplicationMenu { get => GetValue(ApplicationMenuProperty); set => SetValue(ApplicationMenuProperty, value); }

        /// <summary>
        /// In this stub, BackstageOpened and BackstageClosed are never raised, not even when
        /// BackstageViewControl.IsOpen changes, unlike DevExpress, which raises them as the
        /// backstage opens and closes.
        /// </summary>
        public event EventHandler BackstageOpened;
        public event EventHandler BackstageClosed;
        public ObservableCollection<RibbonPageCategoryBase> Categories { get; } = new ObservableCollection<RibbonPageCategoryBase>();
        public BarItemLinkCollection PageHeaderItemLinks { get; } = new BarItemLinkCollection();
    }

    [ContentProperty(nameof(Pages))]
    public abstract class RibbonPageCategoryBase : FrameworkContentElement
    {
        public ObservableCollection<RibbonPage> Pages { get; } = new ObservableCollection<RibbonPage>();
    }

    public class RibbonDefaultPageCategory : RibbonPageCategoryBase
    {
    }

    [ContentProperty(nameof(Groups))]
    public class RibbonPage : FrameworkContentElement
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(RibbonPage), new PropertyMetadata(true));

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register(nameof(Caption), typeof(object), typeof(RibbonPage));

        public object Caption { get => GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public ObservableCollection<RibbonPageGroup> Groups { get; } = new ObservableCollection<RibbonPageGroup>();
    }

    [ContentProperty(nameof(Items))]
    public class RibbonPageGroup : FrameworkContentElement
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(RibbonPageGroup), new PropertyMetadata(true));

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register(nameof(Caption), typeof(object), typeof(RibbonPageGroup));

        public object Caption { get => GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonStatusBarControl : Control
    {
        public BarItemLinkCollection LeftItemLinks { get; } = new BarItemLinkCollection();
    }
}
