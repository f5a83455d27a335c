/*
 * Plugs a custom combo box editor into DevExpress, so that hosts that build editors from settings,
 * such as grids, create ComboBoxEditEx instead of the stock ComboBoxEdit. The settings class
 * registers the editor and settings pair with the default provider. The editor reports the
 * matching settings type back and supplies its own automation peer. That peer answers Scroll and
 * Text pattern requests from the inner edit box, not from the outer editor, and passes every other
 * pattern to the base peer.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Editors.Settings;

namespace DALRETRO.CommonControls
{
    // info: http://documentation.devexpress.com/#WPF/CustomDocument4371
    // info: http://forum.devexpress.com/threads.aspx?threadid=36671&messageid=174401
    public class ComboBoxEditSettingsEx : ComboBoxEditSettings
    {
        /// <summary>
        /// Runs once, the first time the settings type is touched, so it must run before the
        /// provider is asked for this editor. It maps the pair in both directions and gives a
        /// factory for each side.
        /// </summary>
        static ComboBoxEditSettingsEx()
        {
            EditorSettingsProvider.Default.RegisterUserEditor(
                typeof(ComboBoxEditEx), typeof(ComboBoxEditSettingsEx),
                new CreateEditorMethod(CreateEditorM),
                new CreateEditorSettingsMethod(() => { return new ComboBoxEditSettingsEx(); }));
        }

        public ComboBoxEditSettingsEx()
        {
        }

        private static IBaseEdit CreateEditorM()
        {
            return new ComboBoxEditEx();
        }
    }

    public class ComboBoxEditEx : ComboBoxEdit
    {
        public ComboBoxEditEx()
        {
        }

        /// <summary>
        /// The replacement peer is what lets UI Automation clients reach the inner text box
        /// patterns through the combo box.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            // info: http://forum.devexpress.com/threads.aspx?threadid=37266&messageid=179059#Message179059
            return new TextEditAutomationPeerEx(this);
        }

        /// <summary>
        /// Returning the Ex settings keeps the editor and settings paired in both directions,
        /// matching the registration in the static constructor.
        /// </summary>
        protected override DevExpress.Xpf.Editors.Settings.BaseEditSettings CreateEditorSettings()
        {
            return new ComboBoxEditSettingsEx();
        }
    }

    public class TextEditAutomationPeerEx : DevExpress.Xpf.Editors.Automation.TextEditAutomationPeer
    {
        public TextEditAutomationPeerEx(DevExpress.Xpf.Editors.TextEditBase element)
            : base(element)
        {
        }

        public override object GetPattern(System.Windows.Automation.Peers.PatternInterface patternInterface)
        {
            if (patternInterface == System.Windows.Automation.Peers.PatternInterface.Scroll)
            {
                return this.GetScrollInterface();
            }
            if (patternInterface == System.Windows.Automation.Peers.PatternInterface.Text)
            {
                return this.GetTextInterface();
            }
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Walks from the editor to its EditCore, then to the peer WPF creates or reuses for that
        /// element, then to that peer's pattern. MayBe.With skips a step when its input is null, so
        /// the result is null when there is no EditCore yet or no peer for it.
        /// </summary>
        private object GetPatternFromEditBox(System.Windows.Automation.Peers.PatternInterface pi)
        {
            return
                MayBe.With<System.Windows.Automation.Peers.AutomationPeer, object>(
                   MayBe.With<System.Windows.FrameworkElement, System.Windows.Automation.Peers.AutomationPeer>(
                       MayBe.With<DevExpress.Xpf.Editors.TextEditBase, System.Windows.FrameworkElement>((DevExpress.Xpf.Editors.TextEditBase)this.Editor, x => x.EditCore),
                       System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement),
                   x => x.GetPattern(pi));
        }

        private object GetTextInterface()
        {
            return this.GetPatternFromEditBox(System.Windows.Automation.Peers.PatternInterface.Text);
        }

        private object GetScrollInterface()
        {
            return this.GetPatternFromEditBox(System.Windows.Automation.Peers.PatternInterface.Scroll);
        }
    }
}
