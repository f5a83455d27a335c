/*
 * Builds a two-column form at runtime from a list of user field settings, adding one grid row per
 * field with the caption on the left and a typed editor on the right. Each editor is bound to the
 * property of the given object that is named by the field's FieldName, so edits reach that object
 * through WPF bindings. The editor class is chosen from the field's FieldType, and a type with no
 * matching case throws an exception.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Settings;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Логика взаимодействия для VUserFieldsEdit.xaml
    /// </summary>
    public partial class VUserFieldsEdit : UserControl
    {
        public VUserFieldsEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each field adds one row definition and two bordered cells at row i. The grid must
        /// already exist, which is why the constructor calls InitializeComponent first. An empty
        /// list adds nothing.
        /// </summary>
        public void SetData(List<UserFieldSettings> userFields, object obj)
        {
            int i = 0;
            foreach (UserFieldSettings field in userFields)
            {
                RowDefinition rd = new RowDefinition();
                grid.RowDefinitions.Add(rd);
                // Only the first row draws a top border, and later rows rely on the bottom border
                // of the row above, so each line between rows is drawn once. The editor cell has
                // no left border because the caption cell's right border already draws the shared
                // vertical edge.
                Thickness tbo = new Thickness(1.0, i == 0 ? 1 : 0, 1.0, 1.0);
                Thickness tbn = new Thickness(0.0, i == 0 ? 1 : 0, 1.0, 1.0);
                Border border = new Border
                {
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = tbo
                };
                border.SetValue(Grid.ColumnProperty, 0);
                border.SetValue(Grid.RowProperty, i);
                // Wrapping breaks long captions over several lines within the caption column.
                border.Child = new TextBlock
                {
                    Text = field.Caption,
                    TextWrapping = TextWrapping.Wrap,
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(3.0, 3.0, 3.0, 3.0)
                };

                grid.Children.Add(border);

                Border border2 = new Border
                {
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = tbn
                };
                border2.SetValue(Grid.ColumnProperty, 1);
                border2.SetValue(Grid.RowProperty, i);
                switch (field.FieldType)
                {
                    case UserColumnType.String:
                        // Text fields bind EditValue straight to the property path given by
                        // FieldName on obj.
                        border2.Child = new TextEdit
                        {
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3.0, 3.0, 3.0, 3.0)
                        };
                        ((TextEdit) border2.Child).SetBinding(BaseEdit.EditValueProperty, new Binding(field.FieldName)
                        {
                            Source = obj
                        });
                        break;
                    case UserColumnType.Int:
                        // Integer fields bind NumericValue and allow the box to be left empty.
                        border2.Child = new VIntEdit
                        {
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3.0, 3.0, 3.0, 3.0),
                            AllowNullInput = true
                        };
                        ((VIntEdit) border2.Child).SetBinding(VIntEdit.NumericValueProperty, new Binding(field.FieldName)
                        {
                            Source = obj
                        });
                        break;
                    case UserColumnType.Double:
                        // Double fields bind NumericValue with a limit of 31 characters and 6
                        // decimal digits, both passed to VNumericEdit.
                        border2.Child = new VNumericEdit
                        {
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3.0, 3.0, 3.0, 3.0),
                            AllowNullInput = true,
                            MaxLength = 31,
                            MaxDecimalCount = 6
                        };
                        ((VNumericEdit) border2.Child).SetBinding(VNumericEdit.NumericValueProperty, new Binding(field.FieldName)
                        {
                            Source = obj
                        });
                        break;
                    case UserColumnType.DateTime:
                        // Dates get a fixed width of 100 and are left-aligned, so the editor does
                        // not stretch across the column.
                        border2.Child = new VDateEdit
                        {
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3.0, 3.0, 3.0, 3.0),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            Width = 100.0
                        };
                        ((VDateEdit) border2.Child).SetBinding(BaseEdit.EditValueProperty, new Binding(field.FieldName)
                        {
                            Source = obj
                        });
                        break;
                    case UserColumnType.Bool:
                        // Booleans bind CheckEdit's EditValue and are left-aligned like the date
                        // editor.
                        border2.Child = new CheckEdit
                        {
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(3.0, 3.0, 3.0, 3.0),
                            HorizontalAlignment = HorizontalAlignment.Left
                        };
                        ((CheckEdit) border2.Child).SetBinding(BaseEdit.EditValueProperty, new Binding(field.FieldName)
                        {
                            Source = obj
                        });
                        break;
                    default:
                        // An unknown type stops the build. At that point this field's row
                        // definition and caption cell are already in the grid, but its editor cell
                        // is not.
                        throw new Exception($"Невозможно обработать тип данных \"{Enum.GetName(typeof(UserColumnType), field.FieldType)}\".");
                }

                grid.Children.Add(border2);
                i++;
            }
        }
    }
}
