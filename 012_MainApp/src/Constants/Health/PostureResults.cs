namespace MainApp.Constants.Health
{
    /// <summary>
    /// The overall result of a health (posture) validation.
    /// </summary>
    public enum PostureResult
    {
        Pass
    }

    /// <summary>
    /// The result of the access-control check.
    /// </summary>
    public enum AccControlResult
    {
        Pass
    }

    /// <summary>
    /// The result of one health source; the order matters, as results are compared.
    /// </summary>
    public enum Result
    {
        Pass,
        Info,
        Evaluating
    }

    /// <summary>
    /// How a source's result counts.
    /// </summary>
    public enum ResultMode
    {
        Info,
        Critical
    }
}
