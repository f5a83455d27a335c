namespace DALRETRO.AppServices.Services
{
    /// <summary>
    /// Направление перемещения товара для справки о товаре по коду ТН ВЭД
    /// </summary>
    public enum GoodsHelpDirection
    {
        None = 0,
        Import = 1,
        Export = 2,
        ImpEu = 3,
        ExpEu = 4,
        ExportToS6 = 5,
        ExportToS28 = 6
    }
}
