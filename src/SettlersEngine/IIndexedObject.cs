namespace SettlersEngine
{
    /// <summary>
    /// An item that keeps its own slot in the priority queue that holds it.
    /// </summary>
    public interface IIndexedObject
    {
        int Index { get; set; }
    }
}
