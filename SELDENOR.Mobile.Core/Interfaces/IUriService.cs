/*
 * Declares an attempt to open a uri string, which is treated as absolute by default.
 */
using System;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IUriService
    {
        void TryOpenUri(string uri, UriKind kind = UriKind.Absolute);
    }
}
