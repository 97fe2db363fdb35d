using System;
using System.IO;

namespace BriroFen.Common.Tests
{
    /// <summary>A fresh folder for each test, removed afterwards.</summary>
    public abstract class TempFolder : IDisposable
    {
        protected readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "BriroFenTests", Guid.NewGuid().ToString("N"))).FullName;

        public virtual void Dispose() => Directory.Delete(Root, true);
    }
}
