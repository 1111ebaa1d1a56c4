/*
 * Exercises the season-ticket tab: the Все, Мои and Архив filters, the detail sub-pages, and
 * buying with bonuses, a card, or both. Each test seeds h.State before sign-in with a ticket
 * status, end date or client balance. It then drives taps and reads the returned screen, or the
 * backend's orders and the client's tickets. The purchase arithmetic rests on a 900 price against
 * the default 2350 balance, or against a balance cut to 100 or 450. Phone picks the signed-in
 * client out of h.State.Clients.
 */
using System;
using System.Linq;
using Xunit;

namespace CaltaNia.Tests
{
    public class SeasonTicketsTests
    {
        const string Phone = "79990000001";

        /// <summary>
        /// Cuts the screen from the last "=== page" header onwards, so assertions see only the
        /// topmost page of that name. If the header is absent, LastIndexOf gives -1 and Substring
        /// throws.
        /// </summary>
        static string After(string screen, string page) => screen.Substring(screen.LastIndexOf("=== " + page));

        [Fact]
        public void FiltersShowBuyableAndActiveThenMineThenArchive()
        {
            using var h = new Harness();
            h.Login();
            // Все lists buyable and active tickets. Archived ones such as Подкачка шин and Пять
            // чашек кофе appear only under Архив.
            var screen = h.Do("tap Абонементы", "tap Все");
            Assert.Contains("Абонемент на пять моек", screen);
            Assert.Contains("Десять чашек кофе", screen);
            Assert.Contains("Абонемент на десять моек", screen);
            Assert.DoesNotContain("Подкачка шин", screen);
            Assert.DoesNotContain("Пять чашек кофе", screen);

            // Мои keeps only the client's own tickets, so an unowned buyable one disappears.
            screen = h.Do("tap Мои");
            Assert.Contains("Абонемент на пять моек", screen);
            Assert.DoesNotContain("Десять чашек кофе", screen);

            screen = h.Do("tap Архив");
            Assert.Contains("Подкачка шин", screen);
            Assert.Contains("Пять чашек кофе", screen);
            Assert.DoesNotContain("Абонемент на пять моек", screen);
        }

        [Fact]
        public void AClosedTicketIsArchivedWhenBoughtAndHiddenWhenNot()
        {
            using var h = new Harness();
            foreach (var code in new[] { "SUB-WASH-5", "SUB-COFFEE-10" })
                h.State.Tickets.Single(t => t.ProductCode == code).Status = "Закрыт";
            h.Login();
            var screen = h.Do("tap Абонементы", "tap Все");
            Assert.DoesNotContain("Абонемент на пять моек", screen);
            Assert.DoesNotContain("Десять чашек кофе", screen);
            Assert.Contains("Абонемент на десять моек", screen);
            Assert.Contains("Действующих абонементов не найдено", h.Do("tap Мои"));
            Assert.Contains("Абонемент на пять моек", h.Do("tap Архив"));
        }

        [Fact]
        public void DetailsShowDescriptionProductsAndStations()
        {
            using var h = new Harness();
            h.Login();
            // Подробнее opens a detail page, and After trims the screen to that page so earlier
            // pages cannot satisfy the checks.
            var screen = After(h.Do("tap Абонементы", "tap Все", "tap Подробнее"), "SeasonTicketDetailPage");
            Assert.Contains("Абонемент на пять моек", screen);
            // Remaining uses are shown as "Осталось: n из", and this ticket has 3 left.
            Assert.Contains("Осталось: 3 из", screen);
            Assert.Contains("Пять комплексных моек на любой АЗС сети с мойкой", h.Do("tap Описание"));
            // back returns to the detail page between visits to its three sub-pages.
            h.Do("back");
            Assert.Contains("Автомойка", h.Do("tap Список товаров"));
            h.Do("back");
            screen = h.Do("tap Список АЗС");
            Assert.Contains("АЗС Московский проспект", screen);
            Assert.Contains("АЗС Софийская улица", screen);
        }

