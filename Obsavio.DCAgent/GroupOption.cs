/*
 * Three choices for groups: not sent, sent by group name, or by distinguished name.
 */
namespace Obsavio.DCAgent
{
    public enum GroupOption
    {
        DoNotSend = 0,
        GroupName = 1,
        DistinguishedName = 2
    }
}
