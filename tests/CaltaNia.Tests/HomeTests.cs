/*
 * Drives the home tab through the test harness, with a fresh Harness for each test. Each test
 * edits the harness's backend state, opens the tab with OpenHome, and then asserts on one of three
 * things: the screen text that each Do call returns, the backend state afterwards, or the
 * MonkeyCache barrel. Changes to h.State that should shape what the tab loads are made before
 * OpenHome. Tree walks the live Xamarin.Forms logical tree, so a test can check a property such as
 * a label's TextColor on the rendered page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CaltaNia.Helpers;
using CaltaNia.Models;
using MonkeyCache.FileStore;
using Xamarin.Forms;
using Xunit;

namespace CaltaNia.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// The card number the signed-in client is expected to hold. Tests find it on the home
        /// screen, compare it with the cached client info and tap it to open the card page.
        /// </summary>
        const string Card = "70000000000012345";

        /// <summary>
        /// Signs in, then taps the Главная tab explicitly so every home test starts from that tab,
        /// and returns its screen text.
        /// </summary>
        static string OpenHome(Harness h)
        {
            h.Login();
            return h.Do("tap Главная");
        }

        /// <summary>
        /// Yields the element itself first, then every descendant depth first by recursing through
        /// IElementController.LogicalChildren. For example, a page holding a stack that holds a
        /// label yields page, stack and label in that order.
        /// </summary>
        static IEnumerable<Element> Tree(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        [Fact]
        public void HomeShowsTheCardBalanceTierGaugeDiscountsAndBoughtTickets()
        {
            using var h = new Harness();
            // An empty platinum accrual percent must not stop the tab from rendering, because
            // every assertion below still expects the full home screen.
            h.State.Loyalty.PlatinumAccrualPercent = "";
            var screen = OpenHome(h);
            Assert.Contains(Card, screen);
            Assert.Contains("2350", screen);
            Assert.Contains("Серебряный", screen);
            // For a silver client the screen text must not carry this colour value.
            Assert.DoesNotContain("#8F8F8F", screen);
            // Anchoring on the preceding newline makes the match a "5%" that starts its own line,
            // not one inside a longer value such as "15%".
            Assert.Contains(Environment.NewLine + "5%", screen);
            Assert.Contains("До золота в ", screen);
            Assert.Contains("Баллов за период: 3200", screen);
            Assert.Contains("Золото с 5000", screen);
            Assert.Contains("Платина с 15000", screen);
            Assert.Contains("Абонемент на пять моек", screen);
            Assert.DoesNotContain("Подкачка шин", screen);
            // Хот-дог is held back until Показать ещё is tapped below.
            Assert.DoesNotContain("Хот-дог", screen);

            screen = h.Do("tap Показать ещё");
            Assert.Contains("Хот-дог", screen);
            // Bracketed text marks a button on the screen, so this checks that the expand button
            // itself is gone once everything is shown.
            Assert.DoesNotContain("[Показать ещё]", screen);

            // Tapping the card number opens that card's own page, which offers blocking.
            screen = h.Do("tap " + Card);
            Assert.Contains("Карта " + Card, screen);
            Assert.Contains("[Блокировка карты]", screen);
        }

        [Fact]
        public void AClientWhoseOnlyCardIsCancelledStillSeesTheTierGauge()
        {
            using var h = new Harness();
            // With the client's only card cancelled, the tier data must still load. The gauge is
            // judged by its period points and gold threshold.
            h.State.Clients[0].Cards[0].CardStatusCode = "Аннулирована";
            var screen = OpenHome(h);
            Assert.Contains("Баллов за период: 3200", screen);
            Assert.Contains("Золото с 5000", screen);
        }

        [Fact]
        public void RepliesTheHomeTabAsksForAtOnceAreCachedEachUnderItsOwnRequest()
        {
            using var h = new Harness();
            OpenHome(h);
            // Each reply is read back from the barrel under the API path it was requested with.
            // This shows that replies fetched together do not overwrite one another's entry.
            Assert.Equal(Card, Barrel.Current.Get<ObservableCollection<ClientInfo>>(ApiPath.Client.GetClientInfo)[0].CardNumber);
            Assert.Equal(5000, Barrel.Current.Get<LoyaltySettings>(ApiPath.Client.GetLoyaltySettings).GoldThreshold);
            Assert.Contains(Barrel.Current.Get<ObservableCollection<Discount>>(ApiPath.Promotions.GetDiscount), d => d.Name == "Хот-дог");
        }

        [Fact]
        public void BlockingAndUnblockingChangeTheCardOnTheBackendAndOnScreen()
        {
            using var h = new Harness();
            OpenHome(h);
            // Do runs its commands in order and returns the screen after the last one. Here it
            // opens the card page and then the block prompt.
            h.Do("tap " + Card, "tap Блокировка карты");
            var screen = h.Do("tap Да");
            // The button label itself contains Блокировка, so it is cut out before checking that a
            // blocked status shows.
            Assert.Contains("Блокировка", screen.Replace("[Блокировка карты]", ""));
            // Blocking leaves a non-empty block reason on the backend card. Unblocking below sets
            // it back to an empty string, not null.
            Assert.False(string.IsNullOrEmpty(h.State.Clients[0].Cards[0].TatReasonBlock));

            h.Do("tap Блокировка карты");
            screen = h.Do("tap Да");
            Assert.DoesNotContain("Блокировка", screen.Replace("[Блокировка карты]", ""));
            Assert.Equal("", h.State.Clients[0].Cards[0].TatReasonBlock);
        }

        [Fact]
        public void TransferringTenBonusesLowersTheBalanceAndIsRecorded()
        {
            using var h = new Harness();
            OpenHome(h);
            // Opens the transfer form, types 10 into the Entry and submits. The next steps confirm
            // with Да and dismiss the result with Ок.
            h.Do("tap Перевести бонусы", "type Entry 10", "tap Перевести");
            h.Do("tap Да");
            var screen = h.Do("tap Ок");
            // The starting balance of 2350 minus 10 gives 2340, both on screen and on the backend.
            Assert.Contains("2340", screen);
            Assert.Equal(2340m, h.State.Clients[0].Balance);
            // The transfer is also recorded as a transaction that redeems 10 points under the
            // product name Перевод бонусов.
            Assert.Contains(h.State.Clients[0].Transactions, t => t.RedeemedPoints == 10 && t.ProductName == "Перевод бонусов");
        }

        [Fact]
        public void AnAmountThatIsNotAWholeNumberIsRefused()
        {
            using var h = new Harness();
            OpenHome(h);
            var screen = h.Do("tap Перевести бонусы", "type Entry abc", "tap Перевести");
            Assert.Contains("Вы ввели некорректное количество бонусов", screen);
            // The refused amount leaves the starting balance of 2350 untouched.
            Assert.Equal(2350m, h.State.Clients[0].Balance);
        }

        [Theory]
        [InlineData(5000, "Золотой", "#f3b15e", "До платины в ")]
        [InlineData(15000, "Платиновый", "#848C97", "Максимальный уровень лояльности")]
        public void TierColourAndGaugeTextFollowTheThresholds(int points, string tier, string colour, string before)
        {
            using var h = new Harness();
            // Qualifying points set before sign-in choose the tier. 5000 reaches the gold
            // threshold and 15000 the platinum one shown in the first test.
            h.State.Clients[0].QualPoints = points;
            var screen = OpenHome(h);
            Assert.Contains(tier, screen);
            // The colour is read from the first Label in the main page's logical tree whose text
            // equals the tier name, and is compared as a Color value.
            Assert.Equal(Color.FromHex(colour), Tree(h.Phone.App.MainPage).OfType<Label>().First(l => l.Text == tier).TextColor);
            // A gold client is shown the distance to platinum. Platinum is the top level, so the
            // maximum-level text replaces the gauge text.
            Assert.Contains(before, screen);
        }

        [Fact]
        public void DiscountsWithStampsComeFirstByFewestMissingAndANearlyFullOneShowsItsGift()
        {
            using var h = new Harness();
            // With ProdNum set to 2 on the hotdog discount, Хот-дог must not be among the
            // discounts shown.
            h.State.Discounts.Single(d => d.Id == "hotdog").ProdNum = 2;
            // Five coffee stamps make the coffee discount the one with the fewest missing. It
            // therefore sorts first and shows its gift line.
            h.State.Clients[0].Stamps["coffee"] = 5;
            var screen = OpenHome(h);
            var wash = screen.IndexOf("Автомойка");
            var washer = screen.IndexOf("Омывающая жидкость");
            var coffee = screen.IndexOf("Кофе");
            // Order is judged by first index in the screen text. The whole screen is passed as the
            // failure message, so a failing run shows the layout.
            Assert.True(coffee < wash && wash < washer, screen);
            Assert.DoesNotContain("Хот-дог", screen);
            Assert.Contains("Соберите все отметки и получите кофе в подарок", screen);
        }
    }
}
