/*
 * Check the transaction history screen against totals summed from the backend's own data for the
 * signed-in client. The tests cover three things: this month's totals, the grouping of one
 * receipt's lines, the month and year arrows, and the map link from a receipt. One test races a
 * refresh against a month step to show that each month keeps its own totals.
 */
using System;
using System.Linq;
using CaltaNia.Backend;
using Xunit;

namespace CaltaNia.Tests
{
    public class HistoryTests
    {
        /// <summary>
        /// Harness.Login signs in with this phone by default, so this is the client whose history
        /// the screen shows.
        /// </summary>
        static Client Client(Harness h) => h.State.Clients.First(c => c.Phone == "79990000001");

        /// <summary>
        /// The month's totals as the history card shows them, summed from what the backend holds.
        /// </summary>
        static string Totals(Harness h, int year, int month)
        {
            // Filters by calendar year and month of each transaction, and counts missing points as
            // zero. It renders the lines in the same order and wording as the history card, so the
            // result can be matched as one block.
            var items = Client(h).Transactions.Where(t => t.Date.Year == year && t.Date.Month == month).ToList();
            return string.Join(Environment.NewLine,
                "Начислено:", $"{items.Sum(t => t.AccruedPoints ?? 0)} бонусов",
                "Потрачено:", $"{items.Sum(t => t.RedeemedPoints ?? 0)} бонусов");
        }

        [Fact]
        public void HistoryShowsThisMonthsTotals()
        {
            using var h = new Harness();
            h.Login();
            var screen = h.Do("go HistoryTransaction", "wait 1");
            Assert.Contains("История транзакций", screen);
            Assert.Contains(Totals(h, DateTime.Today.Year, DateTime.Today.Month), screen);
        }

        [Fact]
        public void AReceiptGroupsItsLinesUnderOneHeaderWithTheirSums()
        {
            using var h = new Harness();
            h.Login();
            h.Do("go HistoryTransaction", "wait 1");
            var lines = Client(h).Transactions.Where(t => t.ParentOrderNum == "R-20001").ToList();
            var date = lines[0].Date.ToString("dd.MM.yy");
            var screen = h.Do("tap " + date);
            // The date header must occur on exactly one line, so all of the receipt's lines sit
            // under a single header.
            Assert.Single(screen.Split(Environment.NewLine), l => l == date);
            // Replace turns the decimal point into the comma the screen shows, so a sum of 12.5
            // must appear as "+12,5".
            Assert.Contains("+" + lines.Sum(t => t.AccruedPoints ?? 0).ToString().Replace(".", ","), screen);
            // Each product line starts with its name followed by " |".
            Assert.All(lines, t => Assert.Contains(t.ProductName + " |", screen));
            Assert.Contains($"Итого: {lines.Sum(t => t.Total ?? 0)}₽", screen);
        }

        [Fact]
        public void ArrowsShowAnotherMonthAndAnEmptyMonthShowsNone()
        {
            using var h = new Harness();
            h.Login();
            h.Do("go HistoryTransaction", "wait 1");
            // The month arrow steps the month only; the year stays as the year arrow left it.
            var month = DateTime.Today.AddMonths(-1).Month;
            // The "-1" suffix steps one month back.
            var screen = h.Do("tap AddMonthCommand-1");
            Assert.Contains(Totals(h, DateTime.Today.Year, month), screen);
            // The year step keeps last month's number, so the screen must now show that month one
            // year earlier, which has no history.
            screen = h.Do("tap AddYearCommand-1");
            Assert.Contains(Totals(h, DateTime.Today.Year - 1, month), screen);
            Assert.Contains("За указанный период истории не найдено", screen);
        }

        [Fact]
        public void AMonthSteppedToWhileARefreshLoadsKeepsItsOwnTotals()
        {
            using var h = new Harness();
            h.Login();
            var month = DateTime.Today.AddMonths(-1).Month;
            // The two months must differ, or the final check could pass while the screen still
            // showed this month.
            Assert.NotEqual(Totals(h, DateTime.Today.Year, month), Totals(h, DateTime.Today.Year, DateTime.Today.Month));
            // Last month, once seen, is answered from the phone's store at once; the refresh waits for the backend.
            h.Do("go HistoryTransaction", "wait 1", "tap AddMonthCommand-1", "tap AddMonthCommand1");
            // Tapped through Phone.Screen rather than Do, so the harness does not take the screen
            // after it, and the next step runs while the refresh is still loading.
            h.Phone.Screen.Tap("refresh");
            var screen = h.Do("tap AddMonthCommand-1");
            // Even once the refresh completes, the month stepped to must keep its own totals, not
            // this month's.
            Assert.Contains(Totals(h, DateTime.Today.Year, month), screen);
        }

        [Fact]
        public void MapIconOpensTheMapOnTheReceiptsStation()
        {
            using var h = new Harness();
            h.Login();
            h.Do("go HistoryTransaction", "wait 1");
            var receipt = Client(h).Transactions.First(t => t.ParentOrderNum == "R-20001");
            // The receipt carries only a station code, so the expected coordinates come from the
            // backend's station record.
            var station = h.State.FindStation(receipt.GasStationCode);
            h.Do("tap " + receipt.Date.ToString("dd.MM.yy"));
            var screen = h.Do("tap GoToMap");
            Assert.Contains("=== ViewToPage", screen);
            // The format keeps up to five decimals and drops trailing zeros, so 59.93860 prints as
            // 59.9386.
            Assert.Contains($"(map at {station.Latitude:0.#####}, {station.Longitude:0.#####} zoom 17)", screen);
            // Back must close the map page and return to the history.
            screen = h.Do("tap Back");
            Assert.DoesNotContain("=== ViewToPage", screen);
        }
    }
}
