/*
 * Adds credentials to the domain settings; both start as empty strings rather than null.
 */
namespace BriroFen.Common.ApplicationDomain
{
    public class LoggedInAppDomainModel : AppDomainModel
    {
        public string UserName { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;
    }
}
