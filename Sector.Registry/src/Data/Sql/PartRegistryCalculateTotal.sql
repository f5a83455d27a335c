-- Registries.PartRegistryCalculateTotal: the monthly totals of Registries.Parts for one period.
-- RegistryLogic runs it month by month, oldest first, as "exec Registries.PartRegistryCalculateTotal @Period",
-- where @Period is a period of the registry rows (the month bucket Post stamps on them).
--   PartTurnovers: receipts (MovementKind 0) and expenses (MovementKind 1) of the rows of that
--     period, per key (the Dimensions_* columns).
--   PartRemains: receipts minus expenses of all rows up to and including that period, per key; a
--     key whose remains are all zero gets no row.
-- The period's earlier totals are replaced, so a rerun gives the same result. Each row of the period
-- is then pointed at its turnover row (TurnoverId) and remains row (RemainId, null when none is left).
-- Applied by the migration Sector.Registry.Data.RegistryCalculateTotal.
CREATE PROCEDURE [Registries].[PartRegistryCalculateTotal]
    @Period datetime
AS
BEGIN
    SET NOCOUNT ON;

    -- The rows of the period: those after the month before and up to @Period.
    DECLARE @PeriodStart datetime = DATEADD(MONTH, -1, @Period);

    DELETE FROM [Registries].[PartTurnovers] WHERE [Period] = @Period;
    DELETE FROM [Registries].[PartRemains] WHERE [Period] = @Period;

    INSERT INTO [Registries].[PartTurnovers] ([Id], [Period], [Dimensions_Origin], [Dimensions_Document], [Dimensions_Number], [Dimensions_Position], [Dimensions_Identifier],
        [Receipt_Quantity], [Receipt_Brutto], [Receipt_Netto], [Receipt_CustomCost], [Receipt_InvoiceCost],
        [Expense_Quantity], [Expense_Brutto], [Expense_Netto], [Expense_CustomCost], [Expense_InvoiceCost])
    SELECT NEWID(), @Period, [Dimensions_Origin], [Dimensions_Document], [Dimensions_Number], [Dimensions_Position], [Dimensions_Identifier],
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Quantity] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Brutto] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Netto] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_CustomCost] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_InvoiceCost] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_Quantity] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_Brutto] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_Netto] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_CustomCost] ELSE 0 END),
        SUM(CASE WHEN [MovementKind] = 1 THEN [Resources_InvoiceCost] ELSE 0 END)
    FROM [Registries].[Parts]
    WHERE [Period] > @PeriodStart AND [Period] <= @Period
    GROUP BY [Dimensions_Origin], [Dimensions_Document], [Dimensions_Number], [Dimensions_Position], [Dimensions_Identifier];

    INSERT INTO [Registries].[PartRemains] ([Id], [Period], [Dimensions_Origin], [Dimensions_Document], [Dimensions_Number], [Dimensions_Position], [Dimensions_Identifier],
        [Resources_Quantity], [Resources_Brutto], [Resources_Netto], [Resources_CustomCost], [Resources_InvoiceCost])
    SELECT NEWID(), @Period, [Dimensions_Origin], [Dimensions_Document], [Dimensions_Number], [Dimensions_Position], [Dimensions_Identifier],
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Quantity] ELSE -[Resources_Quantity] END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Brutto] ELSE -[Resources_Brutto] END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Netto] ELSE -[Resources_Netto] END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_CustomCost] ELSE -[Resources_CustomCost] END),
        SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_InvoiceCost] ELSE -[Resources_InvoiceCost] END)
    FROM [Registries].[Parts]
    WHERE [Period] <= @Period
    GROUP BY [Dimensions_Origin], [Dimensions_Document], [Dimensions_Number], [Dimensions_Position], [Dimensions_Identifier]
    HAVING SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Quantity] ELSE -[Resources_Quantity] END) <> 0
        OR SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Brutto] ELSE -[Resources_Brutto] END) <> 0
        OR SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_Netto] ELSE -[Resources_Netto] END) <> 0
        OR SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_CustomCost] ELSE -[Resources_CustomCost] END) <> 0
        OR SUM(CASE WHEN [MovementKind] = 0 THEN [Resources_InvoiceCost] ELSE -[Resources_InvoiceCost] END) <> 0;

    UPDATE r SET [TurnoverId] = t.[Id]
    FROM [Registries].[Parts] r
    INNER JOIN [Registries].[PartTurnovers] t ON t.[Period] = @Period
        AND t.[Dimensions_Origin] = r.[Dimensions_Origin]
        AND (t.[Dimensions_Document] = r.[Dimensions_Document] OR (t.[Dimensions_Document] IS NULL AND r.[Dimensions_Document] IS NULL))
        AND t.[Dimensions_Number] = r.[Dimensions_Number]
        AND t.[Dimensions_Position] = r.[Dimensions_Position]
        AND (t.[Dimensions_Identifier] = r.[Dimensions_Identifier] OR (t.[Dimensions_Identifier] IS NULL AND r.[Dimensions_Identifier] IS NULL))
    WHERE r.[Period] > @PeriodStart AND r.[Period] <= @Period;

    UPDATE r SET [RemainId] = m.[Id]
    FROM [Registries].[Parts] r
    LEFT JOIN [Registries].[PartRemains] m ON m.[Period] = @Period
        AND m.[Dimensions_Origin] = r.[Dimensions_Origin]
        AND (m.[Dimensions_Document] = r.[Dimensions_Document] OR (m.[Dimensions_Document] IS NULL AND r.[Dimensions_Document] IS NULL))
        AND m.[Dimensions_Number] = r.[Dimensions_Number]
        AND m.[Dimensions_Position] = r.[Dimensions_Position]
        AND (m.[Dimensions_Identifier] = r.[Dimensions_Identifier] OR (m.[Dimensions_Identifier] IS NULL AND r.[Dimensions_Identifier] IS NULL))
    WHERE r.[Period] > @PeriodStart AND r.[Period] <= @Period;
END
