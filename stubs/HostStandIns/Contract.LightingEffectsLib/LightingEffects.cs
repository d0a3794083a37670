// Stand-in for Contract.LightingEffectsLib.LightingEffects of the lighting service's contract:
// one effect (a quick effect of a region, or a light pac) and the devices it is sent to.
using Contract.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Contract.LightingEffectsLib
{
    public class LightingEffects
    {
        public string Effect { get; set; }
        public string Duration { get; set; }
        public string Direction { get; set; }
        public List<RzColor> Colors { get; set; } = new List<RzColor>();
        public List<Device> Devices { get; set; } = new List<Device>();
        public List<Profile> Profiles { get; set; } = new List<Profile>();
        public Device Device { get; set; }
        public uint RegionId { get; set; }
        public bool RandomColor { get; set; }
        public RzRect ScreenRect { get; set; }
        public float BoostLevel { get; set; }
        public Guid Guid { get; set; }

        /// <summary>
        /// A light pac's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A copy with lists and colours of its own, so changing the copy leaves this effect as it is.
        /// </summary>
        public LightingEffects Clone()
        {
            LightingEffects copy = (LightingEffects)MemberwiseClone();
            copy.Colors = Colors.Select(x => new RzColor(x)).ToList();
            copy.Devices = new List<Device>(Devices);
            copy.Profiles = new List<Profile>(Profiles);
            copy.ScreenRect = ScreenRect == null ? null : new RzRect { left = ScreenRect.left, top = ScreenRect.top, right = ScreenRect.right, bottom = ScreenRect.bottom };
            return copy;
        }
    }
}
