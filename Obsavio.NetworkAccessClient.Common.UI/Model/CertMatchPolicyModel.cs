/*
 * Names two certificate match policies, All or One; All is the default.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum CertMatchPolicyModel
    {
        All,
        One
    }
}
