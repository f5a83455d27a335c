/*
 * Hosts the product catalog view in a ribbon window and keeps three ribbon buttons in step with
 * it. The view raises NeedRefreshStateButtons, and the handler then re-reads whether any rows in
 * the Add or Different state exist. Each button handler shows a wait cursor around one bulk view
 * operation and restores the arrow cursor in a finally block, so an exception still resets it.
 * Adding all rows and writing to the dictionary first ask EditSprChecker for permission and return
 * without doing anything if it is refused. Writing to the specification has no such check.
 */
using DevExpress.Xpf.Ribbon;
using DALRETRO.AppServices.ErrorsNavigator;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Helpers;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace DALRETRO.ProductCatalog
{
    /// <summary>
    /// Окно каталога продукции из документа DALRETRO
    /// </summary>
    public partial class ProductCatalogWindow : DXRibbonWindow
    {
        /// <summary>
        /// Визуальная часть каталога продукции
        /// </summary>
        private readonly VProductCatalog vProductCatalog;

        /// <summary>
        /// Окно каталога продукции
        /// </summary>
        /// <param name="document">Объект документа из DALRETRO</param>
        /// <param name="mode">Режим запуска каталога</param>
        /// <param name="errorsNavigator"></param>
        public ProductCatalogWindow(DocHeader document, ProductCatalogMode mode, ErrorsNavigator errorsNavigator)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);

            // Открыть визуальную часть каталога продукции
            vProductCatalog = new VProductCatalog(document, mode, errorsNavigator);

            // Subscribing here lets the view enable or disable the buttons whenever its row states
            // change. The direct call below, with a null sender and null args, sets the buttons'
            // starting state; this works because the handler ignores both arguments.
            vProductCatalog.NeedRefreshStateButtons += new EventHandler(vProductCatalog_NeedRefreshStateButtons);
            borderContent.Child = vProductCatalog;

            // Обновить состояние кнопок
            vProductCatalog_NeedRefreshStateButtons(null, null);
        }

        /// <summary>
        /// Обновить состояние кнопок
        /// </summary>
        private void vProductCatalog_NeedRefreshStateButtons(object sender, EventArgs e)
        {
            bAddAll.IsEnabled = vProductCatalog.IsExistsRowStatusAdd();
            bUp.IsEnabled = vProductCatalog.IsExistsRowStatusDifferent();
            // bDown is enabled exactly when bUp is, so both buttons depend only on whether a
            // Different row exists.
            bDown.IsEnabled = bUp.IsEnabled;
        }


        /// <summary>
        /// Визуальная часть каталога продукции
        /// </summary>
        public VProductCatalog VProductsCatalog { get { return vProductCatalog; } }


        private void bAddAll_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (!EditSprChecker.CheckAllowEditSpr(this))
                return;

            BeginWaitCursor();
            try
            {
                vProductCatalog.AddAll();
            }
            finally
            {
                EndWaitCursor();
            }
        }


        private void bDown_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (!EditSprChecker.CheckAllowEditSpr(this))
                return;

            BeginWaitCursor();
            try
            {
                vProductCatalog.WriteAllToDictionary();
            }
            finally
            {
                EndWaitCursor();
            }
        }


        private void bUp_ItemClick(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            BeginWaitCursor();
            try
            {
                vProductCatalog.WriteAllToSpecification();
            }
            finally
            {
                EndWaitCursor();
            }
        }


        private void DXRibbonWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeButton(this);
        }

        public void BeginWaitCursor()
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;
            // Invoking an empty delegate synchronously at Background priority makes the dispatcher
            // first finish pending higher-priority work, including rendering. As a result, the
            // wait cursor appears before the long operation blocks the UI thread.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Threading.ThreadStart(delegate { }));
        }


        public void EndWaitCursor()
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
    }
}
