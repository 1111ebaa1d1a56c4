/*
 * Checks that the first start shows onboarding with its skip and next buttons, and that a second
 * Start on the same harness goes past it.
 */
using Xunit;

namespace CaltaNia.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchShowsOnboardingAndTheNextStartGoesPastIt()
        {
            using var harness = new Harness();
            var screen = harness.Start();
            Assert.Contains("=== OnBoardingPage", screen);
            Assert.Contains("[Пропустить]", screen);
            Assert.Contains("[Далее]", screen);

            screen = harness.Start();
            Assert.DoesNotContain("OnBoardingPage", screen);
        }
    }
}
