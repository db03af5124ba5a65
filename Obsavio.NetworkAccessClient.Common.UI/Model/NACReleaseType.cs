/*
 * Names the release types of the client; GA is zero, the default.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum NACReleaseType
    {
        GA,
        InternalNightbuild,
        InternalBeta,
        ExternalBeta
    }
}
