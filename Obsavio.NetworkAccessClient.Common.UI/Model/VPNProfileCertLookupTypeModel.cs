/*
 * Names the fields a certificate lookup can match on; BySubject is the default.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum VPNProfileCertLookupTypeModel
    {
        BySubject,
        ByIssuer,
        BySerialNumber,
        ByThumbprint,
        ByTemplateOID
    }
}
