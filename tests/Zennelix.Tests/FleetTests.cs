/*
 * Drives the app through the test rig to check the bottom bar, the sites list, machine search, the
 * technician and customer fleet lists and the maps. Each test logs in as a seeded user, runs rig
 * commands and matches lines of the rendered screen text. Row positions are checked by finding the
 * screen line that shows a name and testing its "row N:" prefix. One test starts a second rig from
 * a test seed in which a machine's site is missing.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Zennelix.Tests
{
    /// <summary>Issue 4: sites, search, fleet lists and maps.</summary>
    public class FleetTests
    {
        /// <summary>The screen line that shows <paramref name="text"/>.</summary>
        static string Line(string screen, string text) => screen.Split('\n').FirstOrDefault(l => l.Contains(text)) ?? "";

        /// <summary>
        /// The selected bar command shows its blue "DownBlue" icon and the others their plain
        /// "Down" icon, as each tap moves the highlight.
        /// </summary>
        [Fact]
        public void BottomBarSwitchesPagesAndHighlightsTheSelectedOne()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            Assert.Contains("PAGE FlottaPageTech", rig.Run("tap fleetBtn"));
            Assert.Contains("flottaDownBlue.png #fleetCmd", rig.Screen());
            Assert.Contains("PAGE CantieriPage", rig.Run("tap workSpaceCmd"));
            var sites = rig.Screen();
            Assert.Contains("cantieriDownBlue.png #workSpaceCmd", sites);
            Assert.Contains("flottaDown.png #fleetCmd", sites);
            Assert.Contains("PAGE MapsPage", rig.Run("tap locationCmd"));
            var map = rig.Screen();
            Assert.Contains("locationDownBlue.png #locationCmd", map);
            Assert.Contains("cantieriDown.png #workSpaceCmd", map);
            Assert.Contains("PAGE FlottaPageTech", rig.Run("tap fleetCmd"));
        }

        [Fact]
        public void SitesListOpensFleetAndSearch()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Run("tap workSiteBtn");
            var sites = rig.Screen();
            // The sites are listed in the order Bologna, Milano, Torino.
            Assert.StartsWith("row 0:", Line(sites, "Bologna Hospital").Trim());
            Assert.StartsWith("row 1:", Line(sites, "Milano Central Station").Trim());
            Assert.StartsWith("row 2:", Line(sites, "Torino Warehouse").Trim());
            // Opening a site filters the fleet to its machines: Sweeper C1 belongs elsewhere and
            // is absent.
            Assert.Contains("PAGE FlottaPageTech", rig.Run("row workspaceList 1"));
            var fleet = rig.Screen();
            Assert.Contains("Label \"Milano Central Station\"", fleet);
            Assert.Contains("Scrubber A1", fleet);
            Assert.Contains("Sweeper B2", fleet);
            Assert.DoesNotContain("Sweeper C1", fleet);
            rig.Run("tap workSpaceCmd");
            Assert.Contains("PAGE FinderPage", rig.Run("tap lenteFinder"));
        }

        [Fact]
        public void SearchBySerialSiteModelAndClientOpensTheFleetFiltered()
        {
            using var rig = new Rig();
            rig.FirstLogin("dealer", "Dealer1234!");
            // The serial field takes a partial serial; combined with the site it matches both
            // Torino machines.
            rig.Do("tap fleetBtn", "tap findBtn", "type serialNumField 2301", "pick SITES Torino Warehouse");
            Assert.Contains("PAGE FlottaPageTech", rig.Run("tap searchBtn"));
            var fleet = rig.Screen();
            Assert.Contains("Label \"Torino Warehouse\"", fleet);
            Assert.Contains("Label \"2301\"", fleet);
            // The serial column shows the alias, or the serial in brackets when the machine has
            // none.
            Assert.Contains("row 0: Image backgroundListView.png | Label \"ZC 90\" | Label \"(2301003)\"", fleet);
            Assert.Contains("row 1: Image backgroundListView.png | Label \"Scrubby 50\" | Label \"Scrubber A4\"", fleet);
            Assert.DoesNotContain("Scrubber A1", fleet);
            // A second search replaces the first: the model and customer match only Sweeper C1.
            rig.Do("tap findBtn", "pick Model Sweepy 70", "pick Customer Nuovo Pulito Srl", "tap searchBtn");
            fleet = rig.Screen();
            Assert.Contains("ListView (1 rows)", fleet);
            Assert.Contains("Label \"Sweeper C1\" #fleetListElemSerial | Label \"Nuovo Pulito Srl\"", fleet);
        }

        [Fact]
        public void SearchWithoutValuesOrMatchesTellsTheUser()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Do("tap fleetBtn", "tap findBtn");
            // Searching with every field empty raises an alert and stays on the search page.
            Assert.Contains("ALERT Warning: Please enter at least one value.", rig.Run("tap searchBtn"));
            rig.Run("answer OK");
            Assert.Contains("PAGE FlottaPageTech", rig.Do("type serialNumField 999", "tap searchBtn"));
            var fleet = rig.Screen();
            // A search with no match opens the fleet page with a message in place of the list.
            Assert.Contains("Label \"No machine found.\"", fleet);
            Assert.DoesNotContain("fleetList", fleet);
        }

        [Fact]
        public void TechnicianFleetShowsMachinesAndOpensDetailAndMenu()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Run("tap fleetBtn");
            var fleet = rig.Screen();
            Assert.Contains("CarouselView (2 items, position 0) #fleetCarousel", fleet);
            // Model alias, serial alias, model image, state.
            Assert.Contains($"row 1: Image backgroundListView.png | Label \"ZX 50\" | Label \"Scrubber A1\" #fleetListElemSerial | Image {rig.Data}/Modelli/1.png | Image wifiIcon_green.png", fleet);
            Assert.Contains($"row 3: Image backgroundListView.png | Label \"ZS 70\" | Label \"Sweeper B2\" #fleetListElemSerial | Image {rig.Data}/Modelli/2.png | Image wifiIcon_red.png", fleet);
            // The third button opens the machine menu for Scrubber A1.
            Assert.Contains("PAGE MenuMainBravaTec", rig.Run("tap Button:2"));
            Assert.Contains("Label \"Scrubber A1\"", rig.Screen());
            rig.Run("back");
            Assert.Contains("PAGE DetailPage", rig.Run("row fleetList 1"));
            Assert.Contains("Label \"Scrubber A1\" #matricolaSerialeLabel", rig.Screen());
        }

        [Fact]
        public void CustomerFleetGroupsMachinesBySiteAndOpensTheDetail()
        {
            using var rig = new Rig(customer: true);
            rig.FirstLogin("customer", "Cust1234!");
            Assert.Contains("PAGE FlottaPage", rig.Run("tap fleetBtn"));
            var fleet = rig.Screen();
            // Customer rows are grouped under a site label, and row numbers carry on across
            // groups.
            Assert.Contains("group: Label \"Milano Central Station\"\n    row 0: Image backgroundListView.png | Label \"Scrubby 50\" | Label \"Scrubber A1\"", fleet);
            Assert.StartsWith("row 1:", Line(fleet, "Sweeper B2").Trim());
            Assert.Contains("group: Label \"Torino Warehouse\"\n    row 2: Image backgroundListView.png | Label \"ZC 90\" | Label \"(2301003)\"", fleet);
            // State, model image, washed surface, battery health.
            Assert.EndsWith($"Image wifiIcon_blue.png | Image {rig.Data}/Modelli/3.png | Label \"9687.5 ft²\" | Image green.png", Line(fleet, "(2301003)"));
            Assert.DoesNotContain("Sweeper C1", fleet);
            // Row 3 is the second machine under Torino Warehouse.
            Assert.Contains("PAGE DetailPage", rig.Run("row fleetList 3"));
            Assert.Contains("Label \"Scrubber A4\" #matricolaSerialeLabel", rig.Screen());
            // Machines whose site is not among the sites read still get their card, under "-".
            using var noSite = new Rig(customer: true, seed: Path.Combine(AppContext.BaseDirectory, "../../../Data/site-missing.json"));
            noSite.FirstLogin("customer", "Cust1234!");
            Assert.Contains("PAGE FlottaPage", noSite.Run("tap fleetBtn"));
            fleet = noSite.Screen();
            // A machine whose site is not among the sites read is grouped under "-", listed first.
            Assert.Contains("group: Label \"-\"\n    row 0: Image backgroundListView.png | Label \"Scrubby 50\" | Label \"Scrubber A1\"", fleet);
            Assert.Contains("group: Label \"Torino Warehouse\"\n    row 2:", fleet);
        }

        [Fact]
        public void FleetMapShowsOnePinPerMachineThatOpensItsDetail()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            // Sets the device position before the fleet is opened.
            rig.Do("gps 45.47 9.19", "tap fleetBtn");
            Assert.Contains("PAGE MapsPage", rig.Run("tap locationCmd"));
            var map = rig.Screen();
            // Every machine, across all sites, gets a pin labelled model alias and serial alias.
            foreach (var pin in new[] { "ZX 50 - Scrubber A1", "ZS 70 - Sweeper B2", "ZC 90 - (2301003)", "ZX 50 - Scrubber A4", "ZS 70 - Sweeper C1" })
                Assert.Contains("Pin \"Tap here to open\" " + pin, map);
            // The second pin belongs to Sweeper B2 and opens its detail.
            Assert.Contains("PAGE DetailPage", rig.Run("tap Pin:1"));
            Assert.Contains("Label \"Sweeper B2\" #matricolaSerialeLabel", rig.Screen());
        }

        [Fact]
        public void MachineAndSiteMapPinsOpenTheMapsApp()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Do("tap fleetBtn", "tap Button:7");
            Assert.Contains("Pin \"Go to Sweeper B2\" LAT: 45.488 - LON: 9.2046", rig.Screen());
            // The tap hands a geo URI to the maps app, with the comma between the coordinates
            // percent-encoded as %2C.
            Assert.Contains("OPEN geo:0,0?q=45.488%2C9.2046", rig.Run("tap Go to Sweeper B2"));
            rig.Do("back", "tap workSpaceCmd", "tap Button:0");
            Assert.Contains("Pin \"Go to Bologna Hospital\" LAT: 44.499 - LON: 11.356", rig.Screen());
            // The site pin, as the machine pin, hands its coordinates to the maps app.
            Assert.Contains("OPEN geo:0,0?q=44.499%2C11.356", rig.Run("tap Go to Bologna Hospital"));
        }

        [Fact]
        public void MapNeedsTheGeolocationClaim()
        {
            using var rig = new Rig();
            // The tech2 user lacks the geolocation claim.
            rig.FirstLogin("tech2", "Tech2345!");
            rig.Run("tap fleetBtn");
            Assert.Contains("ALERT Warning: You do not have permission for this function.", rig.Run("tap locationCmd"));
            rig.Run("answer OK");
            // After the alert the fleet page stays open.
            Assert.Contains("[FlottaPageTech]", rig.Screen());
            rig.Run("row fleetList 1");
            var detail = rig.Screen();
            Assert.Contains("[DetailPage]", detail);
            // The detail hides both map and positioning buttons when the claim is missing.
            Assert.DoesNotContain("mapDetailBtn", detail);
            Assert.DoesNotContain("positioningDetailBtn", detail);
        }
    }
}
