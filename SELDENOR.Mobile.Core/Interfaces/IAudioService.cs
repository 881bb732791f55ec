/*
 * Declares URL-sourced audio playback controls and a ReadyToPlay event.
 */
using System;

namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IAudioService
    {
        event EventHandler ReadyToPlay;
        void SetDataSource(string url);
        void Play();
        void Pause();
        void Stop();
    }
}
