/*
 * Names the service log levels from Info up to Fatal, in that order.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum SystemServiceLogLevelModel
    {
        Info,
        Warning,
        Error,
        Fatal
    }
}
