/*
 * Flag set of directory object kinds, one bit each. All combines the six kinds into 0x3F, and None
 * is 0.
 */
using System;

namespace BriroFen.Common.Wpf.UserControls.ActiveDirectory
{
    [Flags]
    public enum DirectoryObjectTypes
    {
        None = 0,
        Users = 0x00000001,
        Groups = 0x00000002,
        Computers = 0x00000004,
        Contacts = 0x00000008,
        BuiltInGroups = 0x00000010,
        WellKnownPrincipals = 0x00000020,
        All = Users | Groups | Computers | Contacts | BuiltInGroups | WellKnownPrincipals,
    }
}
