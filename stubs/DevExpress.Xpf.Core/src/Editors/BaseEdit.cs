// Stand-in for the DevExpress 12.2 WPF editor base (DevExpress.Xpf.Editors.BaseEdit), its edit strategy and event arguments:
// a WPF Control that holds the edit value and display text and raises the change events; draws and validates nothing.
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Editors
{
    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);
    public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);
    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; }
        public object NewValue { get; }
    }

    public class EditValueChangingEventArgs : EditValueChangedEventArgs
    {
        public EditValueChangingEventArgs(object oldValue, object newValue) : base(oldValue, newValue)
        {
        }

        public bool IsCancel { get; set; }
    }

    public class ValidationEventArgs : RoutedEventArgs
    {
        public ValidationEventArgs(object value)
        {
            Value = value;
            IsValid = true;
        }

        public object Value { get; }
        public bool IsValid { get; set; }
        public object ErrorContent { get; set; }
        public DevExpress.XtraEditors.DXErrorProvider.ErrorType ErrorType { get; set; }
    }

    public enum EditMode
    {
        Standalone,
        InplaceActive,
        InplaceInactive
    }

    /// <summary>How an editor turns typed text into a value; the stand-in holds its editor only.</summary>
    public class EditStrategyBase
    {
        public EditStrategyBase(BaseEdit editor)
        {
            Editor = editor;
        }

        protected BaseEdit Editor { get; }
    }

    public class BaseEdit : Control, IBaseEdit
    {
        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BaseEdit),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditValueChanged));
        /// <summary>
        /// DisplayText is not tied to EditValue here: nothing formats the value with
        /// DisplayFormatString or turns typed text into a value, whereas DevExpress editors derive
        /// the display text from the edit value.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty =
            DependencyProperty.Register(nameof(DisplayText), typeof(string), typeof(BaseEdit), new PropertyMetadata(null, OnDisplayTextChanged));
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(BaseEdit));
        public static readonly DependencyProperty DisplayFormatStringProperty =
            DependencyProperty.Register(nameof(DisplayFormatString), typeof(string), typeof(BaseEdit));
        public static readonly DependencyProperty EditModeProperty =
            DependencyProperty.Register(nameof(EditMode), typeof(EditMode), typeof(BaseEdit));
        public static readonly DependencyProperty NullValueProperty =
            DependencyProperty.Register(nameof(NullValue), typeof(object), typeof(BaseEdit));
        public static readonly DependencyProperty ValidateOnTextInputProperty =
            DependencyProperty.Register(nameof(ValidateOnTextInput), typeof(bool), typeof(BaseEdit), new PropertyMetadata(true));
        public static readonly DependencyProperty ValidateOnEnterKeyPressedProperty =
            DependencyProperty.Register(nameof(ValidateOnEnterKeyPressed), typeof(bool), typeof(BaseEdit), new PropertyMetadata(true));
        public static readonly DependencyProperty OwnerEditProperty =
            DependencyProperty.RegisterAttached("OwnerEdit", typeof(BaseEdit), typeof(BaseEdit),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public BaseEdit()
        {
            SetOwnerEdit(this, this);
        }

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        public string DisplayText { get => (string)GetValue(DisplayTextProperty); set => SetValue(DisplayTextProperty, value); }
        public bool IsReadOnly { get => (bool)GetValue(IsReadOnlyProperty); set => SetValue(IsReadOnlyProperty, value); }
        public string DisplayFormatString { get => (string)GetValue(DisplayFormatStringProperty); set => SetValue(DisplayFormatStringProperty, value); }
        public EditMode EditMode { get => (EditMode)GetValue(EditModeProperty); set => SetValue(EditModeProperty, value); }
        public object NullValue { get => GetValue(NullValueProperty); set => SetValue(NullValueProperty, value); }
        public bool ValidateOnTextInput { get => (bool)GetValue(ValidateOnTextInputProperty); set => SetValue(ValidateOnTextInputProperty, value); }
        public bool ValidateOnEnterKeyPressed { get => (bool)GetValue(ValidateOnEnterKeyPressedProperty); set => SetValue(ValidateOnEnterKeyPressedProperty, value); }

        public static BaseEdit GetOwnerEdit(DependencyObject element) => (BaseEdit)element.GetValue(OwnerEditProperty);
        public static void SetOwnerEdit(DependencyObject element, BaseEdit value) => element.SetValue(OwnerEditProperty, value);

        public event EditValueChangedEventHandler EditValueChanged;
        /// <summary>
        /// Neither EditValueChanging nor Validate is ever raised in this stub, so their handlers
        /// never run and setting IsCancel or IsValid changes nothing; in DevExpress,
        /// EditValueChanging comes before a change and can cancel it, and Validate comes when input
        /// is validated.
        /// </summary>
        public event EditValueChangingEventHandler EditValueChanging;
        public event ValidationEventHandler Validate;

        protected virtual void OnEditValueChanged(object oldValue, object newValue)
        {
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldValue, newValue));
        }

        protected virtual void OnDisplayTextChanged(string displayText)
        {
        }

        /// <summary>
        /// Nothing in this stub calls CreateEditStrategy, so an override never runs, unlike
        /// DevExpress, where the editor builds its edit strategy through this method.
        /// </summary>
        protected virtual EditStrategyBase CreateEditStrategy() => new EditStrategyBase(this);

        protected virtual BaseEditSettings CreateEditorSettings() => null;

        private static void OnEditValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseEdit)d).OnEditValueChanged(e.OldValue, e.NewValue);
        }

        private static void OnDisplayTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseEdit)d).OnDisplayTextChanged((string)e.NewValue);
        }
    }
}

namespace DevExpress.Xpf.Editors.Helpers
{
    /// <summary>What the editor factory creates for a grid cell.</summary>
    public interface IBaseEdit
    {
        object EditValue { get; set; }
    }

    public delegate IBaseEdit CreateEditorMethod();
    public delegate BaseEditSettings CreateEditorSettingsMethod();

    /// <summary>Registry of user editor and settings pairs; the stand-in records the registrations only.</summary>
    public class EditorSettingsProvider
    {
        public static EditorSettingsProvider Default { get; } = new EditorSettingsProvider();

        private readonly System.Collections.Generic.Dictionary<Type, Type> registeredEditors = new System.Collections.Generic.Dictionary<Type, Type>();

        /// <summary>
        /// The two factory delegates are dropped and the recorded pair is never read, so no grid
        /// cell gets the user editor; in DevExpress the registration makes the grid create that
        /// editor for columns carrying the settings type.
        /// </summary>
        public void RegisterUserEditor(Type editType, Type editSettingsType, CreateEditorMethod createEditor, CreateEditorSettingsMethod createEditorSettings)
        {
            registeredEditors[editSettingsType] = editType;
        }
    }

    public static class MayBe
    {
        public static TR With<TI, TR>(TI input, Func<TI, TR> evaluator) where TI : class where TR : class =>
            input == null ? null : evaluator(input);
    }
}

namespace DevExpress.Xpf.Editors.Automation
{
    public class TextEditAutomationPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer
    {
        public TextEditAutomationPeer(TextEditBase owner) : base(owner)
        {
        }

        protected BaseEdit Editor => (BaseEdit)Owner;
    }
}
