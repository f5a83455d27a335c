using DALRETRO.Domain.Models.Documents;
using System;
using System.Collections.Generic;

namespace DALRETRO.Domain.Expressions
{
    /// <summary>
    /// A document whose calculations are driven by a changeable list of expressions over its header
    /// and items.
    /// </summary>
    public interface IExpressionDocument
    {
        /// <summary>
        /// Список выражений
        /// </summary>
        List<ExpressionInfo> ExpressionList { get; }

        /// <summary>
        /// Соответствие алиасов классов выражения и сами классы выражений в json формате
        /// </summary>
        string ExpressionsMap { get; set; }

        /// <summary>
        /// Событие - возникает при изменении списока выражений
        /// </summary>
        event EventHandler ExpressionListChanged;

        /// <summary>
        /// Заголовок документа
        /// </summary>
        DocHeader DocHeader { get; set; }

        /// <summary>
        /// Товарные позиции
        /// </summary>
        ProductItems Items { get; set; }

        /// <summary>
        /// Пересчитать
        /// </summary>
        void OnExpressionListChanged();
    }
}
