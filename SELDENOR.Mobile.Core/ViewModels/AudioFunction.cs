using GalaSoft.MvvmLight;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models.Gallery;

namespace SELDENOR.Mobile.Core.ViewModels
{
    /// <summary>
    /// Wraps one audio function; the constructor only stores it and nothing can play until
    /// Initialize supplies the services.
    /// </summary>
    public class AudioFunction : ViewModelBase
    {
        private readonly ApplicationFunction _function;
        private IAudioService _audioService;
        private ISystemInfo _systemInfo;
        private bool _isReadyToPlay;
        private bool _isPlaying;

        public AudioFunction(ApplicationFunction function)
        {
            _function = function;
        }

        public void Initialize(IAudioService audioService, ISystemInfo systemInfo)
        {
            _audioService = audioService;
            _systemInfo = systemInfo;

            // Playback starts automatically as soon as the service reports ready, so callers never
            // call Play for the first start. Calling Initialize twice attaches a second handler and
            // Play then runs twice per ready event.
            _audioService.ReadyToPlay += (s, e) =>
            {
                IsReadyToPlay = true;
                Play();
            };
            // The handler is attached before the data source is set so a ready event raised during
            // SetDataSource is not missed.
            _audioService.SetDataSource(_function.Data);
        }

        public ApplicationFunction ApplicationFunction
        {
            get { return _function; }
        }

        public bool IsReadyToPlay
        {
            get { return _isReadyToPlay; }
            set { Set(() => IsReadyToPlay, ref _isReadyToPlay, value); }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
            set { Set(() => IsPlaying, ref _isPlaying, value); }
        }

        /// <summary>
        /// IsPlaying only mirrors the calls made here; it is set whether or not the service
        /// actually started.
        /// </summary>
        public void Play()
        {
            _audioService.Play();
            IsPlaying = true;
        }

        public void Pause()
        {
            _audioService.Pause();
            IsPlaying = false;
        }

        public void Stop()
        {
            _audioService.Stop();
            IsPlaying = false;
        }
    }
}
