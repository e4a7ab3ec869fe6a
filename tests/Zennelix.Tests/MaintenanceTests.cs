/*
 * Drives the app through the rig's text commands to check maintenance interventions: recording one
 * with a serial, a note and photos, keeping it locally while there is no connection, uploading it
 * once a connection returns, and reading records back in a machine's history. Picture and Record
 * build the photo files and the usual record flow, which the upload and history tests reuse. Each
 * test opens its own rig and logs in first. It then checks three outputs side by side: the screen
 * text, the server's request log, and rows in the local database opened with Db.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Zennelix.Tests
{
    /// <summary>Issue 7: recording a maintenance intervention, its upload and the history.</summary>
    public class MaintenanceTests
    {
        /// <summary>
        /// Content written for every test picture. Stored and downloaded photos are later compared
        /// with these bytes, which shows the app copied the content and did not only keep a path.
        /// </summary>
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC");

        /// <summary>A picture file the phone's camera or gallery can hand over.</summary>
        static string Picture(Rig rig, string name)
        {
            // The file sits in the rig's data folder and is handed over by its path. The name
            // given here is the path that later shows up in the screen text.
            var path = Path.Combine(rig.Data, name);
            File.WriteAllBytes(path, Png);
            return path;
        }

        /// <summary>From the main menu: a new intervention for the serial typed, with a note and a gallery picture, saved.</summary>
        static string Record(Rig rig, string serial, string note)
        {
            // The picture is named after the note, so two calls with the same note rewrite the
            // same file. The "photo" command sets what the next pick returns, and tapping
            // pickPhoto.png takes it as a gallery pick.
            rig.Do("tap mainteinanceBtn", "type serialNumberField " + serial, "type noteField " + note, "photo " + Picture(rig, note + ".png"), "tap pickPhoto.png");
            // The one-second wait lets the upload pass started by saving finish before callers
            // read the server log.
            return rig.Do("tap saveBtn", "wait 1");
        }

        /// <summary>
        /// Counts literal occurrences. Escaping is needed because the searched log lines contain
        /// '?' and '.', which would otherwise act as regex syntax. Matches do not overlap, so "aa"
        /// in "aaaa" counts 2.
        /// </summary>
        static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        [Fact]
        public void InterventionWithScannedSerialNoteAndPhotosIsStoredLocally()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            // No data connection: the record stays as saved, not yet uploaded.
            rig.Run("network off");
            Assert.Contains("PAGE MainteinancePage", rig.Run("tap mainteinanceBtn"));
            // The barcode button opens the scanner. The scan command then feeds a code and returns
            // to the form with the serial filled in.
            Assert.Contains("PAGE ScanPage", rig.Run("tap barcode.png"));
            Assert.Contains("Scanner scanning", rig.Screen());
            Assert.Contains("PAGE MainteinancePage", rig.Run("scan 2301001"));
            Assert.Contains("Entry \"2301001\" placeholder=\"\" #serialNumberField", rig.Screen());
            // Two distinct file names, so each photo can be told apart in the carousel and in the
            // stored path.
            string gallery = Picture(rig, "gallery.png"), camera = Picture(rig, "camera.png");
            // One gallery pick and one camera shot end up in the same carousel, hence 2 items.
            rig.Do("type noteField Changed the brushes", "photo " + gallery, "tap pickPhoto.png", "photo " + camera, "tap takePhoto.png");
            Assert.Contains("CarouselView (2 items, position 0)", rig.Screen());
            // Tapping a carousel item by its path opens it full size with a delete button, and
            // deleting returns to the form.
            Assert.Contains("PAGE PhotoPage", rig.Run("tap " + camera));
            Assert.Contains("Image " + camera, rig.Screen());
            Assert.Contains("PAGE MainteinancePage", rig.Run("tap DeleteBtn"));
            var form = rig.Screen();
            Assert.Contains("CarouselView (1 items, position 0)", form);
            Assert.Contains("ImageButton " + gallery, form);
            // The deleted camera photo must be gone from the form entirely, not only from the item
            // count.
            Assert.DoesNotContain(camera, form);
            Assert.Contains("PAGE MainMenu", rig.Run("tap saveBtn"));
            using var db = rig.Db();
            // A NULL RIM_Id marks a record the server has not yet numbered, that is, one not
            // uploaded. The machine and user ids are the ones the seeded data gives for this
            // serial and login.
            Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM RIM_Registrazione_Intervento_Manutenzione WHERE RIM_Id IS NULL AND RIM_MCC_Id = 1 AND RIM_AUS_Id = 3 AND RIM_Note = 'Changed the brushes'"));
            // The local key is what links images to their record before any server id exists.
            var local = db.ExecuteScalar<int>("SELECT RIM_Local FROM RIM_Registrazione_Intervento_Manutenzione");
            Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM RII_RIM_Image"));
            Assert.Equal(local, db.ExecuteScalar<int>("SELECT RII_RIM_Id_Local FROM RII_RIM_Image"));
            var stored = db.ExecuteScalar<string>("SELECT RII_Path FROM RII_RIM_Image");
            // The photo is copied under a folder named after the serial, inside the data folder.
            Assert.StartsWith(Path.Combine(rig.Data, "2301001"), stored);
            Assert.Equal(Png, File.ReadAllBytes(stored));
            // Nothing reached the maintenance endpoints while offline.
            Assert.DoesNotContain("/api/mainteinance", rig.ServerLog);
        }

        [Fact]
        public void UploadSendsEachRecordWithItsPhotosOnceAndWaitsForADataConnection()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Run("network off");
            // Saved with the network off, so it stays queued.
            Record(rig, "2301002", "offline");
            Assert.DoesNotContain("/api/mainteinance", rig.ServerLog);
            rig.Run("network on");
            // The next pass (here the one the next save starts) sends the waiting record too.
            Record(rig, "Scrubber A1", "online");
            // Two posts of each kind: the queued record and the new one, each with its single
            // photo, and neither sent twice.
            Assert.Equal(2, Count(rig.ServerLog, "POST /api/mainteinance/new?isUTC=true -> 200"));
            Assert.Equal(2, Count(rig.ServerLog, "POST /api/mainteinanceAttachment/new -> 200"));
            using (var db = rig.Db())
            {
                // Every record now carries a server id.
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM RIM_Registrazione_Intervento_Manutenzione WHERE RIM_Id IS NULL"));
                // The server's ids; the alias found the machine too.
                Assert.Equal(2, db.ExecuteScalar<int>("SELECT RIM_Id FROM RIM_Registrazione_Intervento_Manutenzione WHERE RIM_Note = 'offline' AND RIM_MCC_Id = 2"));
                Assert.Equal(3, db.ExecuteScalar<int>("SELECT RIM_Id FROM RIM_Registrazione_Intervento_Manutenzione WHERE RIM_Note = 'online' AND RIM_MCC_Id = 1"));
                // A filled RIA_Id on every image means each attachment was acknowledged.
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM RII_RIM_Image WHERE RIA_Id IS NULL"));
            }
            Record(rig, "2301003", "third");
            // A third record adds exactly one post of each kind, so the first two were not sent
            // again.
            Assert.Equal(3, Count(rig.ServerLog, "POST /api/mainteinance/new?isUTC=true -> 200"));
            Assert.Equal(3, Count(rig.ServerLog, "POST /api/mainteinanceAttachment/new -> 200"));
            // The first post is slow: the pass the second save starts meanwhile waits for the first pass, so no record goes twice.
            using var slow = new Rig(seed: Path.Combine(AppContext.BaseDirectory, "../../../Data/slow-upload.json"));
            slow.FirstLogin();
            // Two saves in a row without photos, then a wait long enough for both passes to end.
            slow.Do("tap mainteinanceBtn", "type serialNumberField 2301001", "tap saveBtn", "tap mainteinanceBtn", "type serialNumberField 2301002", "tap saveBtn", "wait 30");
            // Exactly two posts. Had the second pass not waited, the first record would be sent
            // again and the count would be 3.
            Assert.Equal(2, Count(slow.ServerLog, "POST /api/mainteinance/new?isUTC=true -> 200"));
        }

        [Fact]
        public void HistoryListsTheMachinesRecordsWithTheirPhotosOrTellsThereAreNone()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            // Recorded while online, so it is uploaded and comes back in the server's history
            // list.
            Record(rig, "2301001", "Checked the battery");
            rig.Do("tap fleetBtn", "tap Button:2");
            Assert.Contains("PAGE ListMainteinancePage", rig.Run("tap mainteinanceBtn"));
            var list = rig.Screen();
            // Newest first: today's record is row 0 and the older server record is row 1. Only the
            // date is checked, since the time depends on when the test runs.
            Assert.Contains("row 0: Label \"" + DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), list);
            Assert.Contains("| Label \"Tom Tecnico\" | Label \"Checked the battery\"", list);
            Assert.Contains("row 1: Label \"10/04/2025 10:30\" | Label \"Tom Tecnico\" | Label \"Replaced squeegee blades\"", list);
            // The uploaded record comes back with the photo sent.
            Assert.Contains("PAGE DetailMainteinancePage", rig.Run("row listMainteinance 0"));
            var detail = rig.Screen();
            Assert.Contains("Label \"Checked the battery\"", detail);
            // The photo path is read from the screen: the first ImageButton followed by an
            // absolute path.
            var photo = Regex.Match(detail, "ImageButton (/\\S+)").Groups[1].Value;
            // The photo downloaded for the history has the bytes that were uploaded.
            Assert.Equal(Png, File.ReadAllBytes(photo));
            rig.Do("tap backBtn", "row listMainteinance 1");
            detail = rig.Screen();
            Assert.Contains("Label \"Replaced squeegee blades\"", detail);
            // The second record's photo is found by its file name, and the screen text is passed
            // as the failure message.
            photo = Regex.Match(detail, "ImageButton (/\\S+squeegee\\.png)").Groups[1].Value;
            Assert.True(File.Exists(photo), detail);
            // Full size, to look at only.
            Assert.Contains("PAGE PhotoPage", rig.Run("tap " + photo));
            var full = rig.Screen();
            Assert.Contains("Image " + photo, full);
            Assert.Contains("#OKBtn", full);
            // The full-size page opened from history offers only OK, while the one opened from the
            // form offers delete.
            Assert.DoesNotContain("DeleteBtn", full);
            // Back out to the fleet and open the Button:6 machine, which has no records.
            rig.Do("tap OKBtn", "tap backBtn", "tap backBtn", "tap backMenuMaitBtn", "tap Button:6", "tap mainteinanceBtn");
            var none = rig.Screen();
            Assert.Contains("Label \"Sweeper B2\"", none);
            Assert.Contains("Label \"No maintenance recorded.\"", none);
            // With no records, no list is built at all.
            Assert.DoesNotContain("listMainteinance", none);
            // The photo list cannot be read: the record shows without photos and stops loading.
            rig.Do("tap backBtn", "tap backMenuMaitBtn", "tap Button:2", "tap mainteinanceBtn");
            // The server is stopped after the list has loaded, so only the detail's photo request
            // fails.
            rig.StopServer();
            // The output of the final "screen" command is the text checked.
            detail = rig.Do("row listMainteinance 1", "wait 1", "screen");
            Assert.Contains("Label \"Replaced squeegee blades\"", detail);
            // No spinner is left running after the failure.
            Assert.DoesNotContain("ActivityIndicator running", detail);
        }

        [Fact]
        public void SavingNeedsTheSerialOfAKnownMachine()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Run("tap mainteinanceBtn");
            // A cancelled gallery pick adds nothing.
            rig.Do("photo", "tap pickPhoto.png");
            // With no photos the carousel is not shown at all.
            Assert.DoesNotContain("CarouselView", rig.Screen());
            // An empty serial is refused before any machine lookup.
            Assert.Contains("ALERT Warning: Please fill in all the fields.", rig.Run("tap saveBtn"));
            rig.Run("answer OK");
            rig.Run("type serialNumberField 9999999");
            // A serial that matches no machine gets its own alert.
            Assert.Contains("ALERT Warning: No machine found.", rig.Run("tap saveBtn"));
            rig.Run("answer OK");
            // After dismissing the alert the form is still open.
            Assert.Contains("[MainteinancePage]", rig.Screen());
            using var db = rig.Db();
            // Neither refusal wrote a row.
            Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM RIM_Registrazione_Intervento_Manutenzione"));
        }
    }
}
