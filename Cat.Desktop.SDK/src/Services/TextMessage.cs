/*
 * Message carrying a single free-text string, stored as given by the constructor.
 */
namespace Cat.Desktop.SDK.Services
{
    
    public class TextMessage : BaseMessage
    {
        public string Message { get; }
        public TextMessage(string message)
        {
            Message = message;
        }
    }
    
}
