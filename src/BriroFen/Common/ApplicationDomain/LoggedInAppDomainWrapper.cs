using Common.Helpers;
using System;
using VideoOS.Platform;

namespace BriroFen.Common.ApplicationDomain
{
    /// <summary>
    /// Creates an isolated domain and logs in there to the master site's host over http. Dispose
    /// unloads the domain.
    /// </summary>
    public class LoggedInAppDomainWrapper : IDisposable
    {
        private AppDomainWrapper appDomainWrapper;

        public LoggedInAppDomainWrapper(LoggedInAppDomainModel input)
        {
            Init(input);
        }

        public T CreateInstance<T>()
        {
            return appDomainWrapper.CreateInstance<T>();
        }

        public void Dispose()
        {
            appDomainWrapper?.Dispose();
        }

        private void Init(LoggedInAppDomainModel input)
        {
            appDomainWrapper = new AppDomainWrapper(input);

            // Login is created inside the new domain, so the session belongs to that domain.
            Login login = appDomainWrapper.CreateInstance<Login>();

            login.Connect(new System.Uri("http://" + EnvironmentManager.Instance.MasterSite.ServerId.Uri.Host + "/"), input.UserName, input.Password, false, true);
        }
    }
}
