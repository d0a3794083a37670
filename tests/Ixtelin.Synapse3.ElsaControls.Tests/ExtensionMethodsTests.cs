using Contract.LightingEffectsLib;
using Xunit;

namespace Ixtelin.Synapse3.ElsaControls.Tests
{
    /// <summary>
    /// Every quick effect handler finds its panel from the effect's region id and stamps the
    /// region id back before sending: global is panel -1 (id 0), pump panel 0 (id 4), fan panel 1
    /// (id 2147483649).
    /// </summary>
    public class ExtensionMethodsTests
    {
        [Theory]
        [InlineData(4u, 0)]
        [InlineData(2147483649u, 1)]
        [InlineData(0u, -1)]
        public void GetRegionIndexByRegionId_MapsRegionIdToPanel(uint regionId, int regionIndex)
        {
            var effect = new LightingEffects { RegionId = regionId };

            Assert.Equal(regionIndex, effect.GetRegionIndexByRegionId());
        }

        [Theory]
        [InlineData(0, 4u)]
        [InlineData(1, 2147483649u)]
        [InlineData(-1, 0u)]
        public void SetRegionIdByRegionIndex_MapsPanelToRegionId(int regionIndex, uint regionId)
        {
            var effect = new LightingEffects { RegionId = 123 };

            effect.SetRegionIdByRegionIndex(regionIndex);

            Assert.Equal(regionId, effect.RegionId);
        }

        [Fact]
        public void RegionIdSurvivesRoundTripThroughPanelIndex()
        {
            foreach (uint regionId in new[] { 0u, 4u, 2147483649u })
            {
                var effect = new LightingEffects { RegionId = regionId };

                effect.SetRegionIdByRegionIndex(effect.GetRegionIndexByRegionId());

                Assert.Equal(regionId, effect.RegionId);
            }
        }
    }
}
