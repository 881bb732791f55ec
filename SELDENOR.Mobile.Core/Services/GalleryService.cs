/*
 * Extension methods that change a GalleryConfig in place and return the same instance, so calls
 * can be chained. One shuffles the items flagged RandomPosition among the slots those items
 * already hold, leaving unflagged items where they are. The other drops functions whose Function
 * value is zero. A null config is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELDENOR.Mobile.Core.Models.Gallery;

namespace SELDENOR.Mobile.Core.Services
{
    public static class GalleryService
    {
        public static GalleryConfig RandomizeGalleryElements(this GalleryConfig galleryConfig)
        {
            if (galleryConfig?.GalleryItems == null || !galleryConfig.GalleryItems.Any(item => item.RandomPosition))
                return galleryConfig;        // No items or no randomization.

            var output = new List<GalleryElement>();
            var inputItems = galleryConfig.GalleryItems;
            //http://stackoverflow.com/questions/273313/randomize-a-liste
            //http://stackoverflow.com/questions/1653046/fastest-way-to-randomly-sort-large-collections
            var randomized = inputItems.Where(e => e.RandomPosition).OrderBy(x => Guid.NewGuid()).ToList();
            int j = 0;

            foreach (var item in inputItems)
            {
                // Each flagged slot takes the next shuffled item, so j ends equal to the flagged
                // count; e.g. A(fixed), B(random), C(random) keeps A first and puts B and C in
                // slots two and three in random order.
                output.Add(item.RandomPosition ? randomized[j++] : item);
            }

            galleryConfig.GalleryItems = output;
            return galleryConfig;
        }

        public static GalleryConfig RemoveUnknownFunctions(this GalleryConfig galleryConfig)
        {
            if (galleryConfig?.Functions == null || !galleryConfig.Functions.Any())
                return galleryConfig;        // No functions defined.

            // The filter is lazy and runs when the ObservableCollection copies it.
            var output = galleryConfig.Functions.Where(f => (int)f.Function != 0);
            galleryConfig.Functions = new System.Collections.ObjectModel.ObservableCollection<ApplicationFunction>(output);
            return galleryConfig;
        }
    }
}
