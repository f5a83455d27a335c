using System;

namespace DALRETRO.Domain.Enum
{
    /// <summary>
    /// Every member has an explicit number, so reordering keeps the values, and NotProcessed is the
    /// default zero.
    /// </summary>
    public enum CostCalcDocumentStatus
    {
        /// <summary>
        /// Не проведен
        /// </summary>
        NotProcessed = 0,
        
        /// <summary>
        /// Проведен
        /// </summary>
        Processed = 1,
        
        /// <summary>
        /// Проведен с ошибками
        /// </summary>
        Debited = 2,
        
        /// <summary>
        /// Удален
        /// </summary>
        Deleted = 3,
        
        /// <summary>
        /// Помещен в облако для расчетов
        /// </summary>
        ProcessedCloud = 4
    }
}
