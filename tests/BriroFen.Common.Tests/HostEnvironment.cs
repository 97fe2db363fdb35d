using System;
using VideoOS.Platform;

namespace BriroFen.Common.Tests
{
    /// <summary>Sets the stand-in host's environment type and mode for one test and puts them back.</summary>
    public abstract class HostEnvironment : IDisposable
    {
        private readonly EnvironmentType environmentType = EnvironmentManager.Instance.EnvironmentType;
        private readonly Mode mode = EnvironmentManager.Instance.Mode;

        protected static void Set(EnvironmentType environmentType, Mode mode = Mode.ClientLive)
        {
            EnvironmentManager.Instance.EnvironmentType = environmentType;
            EnvironmentManager.Instance.Mode = mode;
        }

        public virtual void Dispose() => Set(environmentType, mode);
    }
}
