/*
 * Checks that a plant on a shared profile leaves the safety language model manager uninitialized
 * and without models, while the default split profile initializes it and lists the safety libman.
 */
using PELTELOR.ElreVia.Hosting;
using Xunit;

namespace SafetyIndependence.Tests
{
    public class StartTests
    {
        [Fact]
        public void SharedProfileHooksNothingWhileSplitProfileHooksTheHostAndInitializesTheSafetyManager()
        {
            Plant shared = new Plant(bSharedProfile: true);
            Assert.Empty(shared.Models);
            Assert.False(shared.Host.SafetyLanguageModelMgr.Initialized);

            Plant split = new Plant();
            Assert.Equal(new[] { split.SafetyLib }, split.Models);
            Assert.True(split.Host.SafetyLanguageModelMgr.Initialized);
        }
    }
}
