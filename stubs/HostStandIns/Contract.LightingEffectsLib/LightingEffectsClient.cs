// Stand-in for the lighting service's client. The devices that would light up are not here:
// each request is written to the log with RzLogger.
using Contract.Common;
using Ixtelin.Synapse3.Logging;
using System;
using System.Threading.Tasks;

namespace Contract.LightingEffectsLib
{
    public class LightingEffectsClient : IDisposable
    {
        /// <summary>
        /// Sends one region's effect to the device with this handle.
        /// </summary>
        public void SetMultiRegionEffect(long handle, LightingEffects effect)
        {
            RzLogger.WriteLogs("SetMultiRegionEffect, handle " + handle + ", region " + effect.RegionId + ", " + Describe(effect));
        }

        /// <summary>
        /// Sends the effect to every device in its Devices list.
        /// </summary>
        public void Set(LightingEffects effect)
        {
            RzLogger.WriteLogs("Set, " + effect.Devices.Count + " devices, " + Describe(effect));
        }

        /// <summary>
        /// Makes the light pac the active advanced effect.
        /// </summary>
        public void SetActive(LightingEffects pac)
        {
            RzLogger.WriteLogs("SetActive, light pac " + pac.Guid);
        }

        public Task SetEnableChromaStudio(bool enable)
        {
            RzLogger.WriteLogs("SetEnableChromaStudio, " + enable);
            return Task.CompletedTask;
        }

        public Task SetLastEffect(bool enable)
        {
            RzLogger.WriteLogs("SetLastEffect, " + enable);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
        }

        private static string Describe(LightingEffects effect)
        {
            return effect.Effect + ", " + effect.Colors.Count + " colours, direction " + effect.Direction + ", duration " + effect.Duration + ", boost " + effect.BoostLevel + ", random " + effect.RandomColor;
        }
    }
}
