/*
 * Declares a single BeginInvoke call that takes an Action to run.
 */
using System;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IDispatcher
    {
        void BeginInvoke(Action action);
    }
}
