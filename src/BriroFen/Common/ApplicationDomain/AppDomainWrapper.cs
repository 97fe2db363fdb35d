/*
 * Builds a separate application domain based in the folder of the assembly holding this class,
 * then has that domain load every DLL in a configured subfolder. CreateInstance creates a T inside
 * the domain and hands it back across the boundary. Dispose unloads the domain. The constructor
 * does all the setup, so the wrapper is usable as soon as it exists.
 */
using System;
using System.Reflection;
using VideoOS.Platform;

namespace BriroFen.Common.ApplicationDomain
{
    public sealed class AppDomainWrapper : IDisposable
    {
        private string applicationName;
        private string domainName;
        private string assembliesFolder;
        private bool disallowBindingRedirects;
        private System.AppDomain appDomain = null;
        private bool disposed = false;

        public AppDomainWrapper(AppDomainModel input)
        {
            Init(input);
        }

        public T CreateInstance<T>()
        {
            Type type = typeof(T);

            // T's assembly must resolve from the new domain's base folder. T must derive from
            // MarshalByRefObject to come back as a proxy, or be serializable to come back as a
            // copy.
            return (T)appDomain.CreateInstanceAndUnwrap(type.Assembly.FullName, type.FullName);
        }

        private void Init(AppDomainModel input)
        {
            applicationName = input.ApplicationName;
            domainName = input.DomainName;
            assembliesFolder = input.AssembliesFolder;
            disallowBindingRedirects = input.DisallowBindingRedirects;

            string path = typeof(AppDomainWrapper).Assembly.Location;

            // Appending a new Guid keeps domain names distinct even when several wrappers share
            // one DomainName.
            appDomain = System.AppDomain.CreateDomain(string.Format("{0}{1}", domainName, Guid.NewGuid()), null, CreateAppDomainSetup(path));
            // A null or empty AssembliesFolder gives the base folder plus a backslash, so the base
            // folder itself is scanned.
            LoadAssemblies(System.IO.Path.GetDirectoryName(path) + "\\" + this.assembliesFolder);
        }

        private AppDomainSetup CreateAppDomainSetup(string path)
        {
            return new AppDomainSetup()
            {
                ApplicationBase = System.IO.Path.GetDirectoryName(path),
                ApplicationName = applicationName,
                DisallowBindingRedirects = disallowBindingRedirects
            };
        }

        private void LoadAssemblies(string path)
        {
            if (System.IO.Directory.Exists(path))
            {
                foreach (string file in System.IO.Directory.GetFiles(path, "*.dll"))
                {
                    try
                    {
                        // Files that are not managed assemblies throw BadImageFormatException and
                        // are skipped without a log entry. Any other failure is logged, and the
                        // loop moves on.
                        appDomain.Load(AssemblyName.GetAssemblyName(file));
                    }
                    catch (BadImageFormatException)
                    { }
                    catch (Exception ex)
                    {
                        EnvironmentManager.Instance.Log(true, nameof(LoadAssemblies), ex.Message);
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call do nothing instead of unloading again.
            if (!disposed)
            {
                disposed = true;

                if (disposing)
                {
                    if (appDomain != null)
                        System.AppDomain.Unload(appDomain);
                }
            }
        }
    }
}
