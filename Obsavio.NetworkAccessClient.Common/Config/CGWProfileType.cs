/*
 * Lists the profile kinds; None is zero, so any unset field reads as None.
 */
namespace Obsavio.NetworkAccessClient.Common.Config
{
    public enum CGWProfileType
    {
        None = 0,
        Gateway = 1,
        Site = 2
    }
}
