/*
 * Identifies which kind of host the code runs in; Default is zero.
 */
namespace BriroFen.Common.Logging
{
    public enum MipEnvironmentType
    {
        Default, 
        ManagementClientPlugin,
        SmartClientPlugin,
        EventServerPlugin,
        WindowsService,
        WindowsServiceTray
    }
}
