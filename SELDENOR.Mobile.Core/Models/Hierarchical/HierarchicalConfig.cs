/*
 * Holds hierarchical items and a layout name; the name maps case-insensitively to LayoutType, and
 * a null or unmatched name yields Default.
 */
using System;
using System.Collections.Generic;
using SELDENOR.Mobile.Core.Models.Config;
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.Hierarchical
{
    public class HierarchicalConfig
    {
        public List<HierarchicalElement> HierarchicalItems { get; set; }
		public string Layout { get; set; }
		public LayoutType LayoutType
		{
			get
			{
				LayoutType layoutType;
				if(Enum.TryParse(Layout, true, out layoutType))
				{
					return layoutType;
				}

				return LayoutType.Default; 
			}
            
		}
    }
}
