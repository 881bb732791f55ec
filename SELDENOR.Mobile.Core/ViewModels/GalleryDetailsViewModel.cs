/*
 * Holds one gallery element and the design settings used to show it on the details page, and
 * tracks each page start against the app id with the element's text as the label.
 */
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.Gallery;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class GalleryDetailsViewModel : BaseViewModel
    {
        private GalleryElement _galleryElement;
        private DesignConfig _designConfig;

        public GalleryDetailsViewModel(GalleryElement galleryElement, DesignConfig designConfig, string appId)
        {
            GalleryElement = galleryElement;
            DesignConfig = designConfig;
            AppId = appId;
        }

        public string AppId { get; set; }

        public GalleryElement GalleryElement
        {
            get { return _galleryElement; }
            set { Set(() => GalleryElement, ref _galleryElement, value); }
        }

        public DesignConfig DesignConfig
        {
            get { return _designConfig; }
            set { Set(() => DesignConfig, ref _designConfig, value); }
        }

        public override void OnStart()
        {
            base.OnStart();

            // Dereferences GalleryElement, so it must be non-null here. Elements built from
            // hierarchical items copy only a source URL and a type, so their text is null.
            MobileAnalytics.TrackScreen("GalleryDetailsPage", AppId, GalleryElement.Text);
        }
    }
}
