namespace MainApp.Helpers
{
    /// <summary>
    /// The page that a message to the user was raised on.
    /// </summary>
    public enum STPDisplay
    {
        System
    }
}