        [Fact]
        public void AStationListWithNoStationsMeansEveryStation()
        {
            using var h = new Harness();
            h.Login();
            // The page is opened by route with a Title query. With no stations to list, it shows
            // the all-stations text for the network.
            Assert.Contains("Все АЗС сети \"Северойл\"", h.Do("go ListItemForGasStationSeasonTicketPage?Title=Список АЗС"));
        }

        [Fact]
        public void BonusesThatCoverThePriceBuyTheTicketAndItMovesToMine()
        {
            using var h = new Harness();
            h.Login();
            // The first Оплатить is the ticket's own and opens the form. UseBonus switches bonuses
            // on, and the second Оплатить asks for confirmation. Tapping it again pays.
            var screen = h.Do("tap Абонементы", "tap Все", "tap Оплатить", "tap UseBonus", "tap Оплатить");
            Assert.Contains("С вашего счета будут списаны 900 бонусов, подтвердите оплату?", screen);
            Assert.Contains("Абонемент успешно приобретен", h.Do("tap Оплатить"));
            screen = h.Do("tap Ок");
            // After Ок the list is on Мои, so the bought coffee ticket shows all 10 uses left and
            // the unowned wash ticket is absent.
            Assert.Contains("Осталось: 10 из", screen);
            Assert.DoesNotContain("Абонемент на десять моек", screen);
            var client = h.State.Clients.Single(c => c.Phone == Phone);
            // The default balance of 2350 minus the 900 price leaves 1450.
            Assert.Equal(1450, client.Balance);
            Assert.Contains(client.Tickets, t => t.ProductCode == "SUB-COFFEE-10");
        }

        [Fact]
        public void ATicketTheBonusesDoNotCoverGoesToTheBankFormAndEndsUnpaid()
        {
            using var h = new Harness();
            // A balance of 100 cannot cover the 900 price, so without UseBonus the form goes to
            // card payment for the full amount.
            h.State.Clients.Single(c => c.Phone == Phone).Balance = 100;
            h.Login();
            var screen = h.Do("tap Абонементы", "tap Все", "tap Оплатить", "tap Оплатить");
            // Exactly one order is created, for 900. The bank form's link ends in its order id.
            var order = Assert.Single(h.State.Orders);
            Assert.Equal(900, order.Amount);
            Assert.Contains("/payment/" + order.OrderId + ")", screen);
            // The bank form's own button: the bank answers the order is not paid.
            screen = h.Do("tap Оплатить");
            Assert.Contains("При оплате произошла ошибка. Обновите список абонементов.", screen);
            // The unpaid order gives the client no ticket on the backend.
            Assert.DoesNotContain(h.State.Clients.Single(c => c.Phone == Phone).Tickets, t => t.ProductCode == "SUB-COFFEE-10");
        }

        [Fact]
        public void ABonusAmountAboveTheBalanceIsCutToTheBalance()
        {
            using var h = new Harness();
            h.State.Clients.Single(c => c.Phone == Phone).Balance = 100;
            h.Login();
            // Typing 5000 against a balance of 100 clamps the entry to 100. That leaves 900 - 100
            // = 800 roubles for the card, and the order records the 100 points.
            var screen = h.Do("tap Абонементы", "tap Все", "tap Оплатить", "tap UseBonus", "type BonusEntry 5000");
            Assert.Contains("<BonusEntry: 100>", screen);
            Assert.Contains("800 ₽", screen);
            h.Do("tap Оплатить");
            Assert.Equal(100, Assert.Single(h.State.Orders).Points);
        }

