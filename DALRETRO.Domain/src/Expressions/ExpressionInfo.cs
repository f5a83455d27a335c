namespace DALRETRO.Domain.Expressions
{
    /// <summary>
    /// A formula of a document: the user field it fills (Parameter, "UserField_" + field name)
    /// and the expression text.
    /// </summary>
    public class ExpressionInfo
    {
        public const string UserFieldPrefix = "UserField_";

        public ExpressionInfo()
        {
        }

        public ExpressionInfo(ExpressionInfo expressionInfo)
        {
            Parameter = expressionInfo.Parameter;
            Expression = expressionInfo.Expression;
        }

        public string Parameter { get; set; }

        public string Expression { get; set; }

        /// <summary>
        /// The user field name in Parameter, for example "UserField_Weight" gives "Weight".
        /// </summary>
        public string GetUserFieldName()
        {
            return Parameter == null ? string.Empty : Parameter.Replace(UserFieldPrefix, "");
        }
    }
}
