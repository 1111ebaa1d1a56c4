/*
 * Check the promotions tab after login. The first test covers section order and what a tap on a
 * promotion opens. The second covers the category filters, including one left empty by removing
 * its promotions from the backend before sign-in.
 */
using System;
using System.IO;
using Xunit;

namespace CaltaNia.Tests
{
    public class BenefitsTests
    {
        [Fact]
        public void TabShowsPromotionsBySectionAndATapOpensItsLink()
        {
            using var h = new Harness();
            h.Login();
            // "wait 1" lets the promotions load before the screen is read.
            var screen = h.Do("tap Акции", "wait 1");
            // The headers and cards must appear in exactly this order on consecutive lines, each
            // section followed by its own promotion.
            Assert.Contains(string.Join(Environment.NewLine, "Персональные предложения", "[promo-personal]",
                "Накопительные акции", "[promo-accumulate]", "Предложения партнеров", "[promo-partner]"), screen);

            // The Harness has already pointed Console at its own writer. This swaps in a local one
            // just for the tap and restores the Harness's writer in finally, even if the tap
            // throws.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                h.Do("tap promo-partner");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("[device] browser: https://info.example/promo/partner", output.ToString());
        }

        [Fact]
        public void EachFilterShowsOnlyItsCategoryAndAnEmptyOneSaysSo()
        {
            using var h = new Harness();
            // Removed before Login so the phone never loads any promotion of that category.
            h.State.Promotions.RemoveAll(p => p.PartnerCategory == "Накопительные");
            h.Login();
            h.Do("tap Акции", "wait 1");
            var screen = h.Do("tap Другие");
            // A promotion with no category counts as "Другие".
            Assert.Contains("[promo-weekend]", screen);
            Assert.Contains("[promo-other]", screen);
            Assert.DoesNotContain("[promo-personal]", screen);
            screen = h.Do("tap Накопительные");
            Assert.Contains("На данный момент для вас нет накопительных акций", screen);
            // No "[promo-" card at all proves the empty filter shows only its message.
            Assert.DoesNotContain("[promo-", screen);
        }
    }
}
