namespace MainApp.Constants.Health
{
    /// <summary>
    /// The overall result of a health (posture) validation, from the service's health state.
    /// </summary>
    public enum PostureResult
    {
        Unknown,
        Pass,
        Fail
    }

    /// <summary>
    /// The result of the access-control check: the service's isolation state.
    /// </summary>
    public enum AccControlResult
    {
        Unknown = (int)EHAIsolationState.IsolationstateUnknown,
        Pass = (int)EHAIsolationState.IsolationstateNotrestricted,
        Probation = (int)EHAIsolationState.IsolationstateInprobation,
        Fail = (int)EHAIsolationState.IsolationstateRestrictedaccess
    }

    /// <summary>
    /// The result of one health source; the order matters, as results are compared.
    /// </summary>
    public enum Result
    {
        Pass,
        Fail,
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
