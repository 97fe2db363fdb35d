/*
 * Each flag sets the high bit 0x80000000 plus one low bit, so combined members keep the high bit:
 * Users | World gives 0x80000011.
 */
using System;

namespace BriroFen.Common.Wpf.UserControls.ActiveDirectory
{
    /// <summary>
    /// A uint base lets values with the top bit set fit without going negative.
    /// </summary>
    [Flags]
    public enum BuiltInPrincipals : uint
    {
        Users = 0x80000001,
        LocalGroups = 0x80000002,
        GlobalGroups = 0x80000004,
        Computers = 0x80000008,
        World = 0x80000010,
        AuthenticatedUser = 0x80000020,
        Anonymous = 0x80000040,
        Batch = 0x80000080,
        CreatorOwner = 0x80000100,
        CreatorGroup = 0x80000200,
        Dialup = 0x80000400,
        Interactive = 0x80000800,
        Network = 0x80001000,
        Service = 0x80002000,
        System = 0x80004000,
        ExcludeBuiltinGroups = 0x80008000,
        TerminalServer = 0x80010000,
        AllWellknownSids = 0x80020000,
        LocalService = 0x80040000,
        NetworkService = 0x80080000,
        RemoteLogon = 0x80100000,
        InternetUser = 0x80200000,
        OwnerRights = 0x80400000,
        Services = 0x80800000,
    }
}
