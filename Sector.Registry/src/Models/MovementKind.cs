/*
 * Enum with two values: Receipt and Expense.
 */
namespace Sector.Registry.Models
{
    public enum MovementKind
    {
        /// <summary>
        /// Receipt is 0, so an unset MovementKind reads as Receipt.
        /// </summary>
        Receipt,
        Expense
    }
}
