/*
 * Flag set of places to search, one bit each. All joins every bit from LocalComputer to
 * UserEntered, giving 0x7F, and None is 0.
 */
using System;

namespace BriroFen.Common.Wpf.UserControls.ActiveDirectory
{
    [Flags]
    public enum DirectoryLocations
    {
        None = 0,
        LocalComputer = 0x00000001,
        JoinedDomain = 0x00000002,
        EnterpriseDomain = 0x00000004,
        GlobalCatalog = 0x00000008,
        ExternalDomain = 0x00000010,
        Workgroup = 0x00000020,
        UserEntered = 0x00000040,
        All = LocalComputer | JoinedDomain | EnterpriseDomain | GlobalCatalog | ExternalDomain | Workgroup | UserEntered,
    }
}
