/*
 * Describes one hierarchical item. Its Type string parses case-insensitively to ElementType on
 * each read and throws when unmatched. LayoutType is excluded from JSON and set in code.
 */
using System;
using SELDENOR.Mobile.Core.Models.Config;
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.Hierarchical
{
    public class HierarchicalElement
    {
        public string Type { get; set; }
        public ElementType ElementType
        {
            get
            {
                return (ElementType)Enum.Parse(typeof(ElementType),Type,true);
            }
        }
        public string ThumbnailUrl { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string SourceUrl { get; set; }
		[JsonIgnore] public LayoutType LayoutType { get; set; }
    }
}
