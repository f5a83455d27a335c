/*
 * Edits a manufacturer's main name and its synonyms in a modal dialog. Bind copies the name and
 * the synonym names into a text box and a list box. Adding and deleting synonyms changes only the
 * list box, so the Manufacturer object stays untouched until OK. On OK, the name is validated and
 * written, the synonyms are rebuilt from the list items, and the manufacturer is saved through the
 * manufacturer catalog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;

namespace DALRETRO.Spr
{
  /// <summary>
  /// Интерфейс редактирования производителя
  /// </summary>
  public partial class ManufacturerEditWindow : DevExpress.Xpf.Core.DXWindow
  {
    /// <summary>
    /// This is kept so OK can compare the stored name with the new one and write the results back
    /// into the same object.
    /// </summary>
    private readonly Manufacturer manufacturer;

    public ManufacturerEditWindow(Manufacturer manufacturer)
    {
      InitializeComponent();
      WindowHelper.SetSmallIcon(this);

      this.manufacturer = manufacturer;
      // The list box holds plain strings rather than synonym objects, and OK converts them back.
      Bind(manufacturer);
    }

    // заполняет контролы значениями полей
    private void Bind(Manufacturer manufacturer)
    {
      // Основное имя производителя
      eName.Text = manufacturer.ManufacturerName.Name;
      // Синонимы
      lstSynonyms.Items.Clear();
      foreach (ManufacturerSynonym row in manufacturer.Synonyms)
        lstSynonyms.Items.Add(row.ManufacturerName.Name);
    }

    /// <summary>
    /// The synonym is trimmed and compared to the current text of the name box, not to the stored
    /// name.
    /// </summary>
    private void bAddSynonym_Click(object sender, RoutedEventArgs e)
    {
      SynonymEditWindow newForm = new SynonymEditWindow();
      newForm.Owner = this;
      bool? result = newForm.ShowDialog();
      if (result == true)
      {
        string newSynonym = newForm.eSynonym.Text.Trim();

        // проверим чтоб синоним не совпадал с названием поля ввода
        if (string.Compare(newSynonym, eName.Text, true) == 0)
        {
          DevExpress.Xpf.Core.DXMessageBox.Show(this, "Синоним не должен совпадать с наименованием производителя.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
          return;
        }

        // Comparison ignores case. If the list has "ACME" and "acme" is entered, the existing
        // "ACME" is selected and nothing is added.
        bool found = false;
        foreach (string item in lstSynonyms.Items)
          if (string.Compare(item, newSynonym, true) == 0)
          {
            found = true;
            lstSynonyms.SelectedItem = item;
          }

        if (!found)
        {
          lstSynonyms.Items.Add(newSynonym);
          lstSynonyms.SelectedItem = newSynonym;
        }
        lstSynonyms.Focus();
      }
    }

    /// <summary>
    /// Removal happens only after a Yes answer and affects only the list box until OK.
    /// </summary>
    private void bDeleteSynonym_Click(object sender, RoutedEventArgs e)
    {
      if (DevExpress.Xpf.Core.DXMessageBox.Show(this, "Вы действительно хотите удалить выбранный синоним?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
        lstSynonyms.Items.Remove(lstSynonyms.SelectedItem);
    }

    #region Обработчики стандартных событий формы
    private void bOK_Click(object sender, RoutedEventArgs e)
    {
      // Основное имя производителя
      string newName = (eName.Text == null ? "" : eName.Text.Trim());
      // An empty name is rejected first. Uniqueness is then checked only if the name differs from
      // the stored one ignoring case, so changing "Acme" to "ACME" skips IsUniqueName.
      if (newName.Length == 0)
      {
        DevExpress.Xpf.Core.DXMessageBox.Show(this, "Введите наименование.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
        return;
      }

      // Проверяем имя на уникальность если изменилось
      if (string.Compare(manufacturer.ManufacturerName.Name, newName, true) != 0 && !Context.SessionManager.Catalogs.ManufacturerCatalog.IsUniqueName(newName))
      {
        DevExpress.Xpf.Core.DXMessageBox.Show(this, "Введенное наименование уже существует.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
        return;
      }

      manufacturer.ManufacturerName.Name = newName;
      // Синонимы
      manufacturer.Synonyms.Clear();
      // Old synonyms are cleared, and a new synonym object is created through CreateSynonym for
      // every list item, so each save replaces the whole set.
      foreach (object item in lstSynonyms.Items)
      {
        ManufacturerSynonym newSinonim = Context.SessionManager.Catalogs.ManufacturerCatalog.CreateSynonym(manufacturer);
        newSinonim.ManufacturerName.Name = ((string)item);
        manufacturer.Synonyms.Add(newSinonim);
      }

      // RecalcSynonymsString runs after the save, on the object that now holds the rebuilt synonym
      // list.
      Context.SessionManager.Catalogs.ManufacturerCatalog.SaveManufacturer(manufacturer);
      manufacturer.RecalcSynonymsString();
      this.DialogResult = true;
    }

    private void bCancel_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
    }

    private void DXWindow_Loaded(object sender, RoutedEventArgs e)
    {
      eName.Focus();
    }

    /// <summary>
    /// Both editors delegate key handling to FocusHelper.KeyDown.
    /// </summary>
    private void eName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      FocusHelper.KeyDown(sender, e);
    }

    private void eFullName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      FocusHelper.KeyDown(sender, e);
    }
    #endregion
  }
}
