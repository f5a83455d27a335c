namespace Cat.Desktop.SDK.Services;

/// <summary>
/// Message keeps its own $type, so any BaseMessage subclass can be wrapped.
/// </summary>
public class MessageWrapper : BaseMessage
{
    // Коррелирующий идентификатор для сопоставления ответов с исходными запросами
    public string CorrelationId { get; set; }

    // Индикатор, является ли данное сообщение ответом
    public bool IsResponse { get; set; }

    // Обёрнутое конкретное сообщение
    public BaseMessage Message { get; set; }
}
