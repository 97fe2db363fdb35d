/*
 * Name formats for directory objects, numbered from 0 in declared order.
 */
namespace BriroFen.Common.Wpf.UserControls.ActiveDirectory
{
    public enum ADsNameType
    {
        DistinguishedName,
        NT4,
        CanonicalName,
        DisplayName,
        UserPrincipalName,
        Sid
    }
}
