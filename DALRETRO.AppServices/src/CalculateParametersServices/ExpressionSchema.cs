using System;

namespace DALRETRO.AppServices.CalculateParametersServices
{
    /// <summary>
    /// Схема расчетных полей: набор формул документа (ExpressionsMap, файл *.s3m)
    /// </summary>
    public class ExpressionSchema
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Формулы в формате IExpressionDocument.ExpressionsMap
        /// </summary>
        public string Expressions { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
