/*
 * Base for the message classes: each instance records its runtime class name and UTC construction
 * time.
 */
using System;

namespace Cat.Desktop.SDK.Services;

public abstract class BaseMessage
{
    public string MessageType { get; }
    public DateTime Timestamp { get; }

    protected BaseMessage()
    {
        MessageType = GetType().Name;
        Timestamp = DateTime.UtcNow;
    }
}
