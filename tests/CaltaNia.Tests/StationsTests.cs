/*
 * Tests the stations map tab: pins, selection, zoom, address search, fuel filters, and a station's
 * detail and route. OpenStations returns a signed-in harness already on the АЗС tab, which each
 * test disposes with using. The screen shows each pin on its own "- pin " line and the map as
 * "(map at lat, lon zoom n)". Assertions therefore count pins and match coordinates formatted to
 * at most five decimals.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace CaltaNia.Tests
{
    public class StationsTests
    {
        static Harness OpenStations()
        {
            // The caller owns the returned harness and must dispose it.
            var h = new Harness();
            h.Login();
            h.Do("tap АЗС");
            return h;
        }

        /// <summary>
        /// Splitting on '\n' can leave a '\r' at each line end, which does not matter because only
        /// line starts are tested.
        /// </summary>
        static string[] Pins(string screen) => screen.Split('\n').Where(l => l.StartsWith("- pin ")).ToArray();

        [Fact]
        public void TheTabShowsAPinPerStationAndATapCentresTheMapOnIt()
        {
            using var h = OpenStations();
            Assert.Equal(h.State.Stations.Count, Pins(h.Screen).Length);
            var station = h.State.Stations[2];
            foreach (var s in h.State.Stations)
                Assert.Contains("- pin " + s.Name + ", " + s.Address, h.Screen);

            h.Do("tap " + station.Name);
            // A tapped station centres the map on its coordinates at zoom 17 and marks its pin as
            // selected.
            Assert.Contains($"(map at {station.Latitude:0.#####}, {station.Longitude:0.#####} zoom 17)", h.Screen);
            Assert.Contains("- pin (selected) " + station.Name, h.Screen);
        }

        [Fact]
        public void TheZoomButtonsStepFromTheMapsOwnZoom()
        {
            using var h = OpenStations();
            Assert.Contains(" zoom 17)", h.Screen);
            Assert.Contains(" zoom 18)", h.Do("tap ZoomPlus"));
            // Zoom steps by one from the map's 17: plus gives 18, then two minuses give 16.
            Assert.Contains(" zoom 16)", h.Do("tap ZoomMinus", "tap ZoomMinus"));
        }

        [Fact]
        public void ASearchByPartOfTheAddressFindsTheStationAndTheMapCentresOnIt()
        {
            using var h = OpenStations();
            var station = h.State.Stations[3];
            // Part of the address is enough for the search to list the station and leave out the
            // others.
            h.Do("tap Выберите АЗС", "type SearchEntry ПУЛКОВСКОЕ");
            Assert.Contains("- " + station.Name, h.Screen);
            Assert.DoesNotContain("- " + h.State.Stations[0].Name, h.Screen);

            h.Do("tap " + station.Name);
            Assert.DoesNotContain("SearchGasStationPage", h.Screen);
            Assert.Contains($"(map at {station.Latitude:0.#####}, {station.Longitude:0.#####} zoom 17)", h.Screen);
        }

        [Fact]
        public void OneLetterKeepsTheListAndAnEmptyBoxListsEveryStation()
        {
            using var h = OpenStations();
            // Cutting a longer query down to one letter keeps the earlier results. Only an empty
            // box lists every station again.
            h.Do("tap Выберите АЗС", "type SearchEntry Софийская", "type SearchEntry С");
            Assert.DoesNotContain("- " + h.State.Stations[0].Name, h.Screen);

            h.Do("type SearchEntry ");
            foreach (var s in h.State.Stations)
                Assert.Contains("- " + s.Name, h.Screen);
        }

        [Fact]
        public void AFilterOnOneFuelLeavesOnlyTheStationsThatSellIt()
        {
            using var h = OpenStations();
            var gas = h.State.Products.Single(p => p.Name == "Газ");
            h.Do("tap FilterMaps", "tap Газ", "tap Применить");

            var expected = h.State.Stations.Where(s => s.Products.Contains(gas.Id)).ToList();
            // Guards the premise of the test: gas must be sold at some stations but not all, or
            // the filter would prove nothing.
            Assert.InRange(expected.Count, 1, h.State.Stations.Count - 1);
            Assert.Equal(expected.Count, Pins(h.Screen).Length);
            foreach (var s in expected)
                Assert.Contains("- pin " + s.Name, h.Screen);
        }

        [Fact]
        public void AFilterNoStationMeetsShowsTheAlertAndKeepsTheFilterOpen()
        {
            using var h = OpenStations();
            // АИ-100 together with Газ matches no station.
            h.Do("tap FilterMaps", "tap АИ-100", "tap Газ", "tap Применить");
            Assert.Contains("!!! Поиск АЗС: Подходящих АЗС не найдено, измените фильтр", h.Screen);

            h.Do("tap OK");
            Assert.Contains("=== FilterGasStationPage", h.Screen);
        }

        [Fact]
        public void AStationsDetailShowsItsProductsAndTheRoutePrintsItsCoordinates()
        {
            using var h = OpenStations();
            var station = h.State.Stations[0];
            // The first tap selects the station's pin and the second opens its detail page.
            h.Do("tap " + station.Name, "tap " + station.Name);
            Assert.Contains("=== DetailGasStation", h.Screen);
            var detail = h.Screen.Substring(h.Screen.IndexOf("=== DetailGasStation"));
            foreach (var id in station.Products)
                Assert.Contains(h.State.Products.Single(p => p.Id == id).Name, detail);

            var output = new StringWriter();
            var console = Console.Out;
            // Route output goes to Console, so it is captured here. Console.Out is restored in
            // finally even if Do throws.
            Console.SetOut(output);
            try { h.Do("tap Построить маршрут"); }
            finally { Console.SetOut(console); }
            // The coordinates are formatted with the invariant culture, so the decimal separator
            // is a dot whatever the machine's culture.
            Assert.Contains("[device] map: " + FormattableString.Invariant($"{station.Latitude},{station.Longitude}"), output.ToString());
        }
    }
}
