/*
 * Names the key agreement curves a profile can use; P256 is the default.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum VPNProfileKeyAgreementProtocolModel
    {
        P256,
        P384,
        P521,
        X25519,
        X448
    }
}
