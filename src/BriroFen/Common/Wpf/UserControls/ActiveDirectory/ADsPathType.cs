/*
 * Path kinds with explicit values 2, 4 and 16; zero is not a member.
 */
namespace BriroFen.Common.Wpf.UserControls.ActiveDirectory
{
    public enum ADsPathType
    {
        NT4 = 2,
        Ldap = 4,
        Sid = 16
    }
}
