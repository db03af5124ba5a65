namespace MainApp.Events
{
    /// <summary>
    /// What a Message that the app's parts send each other tells of.
    /// </summary>
    public enum MessageEvent
    {
        None,
        DoAuthentication,
        PostureInformationResult,
        CaInfoResult
    }
}
