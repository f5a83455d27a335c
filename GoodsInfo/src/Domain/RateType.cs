/*
 * Kinds of rate; each member's Description text is what EnumHelper.GetEnumDescription shows, and
 * Map.To casts the database integer straight into this enum, so member numbers must match the
 * stored values.
 */
using System.ComponentModel;

namespace GoodsInfo.Domain
{
    public enum RateType
    {
        [Description("Тип ставки не определен")]
        None = 0,
        [Description("Импортная пошлина")]
        ImpTax = 1,
        [Description("Импортный акциз")]
        ImpExise = 2,
        [Description("Экспортная пошлина")]
        ExpTax = 3,
        [Description("Акциз для товаропроизводителей")]
        ExpExcise = 4,
        [Description("Защитная пошлина")]
        ImpTaxSafe = 5,
        [Description("Антидемпинговая пошлина")]
        Antideping = 6,
        [Description("Специальная пошлина")]
        Special = 7,
        [Description("Таможенный сбор")]
        Sbor = 8
    }
}
