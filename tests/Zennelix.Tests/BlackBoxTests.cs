/*
 * Tests the black-box board pages against a simulated board, BlackBoxBoard, whose Modbus registers
 * a test can set, read, stop and restart, and also tests ModBusUtility and WifiModBus directly
 * over loopback sockets. Before each test the constructor fills the environment variable that
 * lists the advertised BLE names, and Dispose clears it. Board replies come asynchronously, so
 * checks poll with Until, which runs "wait 1" between tries. Stopping the board or the server
 * drives the failure and offline paths: OfflineTechnician logs in once online and then restarts
 * with the server stopped.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Board;
using Xunit;
using Zennelix.BlackBoxPages;
using Zennelix.XamarinModBus;

namespace Zennelix.Tests
{
    /// <summary>
    /// Issue 8: the black-box board, found over BLE (the scan also finds "BLE 999999", a board of no known machine)
    /// or reached over the machine's Wi-Fi. Board replies arrive on the app's own threads, so steps wait with Until.
    /// </summary>
    public sealed class BlackBoxTests : IDisposable
    {
        const string Boards = "ZENNELIX_BLE_BOARDS";
        /// <summary>
        /// Both are the alert lines exactly as the rig prints them; "(open)" marks an alert still
        /// on screen, as the checks in the debug test use it.
        /// </summary>
        const string ConnectionError = "ALERT Warning: Connection error, please try again. [Ok] (open)", WifiGone = "ALERT Warning: The Wi-Fi connection is no longer available. [OK] (open)";

        /// <summary>
        /// The names are separated by semicolons. Three spellings advertise serial 123456 (one full
        /// board, two lite), and 999999 matches no known machine.
        /// </summary>
        public BlackBoxTests() => Environment.SetEnvironmentVariable(Boards, "BLE 123456;Ble light 123456;Ble lite 123456;BLE 999999");

        public void Dispose() => Environment.SetEnvironmentVariable(Boards, null);

        /// <summary>Lets the app work ("wait 1") until done holds, for at most about 15 s.</summary>
        static bool Until(Rig rig, Func<bool> done)
        {
            // The wait sits in the loop's iterator, so it only runs after a failed check. done is
            // tested up to 15 times with a wait after each failure, then once more after the 15th
            // wait: 16 checks over 15 waits.
            for (int i = 0; i < 15; i++, rig.Run("wait 1"))
                if (done()) return true;
            return done();
        }

        /// <summary>(Main menu →) BLE search → the board on list row n, until its menu shows the RFID key read from the board.</summary>
        static string OpenBoard(Rig rig, int row, bool fromMainMenu = true)
        {
            // Without the main-menu tap the output holds only the row tap, and callers assert on
            // this text to see which menu opened.
            var opened = (fromMainMenu ? rig.Run("tap bBoxBtn") : "") + rig.Run($"row ListView:0 {row}");
            // The key label appears only after the board has been read, so later steps start on a
            // loaded menu.
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"987654\"")));
            return opened;
        }

        /// <summary>Logged in online before, then the server is gone: the next start logs in over the machine's Wi-Fi.</summary>
        static Rig OfflineTechnician()
        {
            var rig = new Rig();
            rig.FirstLogin();
            // The first login above stored the user locally, which lets the next start log in with
            // no server.
            rig.StopServer();
            rig.Restart();
            Assert.Contains("PAGE MainMenu", rig.Login("tech", "Tech1234!"));
            return rig;
        }

        [Fact]
        public void SearchFindsBoardsWithTheirMachinesAndRescansOnTheButton()
        {
            // A board advertising the bare prefix "BLE" is listed too, with no machine.
            Environment.SetEnvironmentVariable(Boards, "BLE 123456;Ble light 123456;Ble lite 123456;BLE 999999;BLE");
            using var rig = new Rig();
            rig.FirstLogin();
            Assert.Contains("PAGE BluetoothPage", rig.Run("tap bBoxBtn"));
            var list = rig.Screen();
            Assert.Contains("ListView (5 rows)", list);
            // The bare "BLE" sorts last, on row 4, and has a single label with no model or machine
            // name.
            Assert.Contains("row 4: Image backgroundListView.png | Label \"BLE\"", list);
            Assert.Contains("row 0: Image backgroundListView.png | Label \"BLE 123456\" | Label \"ZX 50\" | Label \"Scrubber A1\"", list);
            Assert.Contains("Label \"Ble light 123456\" | Label \"ZX 50\" | Label \"Scrubber A1\"", list);
            Assert.Contains("Label \"Ble lite 123456\" | Label \"ZX 50\" | Label \"Scrubber A1\"", list);
            // The board of no known machine gets an empty machine label.
            Assert.Contains("Label \"BLE 999999\" | Label \"\"", list);
            // Opening a board empties the list; the phone's back key leaves it empty until the search button rescans.
            Assert.Contains("PAGE MenuBlackBox", rig.Run("row ListView:0 0"));
            // The phone's back key does not rescan, unlike the page's backBtn (see
            // BackRescansAndLogoutFromABoardPageReturnsToLogin).
            rig.Run("back");
            Assert.Contains("ListView (0 rows)", rig.Screen());
            rig.Run("tap Search devices");
            Assert.Contains("ListView (5 rows)", rig.Screen());
        }

        [Fact]
        public void LiteBoardOpensLiteMenuFullBoardFullMenuUnknownBoardDebugAfterPin()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            Assert.Contains("PAGE MenuBlackBoxLite", OpenBoard(rig, 1));
            rig.Run("tap backBtn");
            // Appending "\n" lets "PAGE MenuBlackBox\n" match only the full menu, not
            // MenuBlackBoxLite, even when it is the last line of output.
            Assert.Contains("PAGE MenuBlackBox\n", OpenBoard(rig, 0, false) + "\n");
            rig.Run("tap backBtn");
            // Row 3 is BLE 999999, and a board of no known machine asks for a PIN before the debug
            // page.
            Assert.Contains("PROMPT PIN", rig.Run("row ListView:0 3"));
            Assert.Contains("PAGE DebugBlackBox", rig.Run("answer 3222"));
            // A board that does not answer after the PIN: an error alert, and the spinner stops once it is answered.
            rig.Do("tap backBtn", "wait 1", "tap Search devices");
            // The board is stopped before the PIN is given, so the debug page's first read fails.
            rig.Board.Stop();
            rig.Run("row ListView:0 3");
            var failed = rig.Do("answer 3222", "wait 3");
            Assert.DoesNotContain("CRASH", failed);
            Assert.Contains("ALERT Warning: Connection error, please try again.", failed);
            rig.Run("answer Ok");
            Assert.DoesNotContain("ActivityIndicator", rig.Screen());
        }

        [Fact]
        public void RfidMenuShowsBoardKeyAndStateAndToggleWritesTheBoardAndBackLeavesCleanly()
        {
            using var rig = new Rig();
            // Both 2 and 1 (see the third part of this test) show the switch on, and the toggle
            // writes 0.
            rig.Board.SetWords(BlackBoxBoard.StatoRFID, 2);
            rig.FirstLogin();
            OpenBoard(rig, 0);
            Assert.Contains("Switch on #switchRFID", rig.Screen());
            rig.Run("toggle RFIDSwitch");
            Assert.True(Until(rig, () => rig.Board.Registers[BlackBoxBoard.StatoRFID] == 0));
            Assert.Contains("Switch off #switchRFID", rig.Screen());
            // A lite board's menu shares the link between its reads and the switch's write: Back after switching off leaves cleanly.
            rig.Run("tap backBtn");
            // The register is set back to on, so the lite menu starts from the same state.
            rig.Board.SetWords(BlackBoxBoard.StatoRFID, 2);
            OpenBoard(rig, 1, false);
            Assert.True(Until(rig, () => rig.Screen().Contains("Switch on #switchRFID")));
            rig.Run("toggle RFIDSwitch");
            Assert.True(Until(rig, () => rig.Board.Registers[BlackBoxBoard.StatoRFID] == 0));
            Assert.DoesNotContain("CRASH", rig.Do("tap backBtn", "wait 1"));
            // Screen prints the current page name in brackets on its own line.
            Assert.Contains("\n[BluetoothPage]", rig.Screen());
            // The board stops answering: the switch's write, then a lite menu's startup reads, end in an alert and leave the menu usable.
            rig.Board.SetWords(BlackBoxBoard.StatoRFID, 1);
            OpenBoard(rig, 1, false);
            // Waiting for the startup reads to finish ensures the failure hits the toggle's write,
            // not those reads.
            Assert.True(Until(rig, () => rig.Screen().Contains("Switch on #switchRFID") && !rig.Screen().Contains("#loadingIcon")));
            rig.Board.Stop();
            rig.Run("toggle RFIDSwitch");
            Assert.True(Until(rig, () => rig.Screen().Contains(ConnectionError)));
            rig.Run("answer Ok");
            Assert.DoesNotContain("#loadingIcon", rig.Screen());
            // The board answers again for the way back to the list, then is stopped so that
            // reopening the lite menu fails in its startup reads.
            rig.Board.Start(rig.BoardPort);
            rig.Run("tap backBtn");
            rig.Board.Stop();
            rig.Run("row ListView:0 1");
            Assert.True(Until(rig, () => rig.Screen().Contains(ConnectionError)));
            rig.Run("answer Ok");
            Assert.DoesNotContain("#loadingIcon", rig.Screen());
        }

        [Fact]
        public void AccelerometerShowsFourSensitivitiesAndSavesTheOneSet()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            OpenBoard(rig, 0);
            // The tap is retried each round until the accelerometer page opens.
            Assert.True(Until(rig, () => rig.Run("tap accelerometerBtn").Contains("PAGE AccelerometroBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"7\" #accelerometroAsseZ")));
            var page = rig.Screen();
            Assert.Contains("Label \"5\" #accelerometroGenerale", page);
            Assert.Contains("Label \"3\" #accelerometroAsseX", page);
            Assert.Contains("Label \"3\" #accelerometroAsseY", page);
            // The choice list holds values 1 to 10 on rows 0 to 9, so row 9 sets X to 10.
            rig.Do("tap xGrid", "row accelerometerList 9");
            Assert.Contains("Label \"10\" #accelerometroAsseX", rig.Screen());
            rig.Run("tap saveBtn");
            Assert.True(Until(rig, () => rig.Board.Registers[BlackBoxBoard.Accelerometro + 1] == 10));
            // The four registers from Accelerometro are general, X, Y and Z. Only X changed: 5,
            // 10, 3, 7.
            Assert.Equal(new ushort[] { 5, 10, 3, 7 }, rig.Board.Registers.Skip(BlackBoxBoard.Accelerometro).Take(4));
        }

        [Fact]
        public void TelemetryDecodesValuesAndLampsAndRefreshesUntilSleepCloseOrLogout()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            OpenBoard(rig, 0);
            Assert.True(Until(rig, () => rig.Run("tap telemetryBtn").Contains("PAGE TelemetriaBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"Battery voltage\" | Label \"24.5 V\"")));
            var page = rig.Screen();
            Assert.Contains("Label \"Pedal position\" | Label \"60 %\"", page);
            Assert.Contains("Label \"Seat switch\" | Image greenLight.png", page);
            Assert.Contains("Label \"Brake switch\" | Image redLight.png", page);
            Assert.Contains("Label \"Recovery tank full\" | Image redLight.png", page);
            // A one-byte field above 127 reads as a negative value.
            rig.Board.SetWords(BlackBoxBoard.Telemetria + 6, 200 << 8);
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"Pedal position\" | Label \"-56 %\"")));
            // The board is read no more for 2 s; returns how many reads it had.
            int Idle()
            {
                int before = rig.Board.TelemetryReads;
                rig.Do("wait 1", "wait 1");
                Assert.Equal(before, rig.Board.TelemetryReads);
                return before;
            }
            int reads = rig.Board.TelemetryReads;
            // More than two further reads shows the page keeps refreshing by itself.
            Assert.True(Until(rig, () => rig.Board.TelemetryReads > reads + 2));
            // Sleeping the app stops the reads, and resume starts them again.
            rig.Do("sleep", "wait 1");
            reads = Idle();
            rig.Run("resume");
            Assert.True(Until(rig, () => rig.Board.TelemetryReads > reads + 2));
            Assert.Contains("PAGE MenuBlackBox", rig.Do("tap backArrow", "wait 1"));
            reads = Idle();
            // Logging out from the telemetry page stops its reads, so the board opens again after the next login.
            Assert.True(Until(rig, () => rig.Run("tap telemetryBtn").Contains("PAGE TelemetriaBlackBox")));
            Assert.True(Until(rig, () => rig.Board.TelemetryReads > reads));
            // Logging out from the telemetry page must stop its reads, or reopening the board
            // after the next login would not get through.
            Assert.Contains("PAGE LoginUser", rig.Do("tap logoutBtn", "answer Yes", "wait 1"));
            Idle();
            rig.Login("tech", "Tech1234!");
            OpenBoard(rig, 0);
            // A board whose serial matches no machine: the page opens and says there are no data.
            rig.Run("tap backBtn");
            // Rewriting these two serial words makes the board's serial match no machine.
            rig.Board.SetWords(BlackBoxBoard.NumeroMatricola, 8, 0x7A23);
            OpenBoard(rig, 0, false);
            Assert.True(Until(rig, () => rig.Run("tap telemetryBtn").Contains("PAGE TelemetriaBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains("ALERT Warning: No data available. [OK] (open)")));
        }

        [Fact]
        public void SiteWifiNetworksAreWrittenToTheBoardSlots()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            OpenBoard(rig, 0);
            Assert.True(Until(rig, () => rig.Run("tap wifiNetworkBtn").Contains("PAGE WifiNetworkBlackBox")));
            Assert.Contains("Label \"ZNX-Milano-1\" | Label \"milano2025\"", rig.Screen());
            rig.Run("tap Send networks to the board");
            Assert.True(Until(rig, () => rig.Screen().Contains("ALERT Warning: Wi-Fi networks configured successfully.")));
            // Slot 1 spans 31 registers, which is 62 bytes with the high byte first. The first 41
            // bytes hold the SSID and the next 21 the password, both padded with NUL: 41 + 21 =
            // 62.
            var slot1 = rig.Board.Registers.Skip(BlackBoxBoard.WifiSSID1).Take(31).SelectMany(r => new[] { (byte)(r >> 8), (byte)r }).ToArray();
            Assert.Equal("ZNX-Milano-1", Encoding.ASCII.GetString(slot1, 0, 41).TrimEnd('\0'));
            Assert.Equal("milano2025", Encoding.ASCII.GetString(slot1, 41, 21).TrimEnd('\0'));
            // The next slot starts WifiSSIDStep registers later.
            Assert.Equal("ZNX-Milano-2", rig.Board.ReadAscii(BlackBoxBoard.WifiSSID1 + BlackBoxBoard.WifiSSIDStep, 41));
            // A board whose serial matches no machine has no site networks.
            rig.Do("answer OK", "tap backBtn", "tap backBtn");
            rig.Board.SetWords(BlackBoxBoard.NumeroMatricola, 8, 0x7A23);
            OpenBoard(rig, 0, false);
            Assert.True(Until(rig, () => rig.Run("tap wifiNetworkBtn").Contains("PAGE WifiNetworkBlackBox")));
            Assert.Contains("Label \"No network available.\"", rig.Screen());
        }

        [Fact]
        public void BoardWifiPasswordIsReadEditedAndSavedOverTheMachineWifi()
        {
            using var rig = OfflineTechnician();
            OpenBoard(rig, 0);
            // The board stops answering: after one more read the page clears its spinner and shows the failure.
            rig.Board.Stop();
            Assert.True(Until(rig, () => rig.Run("tap wifiBtn").Contains("PAGE WiFiBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains(WifiGone)));
            Assert.DoesNotContain("#loadingIcon", rig.Screen());
            rig.Board.Start(rig.BoardPort);
            rig.Do("answer OK", "tap backBtn");
            Assert.True(Until(rig, () => rig.Run("tap wifiBtn").Contains("PAGE WiFiBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"board1234\" #passwordWIFI")));
            // editField and modifyBtn only change the shown value, and saveBtn writes it to the
            // board.
            rig.Do("tap wifiGrid", "type editField newpass123", "tap modifyBtn");
            Assert.Contains("ALERT Warning: Password saved on the board.", rig.Run("tap saveBtn"));
            rig.Run("answer OK");
            Assert.True(Until(rig, () => rig.Board.ReadAscii(BlackBoxBoard.PasswordWIFI, 10) == "newpass123"));
            // The board's value is changed directly, and the reopened page must show it, so the
            // page reads the board each time it opens.
            rig.Board.SetAscii(BlackBoxBoard.PasswordWIFI, "new-p@ss12", 10);
            rig.Run("tap backBtn");
            Assert.True(Until(rig, () => rig.Run("tap wifiBtn").Contains("PAGE WiFiBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"new-p@ss12\" #passwordWIFI")));
        }

        [Fact]
        public void SimApnAndIccidAreReadAndTheEditedApnSaved()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            OpenBoard(rig, 0);
            Assert.True(Until(rig, () => rig.Run("tap simBtn").Contains("PAGE SimBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"8939010000123456789\" #ICCIDLabel")));
            var page = rig.Screen();
            Assert.Contains("Label \"web.example.com\" #urlAPNLabel", page);
            Assert.Contains("Label \"zennelix\" #usernameAPNLabel", page);
            // Only the start of the password label is checked.
            Assert.Contains("Label \"sim12345", page);
            // All three fields are edited first, and bottoneInvia sends them together.
            rig.Do("tap apnGRID", "type editField apn.test.net", "tap modifyBtn", "tap usernameGRID", "type editField newuser", "tap modifyBtn",
                "tap passwordGRID", "type editField apnpass99", "tap modifyBtn", "tap bottoneInvia");
            Assert.True(Until(rig, () => rig.Board.ReadAscii(BlackBoxBoard.APN_USER, 20) == "newuser"));
            Assert.Equal("apn.test.net", rig.Board.ReadAscii(BlackBoxBoard.APN_URL, 40));
            Assert.Equal("apnpass99", rig.Board.ReadAscii(BlackBoxBoard.APN_PWD, 20));
            // A user with a hyphen and an at-sign shows and is sent back as it is; an empty password shows "-" and is sent empty.
            rig.Board.SetAscii(BlackBoxBoard.APN_USER, "web-user@op", 20);
            rig.Board.SetAscii(BlackBoxBoard.APN_PWD, "", 20);
            rig.Run("tap backBtn");
            Assert.True(Until(rig, () => rig.Run("tap simBtn").Contains("PAGE SimBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"web-user@op\" #usernameAPNLabel")));
            // An empty password is shown as "-", but the check below shows the board keeps it
            // empty after the send.
            Assert.Contains("Label \"-\" #passwordAPNLabel", rig.Screen());
            rig.Do("tap apnGRID", "type editField apn2.test.net", "tap modifyBtn", "tap bottoneInvia");
            // Waiting for both the write and the end of the spinner lets the reads below see the
            // final state.
            Assert.True(Until(rig, () => rig.Board.ReadAscii(BlackBoxBoard.APN_URL, 40) == "apn2.test.net" && !rig.Screen().Contains("#loadingIcon")));
            Assert.Equal("web-user@op", rig.Board.ReadAscii(BlackBoxBoard.APN_USER, 20));
            Assert.Equal("", rig.Board.ReadAscii(BlackBoxBoard.APN_PWD, 20));
        }

        [Fact]
        public void DebugCountersAreReadAndRefreshed()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            OpenBoard(rig, 0);
            Assert.True(Until(rig, () => rig.Run("tap debugBtn").Contains("PAGE DebugBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"18\" #CSQGSMVal")));
            var page = rig.Screen();
            Assert.Contains("Label \"1\" #HitCounterVal", page);
            // Removing the row background lines makes each row's two labels adjacent in the text.
            Assert.Contains("Label \"Periodic records\"\n  Label \"42\"", page.Replace("\n  Image backgroundListView.png", ""));
            Assert.Contains("Label \"Beacons\"\n  Label \"3\"", page.Replace("\n  Image backgroundListView.png", ""));
            // The board counts each read in HitCounter: the page reads again every 2 s.
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"3\" #HitCounterVal")));
            // The board goes away: one alert, not a new one every 2 s, nor after it is answered.
            rig.Board.Stop();
            // Real time passes here instead of rig "wait" steps: 7 s covers about three 2 s
            // refresh periods, and still only one alert line may be open.
            System.Threading.Thread.Sleep(7000);
            Assert.Single(rig.Screen().Split('\n'), line => line.Contains("(open)"));
            Assert.Contains("ALERT Warning: The network connection has changed.", rig.Screen());
            rig.Run("answer Ok");
            System.Threading.Thread.Sleep(5000);
            Assert.DoesNotContain("(open)", rig.Screen());
        }

        [Fact]
        public void OfflineLoginUsesTheLocalUsersOverTheMachineWifi()
        {
            using var rig = new Rig();
            rig.Run("row LanguageList 1");
            rig.StopServer();
            rig.Restart();
            // No user is stored locally before an online login, so an offline first login is
            // refused.
            Assert.Contains("ALERT Warning: The first login needs an internet connection.", rig.Login("tech", "Tech1234!"));
            rig.StartServer();
            rig.Restart();
            Assert.Contains("PAGE MainMenu", rig.Login("tech", "Tech1234!"));
            using (var db = rig.Db())
            {
                // Remember-password is off: neither the settings nor the local user row keep the password.
                Assert.Null(db.ExecuteScalar<string>("SELECT Password FROM LOCAL_Settings"));
                // The hash column must not contain the clear password.
                Assert.DoesNotContain("Tech1234!", db.ExecuteScalar<string>("SELECT AUS_Password_Hash FROM AUS_Users WHERE AUS_Username = 'tech'"));
                // A model with neither an alias nor a macro model.
                db.Execute("UPDATE MDL_Modelli SET MCM_Id = NULL WHERE MDL_Id = 3");
            }
            rig.StopServer();
            rig.Restart();
            // An unknown user and a wrong password get the same alert and stay on LoginUser.
            foreach (var (user, password) in new[] { ("ghost", "Ghost1234!"), ("tech", "Wrong1234!") })
            {
                var refused = rig.Login(user, password);
                Assert.Contains("ALERT Warning: Wrong username or password.", refused);
                Assert.DoesNotContain("PAGE MainMenu", refused);
                Assert.Contains("[LoginUser]", rig.Screen());
                rig.Run("answer OK");
            }
            Assert.Contains("PAGE MainMenu", rig.Login("tech", "Tech1234!"));
            // The board still opens with the model changed above.
            Assert.Contains("PAGE MenuBlackBox", OpenBoard(rig, 0));
            Assert.Contains("#wifiBtn", rig.Screen());
        }

        [Fact]
        public void BackRescansAndLogoutFromABoardPageReturnsToLogin()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            OpenBoard(rig, 0);
            // Opening the board emptied the list; back scans again.
            Assert.Contains("PAGE BluetoothPage", rig.Run("tap backBtn"));
            // The constructor's list gives four rows again after the rescan.
            Assert.Contains("ListView (4 rows)", rig.Screen());
            Assert.Contains("PAGE MenuBlackBoxLite", OpenBoard(rig, 1, false));
            Assert.True(Until(rig, () => rig.Run("tap accelerometerBtn").Contains("PAGE AccelerometroBlackBox")));
            Assert.Contains("ALERT Warning: Do you really want to log out?", rig.Run("tap logoutBtn"));
            Assert.Contains("PAGE LoginUser", rig.Run("answer Yes"));
            Assert.Contains("\n[LoginUser]", rig.Screen());
        }

        [Fact]
        public void BoardPageRulesPasswordLengthAccelerometerRangeAndPin()
        {
            using var rig = OfflineTechnician();
            OpenBoard(rig, 0);
            // The board stops answering: the menu's failed poll of the connection state leaves it usable, and after one more
            // read the accelerometer page clears its spinner and shows the failure.
            rig.Board.Stop();
            // The menu's poll shows the spinner, and the second wait checks that it clears after
            // the failure.
            Assert.True(Until(rig, () => rig.Screen().Contains("#loadingIcon")));
            Assert.True(Until(rig, () => !rig.Screen().Contains("#loadingIcon")));
            Assert.True(Until(rig, () => rig.Run("tap accelerometerBtn").Contains("PAGE AccelerometroBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains(WifiGone)));
            Assert.DoesNotContain("#loadingIcon", rig.Screen());
            rig.Board.Start(rig.BoardPort);
            rig.Do("answer OK", "tap backBtn");
            Assert.True(Until(rig, () => rig.Run("tap wifiBtn").Contains("PAGE WiFiBlackBox")));
            Assert.True(Until(rig, () => rig.Screen().Contains("Label \"board1234\" #passwordWIFI")));
            // Passwords of 7 characters (seven77) and 11 characters (eleven12345) are refused and
            // board1234 stays. Those of 8 (eight888) and 10 (tenchars10) are accepted and shown.
            foreach (var (password, shown) in new[] { ("seven77", "board1234"), ("eleven12345", "board1234"), ("eight888", "eight888"), ("tenchars10", "tenchars10") })
            {
                var edit = rig.Do("tap wifiGrid", $"type editField {password}", "tap modifyBtn");
                // This ties the alert exactly to the 8 to 10 length rule.
                Assert.Equal(password.Length < 8 || password.Length > 10, edit.Contains("ALERT Warning: Number of characters allowed: 8  - 10"));
                if (edit.Contains("ALERT")) rig.Run("answer OK");
                Assert.Contains($"Label \"{shown}\" #passwordWIFI", rig.Screen());
            }
            rig.Run("tap backBtn");
            Assert.True(Until(rig, () => rig.Run("tap accelerometerBtn").Contains("PAGE AccelerometroBlackBox")));
            rig.Run("tap generaleGrid");
            var choices = rig.Screen();
            Assert.Contains("ListView (10 rows) #listView", choices);
            Assert.Matches("row 0: .*Label \"1\" #accelerometerListLabel", choices);
            Assert.Matches("row 9: .*Label \"10\" #accelerometerListLabel", choices);
            // This picks value 1 and leaves without saving, back to the device list.
            rig.Do("row accelerometerList 0", "tap backBtn", "wait 1", "tap backBtn");
            // A wrong PIN and cancelling the prompt both give the wrong-PIN alert and return to
            // BluetoothPage.
            foreach (var wrong in new[] { "1234", "Cancel" })
            {
                Assert.Contains("PROMPT PIN", rig.Run("row ListView:0 3"));
                Assert.Contains("ALERT Warning: Wrong PIN", rig.Run("answer " + wrong));
                rig.Run("answer Ok");
                Assert.Contains("\n[BluetoothPage]", rig.Screen());
            }
        }

        [Fact]
        public async Task ModbusCrcPaddingAndReplyCheck()
        {
            // The Modbus RTU reference frame "read 10 registers from 0 of unit 1" ends in C5 CD.
            Assert.Equal(new byte[] { 0xC5, 0xCD }, ModBusUtility.CalculateCrc(new byte[] { 1, 3, 0, 0, 0, 10 }));
            // Short text is padded with zero bytes to the length asked for, and long text is cut
            // to it.
            Assert.Equal(new byte[] { 0x61, 0x62, 0, 0, 0 }, ModBusUtility.GetBytesAsciiFromString("ab", 5));
            Assert.Equal(Encoding.ASCII.GetBytes("abcd"), ModBusUtility.GetBytesAsciiFromString("abcdef", 4));

            // A reply with a broken CRC, or one that answers another function, is no reply.
            foreach (var reply in new[] { new byte[] { 1, 3, 4, 0, 1, 0xE2, 0x40, 0xE2, 0xA4 }, new byte[] { 1, 4, 4, 0, 1, 0xE2, 0x40, 0xE3, 0x14 } })
            {
                // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var serving = Task.Run(async () =>
                {
                    try
                    {
                        while (true)
                            using (var client = await listener.AcceptTcpClientAsync())
                            {
                                // The request is 8 bytes: unit, function, a 2-byte address, a
                                // 2-byte count and a 2-byte CRC.
                                await client.GetStream().ReadAsync(new byte[8], 0, 8);
                                await client.GetStream().WriteAsync(reply, 0, reply.Length);
                            }
                    }
                    catch (Exception) { }
                });
                Assert.Null(await new WifiModBus("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port).sendCommandReadWord(BufferData.NumeroMatricola));
                listener.Stop();
                // No reply is no text either.
                Assert.Null(await new WifiModBus("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port).sendCommandReadAsciiToString(BufferData.passwordWIFI));
            }

            // The board drops the link during the first exchange: the next attempt connects again and gets the reply.
            var serial = new byte[] { 1, 3, 4, 0, 1, 0xE2, 0x40 };
            // This appends the correct CRC, so this reply is valid.
            serial = serial.Concat(ModBusUtility.CalculateCrc(serial)).ToArray();
            var dropping = new TcpListener(IPAddress.Loopback, 0);
            dropping.Start();
            _ = Task.Run(async () =>
            {
                try
                {
                    for (int n = 0; ; n++)
                        using (var client = await dropping.AcceptTcpClientAsync())
                        {
                            await client.GetStream().ReadAsync(new byte[8], 0, 8);
                            if (n == 0)
                                client.Client.LingerState = new LingerOption(true, 0);
                            else
                                await client.GetStream().WriteAsync(serial, 0, serial.Length);
                        }
                }
                catch (Exception) { }
            });
            // Only the four data bytes after the byte count are returned, without unit, function,
            // count or CRC.
            Assert.Equal(new byte[] { 0, 1, 0xE2, 0x40 }, await new WifiModBus("127.0.0.1", ((IPEndPoint)dropping.LocalEndpoint).Port).sendCommandReadWord(BufferData.NumeroMatricola));
            dropping.Stop();

            // Two requests at once: the first gets its own reply, the second none or its own.
            var board = new BlackBoxBoard();
            var modbus = new WifiModBus("127.0.0.1", board.Start(0));
            // Neither call is awaited before the other starts, so both requests are in flight at
            // once.
            var first = modbus.sendCommandReadWord(BufferData.NumeroMatricola, 450, false);
            var second = modbus.sendCommandReadWord(BufferData.keyRFID, 450, false);
            Assert.Equal(new byte[] { 0, 1, 0xE2, 0x40 }, await first);
            // The second read either fails or gets its own keyRFID words, never the first
            // request's reply.
            Assert.True(await second == null || (await second).SequenceEqual(new byte[] { 0, 0x0F, 0x12, 0x06 }));
            board.Stop();
        }
    }
}
