using MainApp.Events;
using MainApp.Helpers.MessageBuilder;

namespace MainApp.Models.Events
{
    /// <summary>
    /// Tells that the service has new health (posture) information.
    /// </summary>
    public class PostureInformationResult : Message
    {
        public PostureInformationResult(bool caInstallationRequired) : base(MessageEvent.PostureInformationResult)
        {
            CAInstallationRequired = caInstallationRequired;
        }

        public bool CAInstallationRequired { get; }
    }
}
