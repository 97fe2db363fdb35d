/*
 * Exposes a settable IsActive flag and an IsActiveChanged event for observers.
 */
using System;

namespace BriroFen.Common.Wpf.MVVMHelpers.Commands
{
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}
