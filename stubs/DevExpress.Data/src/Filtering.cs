// Stand-in for the DevExpress 12.2 filter criteria (DevExpress.Data.Filtering) DALRETRO builds for its look-up editors:
// the operators hold their operands; nothing is parsed or evaluated.
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.Data.Filtering
{
    public enum BinaryOperatorType
    {
        Equal,
        NotEqual,
        Greater,
        Less,
        LessOrEqual,
        GreaterOrEqual,
        Like
    }

    public enum GroupOperatorType
    {
        And,
        Or
    }

    public enum FilterCondition
    {
        Default,
        Contains,
        StartsWith,
        Like,
        Equal
    }

    public abstract class CriteriaOperator
    {
    }

    public class BinaryOperator : CriteriaOperator
    {
        public BinaryOperator(string propertyName, object value, BinaryOperatorType type)
        {
            // DevExpress keeps these as LeftOperand (an OperandProperty) and RightOperand (an
            // OperandValue), not as these properties.
            PropertyName = propertyName;
            Value = value;
            OperatorType = type;
        }

        public string PropertyName { get; }
        public object Value { get; }
        public BinaryOperatorType OperatorType { get; }
    }

    public class GroupOperator : CriteriaOperator
    {
        public GroupOperator(GroupOperatorType type, params CriteriaOperator[] operands)
        {
            OperatorType = type;
            Operands = new List<CriteriaOperator>(operands);
        }

        public GroupOperatorType OperatorType { get; }
        public List<CriteriaOperator> Operands { get; }
    }
}

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>Stand-in evaluator: holds the criteria and, evaluating nothing, lets every object fit.</summary>
    public class ExpressionEvaluator
    {
        public ExpressionEvaluator(PropertyDescriptorCollection properties, CriteriaOperator criteria, bool caseSensitive)
        {
            Properties = properties;
            Criteria = criteria;
            CaseSensitive = caseSensitive;
        }

        public PropertyDescriptorCollection Properties { get; }
        public CriteriaOperator Criteria { get; }
        public bool CaseSensitive { get; }

        /// <summary>
        /// Always true in this stub; DevExpress evaluates Criteria against the object.
        /// </summary>
        public bool Fit(object theObject) => true;
    }
}
