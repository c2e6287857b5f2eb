namespace VELVEREN.Event
{
    /// <summary>
    /// Payload passed through EventManager to its listeners.
    /// </summary>
    public interface IEventData
    {
    }
}
