namespace Services
{
    /// <summary>
    /// A service is stopped until StartUp, and again after ShutDown.
    /// </summary>
    public enum SrvState
    {
        Stoped,
        Running,
    }
}
