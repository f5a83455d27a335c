/*
 * Dialog for editing calculated-field formulas over an expression document, in one of two modes
 * chosen by SetData, which has to run before the buttons or the field list are used. In GoodsTS
 * mode the user picks one of five product properties, and OK evaluates the entered expression for
 * every document item and writes each result as text into that property. In every other mode each
 * user field gets a working copy of its formula keyed by caption, and switching fields saves the
 * editor text into the previous field and loads the next one. OK then checks syntax and circular
 * references, asks for confirmation, replaces the document's expression list and recalculates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.AppServices.CalculateParametersServices;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Expressions;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Domain.UserField;
using DALRETRO.Infrastructure.Expressions;
using NCalc;

namespace DALRETRO.ExpressionEditors
{
    /// <summary>
    /// Interaction logic for ExpressionEditorWindow.xaml
    /// </summary>
    public partial class ExpressionEditorWindow : DXWindow
    {
        #region private
        /// <summary>
        /// Set by SetData. It supplies the products, the items and the stored expression list, and
        /// it receives the new list on OK.
        /// </summary>
        private IExpressionDocument expressionDocument;
        /// <summary>
        /// Maps each field caption to a working copy of that field's formula. Edits stay here until
        /// OK copies the non-blank entries into the document, so Cancel discards them.
        /// </summary>
        private readonly Dictionary<string, ExpressionInfo> expressionsDictionary = new Dictionary<string, ExpressionInfo>();
        /// <summary>
        /// Index of the field whose formula is currently in the editor; -1 means none, so the next
        /// selection change saves nothing.
        /// </summary>
        int prevSelectedIndex = -1;
        /// <summary>
        /// Chosen in SetData; GoodsTS takes its own branch in SetData, in OK and in the selection
        /// handler.
        /// </summary>
        private ExpressionEditorMode mode;

        /// <summary>
        /// Список выражений для GoodsTS
        /// </summary>
        private Dictionary<ParameterType, string> dictGoodsTS = new Dictionary<ParameterType, string>();

        #endregion
        #region methods
        public ExpressionEditorWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Добавление в словарь GoodsTS
        /// </summary>
        void AddToDictGoodsTS(ParameterType pt, string title = "")
        {
            // The combo shows dictGoodsTS.Values, and OK maps the selected index back through
            // Keys, which a Dictionary enumerates in the same order. Add throws for a
            // ParameterType that is already present, so each type can be added only once per
            // window. An empty title falls back to the enum description.
            dictGoodsTS.Add(pt, String.IsNullOrEmpty(title) ? pt.GetEnumDescription() : title);
        }
        public void SetData(IExpressionDocument expressionDocument, ExpressionEditorMode mode, string selectedItem = null)
        {
            this.mode = mode;
            this.expressionDocument = expressionDocument;
            this.expressionEditor.SetEditorMode(mode);
            List<string> itemsSource = new List<string>();
            this.expressionEditor.SetData(expressionDocument.DocHeader.Products.ToList());

            switch (mode)
            {
                case ExpressionEditorMode.GoodsTS:
                    AddToDictGoodsTS(ParameterType.Name, "Полное наименование товара");
                    AddToDictGoodsTS(ParameterType.ShortName);
                    AddToDictGoodsTS(ParameterType.ArticleDT);
                    AddToDictGoodsTS(ParameterType.Manufacturer);
                    AddToDictGoodsTS(ParameterType.Article);
                    this.comboCalcFields.ItemsSource = dictGoodsTS.Values.ToList();
                    break;
                default:
                    // Rebuilt from the configured user fields on each call; a caption that occurs
                    // twice would make Add throw.
                    expressionsDictionary.Clear();
                    foreach (var field in UserFieldsHelper.ConfigurationManager.Settings)
                    {
                        itemsSource.Add(field.Caption);
                        string parameterName = string.Format("UserField_{0}", field.FieldName);
                        // Creates a fresh ExpressionInfo per field and copies Parameter and
                        // Expression from any stored entry with the same UserField_ name, so the
                        // document's list is untouched while editing. A field without a stored
                        // formula starts with a null Expression.
                        ExpressionInfo expressionInfo = new ExpressionInfo { Parameter = parameterName };
                        var expressionInfoInDictionary = expressionDocument.ExpressionList.FirstOrDefault(a => a.Parameter == parameterName);
                        if (expressionInfoInDictionary != null)
                        {
                            expressionInfo.Parameter = expressionInfoInDictionary.Parameter;
                            expressionInfo.Expression = expressionInfoInDictionary.Expression;
                        }
                        expressionsDictionary.Add(field.Caption, expressionInfo);

                    }
                    // Captions are sorted, and the combo's indexes refer to this sorted list,
                    // which OK and the selection handler cast back to List<string>.
                    itemsSource.Sort();
                    this.comboCalcFields.ItemsSource = itemsSource;
                    if (selectedItem != null)
                    {
                        this.comboCalcFields.SelectedItem = selectedItem;
                    }

                    // When no caption ends up selected, the first one is chosen; an empty field
                    // list leaves the index at -1.
                    if (this.comboCalcFields.SelectedIndex == -1 && itemsSource.Count > 0)
                    {
                        this.comboCalcFields.SelectedIndex = 0;
                    }
                    // Assigned only after the initial selection, so a selection change raised
                    // during setup sees -1 and saves nothing into any field.
                    prevSelectedIndex = comboCalcFields.SelectedIndex;
                    break;
            }
        }
        private string GetFieldCaptionByExpressionInfo(ExpressionInfo expressionInfo)
        {
            // Strips the UserField_ prefix that SetData adds, then looks up the caption. A field
            // missing from the settings yields an empty caption.
            string userFieldName = expressionInfo.Parameter.Replace("UserField_", "");
            var userFieldSettings = UserFieldsHelper.ConfigurationManager.Settings.FirstOrDefault(a => a.FieldName == userFieldName);
            if (userFieldSettings != null)
            {
                return userFieldSettings.Caption;
            }
            else
            {
                return "";
            }
        }

        private string GetCaptionByExpression(ExpressionInfo expr)
        {
            // Finds the caption whose entry holds this ExpressionInfo. First would throw if none
            // did, but callers pass items taken from expressionsDictionary.Values.
            return this.expressionsDictionary.First(a => a.Value == expr).Key;
        }
        private string GetExpressionByIdentifier(string identifier)
        {
            // Searches only this window's working formulas. Identifiers that are not user fields,
            // and fields with no formula, give null and end that branch of the search.
            var expressionInfo = expressionsDictionary.Values.FirstOrDefault(a => a.Parameter == identifier);
            return expressionInfo != null ? expressionInfo.Expression : null;
        }
        /// <returns>True – есть циклические ссылки. False – нет циклических ссылок.</returns>
        private bool DetectCircularDependency(string identifier, string expression)
        {
            return DetectCircularDependency(identifier, expression, new HashSet<string>());
        }

        /// <summary>
        /// Depth-first search that returns true as soon as any formula reachable from expression
        /// names identifier. Example: with A = B + 1 and B = A * 2, checking A reaches B, whose
        /// formula names A, so the result is true; with B = 3 the result is false.
        /// </summary>
        private bool DetectCircularDependency(string identifier, string expression, HashSet<string> visited)
        {
            List<string> identifiers = ExpressionFactory.GetIdentifiers(expression);
            // Direct self-reference is checked before recursing, and the target itself is never
            // added to visited, so reaching it through any chain is still caught.
            if (identifiers.Contains(identifier))
            {
                return true;
            }
            foreach (var item in identifiers)
            {
                // HashSet.Add returns false for an identifier already walked, so shared
                // dependencies are not expanded twice.
                if (!visited.Add(item))
                {
                    continue;
                }
                string innerExpression = GetExpressionByIdentifier(item);
                if (!string.IsNullOrEmpty(innerExpression))
                {
                    // The recursion keeps a visited set, so each identifier's formula is walked
                    // at most once and cycles that do not pass through the start still end.
                    bool result = DetectCircularDependency(identifier, innerExpression, visited);
                    if (result)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
        #region клики
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            switch (mode)
            {
                case ExpressionEditorMode.GoodsTS:
                    // The GoodsTS flow evaluates the expression once per item and writes the
                    // result into the chosen property, with no syntax or cycle check.
                    if (comboCalcFields.SelectedIndex == -1)
                    {
                        MessageBox.Show(this, "Выберите вычисляемый столбец.", "Внимание!", MessageBoxButton.OK,
                            MessageBoxImage.Exclamation);
                        return;
                    }
                    // Takes the key at the same position in Keys as the caption the combo shows
                    // from Values.
                    var paramTS = dictGoodsTS.Keys.ToList()[comboCalcFields.SelectedIndex];
                    // One expression is reused for all items; only the Product parameter changes
                    // between evaluations.
                    var specificExpression = ExpressionFactory.CreateSpecificationExpression(expressionEditor.Expression);
                    foreach (var product in expressionDocument.Items)
                    {
                        specificExpression.Parameters["Product"] = product;
                        string val;
                        try
                        {
                            val = specificExpression.Evaluate()?.ToString() ?? "";
                        }
                        catch (System.Exception ex)
                        {
                            // Evaluation failures do not stop the loop; the engine's error text,
                            // or else the exception message, is written into the property instead.
                            val = specificExpression.Error ?? ex.Message;
                        }

                        
                        switch (paramTS)
                        {
                            case ParameterType.Name:
                                product.Name = val;
                                break;
                            case ParameterType.ShortName:
                                product.ShortName = val;
                                break;
                            case ParameterType.TnvedCode:
                                product.TnvedCode = val;
                                break;
                            case ParameterType.ArticleDT:
                                product.ArticleDT = val;
                                break;
                            case ParameterType.Manufacturer:
                                product.Manufacturer = val;
                                break;
                            case ParameterType.Article:
                                product.Article = val;
                                break;
                        }
                    }
                    // Closes without setting DialogResult, unlike the other branch.
                    this.Close();
                    break;
                default:
                    //запоминаем последний выбранный
                    if (comboCalcFields.SelectedIndex != -1)
                    {
                        // Saves the editor text into the current field first, because the
                        // selection handler saves only when switching away.
                        string key = ((List<string>) comboCalcFields.ItemsSource)[
                            comboCalcFields.SelectedIndex];
                        this.expressionsDictionary[key].Expression = this.expressionEditor.Expression;
                    }

                    //вытаскиваем плоский список всех выражений из словаря
                    var expressions = this.expressionsDictionary.Values
                        .Where(a => a.Expression != null && a.Expression.Trim().Length > 0)
                        .ToList();

                    // Blank and whitespace-only formulas were filtered out above, so those fields
                    // lose any stored formula when the document list is replaced below.
                    foreach (var item in expressions)
                    {
                        //проверка синтаксической правильности
                        var ncalcExpression = ExpressionFactory.CreateSpecificationExpression(item.Expression);
                        if (ncalcExpression.HasErrors())
                        {
                            // Points the field list at the faulty formula before the warning and
                            // stops, leaving the document unchanged.
                            this.comboCalcFields.SelectedItem = GetCaptionByExpression(item);
                            DXMessageBox.Show(this,
                                string.Format("Введена неправильная формула.\r\nОшибка: {0}",
                                    ncalcExpression.Error), "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }

                    //обнаружение циклических ссылок
                    foreach (var item in expressions)
                    {
                        // Each formula is used as a starting point in turn, and this check runs
                        // only after every formula has passed the syntax check.
                        if (this.DetectCircularDependency(item.Parameter, item.Expression))
                        {
                            this.comboCalcFields.SelectedItem = GetCaptionByExpression(item);
                            DXMessageBox.Show(this, "Найдены циклические ссылки. Избавьтесь от циклических ссылок.\r\n" +
                                "Кстати: циклическая ссылка – это формула, которая ссылается на свою ячейку или зависящие от нее значения.", "Внимание!",
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }
                    }

                    //конкатенации имен всех полей
                    string s = "";
                    // Builds the quoted caption list for the prompt; for example, fields A and B
                    // give "A", "B".
                    for (int i = 0; i < expressions.Count; i++)
                    {
                        if (i > 0)
                        {
                            s += ", ";
                        }
                        string caption = GetFieldCaptionByExpressionInfo(expressions[i]);
                        s += '\"' + caption + '\"';
                    }

                    //диалог о подтверждении
                    string confirmString = expressions.Count > 1 ?
                        string.Format("Поля {0} будут очищены и рассчитаны, а также будут переведены в режим «только чтение». Продолжить?", s)
                        : string.Format("Поле {0} будет очищено и рассчитано, а также будет переведено в режим «только чтение». Продолжить?", s);

                    // With no formulas left, the prompt is skipped and the steps below still run,
                    // clearing every stored expression. Any answer other than Yes leaves the
                    // document unchanged.
                    if (expressions.Count > 0 && DXMessageBox.Show(this, confirmString, "Внимание!",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    // Clears errors from the previous calculation on every item's user-field
                    // object before the new formulas run.
                    UserFieldsHelper.ClearAllErrors(expressionDocument.Items.Select(p => p.UserFieldsObject).ToList<object>());

                    //переносим выражения в документ
                    expressionDocument.ExpressionList.Clear();
                    // The list is replaced rather than merged, so it ends up holding exactly the
                    // non-blank formulas from this window.
                    foreach (var item in expressions)
                    {
                        expressionDocument.ExpressionList.Add(item);
                    }

                    //пересчёт документа
                    ProductCalculator calculator = Context.GetProductCalculator(expressionDocument);
                    // The calculator gets the new list before Evalute runs, and
                    // OnExpressionListChanged is raised only after the recalculation.
                    calculator.SetExpressions(expressionDocument.ExpressionList);
                    calculator.Evalute();
                    expressionDocument.OnExpressionListChanged();

                    // Setting DialogResult closes the dialog and reports success to the caller of
                    // ShowDialog.
                    DialogResult = true;
                    break;
            }
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes with false. The working copies in expressionsDictionary go with the window,
            // so the document keeps its formulas.
            DialogResult = false;
        }

        private void comboCalcFields_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            
            switch (mode)
            {
                case ExpressionEditorMode.GoodsTS:
                    // GoodsTS has a single editor expression, so changing the property keeps the
                    // editor text as it is.
                    break;
                default:
                    // Acts only on a real index change: it saves the editor text into the
                    // previously shown field, then loads the newly chosen one.
                    if (prevSelectedIndex != comboCalcFields.SelectedIndex)
                    {
                        // prevSelectedIndex is updated only inside this branch, so while it is -1
                        // the new index is not recorded here; SetData sets it after setup.
                        if (prevSelectedIndex != -1)
                        {
                            string prevKey = ((List<string>)comboCalcFields.ItemsSource)[prevSelectedIndex];

                            //запоминаем последний выбранный
                            expressionsDictionary[prevKey].Expression = expressionEditor.Expression;
                            prevSelectedIndex = comboCalcFields.SelectedIndex;
                        }

                        //заменяем на другой выбранный
                        if (comboCalcFields.SelectedIndex != -1)
                        {
                            string key = ((List<string>) comboCalcFields.ItemsSource)[
                                comboCalcFields.SelectedIndex];
                            // Loads that field's working formula, which is null when the field has
                            // none.
                            expressionEditor.Expression = expressionsDictionary[key].Expression;
                        }
                    }

                    break;
            }

        }

        #endregion
    }
}
