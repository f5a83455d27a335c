using DevExpress.Xpf.Core;

namespace DALRETRO
{
    /// <summary>
    /// Базовая вкладка документа в главном окне
    /// </summary>
    public class VBaseTabItem : DXTabItem
    {
        /// <summary>
        /// Документ открыт только для чтения
        /// </summary>
        public virtual bool IsReadOnly { get; set; }

        /// <summary>
        /// Закрыть вкладку. false — пользователь отменил закрытие.
        /// </summary>
        public virtual bool CloseTab()
        {
            return true;
        }
    }
}
