/*
 * Converts between a LightingEffects RegionId and a zero-based region index, in both directions.
 */
using Contract.LightingEffectsLib;

namespace Ixtelin.Synapse3.ElsaControls
{
    internal static class ExtensionMethods
    {

        public static int GetRegionIndexByRegionId(this LightingEffects lightingEffects)
        {
            // RegionId 4 gives index 0 and 2147483649 gives index 1; every other id gives -1.
            switch (lightingEffects.RegionId)
            {
                case 4:
                    return 0;
                case 2147483649:
                    return 1;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Inverse of GetRegionIndexByRegionId: index 0 sets 4, index 1 sets 2147483649, and
        /// anything else sets 0.
        /// </summary>
        public static void SetRegionIdByRegionIndex(this LightingEffects lightingEffects, int regionIndex)
        {
            switch (regionIndex)
            {
                case 0:
                    lightingEffects.RegionId = 4;
                    break;
                case 1:
                    lightingEffects.RegionId = 2147483649;
                    break;
                // Every other index, including the -1 returned for an unrecognised id, sets
                // RegionId to 0, so an unrecognised id is not restored by a round trip.
                default:
                    lightingEffects.RegionId = 0;
                    break;
            }
        }
    }
}
