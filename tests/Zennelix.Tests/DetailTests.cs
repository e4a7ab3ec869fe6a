/*
 * Drives the app through the test rig to check the machine detail page, its last intervention page
 * and the indoor positioning pages. Each test logs in, taps through the screens and matches lines
 * of the rendered screen text or of the stub server's request log. Some tests build a changed copy
 * of the server seed in a temporary file before starting the rig, and delete that file afterwards.
 * Refresh timers are checked by counting beacon reads in the server log before and after a 10.5 s
 * sleep.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Zennelix.Tests
{
    /// <summary>Issue 5: machine detail, last intervention and indoor positioning.</summary>
    public class DetailTests
    {
        /// <summary>
        /// Escaping the part makes brackets, dots and other regex characters count as literal text;
        /// the matches do not overlap.
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        /// <summary>
        /// The request line the server log records on each read of the site's beacons, counted to
        /// detect refreshes.
        /// </summary>
        const string BeaconReads = "POST /api/beacon/beaconmaps";

        /// <summary>Whether the page reads the site's beacons again within 10.5 s (the positioning pages refresh every 10 s).</summary>
        static bool ReadsBeaconsAgain(Rig rig)
        {
            // The counts are taken from the whole log, so only new reads during the sleep make the
            // result true.
            int before = Count(rig.ServerLog, BeaconReads);
            // Blocks the test thread, so every call adds 10.5 s to the test's run time.
            Thread.Sleep(10500);
            return Count(rig.ServerLog, BeaconReads) > before;
        }

        /// <summary>
        /// Checks the header, the cards and carousel navigation for a customer, then a detail
        /// opened with the server stopped.
        /// </summary>
        [Fact]
        public void DetailShowsHeaderAndClaimedCardsAndMovesBetweenThem()
        {
            using var rig = new Rig(customer: true);
            rig.FirstLogin("customer", "Cust1234!");
            rig.Run("tap fleetBtn");
            Assert.Contains("PAGE DetailPage", rig.Run("row fleetList 2"));
            var detail = rig.Screen();
            Assert.Contains("Image (picture) #fotoMachine", detail);
            Assert.Contains("Label \"ZC 90\" #modelloSetLabel", detail);
            Assert.Contains("Label \"Torino Warehouse\" #cantiereSetLabel", detail);
            Assert.Contains("Label \"(2301003)\" #matricolaSerialeLabel", detail);
            // The next maintenance date is shown as day/month/year.
            Assert.Contains("Label \"01/07/2025\" #prossimaManutenzioneDateTrue", detail);
            Assert.Contains("CarouselView (9 items, position 0)", detail);
            // Each card is its description label followed on the next screen line by its value,
            // here hours and minutes of use.
            Assert.Contains("Label \"Hours of use\" #description\n      Label \"22:13 h:m\"", detail);
            // Interventions, washed and disinfected surface per operator key.
            Assert.Contains("Label \"201\" | Label \"1\" | Label \"50 %\"", detail);
            // Area figures are shown in square feet by default: 600 m² is 6458.34 ft², and 200 m²
            // is 2152.78 ft².
            Assert.Contains("Label \"201\" | Label \"6458.34 ft²\" | Label \"66.7 %\"", detail);
            Assert.Contains("Label \"202\" | Label \"2152.78 ft²\" | Label \"30.8 %\"", detail);
            Assert.Contains("Label \"Excess CO2\" #description\n      Label \"290 %\"", detail);
            Assert.Contains("Label \"Battery health\" #description\n      Image green.png #emoticonBattery", detail);
            // One tap on next moves the carousel from 0 to 1.
            Assert.Contains("CarouselView (9 items, position 1)", rig.Do("tap nextBtn", "screen"));
            // Two taps back from position 1 go to 0 and then wrap round to the last item, 8 of 9.
            Assert.Contains("CarouselView (9 items, position 8)", rig.Do("tap previousBtn", "tap previousBtn", "screen"));
            Assert.Contains("PAGE FlottaPage", rig.Run("tap backDetailBtn"));
            // No server: after the network alert the page is still built, with no CO2 figures.
            rig.StopServer();
            // The alert comes while the row is being opened, before the page shows its figures.
            Assert.Contains("ALERT Warning: Network error", rig.Do("row fleetList 2", "wait 1"));
            // The alert must be answered before the screen dump can show the page behind it.
            var offline = rig.Do("answer OK", "wait 1", "screen");
            Assert.DoesNotContain("CRASH", offline);
            // With no data the CO2 produced card shows "-" as its value.
            Assert.Contains("Label \"CO2 produced\"\n      Label \"-\"", offline);
        }

        /// <summary>The server's seed with 34 more operators on machine 2301003 (one of them disinfection only), more than
        /// the 34 operator colours with the two there; Scrubber A4 has a model the model list lacks and no board serial; the
        /// customer is denied the claims given.</summary>
        static string ManyOperatorsSeed(params string[] denied)
        {
            // Walks up from the build output folder until it reaches the folder holding the
            // solution file, where the stub server's seed lives.
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Zennelix.sln"))) root = root.Parent;
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(root.FullName, "stubs/Server/seed.json")));
            // Adds card readers 301 to 334 on serial 123458, one minute apart from 08:00. Only the
            // first, reader 301, has a washed area of 0, so it is the disinfection-only operator.
            for (int i = 0; i < 34; i++)
                seed["interventions"].AsArray().Add(new JsonObject { ["serial"] = 123458, ["cardReader"] = 301 + i, ["dateStart"] = $"2025-05-01T08:{i:00}:00", ["minutes"] = 30, ["areaMq"] = i == 0 ? 0.0 : 10.0, ["disinfectedMq"] = 5.0 });
            // Machine 4 gets model id 99 and loses its board serial.
            var a4 = seed["MCC_RGL_Machines"].AsArray().First(m => (int)m["MCC_Id"] == 4);
            a4["MCC_MDL_Id_Macchina"] = 99;
            a4["MCC_Numero_Serie_MS"] = null;
            // The customer's denied claims are replaced; with no arguments the list is empty and
            // every claim is allowed.
            seed["AUS_Users"].AsArray().First(u => (string)u["AUS_Username"] == "customer")["claimsDenied"] = new JsonArray(denied.Select(c => (JsonNode)c).ToArray());
            // The caller owns the temporary file and must delete it once the rig using it is
            // disposed.
            var seedFile = Path.GetTempFileName();
            File.WriteAllText(seedFile, seed.ToJsonString());
            return seedFile;
        }

        [Fact]
        public void DetailIsBuiltForMoreOperatorsThanColoursAndForAModelMissingFromTheList()
        {
            var seedFile = ManyOperatorsSeed();
            // A using block, so the rig is disposed before its seed file is deleted.
            using (var rig = new Rig(customer: true, seed: seedFile))
            {
                rig.FirstLogin("customer", "Cust1234!");
                var detail = rig.Do("tap fleetBtn", "row fleetList 2", "wait 1", "screen");
                Assert.Contains("ListView (36 rows)", detail);
                // Key 334 is 301 + 33, the last operator added. The row shows its 10 m² washed
                // area, 107.64 ft².
                Assert.Contains("row 34: Label \"334\" | Label \"107.64 ft²\"", detail);
                // The next row holds the same operator's 5 m² disinfected area, 53.82 ft².
                Assert.Contains("row 35: Label \"334\" | Label \"53.82 ft²\"", detail);
                detail = rig.Do("tap backDetailBtn", "row fleetList 3", "wait 1", "screen");
                Assert.Contains("Label \"ZX50B\" #modelloSetLabel", detail);
                // With no board serial, the serial label shows the machine's alias.
                Assert.Contains("Label \"Scrubber A4\" #matricolaSerialeLabel", detail);
                Assert.Contains("CarouselView (", detail);
                Assert.DoesNotContain("CRASH", detail);
            }
            File.Delete(seedFile);
            // Without the key rows every operator takes the next colour; the last intervention still reads its area for the CO2 card.
            seedFile = ManyOperatorsSeed("ShowCardChiavi", "ShowCardSuperficieLavata");
            using (var rig = new Rig(customer: true, seed: seedFile))
            {
                rig.FirstLogin("customer", "Cust1234!");
                var detail = rig.Do("tap fleetBtn", "row fleetList 2", "wait 1", "screen");
                Assert.DoesNotContain("CRASH", detail);
                Assert.Contains("Label \"Excess CO2\" #description", detail);
                rig.Do("tap lastOpBtn", "wait 1");
                var last = rig.Screen();
                Assert.DoesNotContain("superficie.png", last);
                // The last intervention page still shows its CO2 figure, while the surface image
                // is hidden by the denied claim.
                Assert.Contains("Image coDue.png #imageLastOp\n      Label \"1.51 lb\"", last);
            }
            File.Delete(seedFile);
        }

        /// <summary>
        /// The measurement switch in settings turns areas from square feet to square metres: 2100
        /// m² is shown as 22604.2 ft² before the switch.
        /// </summary>
        [Fact]
        public void UnitsFollowTheSetting()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Do("tap fleetBtn", "row fleetList 3");
            Assert.Contains("Label \"22604.2 ft²\"", rig.Screen());
            rig.Do("tap backDetailBtn", "tap homeBtn", "tap settingsBtn", "toggle switchMeasure", "tap backBtn", "tap fleetBtn", "row fleetList 3");
            var detail = rig.Screen();
            Assert.Contains("Label \"2100 m²\"", detail);
            Assert.DoesNotContain("ft²", detail);
        }

        [Fact]
        public void LastInterventionShowsDurationOperatorKeyAndDateAndWaitsForTheSync()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Do("tap fleetBtn", "row fleetList 3");
            Assert.Contains("PAGE DetailPageUltimoIntervento", rig.Run("tap lastOpBtn"));
            var last = rig.Screen();
            // Only the date is matched; the text after it is left open.
            Assert.Contains("Label \"LAST INTERVENTION 20/05/2025 ", last);
            // The intervention lasted 2 hours 10 minutes, and 104 is the operator key.
            Assert.Contains("Label \"2:10 h:m\"", last);
            Assert.Contains("Label \"104\"", last);
            rig.Do("tap backLastOpBtn", "tap backDetailBtn");
            // A server that takes the requests and never answers: the detail stays syncing.
            rig.StopServer();
            // Listens on the port the stopped server used and never accepts or answers, so the
            // app's requests stay pending.
            var silent = new TcpListener(IPAddress.Loopback, rig.ServerPort);
            silent.Start();
            try
            {
                rig.Run("row fleetList 3");
                var tap = rig.Run("tap lastOpBtn");
                // While the detail's requests are pending, the last intervention button shows an
                // alert instead of opening the page.
                Assert.Contains("ALERT Warning: Please wait for the synchronisation to finish.", tap);
                Assert.DoesNotContain("PAGE DetailPageUltimoIntervento", tap);
            }
            finally { silent.Stop(); }
        }

        [Fact]
        public void LivePositionShowsTheMachineMarkerOnTheSiteMapRefreshedOnItsTimer()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Do("tap fleetBtn", "row fleetList 1");
            Assert.Contains("PAGE DetailPositioningPage", rig.Run("tap positioningDetailBtn"));
            var position = rig.Screen();
            Assert.Contains("Label \"Ground floor\" #mapName", position);
            Assert.Contains("Image (picture) #photoWorkspace", position);
            // Exactly one marker: the machine's beacon room and alias are in the tooltip.
            Assert.Equal(1, Count(position, "Image mapMarker0.png tooltip=\"Main hall: Scrubber A1\""));
            // The page polls the beacons on its timer.
            Assert.True(ReadsBeaconsAgain(rig), "the position was not refreshed");
            rig.Run("tap zoomBtn");
            // After zooming the marker is still single, so refreshes replace markers rather than
            // adding more.
            Assert.Equal(1, Count(rig.Screen(), "Image mapMarker0.png tooltip=\"Main hall: Scrubber A1\""));
            // Left, the page reads no more; opened with the server away, it neither fails nor keeps spinning.
            rig.Run("tap backBtn");
            // Leaving the page must stop its timer, so no read happens within the next period.
            Assert.False(ReadsBeaconsAgain(rig), "the position was still read after leaving");
            rig.StopServer();
            var away = rig.Do("tap positioningDetailBtn", "screen");
            Assert.DoesNotContain("CRASH", away);
            // With the server away the loading indicator must be stopped rather than left running.
            Assert.DoesNotContain("ActivityIndicator running", away);
        }

        [Fact]
        public void JourneyOfTheLastInterventionShowsTheServerImages()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Do("tap fleetBtn", "row fleetList 1", "tap lastOpBtn");
            Assert.Contains("PAGE DetailPositioningUltimoIntPage", rig.Run("tap positioningLastOpBtn"));
            var journey = rig.Screen();
            // The journey has one carousel item per map, each listing the rooms visited on it with
            // their times.
            Assert.Contains("CarouselView (2 items, position 0)", journey);
            Assert.Contains("Label \"Ground floor: Entrance 07:35 > Main hall 08:05\"\n      Image (picture)", journey);
            Assert.Contains("Label \"Platforms level: Platform 1 08:40\"\n      Image (picture)", journey);
            // The journey is read with the machine's id 1 and more query parameters, which are not
            // matched.
            Assert.Contains("POST /api/Beacon/interventionjourney?mccId=1&", rig.ServerLog);
        }

        [Fact]
        public void SitePositioningShowsPinsWithCountsRefreshedOnItsTimerAndTheFullSizeMap()
        {
            // Sweeper B2 joins Scrubber A1 in the main hall and machine 2301003 stands at the entrance of the same site.
            var root = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "Zennelix.sln"))) root = root.Parent;
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(root.FullName, "stubs/Server/seed.json")));
            // Sets the last beacon read by machines 123457 and 123458, and moves machine 3 to site
            // 1.
            seed["machineData"]["123457"]["lastBeacon"] = 2;
            seed["machineData"]["123458"]["lastBeacon"] = 1;
            seed["MCC_RGL_Machines"].AsArray().First(m => (int)m["MCC_Id"] == 3)["MCC_CAN_Id"] = 1;
            // The ground floor is an SVG map, and Torino Warehouse has beacon positioning but no map yet.
            seed["CMA_CantiereMappe"][0]["CMA_MimeType"] = "image/svg+xml";
            seed["CAN_Cantiere"].AsArray().First(c => (int)c["CAN_ID"] == 2)["CAN_BeaconPositioning"] = true;
            var seedFile = Path.GetTempFileName();
            File.WriteAllText(seedFile, seed.ToJsonString());
            using var rig = new Rig(seed: seedFile);
            rig.FirstLogin();
            rig.Run("tap workSiteBtn");
            Assert.Contains("PAGE WorkspacePositioningPage", rig.Run("tap ic_positioning.png"));
            var site = rig.Screen();
            // Two maps for the site give two carousel items.
            Assert.Contains("CarouselView (2 items, position 0)", site);
            Assert.Contains("tooltip=\"Entrance: 2301003\"", site);
            // A pin covering more than one machine shows their count and lists their aliases in
            // its tooltip.
            Assert.Contains("Label \"2\" tooltip=\"Main hall: Scrubber A1, Sweeper B2\"", site);
            Assert.True(ReadsBeaconsAgain(rig), "the site map was not refreshed");
            // Counted after the site map's refresh, so any later read comes from the full-size
            // map.
            var polls = Count(rig.ServerLog, BeaconReads);
            Assert.Contains("PAGE MapPositioningPage", rig.Run("tap zoomBtn"));
            var map = rig.Screen();
            // No sleep comes before this check, so the full-size map must read the beacons as soon
            // as it opens.
            Assert.True(Count(rig.ServerLog, BeaconReads) > polls, "the full-size map did not refresh");
            Assert.Contains("Label \"Ground floor\" #mapName", map);
            Assert.Contains("Image (picture) #photoWorkspace", map);
            Assert.Contains("tooltip=\"Entrance: 2301003\"", map);
            // On the full-size map the count label follows the pin's line instead of sharing it.
            Assert.Contains("tooltip=\"Main hall: Scrubber A1, Sweeper B2\"\n  Label \"2\"", map);
            // Back on the site map its refresh goes on; once both pages are left, no more reads.
            rig.Run("back");
            Assert.True(ReadsBeaconsAgain(rig), "the site map was not refreshed again");
            rig.Run("back");
            // After the site map is left too, no page reads any more.
            Assert.False(ReadsBeaconsAgain(rig), "the site map was still read after leaving");
            // A site without maps: after the error the page stops loading, offers no zoom and keeps running.
            rig.Run("tap ImageButton:3");
            // Dismisses the error alert about the missing map.
            rig.Run("answer OK");
            var empty = rig.Screen();
            Assert.Contains("Label \"Torino Warehouse\" #workspaceName", empty);
            Assert.DoesNotContain("ActivityIndicator running", empty);
            // With no map to enlarge, the zoom button is disabled.
            Assert.Contains("ImageButton pointer.png (disabled) #zoomBtn", empty);
            // The page without maps still polls the beacons and stays open.
            Assert.True(ReadsBeaconsAgain(rig), "the site without maps was not refreshed");
            Assert.Contains("[WorkspacePositioningPage]", rig.Screen());
            File.Delete(seedFile);
        }
    }
}
