/*
 * Checks the machine menu a technician reaches from the fleet and the pages behind it: parameters,
 * telemetry, alarms, battery charges and the maintenance history, plus the customer's location and
 * commands page. TechMenu logs in and opens one machine's menu, and Count, Refreshing and Day read
 * the server log and the screen text. Assertions compare exact screen lines, the order of server
 * calls, and counts of log lines such as PARAMS, RETURNS and COMMAND, which record what the server
 * received.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Zennelix.Tests
{
    /// <summary>Issue 6: the technician menu of a machine and its pages.</summary>
    public class TechMenuTests
    {
        /// <summary>Technician logged in, on the menu of the fleet row whose settings button is <paramref name="button"/>
        /// (Button:2 Scrubber A1 / 123456, Button:4 Scrubber A4 / 123459, Button:6 Sweeper B2 / 123457).</summary>
        static Rig TechMenu(string button = "Button:2", string seed = null)
        {
            // Each call builds and logs in a new rig, which the caller owns and disposes with
            // using.
            var rig = new Rig(seed: seed);
            rig.FirstLogin();
            rig.Run("tap fleetBtn");
            // Fails at once if the button did not open the menu.
            Assert.Contains("PAGE MenuMainBravaTec", rig.Run("tap " + button));
            return rig;
        }

        /// <summary>
        /// Counts literal occurrences, with the pattern escaped so '?' and '.' in log lines match
        /// themselves.
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void MenuOpensFromFleetDetailAndLastInterventionWithTheMachinesParameters()
        {
            using var rig = TechMenu();
            var menu = rig.Screen();
            // The model name sits directly above the machine name.
            Assert.Contains("Label \"ZX 50\"\n  Label \"Scrubber A1\"", menu);
            foreach (var entry in new[] { "parametersBtn", "telemetryBtn", "batteryChargerBtn", "alarmsBtn", "mainteinanceBtn" })
                Assert.Contains("#" + entry, menu);
            // Location and commands belong to the customer app (see LocationAndCommands...).
            Assert.DoesNotContain("commandBtn", menu);
            // The technician acts with the rights of the linked dealer, then the machine's parameters are preloaded.
            int at = 0;
            foreach (var call in new[] { "GET /api/users/dealer -> 200", "GET /api/machineRegParameters/count?serialNumberMs=123456 -> 200",
                "GET /api/machineRegParameters/1?serialNumberMs=123456 -> 200", "GET /api/machineRegParameters/2?serialNumberMs=123456 -> 200" })
                Assert.True((at = rig.ServerLog.IndexOf(call, at)) >= 0, call + " missing or out of order:\n" + rig.ServerLog);
            Assert.Contains("PAGE FlottaPageTech", rig.Run("tap backMenuMaitBtn"));
            // The menu also opens from the fleet detail and from the last-intervention page, and
            // each returns to the page it came from.
            rig.Run("row fleetList 1");
            Assert.Contains("PAGE MenuMainBravaTec", rig.Run("tap settingsDetailBtn"));
            Assert.Contains("PAGE DetailPage", rig.Run("tap backMenuMaitBtn"));
            rig.Run("tap lastOpBtn");
            Assert.Contains("PAGE MenuMainBravaTec", rig.Run("tap settingsLastOpBtn"));
            Assert.Contains("Label \"Scrubber A1\"", rig.Screen());
        }

        [Fact]
        public void ParametersShowCurrentValuesAndSavedOnesComeBackFromTheServer()
        {
            using var rig = TechMenu();
            rig.Run("tap parametersBtn");
            var groups = rig.Screen();
            // Group rows: row 0 shows an icon and row 3 does not.
            Assert.Contains("row 0: ImageButton backgroundListView.png | Image parametriIcon.png | Label \"TRACTION\"", groups);
            Assert.Contains("row 3: ImageButton backgroundListView.png | Label \"DETERGENT\"", groups);
            // The group's row button (ImageButton:3 is row 0's).
            Assert.Contains("PAGE SetParametriPage", rig.Run("tap ImageButton:3"));
            var traction = rig.Screen();
            Assert.Contains("Label \"Max forward speed\" #descrLabel | Label \"km/h\" #uomLabel | Label \"6\"", traction);
            Assert.Contains("Label \"Acceleration ramp\" #descrLabel | Label \"s\" #uomLabel | Label \"2.5\"", traction);
            // A numeric parameter with one decimal: units 1..10 and tenths 0..9.
            rig.Run("tap 2.5");
            var columns = rig.Screen();
            Assert.Contains("ListView (10 rows) #ListView:1", columns);
            Assert.Contains("ListView (10 rows) #ListView:2", columns);
            // Row 3 of the units column (1..10) is 4 and row 5 of the tenths column (0..9) is 5,
            // giving 4.5.
            rig.Do("row ListView:1 3", "row ListView:2 5", "tap changeParBtn");
            Assert.Contains("Label \"Acceleration ramp\" #descrLabel | Label \"s\" #uomLabel | Label \"4.5\"", rig.Screen());
            Assert.Contains("ALERT Warning: Parameters saved.", rig.Run("tap saveParamBtn"));
            // Sent in tenths: 4.5 becomes 45 on register 3.
            Assert.Contains("PARAMS serial=123456 {\"RGP_IDREG_3\":45}", rig.ServerLog);
            // Back, then the row 1 group's button.
            rig.Do("answer OK", "tap backBtn", "tap ImageButton:4");
            // A dictionary parameter: its labels, saved as the label's key.
            Assert.Contains("Label \"Brush pressure\" #descrLabel | Label \"\" #uomLabel | Label \"Medium\"", rig.Screen());
            rig.Run("tap Medium");
            // Tapping the value lists the dictionary's labels, and row 3 is High.
            Assert.Contains("row 3: Image backgroundListView.png | Label \"High\"", rig.Screen());
            rig.Do("row ListView:1 3", "tap changeParBtn", "tap saveParamBtn", "answer OK");
            // Choosing row 3 saves key 3 on register 10.
            Assert.Contains("PARAMS serial=123456 {\"RGP_IDREG_10\":3}", rig.ServerLog);
            // Reopened from the fleet: the menu loads the values again from the server.
            rig.Do("tap backBtn", "tap backBtn", "tap backMenuMaitBtn", "tap Button:2", "tap parametersBtn", "tap ImageButton:3");
            Assert.Contains("Label \"Acceleration ramp\" #descrLabel | Label \"s\" #uomLabel | Label \"4.5\"", rig.Screen());
            rig.Do("tap backBtn", "tap ImageButton:4");
            Assert.Contains("Label \"Brush pressure\" #descrLabel | Label \"\" #uomLabel | Label \"High\"", rig.Screen());
            // ImageButton:5 is the row 2 group.
            rig.Do("tap backBtn", "tap ImageButton:5");
            // A register above 500 comes from the second record.
            Assert.Contains("Label \"Water flow\" #descrLabel | Label \"l/min\" #uomLabel | Label \"2\"", rig.Screen());
        }

        /// <summary>Whether the telemetry is fetched again within 1.5 s, once requests already on their way are logged.</summary>
        static bool Refreshing(Rig rig)
        {
            const string get = "GET /api/telemetry?serialNumberMs=123456";
            // The first 300 ms let requests already under way reach the log, so they are not
            // counted as a refresh.
            Thread.Sleep(300);
            int before = Count(rig.ServerLog, get);
            // 1.5 s spans at least one 1 s interval. For example, 4 fetches before and 5 after
            // returns true.
            Thread.Sleep(1500);
            return Count(rig.ServerLog, get) > before;
        }

        [Fact]
        public void TelemetryRunsWhileShownAndStopsOnLeavingOrSleeping()
        {
            // Counting the boolOk=0 and boolOk=1 lines tracks each start and each stop of the
            // telemetry sent to the server.
            const string start = "RETURNS serial=123456 command=1 boolOk=0", stop = "RETURNS serial=123456 command=1 boolOk=1";
            // The server's refresh interval made 1 s (the telemetry timer runs on real time).
            using var rig = TechMenu(seed: Path.Combine(AppContext.BaseDirectory, "../../../Data/telemetry-interval.json"));
            Assert.Contains("PAGE TelemetriaPage", rig.Run("tap telemetryBtn"));
            var values = rig.Screen();
            Assert.Contains("row 0: Image backgroundListView.png | Label \"Battery voltage\" | Label \"24 V\"", values);
            Assert.Contains("row 5: Image backgroundListView.png | Label \"Speed\" | Label \"3.5 km/h\"", values);
            Assert.Contains("row 0: Image backgroundListView.png | Label \"Seat switch\" | Image greenLight.png", values);
            Assert.Contains("row 1: Image backgroundListView.png | Label \"Brake switch\" | Image redLight.png", values);
            // Only today's date is checked, since the time varies.
            Assert.Contains("Label \"" + DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), values);
            Assert.True(Refreshing(rig), "not refreshed at the server's interval:\n" + rig.ServerLog);
            // Exactly one start so far.
            Assert.Equal(1, Count(rig.ServerLog, start));
            // Sleeping stops it, resuming starts it again.
            rig.Run("sleep");
            // While asleep there is no new fetch, and one stop has been sent.
            Assert.False(Refreshing(rig), "refreshed while asleep:\n" + rig.ServerLog);
            Assert.Equal(1, Count(rig.ServerLog, stop));
            rig.Run("resume");
            Assert.True(Refreshing(rig), "not restarted on resume:\n" + rig.ServerLog);
            // Resuming sent a second start.
            Assert.Equal(2, Count(rig.ServerLog, start));
            // Leaving stops it for good: a later sleep and resume do not start it again.
            Assert.Contains("PAGE MenuMainBravaTec", rig.Run("tap backBtn"));
            Assert.False(Refreshing(rig), "refreshed after leaving:\n" + rig.ServerLog);
            // Leaving sent the second stop.
            Assert.Equal(2, Count(rig.ServerLog, stop));
            rig.Do("sleep", "resume");
            Assert.False(Refreshing(rig), "restarted after leaving:\n" + rig.ServerLog);
            Assert.Equal(2, Count(rig.ServerLog, start));
        }

        [Fact]
        public void AlarmsListNewestFirstInTheUsersLanguageOrTellThereAreNone()
        {
            using var rig = TechMenu();
            Assert.Contains("PAGE AlarmsPage", rig.Run("tap alarmsBtn"));
            var alarms = rig.Screen();
            // The request carries the user's culture.
            Assert.Contains("GET /api/machines/alarms?serialNumberMs=123456&culture=en-GB -> 200", rig.ServerLog);
            Assert.Contains("ListView (3 rows) #listAlarms", alarms);
            // Rows run newest first, each with a severity image.
            Assert.Contains("row 0: Label \"20/05/2025 08:55\" | Image red.png | Label \"Brush motor overload\"", alarms);
            Assert.Contains("row 1: Label \"19/05/2025 10:40\" | Image orange.png | Label \"Battery low\"", alarms);
            Assert.Contains("row 2: Label \"18/05/2025 09:12\" | Image orange.png | Label \"Recovery tank full\"", alarms);
            // The Button:6 machine has no alarms.
            rig.Do("tap backBtn", "tap backMenuMaitBtn", "tap Button:6", "tap alarmsBtn");
            var none = rig.Screen();
            Assert.Contains("Label \"No alarms.\"", none);
            // With no alarms, no list is built.
            Assert.DoesNotContain("listAlarms", none);
        }

        [Fact]
        public void BatteryChargesListNewestFirstWithTotalsAndTheLogIsDeletedAfterConfirmation()
        {
            using var rig = TechMenu();
            Assert.Contains("PAGE CaricabatteriePage", rig.Run("tap batteryChargerBtn"));
            var charges = rig.Screen();
            // Totals: 6 charges, 4 of them complete.
            Assert.Contains("Label \"Total charges\" #ricaricheTotali\n  Label \"6\"", charges);
            Assert.Contains("Label \"Complete charges\" #ricaricheComplete\n  Label \"4\"", charges);
            // Rows run newest first.
            Assert.Contains("row 0: Label \"19/05/2025 18:20\" | Label \"158\" | Label \"06:10\" | Label \"Full charge\"", charges);
            Assert.Contains("row 1: Label \"19/05/2025 12:30\" | Label \"45\" | Label \"01:35\" | Label \"Partial charge\"", charges);
            Assert.Contains("row 5: Label \"15/05/2025 18:00\" | Label \"185\" | Label \"07:10\" | Label \"Full charge\"", charges);
            Assert.Contains("ALERT Warning: Delete the battery charge log? [Yes | No]", rig.Run("tap cancellaLogLabelButton"));
            rig.Run("answer No");
            // Declining sends nothing.
            Assert.DoesNotContain("DELETE", rig.ServerLog);
            rig.Run("tap cancellaLogLabelButton");
            Assert.Contains("ALERT Warning: Log deleted.", rig.Run("answer Yes"));
            Assert.Contains("DELETE /api/batteryRecharges?serialNumberMs=123456 -> 200", rig.ServerLog);
            rig.Do("answer OK", "tap backBtn", "tap batteryChargerBtn");
            var empty = rig.Screen();
            // Reopened after deletion: no rows and a total of 0.
            Assert.Contains("ListView (0 rows)", empty);
            Assert.Contains("Label \"Total charges\" #ricaricheTotali\n  Label \"0\"", empty);
            // Refused (the server restarted, so the session is gone) or unreachable, the deletion is not reported as done.
            rig.StopServer();
            rig.StartServer();
            rig.Run("tap cancellaLogLabelButton");
            // A refused request gives the generic error alert.
            Assert.Contains("ALERT Warning: An error occurred.", rig.Run("answer Yes"));
            rig.Do("answer OK", "tap cancellaLogLabelButton");
            // The server is stopped while the confirmation is open, so the request cannot connect.
            rig.StopServer();
            var unreachable = rig.Run("answer Yes");
            Assert.Contains("ALERT Warning: Network error.", unreachable);
            // The app shows the network alert and does not crash.
            Assert.DoesNotContain("CRASH", unreachable);
        }

        /// <summary>The schedule of one day on the commands page: from its name to the next day's item.</summary>
        static string Day(string screen, string name) => Regex.Match(screen, $"Label \"{name}\".*?(?=\n    item |\n  Image)", RegexOptions.Singleline).Value;

        [Fact]
        public void LocationAndCommandsSendTheZoneAndKeepTheWeeklySchedule()
        {
            // Offered by the customer app, in Italian, to users of the advanced app.
            using var rig = new Rig(customer: true);
            // Row 0 is Italian, hence the Italian labels below.
            rig.Run("row LanguageList 0");
            rig.Login("customer", "Cust1234!");
            rig.Do("tap fleetBtn", "row fleetList 0");
            Assert.Contains("PAGE MenuMainBravaTec", rig.Run("tap settingsDetailBtn"));
            var menu = rig.Screen();
            Assert.Contains("Label \"Posizione e comandi\" #CommandLabel", menu);
            Assert.DoesNotContain("parametersBtn", menu);
            // The customer menu has the command entry but none of the technician's.
            Assert.DoesNotContain("telemetryBtn", menu);
            Assert.Contains("PAGE LocationAndCommandPage", rig.Run("tap commandBtn"));
            var page = rig.Screen();
            Assert.Contains("Label \"Ultimo comando inviato\"\n  Label \"20/05/2025 07:45\"", page);
            Assert.Contains("Label \"POSIZIONE\"\n  Label \"Main hall (Zona 1)\"", page);
            Assert.Contains("Picker \"Comando\" = \"Main hall\" items: Nessuno | Main hall | Platforms | Taxi rank | Zona 4 | Programmazione", page);
            rig.Run("pick Picker:0 Platforms");
            // Platforms is item 2 (after Nessuno 0 and Main hall 1), so zone command 2 is sent.
            Assert.Contains("COMMAND serial=123456 zoneCommand=2", rig.ServerLog);
            // Tuesday: two commands added, then no more.
            rig.Do("tap nextBtnLastOp", "tap +");
            // After one add the "+" is still shown.
            Assert.Contains("Button \"+\"", Day(rig.Screen(), "MARTEDÌ"));
            rig.Run("tap +");
            var tuesday = Day(rig.Screen(), "MARTEDÌ");
            Assert.Contains("CollectionView (2 items)", tuesday);
            // After the second add the "+" is gone: two commands per day at most.
            Assert.DoesNotContain("Button \"+\"", tuesday);
            // Each add posted a new command.
            Assert.Equal(2, Count(rig.ServerLog, "POST /api/weeklyScheduledCommand/new -> 200"));
            // Monday: the second command changed (each field saved when it loses focus), the first deleted.
            rig.Do("tap previousBtnLastOp", "pick TimePicker:1 14:30", "pick Picker:2 Zona 1");
            // One update was posted per changed field, two in all.
            Assert.Equal(2, Count(rig.ServerLog, "POST /api/weeklyScheduledCommand -> 200"));
            rig.Run("tap X");
            // X removes the first command, whose id is 1.
            Assert.Contains("DELETE /api/weeklyScheduledCommand?wscId=1 -> 200", rig.ServerLog);
            // Reopened: everything read back from the server.
            rig.Do("tap backBtn", "tap commandBtn");
            page = rig.Screen();
            Assert.DoesNotContain("20/05/2025 07:45", page);
            // The last-command time is now today's, from the zone picked earlier.
            Assert.Contains("Label \"" + DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), page);
            Assert.Contains("Picker \"Comando\" = \"Platforms\"", page);
            var monday = Day(page, "LUNEDÌ");
            Assert.Contains("CollectionView (1 items)", monday);
            // The kept command shows the changed time and zone.
            Assert.Contains("TimePicker 14:30 #TimePicker:0\n          Picker \"Comando\" = \"Zona 1\"", monday);
            Assert.Contains("CollectionView (2 items)", Day(page, "MARTEDÌ"));
            // The limit still holds on Tuesday after the reload.
            Assert.DoesNotContain("Button \"+\"", Day(page, "MARTEDÌ"));
            // Server unreachable: the page still opens, and says the load failed.
            rig.Run("tap backBtn");
            rig.StopServer();
            // Opening with the server stopped still shows the page, with an error alert.
            var failed = rig.Run("tap commandBtn");
            Assert.Contains("PAGE LocationAndCommandPage", failed);
            Assert.Contains("ALERT Attenzione: Si è verificato un errore.", failed);
        }

        [Fact]
        public void ParameterAboveTheUsersEditLevelIsNotChanged()
        {
            using var rig = TechMenu();
            // The row 1 group.
            rig.Do("tap parametersBtn", "tap ImageButton:4");
            // A technician may edit below level 3: the brush current limit is level 3.
            rig.Do("tap 25", "row ListView:1 0");
            // Refused at the change step, before any save is offered.
            Assert.Contains("ALERT Warning: This app is for technicians only.", rig.Run("tap changeParBtn"));
            rig.Run("answer OK");
            // No save button is offered after the refusal.
            Assert.DoesNotContain("saveParamBtn", rig.Screen());
            // The admin may change it.
            rig.Do("tap logoutBtn", "answer Yes");
            rig.Login("admin", "Admin1234!");
            rig.Do("tap fleetBtn", "tap Button:0", "tap parametersBtn", "tap ImageButton:4", "tap 25", "row ListView:1 0", "tap changeParBtn", "tap saveParamBtn");
            // Row 0 is 10, saved on register 11.
            Assert.Contains("PARAMS serial=123456 {\"RGP_IDREG_11\":10}", rig.ServerLog);
            // Only the admin's save reached the server.
            Assert.Equal(1, Count(rig.ServerLog, "PARAMS"));
        }

        [Fact]
        public void MachineThatNeverSentParametersKeepsItsMachinePagesShut()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Run("tap fleetBtn");
            // Button:4 is machine 123459, which has never sent parameters, so an alert appears
            // instead of the menu.
            Assert.Contains("ALERT Warning: The machine has never sent its parameters, so they cannot be loaded.", rig.Run("tap Button:4"));
            rig.Run("answer OK");
            // No parameter record was fetched for it.
            Assert.DoesNotContain("GET /api/machineRegParameters/1?serialNumberMs=123459", rig.ServerLog);
            foreach (var entry in new[] { "parametersBtn", "telemetryBtn", "batteryChargerBtn", "alarmsBtn" })
                Assert.DoesNotContain("PAGE", rig.Run("tap " + entry));
            // The maintenance history still opens.
            Assert.Contains("PAGE ListMainteinancePage", rig.Run("tap mainteinanceBtn"));
        }
    }
}
