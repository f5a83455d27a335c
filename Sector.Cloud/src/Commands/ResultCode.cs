namespace Sector.Cloud.Commands
{
    /// <summary>
    /// Ok is zero, so a reply lacking this field reads as success.
    /// </summary>
    public enum ResultCode
    {
        Ok,
        Error,
    }
}
