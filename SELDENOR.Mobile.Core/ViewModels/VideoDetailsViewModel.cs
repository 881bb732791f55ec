/*
 * Backs the video details screen for one hierarchical element. Its play command asks the data
 * service to turn the element's source into a playable URL. It then opens the native video page,
 * or shows an error alert when no URL comes back.
 */
using GalaSoft.MvvmLight.Command;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models.Hierarchical;

namespace SELDENOR.Mobile.Core.ViewModels
{
	public class VideoDetailsViewModel : BaseViewModel
	{
        private readonly IDataService _dataService;
		private readonly INativeNavigationService _nativeNavigationService;
		private readonly ProgramViewModel _programViewModel;
		private HierarchicalElement _item;
        private RelayCommand _playVideoCommand;

        public VideoDetailsViewModel(IDataService dataService, INativeNavigationService nativeNavigationService,  HierarchicalElement item, ProgramViewModel programViewModel)
		{
            this._dataService = dataService;
			this._nativeNavigationService = nativeNavigationService;
			this._item = item;
			this._programViewModel = programViewModel;
		}

		#region Fields and properties

		public ProgramViewModel ProgramViewModel {
			get { return _programViewModel; }
		}

		public HierarchicalElement Item
		{
			get { return _item; }
			set { Set(ref _item, value); }
		}

		public RelayCommand PlayVideoCommand
		{
			get
			{
				return _playVideoCommand ??
				       (_playVideoCommand =
					       new RelayCommand(async () =>
					       {
                               // Item is read when the command runs, so a later change to Item is
                               // honoured; the lambda is async inside a RelayCommand, so whoever
                               // executes the command does not wait for it.
                               var url = await _dataService.GetVideoURLAsync(Item.SourceUrl);
                               if (url == null) {
                                    await DialogService.DisplayAlert("Hiba történt", "A videót sajnos nem tudjuk megnyitni!", "OK");
                                   return;
                               }
						       // The resolved URL is passed as the navigation parameter of the
						       // VideoPage route.
						       this._nativeNavigationService.Navigate("VideoPage", url);
					       }));
			}
		}

		#endregion

		#region Override Methods
		public override void OnStart()
		{
			base.OnStart();
            
			MobileAnalytics.TrackScreen("VideoDetailsPage");
        }
        #endregion
    }
}
