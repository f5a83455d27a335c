/*
 * Dialog that collects a user field's identifier, caption, data type and, for one type, a
 * decimal-places limit, and validates them before setting DialogResult to true. Selecting the type
 * with ID 3 reveals the decimal-count controls and preselects index 5, and MaxDecimalCount turns
 * the selected index into a number. bOK_Click checks, in order: a non-blank name, its characters,
 * C# identifier validity, uniqueness through Context.UserFieldIsUnique, a non-blank caption and a
 * chosen type. It stops with a warning at the first check that fails.
 */
namespace DALRETRO
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using AppServices;
    using DevExpress.Xpf.Core;
    using DALRETRO.Helpers;

    /// <summary>
    /// Interaction logic for EditUserFieldWindow.xaml.
    /// </summary>
    public partial class EditUserFieldWindow : DXWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EditUserFieldWindow"/> class.
        /// </summary>
        /// <param name="fieldTypeList">Список типов полей.</param>
        public EditUserFieldWindow(FieldTypeList fieldTypeList)
        {
            this.InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            this.eFieldType.ItemsSource = fieldTypeList;
            this.eFieldName.Focus();
            this.eFieldType.SelectedIndexChanged += this.eFieldType_SelectedIndexChanged;
            // Called once by hand with null arguments so the decimal-count controls match the
            // initial selection; the handler ignores its arguments.
            this.eFieldType_SelectedIndexChanged(null, null);
        }

        private void eFieldType_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            FieldTypeInfo fieldTypeInfo = this.eFieldType.SelectedItem as FieldTypeInfo;
            // A null selection counts as not ID 3 and hides the controls. Hidden controls keep
            // whatever index was selected before.
            if (fieldTypeInfo != null && fieldTypeInfo.ID == 3)
            {
                this.tbMaxDecimalCount.Visibility = Visibility.Visible;
                this.eMaxDecimalCount.Visibility = Visibility.Visible;
                this.eMaxDecimalCount.SelectedIndex = 5;
            }
            else
            {
                this.tbMaxDecimalCount.Visibility = Visibility.Collapsed;
                this.eMaxDecimalCount.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Максимальное количество знаков после запятой.
        /// </summary>
        public int MaxDecimalCount
        {
            get
            {
                // Indexes 0 to 4 map to themselves and index 5 maps to 8, while no selection (-1)
                // or any other index gives 0. Example: the default index 5 set for type ID 3
                // yields 8.
                switch (this.eMaxDecimalCount.SelectedIndex)
                {
                    case 0:
                        return 0;
                    case 1:
                        return 1;
                    case 2:
                        return 2;
                    case 3:
                        return 3;
                    case 4:
                        return 4;
                    case 5:
                        return 8;
                    default:
                        return 0;
                }
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1303:Не передавайте литералы в качестве локализованных параметров", Justification = "Сообщения об ошибках.")]
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            // A null name or one made only of whitespace counts as empty.
            if (this.eFieldName.Text == null || this.eFieldName.Text.Trim().Length == 0)
            {
                DXMessageBox.Show(this, "Введите идентификатор.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.eFieldName.Focus();
                return;
            }

            // isErrorCharInIdentifier starts true and is set false at the first rejected
            // character, and false means the text failed. The first character must lie in the
            // character-code range 'A' to 'z'; later ones may lie in that range or be a digit.
            // That range includes the characters between 'Z' and 'a', such as '_'.
            bool isErrorCharInIdentifier = true;
            int charNumber = -1;
            var s = this.eFieldName.Text;
            for (int i = 0; i < s.Length; i++)
            {
                charNumber++;
                char c = s[i];
                if (charNumber == 0)
                {
                    if (c < 'A' || c > 'z')
                    {
                        isErrorCharInIdentifier = false;
                        break;
                    }

                    continue;
                }

                if (!((c >= 'A' && c <= 'z') || (c >= '0' && c <= '9')))
                {
                    isErrorCharInIdentifier = false;
                    break;
                }
            }

            if (!isErrorCharInIdentifier)
            {
                DXMessageBox.Show(
                    this,
                    "Введен не верный идентификатор. Идентификатор должен начинаться с буквы и не должен содержать русских символов.",
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                this.eFieldName.Focus();
                return;
            }

            // A second check with the C# code provider rejects names the character loop lets
            // through, for example a C# keyword such as class.
            CodeDomProvider provider = CodeDomProvider.CreateProvider("C#");
            if (!provider.IsValidIdentifier(this.eFieldName.Text))
            {
                DXMessageBox.Show(
                    this,
                    "Введен не верный идентификатор. Идентификатор должен начинаться с буквы и не должен содержать пробелов.",
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                this.eFieldName.Focus();
                return;
            }

            // Uniqueness is checked only after the format checks pass, so the lookup only receives
            // a name that is a valid identifier.
            if (!Context.UserFieldIsUnique(this.eFieldName.Text))
            {
                DXMessageBox.Show(this, "Введенный идентификатор уже существует.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.eFieldName.Focus();
                return;
            }

            if (this.eCaption.Text == null || this.eCaption.Text.Trim().Length == 0)
            {
                DXMessageBox.Show(this, "Введите заголовок.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.eCaption.Focus();
                return;
            }

            if (this.eFieldType.SelectedItem == null)
            {
                DXMessageBox.Show(this, "Укажите тип данных.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.eCaption.Focus();
                return;
            }

            // Reached only when every check has passed; setting DialogResult closes a window shown
            // with ShowDialog.
            this.DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e) => this.DialogResult = false;
    }
}
