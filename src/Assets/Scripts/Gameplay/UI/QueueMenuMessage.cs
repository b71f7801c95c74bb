/// <summary>
/// Holds at most one pending menu message in static state; Set overwrites it, Clear drops it, and
/// Consume returns it and clears it.
/// </summary>
public static class QueueMenuMessage
{
    public static MenuMessageType? messageType { get; private set; } = null;

    public static void Set(MenuMessageType type)
    {
        messageType = type;
    }

    public static void Clear()
    {
        messageType = null;
    }

    public static MenuMessageType? Consume()
    {
        var msg = messageType;
        messageType = null;
        return msg;
    }
}
