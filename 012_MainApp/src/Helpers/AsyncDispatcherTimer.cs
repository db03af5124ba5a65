namespace MainApp.Helpers
{
    /// <summary>
    /// The timer that refreshes the Health tab.
    /// </summary>
    public class AsyncDispatcherTimer
    {
    }
}
