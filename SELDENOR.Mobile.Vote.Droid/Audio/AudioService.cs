using Android.Media;
using System;
using SELDENOR.Mobile.Core.Interfaces;

namespace SELDENOR.Mobile.Vote.Droid.Audio
{
    /// <summary>
    /// Wraps one MediaPlayer at a time. Each SetDataSource call releases the previous player, creates
    /// a new one and stores it in the player field.
    /// </summary>
    public class AudioService : IAudioService
    {
        public AudioService()
        {
        }

        /// <summary>
        /// Does nothing until SetDataSource has created a player.
        /// </summary>
        public void Play()
        {
            player?.Start();
        }

        public void Pause()
        {
            player?.Pause();
        }

        public void Stop()
        {
            if (player != null)
            {
                player.Stop();
                player.Release();
                player = null;
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it, and exceptions after the first
        /// await are not returned to them. Failures from setting the source are only logged, and
        /// the player is then not prepared.
        /// </summary>
        public async void SetDataSource(string path)
        {
            player?.Release();
            player = new MediaPlayer();
            player.Reset();
            player.SetAudioStreamType(Stream.Music);
            try
            {
                await player.SetDataSourceAsync(path);
            }
            catch (Java.Lang.IllegalArgumentException e)
            {
                Console.WriteLine("Error: " + e.Message);
                return;
            }
            catch (Java.Lang.IllegalStateException e)
            {
                Console.WriteLine("Error: " + e.Message);
                return;
            }
            catch (Java.IO.IOException e)
            {
                Console.WriteLine("Error: " + e.Message);
                return;
            }
            // On a playback error the player is stopped and released.
            player.Error += (sender, args) => 
            {
                Console.WriteLine("Error in playback resetting: " + args.What);
                Stop();
            };
            player.PrepareAsync();
            // ReadyToPlay is raised only from the player's Prepared callback.
            player.Prepared += (sender, args) => { OnReadyToPlay(EventArgs.Empty); };
            // Reaching the end of the stream stops and releases the player.
            player.Completion += (sender, args) => { Stop(); };
        }

        #region Events
        public event EventHandler ReadyToPlay;
        public void OnReadyToPlay(EventArgs e)
        {
            ReadyToPlay?.Invoke(this, e);
        }
        #endregion

        #region Private members
        private MediaPlayer player;
        #endregion

        #region Public members
        public bool IsPlaying => player != null && player.IsPlaying;

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated calls no-ops. The finalizer path skips the player because it is
        /// a managed wrapper.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing && player != null)
            {
                // Dispose of managed resources.
                player.Stop();
                player.Reset();
                player.Release();
                player.Dispose();
            }

            disposed = true;
        }

        ~AudioService()
        {
            Dispose(false);
        }
        #endregion
    }
}
