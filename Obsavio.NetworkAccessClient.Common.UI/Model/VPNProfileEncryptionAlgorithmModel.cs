/*
 * Names the encryption algorithm choices for a profile; None is zero, so an unset field reads as
 * None.
 */
namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum VPNProfileEncryptionAlgorithmModel
    {
        None,
        Blowfish,
        CAST,
        DES,
        TripleDES,
        AES128CBC,
        AES256CBC,
        AES128CTR,
        AES256CTR,
        AES128GCM,
        AES256GCM
    }
}
