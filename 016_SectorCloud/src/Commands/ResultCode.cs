namespace Sector.Cloud.Commands
{
    /// <summary>
    /// OK is zero, so a reply lacking this field reads as success.
    /// </summary>
    public enum ResultCode
    {
        OK,
        Error,
    }
}
