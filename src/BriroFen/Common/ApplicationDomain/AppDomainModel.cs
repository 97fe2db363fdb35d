/*
 * Holds the settings AppDomainWrapper reads once to name, configure and fill a new application
 * domain.
 */
namespace BriroFen.Common.ApplicationDomain
{
    public class AppDomainModel
    {
        public string ApplicationName { get; set; }

        public string DomainName { get; set; }

        public string AssembliesFolder { get; set; }

        public bool DisallowBindingRedirects { get; set; }
    }
}
