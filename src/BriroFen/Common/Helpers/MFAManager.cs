/*
 * Lazily created single instance that holds the master site item from EnvironmentManager and that
 * site's children, both read once at construction.
 */
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;
namespace BriroFen.Common.Helpers
{
    public class MFAManager
    {
        private static MFAManager instance;
        public static MFAManager Instance => instance ?? (instance = new MFAManager());


        private MFAManager()
        {
            MasterSite = EnvironmentManager.Instance.GetSiteItem(EnvironmentManager.Instance.MasterSite);
            ChildSites = MasterSite?.GetChildren();
        }

       public bool IsMaster => ChildSites != null && ChildSites.Any();

        /// <summary>
        /// An empty child list makes both IsMaster and IsSingleSite false; only a null list, as
        /// when the master site item is null, counts as single site.
        /// </summary>
        public bool IsSingleSite => ChildSites == null;

        public List<Item> ChildSites { get;  }

        public Item MasterSite { get;  }

    }
}
