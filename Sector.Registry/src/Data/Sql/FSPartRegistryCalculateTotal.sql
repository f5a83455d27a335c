-- Registries.FSPartRegistryCalculateTotal: the monthly totals of Registries.FSParts for one period.
-- RegistryLogic runs it month by month, oldest first, as "exec Registries.FSPartRegistryCalculateTotal @Period",
-- where @Period is a period of the registry rows (the month bucket Post stamps on them).
--   FSPartTurnovers: receipts (MovementKind 0) and expenses (MovementKind 1) of the rows of that
--     period, per key (the Dimensions_* columns).
--   FSPartRemains: receipts minus expenses of all rows up to and including that period, per key; a
--     key whose remains are all zero gets no row.
-- The period's earlier totals are replaced, so a rerun gives the same result. Each row of the period
-- is then pointed at its turnover row (TurnoverId) and remains row (RemainId, null when none is left).
-- Applied by the migration Sector.Registry.Data.RegistryCalculateTotal.
CREATE PROCEDURE [Registries].[FSPartRegistryCalculateTotal]
    @Period datetime
AS
BEGIN
    SET NOCOUNT ON;

    -- The rows of the period: those after the month before and up to @Period.
    DECLARE @PeriodStart datetime = DATEADD(MONTH, -1, @Period);

    DELETE FROM [Registries].[FSPartTurnovers] WHERE [Period] = @Period;
    DELETE FROM [Registries].[FSPartRemains] WHERE [Period] = @Period;

    INSERT INTO [Registries].[FSPartTurnovers] ([Id], [Period], [Dimensions_StoreCode], [Dimensions_NumDT], [Dimensions_GoodyNum], [Dimensions_Identifier],
        [Receipt_Quantity], [Receipt_RateQuantity], [Receipt_Netto], [Receipt_Brutto], [Receipt_CustomCost], [Receipt_InvoiceCost],
        [Expense_Quantity], [Expense_RateQuantity], [Expense_Netto], [Expense_Brutto], [Expense_CustomCost], [Expense_InvoiceCost])
    SELECT NEWID(), @Period, [Dimensions_StoreCode], [Dimensions_NumDT], [Dimensions_GoodyNum], [Dimensions_Identifier],
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Quantity] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_RateQuantity] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Netto] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Brutto] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_CustomCost] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_InvoiceCost] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_Quantity] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_RateQuantity] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_Netto] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_Brutto] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_CustomCost] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_InvoiceCost] ELSE 0 END)
    FROM [Registries].[FSParts]
    WHERE [Period] > @PeriodStart AND [Period] <= @Period
    GROUP BY [Dimensions_StoreCode], [Dimensions_NumDT], [Dimensions_GoodyNum], [Dimensions_Identifier];

    INSERT INTO [Registries].[FSPartRemains] ([Id], [Period], [Dimensions_StoreCode], [Dimensions_NumDT], [Dimensions_GoodyNum], [Dimensions_Identifier],
        [Resources_Quantity], [Resources_RateQuantity], [Resources_Netto], [Resources_Brutto], [Resources_CustomCost], [Resources_InvoiceCost])
    SELECT NEWID(), @Period, [Dimensions_StoreCode], [Dimensions_NumDT], [Dimensions_GoodyNum], [Dimensions_Identifier],
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Quantity] ELSE -[Resources_Quantity] END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_RateQuantity] ELSE -[Resources_RateQuantity] END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Netto] ELSE -[Resources_Netto] END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Brutto] ELSE -[Resources_Brutto] END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_CustomCost] ELSE -[Resources_CustomCost] END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_InvoiceCost] ELSE -[Resources_InvoiceCost] END)
    FROM [Registries].[FSParts]
    WHERE [Period] <= @Period
    GROUP BY [Dimensions_StoreCode], [Dimensions_NumDT], [Dimensions_GoodyNum], [Dimensions_Identifier]
    HAVING SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Quantity] ELSE -[Resources_Quantity] END) <> 0
        OR SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_RateQuantity] ELSE -[Resources_RateQuantity] END) <> 0
        OR SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Netto] ELSE -[Resources_Netto] END) <> 0
        OR SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Brutto] ELSE -[Resources_Brutto] END) <> 0
        OR SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_CustomCost] ELSE -[Resources_CustomCost] END) <> 0
        OR SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_InvoiceCost] ELSE -[Resources_InvoiceCost] END) <> 0;

    UPDATE r SET [TurnoverId] = t.[Id]
    FROM [Registries].[FSParts] r
    INNER JOIN [Registries].[FSPartTurnovers] t ON t.[Period] = @Period
        AND (t.[Dimensions_StoreCode] = r.[Dimensions_StoreCode] OR (t.[Dimensions_StoreCode] IS NULL AND r.[Dimensions_StoreCode] IS NULL))
        AND (t.[Dimensions_NumDT] = r.[Dimensions_NumDT] OR (t.[Dimensions_NumDT] IS NULL AND r.[Dimensions_NumDT] IS NULL))
        AND t.[Dimensions_GoodyNum] = r.[Dimensions_GoodyNum]
        AND (t.[Dimensions_Identifier] = r.[Dimensions_Identifier] OR (t.[Dimensions_Identifier] IS NULL AND r.[Dimensions_Identifier] IS NULL))
    WHERE r.[Period] > @PeriodStart AND r.[Period] <= @Period;

    UPDATE r SET [RemainId] = m.[Id]
    FROM [Registries].[FSParts] r
    LEFT JOIN [Registries].[FSPartRemains] m ON m.[Period] = @Period
        AND (m.[Dimensions_StoreCode] = r.[Dimensions_StoreCode] OR (m.[Dimensions_StoreCode] IS NULL AND r.[Dimensions_StoreCode] IS NULL))
        AND (m.[Dimensions_NumDT] = r.[Dimensions_NumDT] OR (m.[Dimensions_NumDT] IS NULL AND r.[Dimensions_NumDT] IS NULL))
        AND m.[Dimensions_GoodyNum] = r.[Dimensions_GoodyNum]
        AND (m.[Dimensions_Identifier] = r.[Dimensions_Identifier] OR (m.[Dimensions_Identifier] IS NULL AND r.[Dimensions_Identifier] IS NULL))
    WHERE r.[Period] > @PeriodStart AND r.[Period] <= @Period;
END
