/*
 * Names the profile authentication hash choices; None is zero, the default value.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum VPNProfileAuthenticationAlgorithmModel
    {
        None,
        MD5,
        SHA1,
        SHA256,
        SHA512
    }
}