        [Fact]
        public void ABonusAmountEqualToABalanceAboveThePriceIsCutToThePrice()
        {
            using var h = new Harness();
            h.Login();
            // Here the balance of 2350 exceeds the 900 price, so the entry is clamped to the price
            // instead and the whole payment is in bonuses.
            var screen = h.Do("tap Абонементы", "tap Все", "tap Оплатить", "tap UseBonus", "type BonusEntry 2350");
            Assert.Contains("<BonusEntry: 900>", screen);
            Assert.Contains("900 бонусов", screen);
            Assert.Contains("С вашего счета будут списаны 900 бонусов, подтвердите оплату?", h.Do("tap Оплатить"));
        }

        [Fact]
        public void BonusesOfHalfThePriceLeaveTheOtherHalfToTheCard()
        {
            using var h = new Harness();
            // A balance of 450, used in full, covers half of 900. The card pays the other 450, and
            // the order records both amounts.
            h.State.Clients.Single(c => c.Phone == Phone).Balance = 450;
            h.Login();
            Assert.Contains("450 ₽", h.Do("tap Абонементы", "tap Все", "tap Оплатить", "tap UseBonus"));
            h.Do("tap Оплатить");
            var order = Assert.Single(h.State.Orders);
            Assert.Equal(450, order.Points);
            Assert.Equal(450, order.Amount);
        }

        [Fact]
        public void AfterAPaymentTheListStaysShownOnMineAndWhenTheReloadFails()
        {
            using var h = new Harness();
            h.State.Clients.Single(c => c.Phone == Phone).Balance = 100;
            h.Login();
            // The first unpaid payment moves the list to Mine; the second one reloads Mine itself.
            h.Do("tap Абонементы", "tap Все", "tap Оплатить", "tap Оплатить", "tap Оплатить", "tap OK");
            h.Do("tap Оплатить", "tap Оплатить", "tap OK");
            // Going back from the payment result, the owned wash ticket is still listed on Мои.
            Assert.Contains("Абонемент на пять моек", h.Do("back"));
            // The backend now fails the list: the one shown before stays, and the tabs still work.
            h.State.Tickets.Single(t => t.ProductCode == "SUB-COFFEE-10").Products = null!;
            // Another unpaid purchase triggers a reload that now fails. The list shown before it
            // must survive.
            h.Do("tap Все", "tap Оплатить", "tap Оплатить", "tap Оплатить", "tap OK", "back");
            // Все must still switch filters and show the ticket loaded before the failure.
            Assert.Contains("Десять чашек кофе", h.Do("tap Все"));
        }

        [Fact]
        public void PullingToRefreshShowsTheTicketsAsTheyNowAre()
        {
            using var h = new Harness();
            h.Login();
            Assert.Contains("Десять чашек кофе", h.Do("tap Абонементы", "tap Все"));
            // The ticket is closed on the backend after the list has loaded, so only a fresh fetch
            // on refresh can drop it.
            h.State.Tickets.Single(t => t.ProductCode == "SUB-COFFEE-10").Status = "Закрыт";
            Assert.DoesNotContain("Десять чашек кофе", h.Do("tap refresh"));
        }

        [Fact]
        public void ATicketWhoseSaleEndedWhileShownCannotBeBought()
        {
            using var h = new Harness();
            // The sale ends 30 seconds after setup, which leaves time to load the list while the
            // ticket is still on sale.
            var ends = DateTime.Now.AddSeconds(30);
            h.State.Tickets.Single(t => t.ProductCode == "SUB-COFFEE-10").EndDt = ends;
            h.Login();
            Assert.Contains("Десять чашек кофе", h.Do("tap Абонементы", "tap Все"));
            // Waits the seconds left until the end, rounded up, plus one, and never a negative
            // amount. For example, 27.3 seconds left gives "wait 29".
            h.Do("wait " + Math.Max(0, (int)Math.Ceiling((ends - DateTime.Now).TotalSeconds) + 1));
            // The end date of the ticket already on screen is checked when paying, not only when
            // the list loads.
            Assert.Contains("Срок действия абонемента завершён, покупка невозможна", h.Do("tap Оплатить"));
        }
    }
}
