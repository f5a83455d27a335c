/*
 * Lets the user pick a ten-character commodity code through five tabs: a code tree, a flat list of
 * ten-digit codes, a text search service, a product info panel and an exemptions list loaded by
 * section and page. When the user switches tabs, tabs_SelectionChanged_1 carries the focused code
 * from the old tab into the new one, and SelectedTnved reads the selection from whichever tab is
 * active. Remote requests run on a Task and post their results back through the dispatcher at
 * ApplicationIdle, where CollapseTnvedInfo or CollapseVtoExemptions hides the old panels before
 * the new ones are shown. Search use without a CC-allowing license is metered by a status string
 * ("0", "1", "2") kept in the application context and a counter kept in DbProperties. bOK_Click
 * closes the dialog with DialogResult true only when a ten-character code is selected.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.AppServices.Services;
using DALRETRO.AppServices.TnvedInfo;
using DALRETRO.AppServices.TnvedInfo.VtoExemptions;
using DALRETRO.CommonControls;
using DALRETRO.Core;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using DALRETRO.Info;
using MahApps.Metro.Controls;
using Sector.Account;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Key = System.Windows.Input.Key;

namespace DALRETRO.Spr
{
    /// <summary>
    /// Логика взаимодействия для TnvedWindow.xaml
    /// </summary>
    public partial class TnvedWindow : DXWindow
    {
        /// <summary>
        /// Root collection bound to treeList. FindTreeText searches it by name, and search rows
        /// whose code is shorter than ten characters are resolved against it.
        /// </summary>
        private readonly ObservableCollection<TnvedTree> tnvedTree;
        /// <summary>
        /// Default source of gridTnved10. Every lookup that turns a ten-character code from another
        /// tab into a TnvedTree item searches this collection by exact Code.
        /// </summary>
        private readonly ObservableCollection<TnvedTree> tnved10;
        /// <summary>
        /// Alternative source for gridTnved10, switched in by chbShowOldCodes. The constructor does
        /// not null-check it, unlike the other two collections.
        /// </summary>
        private readonly ObservableCollection<TnvedTree> tnved10All;

        /// <summary>
        /// Set by the SelectedTnvedCode setter when the caller passes a nonblank code.
        /// DXWindow_Loaded then stays on the code tree instead of opening the search tab.
        /// </summary>
        private bool isCodeExists;
        /// <summary>
        /// Reference date handed to the search context, the actions popup, product info and the
        /// exemptions date picker. It starts as today without a time part.
        /// </summary>
        private DateTime date = DateTime.Today.Date;

        /// <summary>
        /// Items found by the last tree name search. currentSearchPosition indexes into this list
        /// and is moved by the prior and next links through SetCurrentSearchPosition.
        /// </summary>
        private List<TnvedTree> searchList;
        private int currentSearchPosition;

        /// <summary>
        /// Context of the last exemptions request. SearchVto reuses its ResultList without a new
        /// request when the text, date and page match the three fields below and the list is not
        /// empty.
        /// </summary>
        private VtoExemptionsContext vtoExemptionsContext = null;
        private int lastPage = 0;
        private string lastTextSearchVto = "";
        private DateTime lastDateSearchVto = DateTime.MinValue;
        /// <summary>
        /// Raw, untrimmed text of the last completed search-service request. SearchTnvedInfo
        /// returns early when the editor still holds this text and the result panel is visible.
        /// </summary>
        private string lastTextSearch = "";

        private static readonly DateTime firstApril = new DateTime(2021, 4, 1);
        /// <summary>
        /// Evaluated once when the type is initialised: 300 if the process starts before
        /// firstApril, otherwise 100. IsLimitDemoTnvedInfo and IncDemoCounterTnvedInfo compare the
        /// stored counter with it.
        /// </summary>
        private static readonly int limitCountTnvedInfo = DateTime.Today < firstApril ? 300 : 100;
        // для запросов ожидания разбивки
        private TnvedInfoContext tnvedInfoContext;
        /// <summary>
        /// Captured by progressNext_Loaded from a templated element. It stays null until that
        /// element loads, so every use checks for null first.
        /// </summary>
        private MetroProgressBar progressNext;

        // для выезжания окошка кнопки ... в панели дерева  кодов
        private DispatcherTimer delayPopupTimer;
        
        /// <summary>
        /// Backgrounds for keyword chips, chosen by GetBrushByQualityWord. They are created once
        /// per window, so every chip of the same quality shares one brush instance.
        /// </summary>
        private readonly SolidColorBrush brushWordGreen  = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF5CB85C"));
        private readonly SolidColorBrush brushWordYellow = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF0AD4E"));
        private readonly SolidColorBrush brushWordRed    = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFD9534F"));

        /// <summary>
        /// Binds the caller's collections directly, without copying, so later changes to them show
        /// in the grids. A null tnvedTree or tnved10 throws ArgumentNullException before any
        /// control is created.
        /// </summary>
        public TnvedWindow(ObservableCollection<TnvedTree> tnvedTree,
            ObservableCollection<TnvedTree> tnved10, ObservableCollection<TnvedTree> tnved10All)
        {
            WindowHelper.SetSmallIcon(this);

            if (tnvedTree == null)
            {
                throw new ArgumentNullException("tnvedTree", "tnvedTree is null.");
            }
            if (tnved10 == null)
            {
                throw new ArgumentNullException("tnved10", "tnved10 is null.");
            }

            // Must run before any named control (tabs, treeList, grids) is touched. Every
            // statement below depends on the fields it assigns.
            InitializeComponent();

            tabs.SelectedItem = tabTnvedTree;

            this.tnvedTree = tnvedTree;
            this.tnved10 = tnved10;
            this.tnved10All = tnved10All;
			
            treeList.ItemsSource = tnvedTree;
            gridTnved10.ItemsSource = tnved10;

            // For the CC license type the trial starts at once: TryDemoTnvedInfo records today in
            // LastDate and moves status "0" to "1", and the demo notification is shown.
            if (LicContext.LicenseData.LicenseType == LicenseType.CC)
            {
                TryDemoTnvedInfo();
                txtTnvedDemoNotification.Visibility = Visibility.Visible;
            }

            treeList.Focus();

            // Both templates come from the result grid's resources, and FindResource throws if
            // either key cannot be found. The selector decides per cell whether the exemptions
            // column shows a check box or nothing.
            DataTemplate templateCheckBox = (DataTemplate)this.gridTnvedInfoResult.FindResource("tnvedInfoVtoCheckBoxTemplate");
            DataTemplate templateEmpty    = (DataTemplate)this.gridTnvedInfoResult.FindResource("tnvedInfoVtoEmptyTemplate");

            TnvedInfoVtoTemplateSelector templateSelector = new TnvedInfoVtoTemplateSelector(templateCheckBox, templateEmpty);

            this.clmIsIncludeExemptions.CellTemplateSelector = templateSelector;

            // Starts as None. iInfo_MouseLeftButtonDown copies Direction into product info only
            // when the caller changed it, while tab switching always copies it.
            Direction = GoodsHelpDirection.None;

            // Gives a 350 ms hover delay before the code actions popup opens.
            // bTreeCodeActions_MouseLeave stops the timer, so moving the pointer quickly across a
            // button opens nothing.
            delayPopupTimer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(350) };
            // The handler stops the timer, so each MouseEnter opens at most one popup. Tag holds
            // the button set by the last MouseEnter.
            delayPopupTimer.Tick += (a, b) =>
            {
                delayPopupTimer.Stop();
                var btntreeCodeActions = (Button)delayPopupTimer.Tag;
                // This cast holds because bTreeCodeActions_MouseEnter stores a button in Tag only
                // after checking that its DataContext is a TnvedTree.
                var item = (TnvedTree)btntreeCodeActions.DataContext;

                // The popup gets the code and this window's Date, Country and Direction as they
                // are when the timer ticks, not when hovering began. Tag hands it the product info
                // tab.
                var popup = new TnvedTreeActionsPopupWindow()
                {
                    Owner = this,
                    Tag = tabProductInfo,
                    ContextPopup3_ = { PlacementTarget = btntreeCodeActions },
                    DataContext = new TnvedTreeActionsPopupWindow.TnvedTreeActionsPopupViewModel()
                    {
                        Data = item.Code,
                        Date = this.Date,
                        Country = this.Country,
                        Direction = this.Direction
                    }
                };
                popup.Show();
            };

            // The exemptions date picker starts at Date. Each time the exemptions tab is selected,
            // it is set back to Date if the two differ.
            eDateVto.DateTime = this.Date;
            
        }

        /// <summary>
        /// Detaches the tree, the flat list and the search results from their sources, leaving the
        /// collections themselves untouched for the caller.
        /// </summary>
        public void UnbindTnved()
        {
            treeList.ItemsSource = null;
            gridTnved10.ItemsSource = null;
            gridTnvedInfoResult.ItemsSource = null;
        }

        /// <summary>
        /// Plain backing field. A change made after opening reaches eDateVto only when the
        /// exemptions tab is selected again, and reaches product info on the next tab switch.
        /// </summary>
        public DateTime Date
        {
            get { return this.date; }
            set { this.date = value; }
        }

        /// <summary>
        /// Static, so every window in the process shares it. It holds the day the trial was last
        /// started, and IsNeedShowTryDemoTnvedInfo compares it with date to show the demo panel at
        /// most once per day.
        /// </summary>
        private static DateTime LastDate { get; set; }

        /// <summary>
        /// Decides whether the search tab shows the license or demo panel before a request. The
        /// checks run in this order: CC allowed gives false; status "0" gives true; limit reached
        /// gives true; LastDate equal to date gives false; anything else gives true. Example:
        /// status "1", counter 20 with limit 100, LastDate today gives false, so the search runs
        /// without the panel.
        /// </summary>
        private bool IsNeedShowTryDemoTnvedInfo()
        {
            if (LicContext.LicenseData.IsAllowCC)
            {
                return false;
            }

            string tryDemoStatus = DALRETRO.AppServices.Context.GetTryDemoStatus();

            // Если выходили из статуса 1, то будем просить обратную связь, отображать блок и ссылки на покупку
            if (tryDemoStatus == "0")
            {
                return true;
            }

            if (IsLimitDemoTnvedInfo())
            {
                return true;
            }

            if (LastDate == date.Date)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether a demo search may still run. Status "0" allows it and "2" forbids it;
        /// any other status allows it only while the counter is below the limit. Example: status
        /// "1", counter 100, limit 100 gives false.
        /// </summary>
        private bool IsEnabledTryDemoTnvedInfo()
        {
            string tryDemoStatus = DALRETRO.AppServices.Context.GetTryDemoStatus();

            if (tryDemoStatus == "0")
            {
                return true;
            }

            if (tryDemoStatus == "2")
            {
                return false;
            }

            return !IsLimitDemoTnvedInfo();
        }

        /// <summary>
        /// Начать пользоваться бесплатным использованием
        /// </summary>
        private void TryDemoTnvedInfo()
        {
            // Only status "0" moves forward to "1". An exhausted status "2" is never reset here.
            LastDate = date.Date;

            if (DALRETRO.AppServices.Context.GetTryDemoStatus() == "0")
            {
                DALRETRO.AppServices.Context.SetTryDemoStatus("1");
            }
        }
        
        /// <summary>
        /// The limit counts as reached when the status is already "2" or when the stored counter is
        /// at or above limitCountTnvedInfo.
        /// </summary>
        private bool IsLimitDemoTnvedInfo()
        {
            if (DALRETRO.AppServices.Context.GetTryDemoStatus() == "2")
            {
                return true;
            }
            
            return DbProperties.GetTnvedInfoCounter() >= limitCountTnvedInfo;
        }

        /// <summary>
        /// Called after each non-empty search result in demo mode. Example: limit 100 and stored
        /// value 99 gives 100, which is written back and sets status "2", so later limit checks
        /// succeed on the status alone.
        /// </summary>
        private void IncDemoCounterTnvedInfo()
        {
            int newCounter = DbProperties.GetTnvedInfoCounter() + 1;

            DbProperties.SetTnvedInfoCounter(newCounter);

            if (newCounter >= limitCountTnvedInfo)
            {
                DALRETRO.AppServices.Context.SetTryDemoStatus("2");
            }
        }

        /// <summary>
        /// True only for users without the CC allowance whose trial has started ("1") or run out
        /// ("2"). Status "0" and licensed users both give false.
        /// </summary>
        public bool IsDemoTnvedInfo()
        {
            if (LicContext.LicenseData.IsAllowCC)
            {
                return false;
            }

            string tryDemoStatus = DALRETRO.AppServices.Context.GetTryDemoStatus();

            return  tryDemoStatus == "1" || tryDemoStatus == "2";
        }

        public GoodsHelpDirection Direction { get; set; }

        public Country Country { get; set; }

        /// <summary>
        /// This property and TnvedForProductInfo are read once, when the product info tab or info
        /// icon is used while IsShowProductInfo is set; that flag is then cleared.
        /// </summary>
        public string ProductNameForProductInfo { get; set; }
        public string TnvedForProductInfo { get; set; }
        /// <summary>
        /// When this holds more than one product, bOK_Click asks through TnvedResolverWindow how to
        /// apply the chosen code.
        /// </summary>
        public List<Product> ProductsEqualName { get; set; }
        /// <summary>
        /// Output read by the caller after DialogResult is true: either the resolver window's
        /// choice or ApplyCurrent.
        /// </summary>
        public TnvedResolverResult TnvedResolverResult { get; set; }

        /// <summary>
        /// Maps the active tab's focus to an item. The search and exemptions tabs resolve by exact
        /// code in tnved10, so a shorter group code there gives null. The tree tab needs exactly
        /// one selected row, and an unknown tab gives null.
        /// </summary>
        public TnvedTree SelectedTnved
        {
            get
            {
                if (tabs.SelectedItem == tabTnvedInfo)
                {
                    TnvedInfoRow tnvedInfoRow = this.gridTnvedInfoResult.View.FocusedRow as TnvedInfoRow;
                    if (tnvedInfoRow == null)
                    {
                        return null;
                    }

                    return tnved10.FirstOrDefault(a => a.Code == tnvedInfoRow.Code);
                }
                if (tabs.SelectedItem == tabTnvedTree)
                {
                    if (treeView.SelectedRows == null || treeView.SelectedRows.Count != 1)
                    {
                        return null;
                    }

                    return treeView.SelectedRows[0] as TnvedTree;
                }
                if (tabs.SelectedItem == tabTnved10)
                {
                    return this.gridTnved10.GetFocusedRow() as TnvedTree;
                }
                if (tabs.SelectedItem == tabProductInfo)
                {
                    // The length test uses the trimmed code but the lookup uses the raw value, so
                    // a code with surrounding spaces passes the test yet matches no item.
                    if (vProductInfo.Data.Tnved != null && vProductInfo.Data.Tnved.Trim().Length == 10)
                    {
                        return tnved10.FirstOrDefault(a => a.Code == vProductInfo.Data.Tnved);
                    }
                    return null;
                }
                if (tabs.SelectedItem == tabVtoExemptionList)
                {
                    return GetVtoExemptionsResultSelectedRow();
                }

                return null;
            }
        }

        public string SelectedTnvedCode
        {
            get
            {
                TnvedTree item = SelectedTnved;
                // An empty string, never null, when nothing usable is selected, so callers can
                // test Length directly.
                return item != null ? item.Code : String.Empty;
            }
            // Switches to the tree tab and drops trailing characters until some node's code starts
            // with what is left. Example: "8471309999" with no matching node is shortened step by
            // step, say to "847130". The first node in depth-first order whose code begins with
            // that is focused, and because the remaining prefix is shorter than ten, its whole
            // subtree is expanded.
            set 
            {
                if (value != null)
                {
                    string code = value.Trim();
                    if (code.Length > 0)
                    {
                        isCodeExists = true;

                        tabs.SelectedItem = tabTnvedTree;

                        TreeListNode finded = null;

                        // The loop ends when a node is found or the code is one character long, so
                        // finded can stay null. NavigateToNode ignores null, so nothing moves in
                        // that case.
                        while (finded == null)
                        {
                            finded = FindByCode(treeView.Nodes, code);

                            if (finded != null || code.Length <= 1)
                            {
                                break;
                            }

                            code = code.Remove(code.Length - 1);
                        }

                        // Uses the possibly shortened code: an exact ten-character match is only
                        // focused, while a partial match also has its children expanded.
                        bool isExpand = code != null && code.Trim().Length < 10;

                        NavigateToNode(finded, isExpand);
                    }
                }
            }
        }

        public void SetSearchText(string searchText)
        {
            // Cut to at most 100 characters by words, the same limit RefreshLengthName counts down
            // from. Setting Text raises EditValueChanged, which clears any shown results.
            searchText = StringHelper.ShortStringByWords(searchText, 100);
            eSearchText.Text = searchText;
        }

        public void SetVtoTnvedSearchText(string searchText)
        {
            eVtoTnvedSearchText.Text = searchText;
        }

        /// <summary>
        /// Prefix match only: unlike the SelectedTnvedCode setter, the code is not shortened when
        /// nothing matches, and children are not expanded.
        /// </summary>
        public void NavigateToCode(string code)
        {
            var nodeFinded = FindByCode(treeView.Nodes, code);

            NavigateToNode(nodeFinded);
        }

        /// <summary>
        /// Double-clicking a ten-character code confirms the dialog like OK. Any other single
        /// selected node is expanded instead, and multiple selections are ignored.
        /// </summary>
        private void TreeListControl_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            TreeListNode[] selectedNodes = treeView.GetSelectedNodes();
            if (selectedNodes != null && selectedNodes.Count() == 1)
            {
                TreeListNode selectedTreeListNode = selectedNodes[0];
                if (selectedTreeListNode.Content is TnvedTree && ((TnvedTree)selectedTreeListNode.Content).Code != null && ((TnvedTree)selectedTreeListNode.Content).Code.Trim().Length == 10)
                {
                    bOK_Click(null, null);
                }
                else
                {
                    selectedTreeListNode.IsExpanded = true;
                }
            }
        }

        /// <summary>
        /// Resolves the focused exemptions row by exact code in tnved10. It gives null when no row
        /// is focused or when the code is not in that collection.
        /// </summary>
        private TnvedTree GetVtoExemptionsResultSelectedRow()
        {
            var vtoRow = this.gridVtoExemptionsCodesResult.View.FocusedRow as VtoExemptionsRow;
            if (vtoRow == null)
            {
                return null;
            }

            return tnved10.FirstOrDefault(a => a.Code == vtoRow.Code);
        }

        /// <summary>
        /// Ten-character codes are looked up in tnved10 and codes of one to nine characters in
        /// tnvedTree. A null or empty code, or no focused row, gives null.
        /// </summary>
        private TnvedTree GetTnvedInfoResultSelectedRow()
        {
            TnvedInfoRow tnvedInfoRow = this.gridTnvedInfoResult.View.FocusedRow as TnvedInfoRow;

            TnvedTree item = null;
            if (tnvedInfoRow != null && tnvedInfoRow.Code != null && tnvedInfoRow.Code.Length == 10)
            {
                item = tnved10.FirstOrDefault(a => a.Code == tnvedInfoRow.Code);
            }
            else if (tnvedInfoRow != null && tnvedInfoRow.Code != null && tnvedInfoRow.Code.Length < 10 && tnvedInfoRow.Code.Length > 0)
            {
                item = tnvedTree.FirstOrDefault(a => a.Code == tnvedInfoRow.Code);
            }

            return item;
        }

        /// <summary>
        /// Checks run in order. On the search tab, a group row shown in tree form is expanded and
        /// the dialog stays open. On the exemptions tab, a button click with nothing selected does
        /// nothing, while double-clicks pass a null sender and reach the warning. The button panel
        /// must be visible. The selection must be ten characters long. The resolver is asked when
        /// several products share a name.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            if (tabs.SelectedItem == tabTnvedInfo)
            {
                TnvedInfoRow tnvedInfoRow = (TnvedInfoRow)this.gridTnvedInfoResult.View.FocusedRow;
                // Only a TreeListView has expandable nodes; in table form a short code falls
                // through to the length warning further down.
                if (tnvedInfoRow != null && tnvedInfoRow.Code != null && tnvedInfoRow.Code.Trim().Length != 10 && gridTnvedInfoResult.View is TreeListView)
                {
                    foreach (TreeListNode treeListNode in ((TreeListView)gridTnvedInfoResult.View).GetSelectedNodes())
                    {
                        treeListNode.IsExpanded = true;
                    }
                    
                    return;
                }
            }

            if (tabs.SelectedItem == tabVtoExemptionList)
            {
                if (sender is Button && SelectedTnved == null)
                {
                    return;
                }
            }

            // When the button panel is collapsed, the window is used without confirmation, so
            // double-clicks and Enter must not close it.
            if (gridButtons.Visibility == Visibility.Collapsed)
            {
                return;
            }

            TnvedTree item = SelectedTnved;
            if ((item == null) || (item.Code.Trim().Length != 10))
            {
                DXMessageBox.Show(this, "Выберите 10-й код ТН ВЭД!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The resolver dialog opens only for more than one product. Cancelling it leaves this
            // window open and keeps the previous TnvedResolverResult.
            if (ProductsEqualName != null && ProductsEqualName.Count > 1)
            {
                var win = new TnvedResolverWindow(ProductsEqualName.Count) { Owner = this };
                bool? winResult = win.ShowDialog();

                if (winResult != true)
                {
                    return;
                }

                TnvedResolverResult = win.TnvedResolverResult;
            }
            else
            {
                TnvedResolverResult = TnvedResolverResult.ApplyCurrent;
            }

            // With the window shown via ShowDialog, setting DialogResult closes it and returns
            // true to the caller.
            DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bFindCode_Click_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Treats the whole input as one case-insensitive regular expression over TreeName. Blank
        /// input gives an empty list. An invalid pattern throws ArgumentException, which
        /// FindTreeText turns into an empty result.
        /// </summary>
        private List<TnvedTree> FindByNameFullExp(ObservableCollection<TnvedTree> source, string name)
        {
            List<TnvedTree> result = new List<TnvedTree>();
            if (name != null && name.Trim().Length > 0)
            {
                for (int i = 0, length = source.Count; i < length; ++i)
                {
                    if (Regex.IsMatch(source[i].TreeName, name, RegexOptions.IgnoreCase))
                    {
                        result.Add(source[i]);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Splits on single spaces and keeps an item when any word matches as a case-insensitive
        /// pattern. The break after Add means each item is added at most once, however many words
        /// match.
        /// </summary>
        private List<TnvedTree> FindByNameWordsAny(ObservableCollection<TnvedTree> source, string name)
        {
            List<TnvedTree> result = new List<TnvedTree>();
            if (name != null && name.Trim().Length > 0 && !string.IsNullOrEmpty(name))
            {
                int sourceCount = source.Count;
                var words = name.Split(' ');
                if (words.Length > 0)
                {
                    for (int i = 0; i < sourceCount; ++i)
                    {
                        foreach (string word in words)
                        {
                            if (Regex.IsMatch(source[i].TreeName, word, RegexOptions.IgnoreCase))
                            {
                                result.Add(source[i]);
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps an item only when every word matches. The first failing word stops the check for
        /// that item, and with a single word the result equals FindByNameWordsAny.
        /// </summary>
        private List<TnvedTree> FindByNameWordsAll(ObservableCollection<TnvedTree> source, string name)
        {
            List<TnvedTree> result = new List<TnvedTree>();
            if (name != null && name.Trim().Length > 0 && !string.IsNullOrEmpty(name))
            {
                int sourceCount = source.Count;
                var words = name.Split(' ');
                if (words.Length > 0)
                {
                    for (int i = 0; i < sourceCount; ++i)
                    {
                        bool allFinded = true;
                        foreach (string word in words)
                        {
                            if (!Regex.IsMatch(source[i].TreeName, word, RegexOptions.IgnoreCase))
                            {
                                allFinded = false;
                                break;
                            }
                        }

                        if (allFinded)
                        {
                            result.Add(source[i]);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Depth-first search in which a node is checked before its children. It returns the first
        /// node whose trimmed code starts with the trimmed query. An empty query matches the very
        /// first node, because every code, even an empty one, starts with an empty string.
        /// </summary>
        private TreeListNode FindByCode(TreeListNodeCollection nodes, string code)
        {
            if (code == null)
            {
                return null;
            }

            code = code.Trim();

            foreach (TreeListNode node in nodes)
            {
                TnvedTree tree = node.Content as TnvedTree;
                // Nodes without TnvedTree content or without a code count as an empty code, which
                // only an empty query can match, but their children are still searched.
                string curCode = tree != null && tree.Code != null ? tree.Code.Trim() : "";

                if (curCode.Length >= code.Length)
                {
                    if (string.Compare(curCode.Substring(0, code.Length), code, false) == 0)
                    {
                        return node;
                    }
                }

                TreeListNode finded = FindByCode(node.Nodes, code);
                if (finded != null)
                {
                    return finded;
                }
            }

            return null;
        }

        /// <summary>
        /// Same traversal as FindByCode, but it matches the content object through Equals instead
        /// of a code prefix. This is used to find a search hit's node in the tree.
        /// </summary>
        private TreeListNode FindByTnvedTree(TreeListNodeCollection nodes, TnvedTree tnved)
        {
            if (tnved == null)
            {
                return null;
            }

            foreach (TreeListNode node in nodes)
            {
                if (Equals(node.Content, tnved))
                {
                    return node;
                }

                TreeListNode finded = FindByTnvedTree(node.Nodes, tnved);
                if (finded != null)
                {
                    return finded;
                }
            }

            return null;
        }

        private void eTnved_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            // Navigates on every edit, so typing "8", "84", "847" moves focus to ever narrower
            // nodes as the user types.
            FindTreeCode();
        }

        private void FindTreeCode()
        {
            TreeListNode finded = FindByCode(treeView.Nodes, eTnved.Text);
            NavigateToNode(finded);
        }

        /// <summary>
        /// Ancestors are expanded first so the target row exists in the visible tree before it gets
        /// focus. A null node does nothing, and that is how searches without a match end.
        /// </summary>
        private void NavigateToNode(TreeListNode node, bool isExpandChilds = false)
        {
            if (node != null)
            {
                for (TreeListNode p = node.ParentNode; p != null; p = p.ParentNode)
                {
                    p.IsExpanded = true;
                }

                treeView.FocusedNode = node;

                if (isExpandChilds)
                {
                    ExpandChilds(node);
                }
            }
        }

        /// <summary>
        /// Recursively expands the whole subtree below the node, which can be many rows for a short
        /// code near the top.
        /// </summary>
        private void ExpandChilds(TreeListNode node)
        {
            if (node == null)
            {
                return;
            }

            node.IsExpanded = true;
            foreach (TreeListNode n in node.Nodes)
            {
                ExpandChilds(n);
            }
        }

        private void eName_EditValueChanged_1(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {

        }

        private void FindTreeText()
        {
            BeginWaitCursor();
            try
            {
                // Index 0 is a full regular expression, 1 any word, 2 all words. These are the
                // combo's positions.
                int index = comboSearchType.SelectedIndex;
                try
                {
                    switch (index)
                    {
                        case 0:
                            searchList = FindByNameFullExp(tnvedTree, eName.Text);
                            break;
                        case 1:
                            searchList = FindByNameWordsAny(tnvedTree, eName.Text);
                            break;
                        case 2:
                            searchList = FindByNameWordsAll(tnvedTree, eName.Text);
                            break;
                        default:
                            break;
                    }
                }
                catch (ArgumentException)
                {
                    // A malformed pattern in any search mode finds nothing.
                    searchList = new List<TnvedTree>();
                }

                // A non-empty result shows the counter and jumps to the first hit. An empty one
                // hides the counter text.
                if (searchList != null && searchList.Count > 0)
                {
                    textSearchResult.Visibility = Visibility.Visible;

                    // переходим на первый результат
                    SetCurrentSearchPosition(0);
                }
                else
                {
                    textSearchResult.Visibility = Visibility.Hidden;
                }

                runTotalSearchResult.Text = searchList.Count.ToString();
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Position must lie inside searchList, and the links are enabled to keep it there.
        /// Example: three hits at position 2 show "3", enable prior (2 != 0) and disable next (2
        /// &lt; 2 is false).
        /// </summary>
        private void SetCurrentSearchPosition(int position)
        {
            this.currentSearchPosition = position;
            runCuttentSearchPosition.Text = (position + 1).ToString();

            // A hit whose item is not in the tree's nodes gives null, and NavigateToNode then
            // leaves focus where it was.
            TreeListNode node = FindByTnvedTree(treeView.Nodes, searchList[position]);

            NavigateToNode(node);

            linkPrior.IsEnabled = position != 0;
            linkNext.IsEnabled = position < searchList.Count - 1;
        }

        private void linkNext_Click_1(object sender, RoutedEventArgs e)
        {
            SetCurrentSearchPosition(this.currentSearchPosition + 1);
        }

        private void linkPrior_Click_1(object sender, RoutedEventArgs e)
        {
            SetCurrentSearchPosition(this.currentSearchPosition - 1);
        }

        private void comboSearchType_SelectedIndexChanged_1(object sender, RoutedEventArgs e)
        {

        }

        private void bFindTreeName_Click_1(object sender, RoutedEventArgs e)
        {
            FindTreeText();
        }

        private void eName_KeyDown_1(object sender, KeyEventArgs e)
        {
            // Enter in the name box runs the same search as the find button.
            if (e.Key == Key.Return)
            {
                bFindTreeName_Click_1(null, null);
            }
        }

        private void comboSearchType_KeyDown_1(object sender, KeyEventArgs e)
        {
            // Enter while the search type combo has focus also runs the search.
            if (e.Key == Key.Return)
            {
                bFindTreeName_Click_1(null, null);
            }
        }

        private void eTnved_KeyDown_1(object sender, KeyEventArgs e)
        {
            // Enter re-runs code navigation even when the text has not changed since the last
            // edit.
            if (e.Key == Key.Return)
            {
                FindTreeCode();
            }
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted literal of the grid's filter
        /// criteria. Example: a'b becomes a''b. Null stays null and joins as empty text.
        /// </summary>
        private static string EscapeCriteria(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The code and name filters exclude each other. Unchecking bNameFilter runs its Unchecked
        /// handler, which clears FilterString, and then a prefix filter is set. Example: "8471"
        /// gives Code like '8471%'.
        /// </summary>
        private void bCodeFilter_Checked_1(object sender, RoutedEventArgs e)
        {
            BeginWaitCursor();
            try
            {
                // Set the filter criteria.
                if (bNameFilter.IsChecked == true)
                {
                    bNameFilter.IsChecked = false;
                }

                gridTnved10.FilterString = "Code like '" + EscapeCriteria(eTnvedFilter.Text) + "%'";
            }
            finally
            {
                EndWaitCursor();
            }
        }

        private void bCodeFilter_Unchecked_1(object sender, RoutedEventArgs e)
        {
            // Reset the filter criteria.
            gridTnved10.FilterString = "";
        }

        /// <summary>
        /// Mirror of the code filter: unchecking the code filter clears FilterString before
        /// Filter10 builds the name criteria.
        /// </summary>
        private void bNameFilter_Checked_1(object sender, RoutedEventArgs e)
        {
            BeginWaitCursor();
            try
            {
                // Set the filter criteria.
                if (bCodeFilter.IsChecked == true)
                {
                    bCodeFilter.IsChecked = false;
                }

                Filter10();
            }
            finally
            {
                EndWaitCursor();
            }
        }

        private void bNameFilter_Unchecked_1(object sender, RoutedEventArgs e)
        {
            // Reset the filter criteria.
            gridTnved10.FilterString = "";
        }

        /// <summary>
        /// Builds name criteria by mode. Mode 0 matches the whole text as a substring; mode 1 joins
        /// one Like per word with Or; mode 2 joins them with And. Example: "steel pipe" in mode 2
        /// gives [Name] Like '%steel%' And [Name] Like '%pipe%'. Filtering is off while the string
        /// is built and turned on at the end.
        /// </summary>
        private void Filter10()
        {
            BeginWaitCursor();
            try
            {
                if (String.IsNullOrEmpty(eNameFilter.Text))
                {
                    gridTnved10.IsFilterEnabled = false;
                }

                gridTnved10.IsFilterEnabled = false;

                if (comboFilterType.SelectedIndex == 0)
                {
                    gridTnved10.FilterString = String.Format("[Name] Like '%{0}%'", EscapeCriteria(eNameFilter.Text));
                }

                if (comboFilterType.SelectedIndex == 1)
                {
                    // Splits on single spaces, so each space-separated word becomes its own Like
                    // clause.
                    var colArray = eNameFilter.Text.Split(' ');
                    gridTnved10.FilterString = "";
                    for (int i = 0; i < colArray.Count(); i++)
                    {
                        if (!String.IsNullOrEmpty(gridTnved10.FilterString))
                        {
                            gridTnved10.FilterString += " Or ";
                        }
                        gridTnved10.FilterString += String.Format("[Name] Like '%{0}%'", EscapeCriteria(colArray[i]));
                    }
                }

                if (comboFilterType.SelectedIndex == 2)
                {
                    var colArray = eNameFilter.Text.Split(' ');
                    gridTnved10.FilterString = "";
                    for (int i = 0; i < colArray.Count(); i++)
                    {
                        if (!String.IsNullOrEmpty(gridTnved10.FilterString))
                        {
                            gridTnved10.FilterString += " And ";
                        }
                        gridTnved10.FilterString += String.Format("[Name] Like '%{0}%'", EscapeCriteria(colArray[i]));
                    }
                }

                // Enable the filter.
                gridTnved10.IsFilterEnabled = true;
            }
            finally
            {
                EndWaitCursor();
            }
        }

        /// <summary>
        /// Focuses, without filtering, the first row of tnved10 whose code starts with the typed
        /// text. It searches tnved10 even when the grid shows tnved10All. Empty text focuses the
        /// first row that has a code.
        /// </summary>
        private void eTnvedFilter_EditValueChanged_1(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            viewTnved10.FocusedRow = tnved10.FirstOrDefault(t => t.Code != null 
                && t.Code.Length >= eTnvedFilter.Text.Length 
                && t.Code.Substring(0, eTnvedFilter.Text.Length) == eTnvedFilter.Text);
        }

        private void eTnvedFilter_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Toggling off and then on makes the Checked handler run even if the button was
                // already checked, so the filter is rebuilt with the current text.
                bCodeFilter.IsChecked = false;
                bCodeFilter.IsChecked = true;
            }
        }

        private void eNameFilter_KeyDown_1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Same toggle trick for the name filter, so Enter always re-applies Filter10.
                bNameFilter.IsChecked = false;
                bNameFilter.IsChecked = true;
            }
        }

        private void gridTnved10_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking the flat list confirms the focused code through the OK logic.
            bOK_Click(null, null);
        }

        /// <summary>
        /// Always executable and never raises CanExecuteChanged. Execute expects the parameter to
        /// be a Delegate, such as the Action built for an exemption group chip, and queues it at
        /// ApplicationIdle so the search starts after the click finishes. Any other parameter type
        /// fails the cast.
        /// </summary>
        public class SelectGroupCommand : ICommand
        {
            event EventHandler ICommand.CanExecuteChanged
            {
                add { }
                remove { }
            }

            bool ICommand.CanExecute(object parameter)
            {
                return true;
            }

            void ICommand.Execute(object parameter)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Delegate)parameter);
            }
        }

        /// <summary>
        /// Section data plus ready-made chip elements for display. Each instance has its own
        /// command object, created with it.
        /// </summary>
        public class VtoSectionVisual : VtoSection
        {

            public List<Border> GroupItemVisual { get; set; }
            public SelectGroupCommand Command { get { return command; } }
        	
        	
        	readonly SelectGroupCommand command = new SelectGroupCommand();


        }

        private void BeginWaitCursor()
        {
            // Only this window's cursor changes. Each Begin has a matching End in a finally block
            // or in the dispatcher callbacks of the background paths.
            this.Cursor = Cursors.Wait;
        }

        private void EndWaitCursor()
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Carries the focused code from the tab being left (e.OldSelectedItem) into the tab being
        /// shown. The null checks on controls guard against the event firing while the XAML is
        /// still loading and later named fields are not yet assigned.
        /// </summary>
        private void tabs_SelectionChanged_1(object sender, TabControlSelectionChangedEventArgs e)
        {
            var searchTextTemp = eSearchText == null || eSearchText.Text == null ? "" : eSearchText.Text.Trim();
            // A purely numeric query is a code, not a text. In that case the automatic search
            // below is skipped, since SearchTnvedInfo would navigate to the tree instead.
            bool isDigits = searchTextTemp.Length > 0 && searchTextTemp.All(x => char.IsDigit(x));

            if (tabs != null && tabs.SelectedItem != null)
            {
                spLinks.Visibility = tabs.SelectedItem == tabTnvedInfo ? Visibility.Visible : Visibility.Collapsed;
            }


            if (tabs.SelectedItem == tabTnvedInfo)
            {
                if (eSearchText != null)
                {
                    // Focus is queued at ApplicationIdle so it happens after the new tab's content
                    // is shown; setting it at once could be lost during the switch.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                        new Action(() =>
                        {
                            eSearchText.Focus();
                        }));
                }

                // Searches automatically only once the window is loaded, when no results are bound
                // (any edit unbinds them), when the previous tab was the tree, the flat list or
                // product info, and when the text is not a code.
                if (this.IsLoaded
                 && gridTnvedInfoResult != null && gridTnvedInfoResult.ItemsSource == null
                 && (e.OldSelectedItem == tabTnvedTree || e.OldSelectedItem == tabTnved10 || e.OldSelectedItem == tabProductInfo)
                 && !isDigits)
                {
                   SearchTnvedInfo();
                }
            }
            else if (tabs.SelectedItem == tabTnvedTree)
            {
                if (treeView != null && e.OldSelectedItem == tabTnved10)
                {
                    treeView.FocusedRow = gridTnved10.GetFocusedRow();
                }
                else if (treeView != null && e.OldSelectedItem == tabTnvedInfo)
                {
                    TnvedInfoRow tnvedInfoRow = gridTnvedInfoResult.GetFocusedRow() as TnvedInfoRow;
                    if (tnvedInfoRow != null && tnvedInfoRow.Code != null && tnvedInfoRow.Code.Length == 10)
                    {
                        // Search rows with a full code resolve in tnved10; shorter group codes
                        // fall to the tnvedTree lookup below.
                        treeView.FocusedRow = tnved10.FirstOrDefault(a => a.Code == tnvedInfoRow.Code);
                    }
                    else if (tnvedInfoRow != null && tnvedInfoRow.Code != null && tnvedInfoRow.Code.Length < 10 && tnvedInfoRow.Code.Length > 0)
                    {
                        treeView.FocusedRow = tnvedTree.FirstOrDefault(a => a.Code == tnvedInfoRow.Code);
                    }
                }
                else if (treeView != null && e.OldSelectedItem == tabProductInfo)
                {
                    if (vProductInfo.Data.Tnved != null && vProductInfo.Data.Tnved.Trim().Length == 10)
                    {
                        treeView.FocusedRow = tnved10.FirstOrDefault(a => a.Code == vProductInfo.Data.Tnved);
                    }
                }
                else if (treeView != null && e.OldSelectedItem == tabVtoExemptionList)
                {
                    treeView.FocusedRow = GetVtoExemptionsResultSelectedRow();
                }
            }
            else if (tabs.SelectedItem == tabTnved10)
            {
                if (viewTnved10 != null && e.OldSelectedItem == tabTnvedTree)
                {
                    var tvi = treeView.FocusedRow as TnvedTree;
                    if (tvi != null && tvi.Code != null && tvi.Code.Length == 10)
                    {
                        viewTnved10.FocusedRow = tvi;
                    }
                    else if (tvi != null && tvi.Code != null && tvi.Code.Length > 0 && tvi.Code.Length < 10)
                    {
                        // A group code focuses the first ten-digit code starting with it. Example:
                        // "8471" focuses the first code in tnved10 that begins with "8471".
                        viewTnved10.FocusedRow = tnved10.FirstOrDefault(a => a.Code.StartsWith(tvi.Code));
                    }
                }
                else if (viewTnved10 != null && e.OldSelectedItem == tabTnvedInfo)
                {
                    TnvedInfoRow tnvedInfoRow = gridTnvedInfoResult.GetFocusedRow() as TnvedInfoRow;
                    if (tnvedInfoRow != null && tnvedInfoRow.Code != null && tnvedInfoRow.Code.Length == 10)
                    {
                        viewTnved10.FocusedRow = tnved10.FirstOrDefault(a => a.Code == tnvedInfoRow.Code);
                    }
                    else if (tnvedInfoRow != null && tnvedInfoRow.Code != null && tnvedInfoRow.Code.Length < 10 && tnvedInfoRow.Code.Length > 0)
                    {
                        viewTnved10.FocusedRow = tnved10.FirstOrDefault(a => a.Code.StartsWith(tnvedInfoRow.Code));
                    }
                }
                else if (viewTnved10 != null && e.OldSelectedItem == tabProductInfo)
                {
                    if (vProductInfo.Data.Tnved != null && vProductInfo.Data.Tnved.Trim().Length == 10)
                    {
                        viewTnved10.FocusedRow = tnved10.FirstOrDefault(a => a.Code == vProductInfo.Data.Tnved);
                    }
                }
            }
            else if (tabs.SelectedItem == tabProductInfo)
            {
                // Date, direction and country are refreshed on every entry. The code then comes
                // from the caller's pending values (used once, after which the flag is cleared) or
                // else from the previous tab. Coming from exemptions also takes the exemption
                // date.
                if (vProductInfo != null)
                {
                    vProductInfo.Data.IsTnvedTree = true;
                    vProductInfo.Data.Date = this.Date;
                    vProductInfo.Data.Direction = Direction;
                    vProductInfo.Data.Country = Country;

                    if (IsShowProductInfo)
                    {
                        IsShowProductInfo = false;
                        vProductInfo.Data.Tnved = TnvedForProductInfo;
                        vProductInfo.Data.ProductName = ProductNameForProductInfo;
                    }
                    else if (e.OldSelectedItem == tabTnvedInfo)
                    {
                        TnvedInfoRow tnvedInfoRow = gridTnvedInfoResult.GetFocusedRow() as TnvedInfoRow;
                        if (tnvedInfoRow != null && tnvedInfoRow.Code != null && tnvedInfoRow.Code.Length > 0)
                        {
                            vProductInfo.Data.Tnved = tnvedInfoRow.Code;
                        }
                    }
                    else if (e.OldSelectedItem == tabTnvedTree)
                    {
                        TnvedTree tnvedTreeRow = treeView.FocusedRow as TnvedTree;
                        if (tnvedTreeRow != null)
                        {
                            vProductInfo.Data.Tnved = tnvedTreeRow.Code;
                        }
                    }
                    else if (e.OldSelectedItem == tabTnved10)
                    {
                        TnvedTree tnvedRow = gridTnved10.GetFocusedRow() as TnvedTree;
                        if (tnvedRow != null)
                        {
                            vProductInfo.Data.Tnved = tnvedRow.Code;
                        }
                    }
                    else if (e.OldSelectedItem == tabVtoExemptionList)
                    {
                        TnvedTree vtoRow = GetVtoExemptionsResultSelectedRow();

                        if (vtoRow != null)
                        {
                            vProductInfo.Data.Tnved = vtoRow.Code;
                        }

                        vProductInfo.Data.Date = eDateVto.DateTime;
                    }
                    
                    vProductInfo.ShowProductInfo(false);
                }
            }
            else if (tabs.SelectedItem == tabVtoExemptionList)
            {
                if (eVtoTnvedSearchText != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                        new Action(() =>
                        {
                            eVtoTnvedSearchText.Focus();
                        }));
                }

                // Each time the tab is entered, the picker is set back to Date, replacing any date
                // the user picked earlier.
                if (eDateVto != null && this.eDateVto.DateTime != this.Date)
                {
                    this.eDateVto.DateTime = this.Date;
                }

                // Only when no exemption results are bound. A code taken from the previous tab
                // becomes the search text and page 1 is requested right away; otherwise the
                // section list is shown.
                if (gridVtoExemptionsCodesResult != null && gridVtoExemptionsCodesResult.ItemsSource == null)
                {
                    string newText = string.Empty;
                    
                    if (e.OldSelectedItem == tabTnvedInfo)
                    {
                        TnvedInfoRow tnvedInfoRow = gridTnvedInfoResult.GetFocusedRow() as TnvedInfoRow;
                        if (tnvedInfoRow != null && tnvedInfoRow.Code != null && tnvedInfoRow.Code.Length > 0)
                        {
                            newText = tnvedInfoRow.Code;
                        }
                    }
                    else if (e.OldSelectedItem == tabTnvedTree)
                    {
                        TnvedTree tnvedTreeRow = treeView.FocusedRow as TnvedTree;
                        if (tnvedTreeRow != null)
                        {
                            newText = tnvedTreeRow.Code;
                        }
                    }
                    else if (e.OldSelectedItem == tabTnved10)
                    {
                        TnvedTree tnvedRow = gridTnved10.GetFocusedRow() as TnvedTree;
                        if (tnvedRow != null)
                        {
                            newText = tnvedRow.Code;
                        }
                    }

                    if (!String.IsNullOrEmpty(newText))
                    {
                        this.eVtoTnvedSearchText.Text = newText;
                        SearchVto(1);
                        return;
                    }
                }

                GetSectionsVto();
            }
        }

        /// <summary>
        /// If sections were loaded earlier, they are only shown again, with the first one focused.
        /// Otherwise they are fetched on a background task and the chip elements are built on the
        /// UI thread.
        /// </summary>
        private void GetSectionsVto()
        {
            if (this.gridVtoExemptionsSections.ItemsSource != null)
            {
                this.gridVtoExemptionsSections.Visibility = Visibility.Visible;
                this.gridVtoExemptionsSections.View.FocusedRowHandle = 0;
                this.eVtoTnvedSearchText.Focus();
                return;
            }
            

            BeginWaitCursor();
            CollapseVtoExemptions();

            this.gridTnvedInfoSearchingVto.Visibility = Visibility.Visible;

            // The request runs off the UI thread. All Border, TextBlock and Binding objects are
            // created inside the dispatcher callback because WPF elements must be created on the
            // UI thread.
            var t = new Task(() =>
            {
                try
                {
                    this.vtoExemptionsContext = new VtoExemptionsContext();
                    this.vtoExemptionsContext.GetSections();

                    var list = this.vtoExemptionsContext.VtoSections;

                    var listVisuals = new List<VtoSectionVisual>();

                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                        new Action(() =>
                        {
                            CollapseVtoExemptions();

                            foreach (var sectionItem in list)
                            {
                                var sectionVisual = new VtoSectionVisual()
                                {
                                    Name = sectionItem.Name,
                                    TotalCodes = sectionItem.TotalCodes,
                                    Groups = sectionItem.Groups,
                                    GroupItemVisual = new List<Border>()
                                };

                                foreach(var itemGroup in sectionItem.Groups)	
                                {
                                    // One chip per group, showing the group code, with its hint as
                                    // a wrapped tooltip.
                                    var brdItemGroup = new Border()
                                    {
                                        Name = "borderItem_" + itemGroup.Code,
                                        CornerRadius = new CornerRadius(3),
                                        Margin = new Thickness(0, 5, 5, 0),
                                        ToolTip = new ToolTip()
                                        {
                                            Content = new TextBlock()
                                            {
                                                MaxWidth = 300,
                                                TextWrapping = TextWrapping.Wrap,
                                                Text = itemGroup.Hint
                                            }
                                        },
                                        Style = (Style)this.tabVtoExemptionList.FindResource("borderItemExemptionStyle"),
                                        Child = new TextBlock()
                                        {
                                            Text = itemGroup.Code,
                                            Foreground = Brushes.White,
                                            FontSize = 14,
                                            Margin = new Thickness(8, 1, 8, 3)
                                        }
                                    };

                                    // Keep Duration time set
                                    ToolTipService.SetShowDuration(brdItemGroup, 30000);

                                    // A left click runs the section's command with an Action that
                                    // puts the group code into the search box and requests page 1.
                                    brdItemGroup.InputBindings.Add(
                                        new MouseBinding()
                                        {
                                            MouseAction = MouseAction.LeftClick,
                                            Command = sectionVisual.Command,
                                            CommandParameter = new Action(() =>
                                            {
                                                // Переходим к поиску этой группы
                                                this.eVtoTnvedSearchText.Text = itemGroup.Code;
                                                this.SearchVto(1);
                                            })
                                        });

                                    sectionVisual.GroupItemVisual.Add(brdItemGroup);
                                }

                                var textCountCodes = new Border();
                                var txtcountCodes = new TextBlock()
                                {
                                    Foreground = Brushes.Black,
                                    FontSize = 14,
                                    Margin = new Thickness(0, 5, 5, 0),
                                    TextWrapping = System.Windows.TextWrapping.Wrap
                                };

                                // The count text is bound to the section object, not copied, and
                                // is formatted through StringFormat.
                                var binding4 = new Binding
                                {
                                    Source = sectionItem,
                                    Path = new PropertyPath("TotalCodes"),
                                    StringFormat = "Кодов - {0}",
                                    
                                };
                                txtcountCodes.SetBinding(TextBlock.TextProperty, binding4);

                                textCountCodes.Child = txtcountCodes;
                                sectionVisual.GroupItemVisual.Add(textCountCodes);

                                listVisuals.Add(sectionVisual);
                            }

                            this.gridVtoExemptionsSections.Visibility = Visibility.Visible;

                            this.gridVtoExemptionsSections.ItemsSource = listVisuals;
                            // The first section gets focus, and the search box gets keyboard focus
                            // so typing can start at once.
                            this.gridVtoExemptionsSections.View.FocusedRow = listVisuals.FirstOrDefault();
                            this.eVtoTnvedSearchText.Focus();
                            EndWaitCursor();
                        }));
                }
                catch (Exception ex)
                {
                    // On failure the sections source is cleared, so the ItemsSource check at the
                    // top lets the next visit try the fetch again.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                        new Action(() =>
                        {
                            CollapseVtoExemptions();
                            this.gridVtoExemptionsSections.ItemsSource = null;
                            this.txtTnvedInfoErrorVto.Text = ExceptionHelper.GetFullExceptionMessage(ex);
                            gridTnvedInfoErrorVto.Visibility = Visibility.Visible;
                            this.eVtoTnvedSearchText.Focus();
                            EndWaitCursor();
                        }));
                }
            });

            t.Start();
        }

        private void bSearchVto_Click(object sender, EventArgs e)
        {
            SearchVto(1);
        }

        /// <summary>
        /// A blank date picker (DateTime.MinValue) falls back to Date. Text, date and page form the
        /// cache key: a hit shows the stored results without a request, and a miss runs the search
        /// on a background task.
        /// </summary>
        private void SearchVto(int page)
        {
            string searchText = this.eVtoTnvedSearchText.Text == null ? "" : this.eVtoTnvedSearchText.Text.Trim();

            DateTime selectedDate = this.eDateVto.DateTime;

            if (selectedDate == DateTime.MinValue)
            {
                selectedDate = this.Date;
            }
            // Если данные уже есть, то не запускаем в поток, а сразу же выводим
            

            CollapseVtoExemptions();

            // A hit needs a non-empty ResultList, so a search that found nothing is always sent
            // again.
            if (lastTextSearchVto == searchText && lastDateSearchVto == selectedDate && lastPage == page
                && this.vtoExemptionsContext != null && this.vtoExemptionsContext.ResultList.Count > 0)
            {
                this.txtTnvedInfoCountCodesVto.Visibility = Visibility.Visible;
                this.txtTnvedInfoCountCodesVto.Text = string.Format("Найдено кодов из Перечня Изъятий: {0}", this.vtoExemptionsContext.TotalCount);

                this.bBacktoSections.Visibility = Visibility.Visible;
                this.vPagingVto.Visibility = Visibility.Visible;

                this.gridVtoExemptionsCodesResult.Visibility = Visibility.Visible;

                this.gridVtoExemptionsCodesResult.ItemsSource = this.vtoExemptionsContext.ResultList;
                this.gridVtoExemptionsCodesResult.View.FocusedRowHandle = 0;
                this.gridVtoExemptionsCodesResult.Focus();
                return;
            }

            BeginWaitCursor();
            this.gridTnvedInfoSearchingVto.Visibility = Visibility.Visible;

            var t = new Task(() =>
            {
                List<VtoExemptionsRow> list = null;
                try
                {
                    this.vtoExemptionsContext = new VtoExemptionsContext();
                    this.vtoExemptionsContext.Search(searchText, selectedDate, page);
                    list = this.vtoExemptionsContext.ResultList;

                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                        new Action(() =>
                        {
                            if (list.Count == 0)
                            {
                                CollapseVtoExemptions();
                                this.gridVtoExemptionsCodesResult.ItemsSource = null;
                                this.gridTnvedInfoNotFoundVto.Visibility = Visibility.Visible;
                                this.bBacktoSections.Visibility = Visibility.Visible;
                                EndWaitCursor();
                            }
                            else
                            {
                                CollapseVtoExemptions();
                                this.bBacktoSections.Visibility = Visibility.Visible;

                                this.txtTnvedInfoCountCodesVto.Visibility = Visibility.Visible;
                                this.txtTnvedInfoCountCodesVto.Text = string.Format("Найдено кодов из Перечня Изъятий: {0}", this.vtoExemptionsContext.TotalCount);

                                this.vPagingVto.Visibility = Visibility.Visible;
                                // A new pager model is built from the context's portionCounter and
                                // TotalCount, marked with the page just loaded.
                                this.vPagingVto.DataContext = new VPagingViewModel(this.vtoExemptionsContext.portionCounter,
                                    this.vtoExemptionsContext.TotalCount, page);

                                this.gridVtoExemptionsCodesResult.Visibility = Visibility.Visible;
                                this.gridVtoExemptionsCodesResult.ItemsSource = list;

                                // The else branch guarantees at least one row, so list[0] exists.
                                this.gridVtoExemptionsCodesResult.View.FocusedRow = list[0];


                                this.gridVtoExemptionsCodesResult.Focus();
                                EndWaitCursor();
                            }

                            // The cache key is updated after both empty and non-empty results, but
                            // not after an exception, so a failed request is retried.
                            lastTextSearchVto = searchText;
                            lastDateSearchVto = selectedDate;
                            lastPage = page;
                        }));
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                        new Action(() =>
                        {
                            CollapseVtoExemptions();
                            this.bBacktoSections.Visibility = Visibility.Visible;
                            this.gridVtoExemptionsCodesResult.ItemsSource = null;
                            txtTnvedInfoErrorVto.Text = ExceptionHelper.GetFullExceptionMessage(ex);
                            gridTnvedInfoErrorVto.Visibility = Visibility.Visible;
                            eVtoTnvedSearchText.Focus();
                            EndWaitCursor();
                        }));
                }
            });

            t.Start();
        }

        public bool IsShowProductInfo { get; set; }

        /// <summary>
        /// Rejects input whose first character is not a digit. Only the first character of each
        /// text composition is checked.
        /// </summary>
        private void eTnved_PreviewTextInput_1(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.Length > 0 && !Char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }

        
        private void gridTnved10_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
        }

        public bool IsShowTnvedTree { get; set; }

        /// <summary>
        /// Picks the first tab in priority order: product info when requested, the tree when
        /// requested, and otherwise the search tab if no code was passed and search is licensed or
        /// in demo. Failing all of these, the tree tab set in the constructor stays. For CC users
        /// with an exhausted trial, the license panel replaces the search panel.
        /// </summary>
        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeButton(this);

            if (IsShowProductInfo)
            {
                tabs.SelectedItem = tabProductInfo;
            }
            else
            {
                if (IsShowTnvedTree)
                {
                    tabs.SelectedItem = tabTnvedTree;
                }
                else
                {
                    bool isNeedShowTryDemoLabel = IsDemoTnvedInfo();
                    // The limit is checked only in demo mode; licensed users never reach it.
                    bool isLimitDemoTnvedInfo = isNeedShowTryDemoLabel && IsLimitDemoTnvedInfo();

                    if ((!isCodeExists)
                        && (LicContext.LicenseData.IsAllowCC || isNeedShowTryDemoLabel))
                    {
                        tabs.SelectedItem = tabTnvedInfo;

                        if ((LicContext.LicenseData.LicenseType == LicenseType.CC) && isLimitDemoTnvedInfo)
                        {
                            CollapseTnvedInfo();
                            gridTnvedInfoNotLicense.Visibility = Visibility.Visible;
                            txtLimitDemo.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(eSearchText.Text))
                            {
                                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                                    new Action(() =>
                                    {
                                        eSearchText.Focus();
                                    }));
                            }
                        }
                    }
                }
            }
        }

        private void chbShowOldCodes_Checked(object sender, RoutedEventArgs e)
        {
            // Only the source changes; the current FilterString stays and applies to the new rows.
            gridTnved10.ItemsSource = tnved10All;
        }

        private void chbShowOldCodes_Unchecked(object sender, RoutedEventArgs e)
        {
            gridTnved10.ItemsSource = tnved10;
        }

        private void eSearchText_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            RefreshLengthName();
        }

        /// <summary>
        /// Remaining characters are 100 minus the trimmed length, never below zero. Example: 120
        /// characters show 0. Every edit also hides old results, shows the hint and unbinds the
        /// grid, which in turn allows the automatic search on the next tab switch.
        /// </summary>
        private void RefreshLengthName()
        {
            string query = eSearchText.Text == null ? "" : eSearchText.Text.Trim();
            int remain = 100 - query.Length;
            if (remain < 0)
            {
                remain = 0;
            }

            txtLengthName.Text = remain.ToString();

            CollapseTnvedInfo();

            if (gridTnvedInfoHint.Visibility != Visibility.Visible)
            {
                gridTnvedInfoHint.Visibility = Visibility.Visible;
            }

            gridTnvedInfoResult.ItemsSource = null;
        }

        private void bSearchTnvedInfo_Click(object sender, EventArgs e)
        {
            SearchTnvedInfo();
        }

        private void eSearchText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchTnvedInfo();
            }
        }

        /// <summary>
        /// Flow: blank text stops; a repeat of the visible search stops; digits only navigate the
        /// tree; the demo gate may stop with the limit panel; otherwise the search panel shows
        /// while a background task queries and posts the results back.
        /// </summary>
        private void SearchTnvedInfo()
        {
            string searchText = this.eSearchText.Text == null ? "" : this.eSearchText.Text.Trim();
            if (searchText.Length == 0)
            {
                return;
            }

            // Compares the untrimmed editor text, so adding a trailing space counts as a new
            // query.
            if (lastTextSearch == eSearchText.Text && gridTnvedInfoSearchResult.IsVisible)
            {
                return;
            }

            if (searchText.All(x => char.IsDigit(x)))
            {
                // A numeric query is treated as a code: the setter switches to the tree tab and
                // navigates there, and no request is sent.
                SelectedTnvedCode = searchText;
                return;
            }

            // When the gate shows the panel but searching is still allowed, the request goes on,
            // and CollapseTnvedInfo below hides that panel again.
            if (IsNeedShowTryDemoTnvedInfo())
            {
                CollapseTnvedInfo();
                gridTnvedInfoNotLicense.Visibility = Visibility.Visible;

                if (!IsEnabledTryDemoTnvedInfo())
                {
                    txtTnvedDemoNotification.Visibility = Visibility.Hidden;
                    txtLimitDemo.Visibility = Visibility.Visible;
                    return;
                }
            }

            BeginWaitCursor();
            CollapseTnvedInfo();
            gridTnvedInfoSearching.Visibility = Visibility.Visible;

            var t = new Task(() =>
            {
                List<TnvedInfoRow> list = null;
                try
                {
                    // Сначала создаем контекст, делаем запросы, получаем результат
                    this.tnvedInfoContext = new TnvedInfoContext(this.tnvedTree, this.tnved10, this.Date, searchText);
                    this.tnvedInfoContext.Search();

                    // Count and keywords are read on the background thread, before the callback is
                    // queued, and captured for the UI update.
                    int totalCount = this.tnvedInfoContext.TotalCount;
                    List<KeyWordItem> keyWords = this.tnvedInfoContext.KeyWords;

                    list = this.tnvedInfoContext.ResultList;

                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                        new Action(() =>
                        {
                            if (list.Count == 0)
                            {
                                CollapseTnvedInfo();
                                gridTnvedInfoResult.ItemsSource = null;
                                gridTnvedInfoNotFound.Visibility = Visibility.Visible;
                                gridTnvedInfoHint.Visibility = Visibility.Visible;
                                eSearchText.Focus();
                                EndWaitCursor();
                            }
                            else
                            {
                                CollapseTnvedInfo();
                                gridTnvedInfoSearchResult.Visibility = Visibility.Visible;
                                // The view type is chosen before the source is bound, so rows with
                                // parents show as a tree from the first render.
                                SetViewTnvedInfoResult(list);
                                gridTnvedInfoResult.ItemsSource = list;
                                gridTnvedInfoResult.View.FocusedRow = list[0];

                                gridTnvedInfoResult.Focus();
                                SetKeyWords(keyWords);
                                txtTnvedInfoCountCodes.Text = string.Format("Найдено {0} возможных кодов.", totalCount);
                                gridTnvedInfoCount.Visibility = Visibility.Visible;
                                EndWaitCursor();

                                // The demo counter grows only on non-empty results; empty or
                                // failed searches cost nothing.
                                if (IsDemoTnvedInfo())
                                {
                                    IncDemoCounterTnvedInfo();
                                }
                            }

                            // Recorded for empty results as well, so pressing Enter again on a
                            // text that found nothing still sends a new request, because the
                            // result panel is not visible.
                            lastTextSearch = eSearchText.Text;

                        }));
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                        new Action(() =>
                        {
                            CollapseTnvedInfo();
                            this.gridTnvedInfoResult.ItemsSource = null;
                            txtTnvedInfoError.Text = ExceptionHelper.GetFullExceptionMessage(ex);
                            gridTnvedInfoError.Visibility = Visibility.Visible;
                            eSearchText.Focus();
                            EndWaitCursor();
                        }));
                }
            });

            t.Start();
        }

        /// <summary>
        /// FullyMatch maps to the first brush, Partial to the second, and every other value to the
        /// third.
        /// </summary>
        private SolidColorBrush GetBrushByQualityWord(KeyWordQualityEnum keyWordQuality)
        {
            if (keyWordQuality == KeyWordQualityEnum.FullyMatch)
            {
                return this.brushWordGreen;
            }

            if (keyWordQuality == KeyWordQualityEnum.Partial)
            {
                return this.brushWordYellow;
            }

            return this.brushWordRed;
        }

        /// <summary>
        /// Tooltip text that follows the same three-way split as the brush.
        /// </summary>
        private string GetHintByQualityWord(KeyWordQualityEnum keyWordQuality)
        {
            if (keyWordQuality == KeyWordQualityEnum.FullyMatch)
            {
                return "ключевое слово";
            }

            if (keyWordQuality == KeyWordQualityEnum.Partial)
            {
                return "не ключевое слово";
            }

            return "не найденнное слово";
        }

        /// <summary>
        /// Rebuilds the keyword chips from scratch, ordered by index and skipping blank values. The
        /// panel collapses when no chip remains.
        /// </summary>
        private void SetKeyWords(List<KeyWordItem> keyWords)
        {
            this.pnlKeyWords.Children.Clear();
            
            if (keyWords != null)
            {
                foreach (KeyWordItem keyWord in keyWords.OrderBy(a => a.index))
                {
                    if (keyWord.value != null && keyWord.value.Trim().Length > 0)
                    { 
                        // создаем визу
                        var brd = new Border()
                        {
                            CornerRadius = new CornerRadius(3),
                            Margin = new Thickness(0, 5, 5, 0),
                            Background = GetBrushByQualityWord(keyWord.wordQuality),
                        };

                        var txt = new TextBlock()
                        {
                            Text = keyWord.value,
                            Foreground = Brushes.White,
                            FontSize = 14,
                            Margin = new Thickness(8, 1, 8, 3),
                            ToolTip = GetHintByQualityWord(keyWord.wordQuality)
                        };

                        brd.Child = txt;

                        this.pnlKeyWords.Children.Add(brd);
                    }
                }
            }

            this.pnlKeyWords.Visibility = this.pnlKeyWords.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// If any row has a ParentKey, a TreeListView linking Key to ParentKey is used; otherwise a
        /// flat TableView. Sorting and filtering are off in both, so rows keep the order the
        /// service returned. A new view object is made on each call.
        /// </summary>
        private void SetViewTnvedInfoResult(List<TnvedInfoRow> list)
        {
            TnvedRowTemplateSelector templateSelectorRow = new TnvedRowTemplateSelector((DataTemplate)this.gridTnvedInfoResult.FindResource("templateRefTnvedInfoRow"));

            GridDataViewBase view = null;

            if (list.Any(a => a.ParentKey.HasValue))
            {
                // построить дерево
                view = new TreeListView()
                {
                    AutoWidth = true,
                    AllowSorting = false,
                    AllowFilterEditor = false,
                    AllowColumnFiltering = false,
                    KeyFieldName = "Key",
                    ParentFieldName = "ParentKey",
                    NavigationStyle = GridViewNavigationStyle.Row,
                    DataRowTemplateSelector = templateSelectorRow,
                };
            }
            else
            {
                // построить таблицу
                view = new TableView()
                {
                    ShowGroupPanel = false,
                    AutoWidth = true,
                    AllowSorting = false,
                    AllowFilterEditor = false,
                    AllowColumnFiltering = false, 
                    NavigationStyle = GridViewNavigationStyle.Row,
                    DataRowTemplateSelector = templateSelectorRow,
                };
            }

            gridTnvedInfoResult.View = view;
        }

        /// <summary>
        /// Each panel that is not Collapsed becomes Hidden, which keeps its layout space. Panels
        /// that are Collapsed stay Collapsed, so layout does not jump.
        /// </summary>
        private void CollapseTnvedInfo()
        {
            if (gridTnvedInfoNotFound.Visibility != Visibility.Collapsed)
            {
                gridTnvedInfoNotFound.Visibility = Visibility.Hidden;
            }

            if (gridTnvedInfoHint.Visibility != Visibility.Collapsed)
            {
                gridTnvedInfoHint.Visibility = Visibility.Hidden;
            }

            if (gridTnvedInfoError.Visibility != Visibility.Collapsed)
            {
                gridTnvedInfoError.Visibility = Visibility.Hidden;
            }

            if (gridTnvedInfoSearching.Visibility != Visibility.Collapsed)
            {
                gridTnvedInfoSearching.Visibility = Visibility.Hidden;
            }

            if (gridTnvedInfoSearchResult.Visibility != Visibility.Collapsed)
            {
                gridTnvedInfoSearchResult.Visibility = Visibility.Hidden;
            }

            if (gridTnvedInfoCount.Visibility != Visibility.Collapsed)
            {
                gridTnvedInfoCount.Visibility = Visibility.Hidden;
            }

            if (gridTnvedInfoNotLicense.Visibility != Visibility.Collapsed)
            {
                gridTnvedInfoNotLicense.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// With isBackToSections true, the results grid, back button and count text keep their
        /// visibility; DoubleAnimation_Completed hides these same three elements.
        /// </summary>
        private void CollapseVtoExemptions(bool isBackToSections = false)
        {
            if (gridTnvedInfoSearchingVto.Visibility != Visibility.Collapsed)
            {
                gridTnvedInfoSearchingVto.Visibility = Visibility.Hidden;
            }

            if (gridVtoExemptionsSections.Visibility != Visibility.Collapsed)
            {
                gridVtoExemptionsSections.Visibility = Visibility.Hidden;
            }

            if (gridTnvedInfoErrorVto.Visibility != Visibility.Collapsed)
            {
                gridTnvedInfoErrorVto.Visibility = Visibility.Hidden;
            }

            if (gridTnvedInfoNotFoundVto.Visibility != Visibility.Collapsed)
            {
                gridTnvedInfoNotFoundVto.Visibility = Visibility.Hidden;
            }

            if (vPagingVto.Visibility != Visibility.Collapsed)
            {
                vPagingVto.Visibility = Visibility.Hidden;
            }

            if (!isBackToSections)
            {
                if (this.gridVtoExemptionsCodesResult.Visibility != Visibility.Collapsed)
                {
                    this.gridVtoExemptionsCodesResult.Visibility = Visibility.Hidden;
                }

                if (bBacktoSections.Visibility != Visibility.Collapsed)
                {
                    bBacktoSections.Visibility = Visibility.Hidden;
                }

                if (txtTnvedInfoCountCodesVto.Visibility != Visibility.Collapsed)
                {
                    txtTnvedInfoCountCodesVto.Visibility = Visibility.Hidden;
                }
            }
        }

        private void gridTnvedInfoResult_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            bOK_Click(null, null);
        }

        /// <summary>
        /// Hides the clicked "next" element, shows the progress bar and pumps pending UI work with
        /// DoEvents so both are drawn before the background fetch starts. It does nothing when
        /// there is no context or no next portion.
        /// </summary>
        private void borderNextResult_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.tnvedInfoContext != null && tnvedInfoContext.IsExistsNext)
            {
                BeginWaitCursor();
                ((Border)sender).Visibility = Visibility.Hidden;

                if (this.progressNext != null)
                {
                    this.progressNext.Visibility = Visibility.Visible;
                }

                App.DoEvents();

                Task t = new Task(() =>
                {
                    try
                    {
                        // Далее даные с сервера
                        tnvedInfoContext.DoNextResult();


                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                            new Action(() =>
                            {
                                if (this.progressNext != null)
                                {
                                    this.progressNext.Visibility = Visibility.Hidden;
                                }

                                // If the new portion brings groups while the grid is still a flat
                                // table, the view is rebuilt as a tree. The index of the last
                                // visible row is taken first and scrolled to afterwards, so the
                                // user stays where the old list ended.
                                if (this.tnvedInfoContext.IsGroupExists && this.gridTnvedInfoResult.View is TableView)
                                {
                                    int index = gridTnvedInfoResult.GetRowHandleByVisibleIndex(this.gridTnvedInfoResult.VisibleRowCount - 1);

                                    SetViewTnvedInfoResult(tnvedInfoContext.ResultList);

                                    gridTnvedInfoResult.View.ScrollIntoView(index);
                                }

                                // Redraws the grid from its bound source once the new portion is
                                // loaded.
                                this.gridTnvedInfoResult.RefreshData();

                                EndWaitCursor();
                            }));
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                            new Action(() =>
                            {
                                CollapseTnvedInfo();
                                this.gridTnvedInfoResult.ItemsSource = null;
                                txtTnvedInfoError.Text = ExceptionHelper.GetFullExceptionMessage(ex);
                                gridTnvedInfoError.Visibility = Visibility.Visible;
                                eSearchText.Focus();
                                EndWaitCursor();
                            }));
                    }
                });

                t.Start();
            }
        }

        private void progressNext_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps a reference to the templated progress bar for the "next" handler. Each Loaded
            // replaces it.
            this.progressNext = (MetroProgressBar)sender;
        }

        private void linkShowAllName_Click(object sender, RoutedEventArgs e)
        {
            TnvedInfoRow tnvedInfoItem = (TnvedInfoRow)this.gridTnvedInfoResult.GetFocusedRow();
            if (tnvedInfoItem != null)
            {
                // ShowAll on the focused row switches between its full and short name.
                tnvedInfoItem.ShowAll = true;
            }
        }

        private void linkHideAllName_Click(object sender, RoutedEventArgs e)
        {
            TnvedInfoRow tnvedInfoItem = (TnvedInfoRow)this.gridTnvedInfoResult.GetFocusedRow();
            if (tnvedInfoItem != null)
            {
                tnvedInfoItem.ShowAll = false;
            }
        }

        private void linkTnvedInfo_Click(object sender, RoutedEventArgs e)
        {
            // Opens the address in the default browser through the shell.
            Process.Start(Urls.TnvedUrl);
        }

        /// <summary>
        /// An empty code opens the search tab when search is licensed or in demo, and the tree
        /// otherwise. A non-empty code is navigated to through SelectedTnvedCode, which also
        /// switches to the tree.
        /// </summary>
        private void vProductInfo_TnvedClick(object sender, EventArgs e)
        {
            bool isEmptyTnved = vProductInfo.Data.Tnved == null || vProductInfo.Data.Tnved.Trim().Length == 0;
            bool isDemoTnvedInfo = IsDemoTnvedInfo();

            if (isEmptyTnved && (LicContext.LicenseData.IsAllowCC || isDemoTnvedInfo))
            {
                tabs.SelectedItem = tabTnvedInfo;
                eSearchText.Focus();
            }
            else
            {
                if (isEmptyTnved)
                {
                    tabs.SelectedItem = tabTnvedTree;
                }
                else
                {
                    SelectedTnvedCode = vProductInfo.Data.Tnved;
                }
            }
        }

        private void linkSite_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://price.vendor.example/packets");
        }

        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so the MouseLeave handler must
            // reset it to null.
            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void codeDisplay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the tab switch is queued. The selection change handler then focuses the
            // matching tree row from the search or exemptions row.
            TnvedTree item = (tabs.SelectedItem == tabVtoExemptionList)
                ? GetVtoExemptionsResultSelectedRow()
                : GetTnvedInfoResultSelectedRow();

            if (item != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                    new Action(() =>
                    {
                        tabs.SelectedItem = tabTnvedTree;
                    }));
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TnvedTree item = (tabs.SelectedItem == tabVtoExemptionList) ? GetVtoExemptionsResultSelectedRow() : GetTnvedInfoResultSelectedRow();
            if (item == null)
            {
                return;
            }

            Uri targetUri;
            // The address is the base, "/ExpTree/", the first two code characters, the image's Tag
            // (or nothing), then the full code as a query value. Example: code "8471300000" with
            // Tag "x" gives base/ExpTree/84x?code=8471300000.
            if (Uri.TryCreate(string.Format("{0}/ExpTree/{1}{2}?code={3}", Urls.TnvedUrl, item.Code.Substring(0, 2), (sender as Image).Tag ?? "", item.Code), UriKind.Absolute, out targetUri))
            {
                Process.Start(targetUri.AbsoluteUri);
            }
            else
            {
                DXMessageBox.Show("Внимание!", "Неверный формат ссылки:\r\n" + targetUri.AbsoluteUri, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void linkClassificationResolutions_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.eurasiancommission.org/ru/act/tam_sotr/departament/KlassPoTNVED_TS/Pages/solutions.aspx");
        }

        private void linkPreliminaryResolutions_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://portal.eaeunion.org/sites/odata/_layouts/15/Portal.EEC.Registry.Ui/DirectoryForm.aspx?ViewId=01d0337c-71f3-455b-950d-d882bf9547d9&ListId=0e3ead06-5475-466a-a340-6f69c01b5687&ItemId=219");
        }

        private void iCopy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the search and exemptions tabs supply a code; on other tabs it stays empty and
            // nothing is copied.
            string code = "";

            if (tabs.SelectedItem == tabTnvedInfo)
            {
                TnvedInfoRow tnvedInfoRow = (TnvedInfoRow)this.gridTnvedInfoResult.GetFocusedRow();
                if (tnvedInfoRow != null)
                {
                    code = !string.IsNullOrEmpty(tnvedInfoRow.Code) ? tnvedInfoRow.Code : "";
                }
            }
            else if (tabs.SelectedItem == tabVtoExemptionList)
            {
                var row = (VtoExemptionsRow)this.gridVtoExemptionsCodesResult.GetFocusedRow();
                if (row != null)
                {
                    code = !string.IsNullOrEmpty(row.Code) ? row.Code : "";
                }
            }

            if (code.Length > 0)
            {
                try
                {
                    // Clipboard.SetText can throw when another process holds the clipboard; such a
                    // failure is ignored and nothing is copied.
                    Clipboard.SetText(code);
                }
                catch
                {
                    // do nothing
                }
            }
        }

        /// <summary>
        /// Fills product info from the search or exemptions row (the exemptions date included),
        /// queues the switch to the product tab and shows the data right away. When the tab switch
        /// runs later, the selection change handler fills the data again from the tab that was
        /// left.
        /// </summary>
        private void iInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (vProductInfo != null)
            {
                vProductInfo.Data.IsTnvedTree = true;
                vProductInfo.Data.Date = this.Date;
                if (Direction != GoodsHelpDirection.None)
                {
                    vProductInfo.Data.Direction = Direction;
                }
                vProductInfo.Data.Country = Country;

                if (IsShowProductInfo)
                {
                    IsShowProductInfo = false;
                    vProductInfo.Data.Tnved = TnvedForProductInfo;
                    vProductInfo.Data.ProductName = ProductNameForProductInfo;
                }
                else
                {
                    TnvedTree tnved = null;
                    if (tabs.SelectedItem == tabVtoExemptionList)
                    {
                        tnved = GetVtoExemptionsResultSelectedRow();
                        vProductInfo.Data.Date = eDateVto.DateTime;
                    }
                    else if (tabs.SelectedItem == tabTnvedInfo)
                    {
                        tnved = GetTnvedInfoResultSelectedRow();
                    }

                    if (tnved != null && tnved.Code != null && tnved.Code.Length > 0)
                    {
                        vProductInfo.Data.Tnved = tnved.Code;
                    }
                }
                
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                    new Action(() =>
                    {
                        tabs.SelectedItem = tabProductInfo;
                    }));
                vProductInfo.ShowProductInfo(false);
            }
        }

        private void bTreeCodeActions_MouseLeave(object sender, MouseEventArgs e)
        {
            // Stops any pending popup, so only hovering for the full interval opens it.
            delayPopupTimer.Stop();
            delayPopupTimer.IsEnabled = false;
        }

        private void bTreeCodeActions_MouseEnter(object sender, MouseEventArgs e)
        {
            var btntreeCodeActions = sender as Button;
            if (btntreeCodeActions != null && btntreeCodeActions.DataContext is TnvedTree)
            {
                // Tag is replaced on each MouseEnter and Start restarts the interval, so the popup
                // belongs to the last button hovered.
                delayPopupTimer.IsEnabled = true;
                delayPopupTimer.Tag = btntreeCodeActions;
                delayPopupTimer.Start();
            }
        }

        private void bSearchTnvedInfo_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SearchTnvedInfo();
        }

        private void ClassKeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the exemptions search fields always asks for page 1.
            if (e.Key == Key.Return)
            {
                this.SearchVto(1);
            }
        }

        private void ControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((UIElement)e.OriginalSource).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void hlGovermentResolutionsUrl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The address comes from the TextBlock's Tag. Empty tags are ignored, and text that is
            // not an absolute URI is reported to the user.
            var textBlock = sender as TextBlock;
            var resolutionUrl = textBlock.Tag as string;

            if (string.IsNullOrEmpty(resolutionUrl))
            {
                return;
            }

            Uri targetUri;
            if (Uri.TryCreate(resolutionUrl, UriKind.Absolute, out targetUri))
            {
                Process.Start(targetUri.AbsoluteUri);
            }
            else
            {
                DXMessageBox.Show("Внимание!", "Неверный формат ссылки:\r\n" + resolutionUrl, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


		
        private void bSearchVto_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The search button always starts from page 1, unlike the pager, which passes its own
            // page.
            SearchVto(1);
        }

        private void bBacktoSections_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The results stay visible while the sections are shown again, usually from cache.
            // Unbinding the results afterwards means the next entry to the tab goes through the
            // code-carrying logic in tabs_SelectionChanged_1 again.
            CollapseVtoExemptions(true);
            GetSectionsVto();
            this.gridVtoExemptionsCodesResult.ItemsSource = null;
        }

        private void DoubleAnimation_Completed(object sender, EventArgs e)
        {
            // Hides the results grid, count text and back button left visible by
            // CollapseVtoExemptions(true), and re-enables the button for later use.
            this.gridVtoExemptionsCodesResult.Visibility = Visibility.Hidden;
            txtTnvedInfoCountCodesVto.Visibility = Visibility.Hidden;

            bBacktoSections.IsEnabled = true;
            bBacktoSections.Visibility = Visibility.Hidden;
        }

        private void vPagingVto_SelectedPageChangedEvent(object sender, SelectedPageChangedEventArgs e)
        {
            if (e != null)
            {
                // Requests the chosen page. The cache in SearchVto helps only when the same page,
                // text and date were the last request.
                this.SearchVto(e.NewPosition);
            }
        }
		
		
		/// <summary>
		/// Works only on the exemptions or search tabs; any other tab throws. The address is the
		/// base, "/Notations/" and the first two characters of the code. Example: "8471300000"
		/// gives base/Notations/84.
		/// </summary>
		private void iNotations_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TnvedTree item = null;
            if (tabs.SelectedItem == tabVtoExemptionList)
            {
                item = GetVtoExemptionsResultSelectedRow();
            }
            else if (tabs.SelectedItem == tabTnvedInfo)
            {
                item = GetTnvedInfoResultSelectedRow();
            }
            else
            {
                throw new Exception("Не определен тип вкладки");
            }

            if (item != null && item.Code != null && item.Code.Length > 0)
            {
                string code = item.Code.Substring(0, 2);

                Uri targetUri;
                if (Uri.TryCreate(Urls.TnvedUrl + "/Notations/" + code, UriKind.Absolute, out targetUri))
                {
                    Process.Start(targetUri.AbsoluteUri);
                }
                else
                {
                    DXMessageBox.Show("Внимание!", "Неверный формат ссылки:\r\n" + targetUri.AbsoluteUri, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

    }
}
