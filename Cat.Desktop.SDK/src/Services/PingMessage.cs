/*
 * Carries no data; the shared Instance serves as a ready-made ping message.
 */
namespace Cat.Desktop.SDK.Services
{
    public class PingMessage : BaseMessage
    {
        public static readonly PingMessage Instance = new PingMessage();

        public PingMessage() : base()
        { 
            
        }
    }
}
