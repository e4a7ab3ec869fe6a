/*
 * Checks the start path: the language page on first launch, the label sync on later starts,
 * technician login and the data it downloads, login errors, remembered credentials, the top bar
 * and push messages. Tests read the rig's screen text, the server log and the local database
 * through Db. Server behaviour is varied with seed files, and by stopping, starting and restarting
 * the server and the app. The order of server calls is checked by searching the log from the
 * position of the previous match.
 */
using System;
using System.IO;
using Xunit;

namespace Zennelix.Tests
{
    /// <summary>Issue 2: the start path from first launch to the main menu.</summary>
    public class StartPathTests
    {
        [Fact]
        public void FirstLaunchShowsLanguagePageThenLaterLaunchSyncsLabelsAndShowsLogin()
        {
            using var rig = new Rig();
            // A fresh rig has no language chosen, so the app opens on the language page, and its
            // tables already exist.
            Assert.Contains("[LanguagePage]", rig.Screen());
            using (var db = rig.Db())
                foreach (var table in new[] { "LOCAL_Settings", "AUS_Users", "MDL_Modelli", "MCC_RGL_Machines", "URE_UserRelations", "CAN_Cantiere", "WFC_WiFiCantiere", "RIM_Registrazione_Intervento_Manutenzione" })
                    Assert.NotEmpty(db.GetTableInfo(table));
            // Row 1 of the language list leads to login.
            Assert.Contains("PAGE LoginUser", rig.Run("row LanguageList 1"));
            // A label older than the server's: the next start fetches what changed since the newest one stored.
            using (var db = rig.Db())
                db.Execute("UPDATE LOC_Localizations SET Updated = Updated - ?, Value = CASE ResourceId WHEN 'Login' THEN 'stale' ELSE Value END", TimeSpan.FromDays(30).Ticks);
            rig.Restart();
            // The query time is the newest stored label's time, shifted back by those 30 days.
            Assert.Contains("GET /api/labels?datelastUpd=2024-12-16T09:00:00.000 -> 200", rig.ServerLog);
            var screen = rig.Screen();
            Assert.Contains("[LoginUser]", screen);
            // The stale value was replaced by the server's.
            Assert.Contains("Label \"LOGIN\" #loginLabel", screen);
            // No labels stored: a start with the download failing still reaches login, the next one fetches them all.
            using (var db = rig.Db())
                db.Execute("DELETE FROM LOC_Localizations");
            rig.StopServer();
            rig.Restart();
            // With no labels and no server, the start still reaches login.
            Assert.Contains("[LoginUser]", rig.Screen());
            rig.StartServer();
            rig.Restart();
            // With an empty table the query falls back to a fixed earliest time, so every label is
            // fetched.
            Assert.Contains("GET /api/labels?datelastUpd=2000-01-01T00:00:00.000 -> 200", rig.ServerLog);
            Assert.Contains("Label \"LOGIN\" #loginLabel", rig.Screen());
        }

        [Fact]
        public void PickingALanguageSavesItAndShowsLoginInIt()
        {
            using var rig = new Rig();
            // Row 0 is the Italian entry, so labels are fetched for culture "it".
            Assert.Contains("PAGE LoginUser", rig.Run("row LanguageList 0"));
            Assert.Contains("GET /api/labels/culture=it -> 200", rig.ServerLog);
            var screen = rig.Screen();
            Assert.Contains("Label \"ACCEDI\" #loginLabel", screen);
            Assert.Contains("Label \"Password dimenticata?\"", screen);
            using var db = rig.Db();
            Assert.Equal("it", db.ExecuteScalar<string>("SELECT Language FROM LOCAL_Settings"));
            // The choice and the first-login flag are saved, so later starts skip the language
            // page.
            Assert.Equal(1, db.ExecuteScalar<int>("SELECT FirstLoginFatto FROM LOCAL_Settings"));
        }

        [Fact]
        public void TechnicianLoginSyncsDataAndReachesMainMenu()
        {
            // An empty seed in a temp file, so the test can rewrite it before the second login.
            var seed = Path.GetTempFileName();
            File.WriteAllText(seed, "{}");
            using var rig = new Rig(seed: seed);
            Assert.Contains("PAGE MainMenu", rig.FirstLogin());
            var log = rig.ServerLog;
            int at = 0;
            // IndexOf starts at the previous match, so a call logged before its predecessor is not
            // found and fails the check.
            foreach (var call in new[] { "POST /api/login -> 200", "GET /api/users -> 200", "POST /api/pushNotification -> 200", "GET /api/users/claims -> 200", "GET /api/versions/current -> 200" })
                Assert.True((at = log.IndexOf(call, at)) >= 0, call + " missing or out of order:\n" + log);
            using var db = rig.Db();
            Assert.Equal("tech", db.ExecuteScalar<string>("SELECT Username FROM LOCAL_Settings"));
            // Every synced table has at least one row.
            foreach (var table in new[] { "AUS_Users", "URE_UserRelations", "MDL_Modelli", "MDI_ModelImage", "MCM_MacroModelli", "MCB_MacroModelBoard", "MDA_ModelliAlias", "TLF_TelemetriaFlag", "TLD_TelemetriaData",
                "PMD_ParametriDizionari", "PMV_ParametriDizionariValori", "PGR_ParametriGruppi", "PGV_ParametriGruppiValori", "PMC_ParametriMacchina", "MCC_RGL_Machines", "CAN_Cantiere", "WFC_WiFiCantiere" })
                Assert.True(db.ExecuteScalar<int>($"SELECT COUNT(*) FROM {table}") > 0, table + " is empty");
            // The machine with serial 123456 is stored exactly once.
            Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM MCC_RGL_Machines WHERE MCC_Numero_Serie_MS = 123456"));
            // Next login: a stored model with neither an alias nor a macro model, and new machine parameters (not a new
            // dictionary) on the server.
            db.Execute("UPDATE MDL_Modelli SET MCM_Id = NULL WHERE MDL_Id = 3");
            File.WriteAllText(seed, "{\"versions\": {\"PMD\": \"2025.1\", \"PMV\": \"2025.1\", \"PGR\": \"2025.1\", \"PGV\": \"2025.1\", \"PMC\": \"2025.2\"}}");
            rig.StopServer();
            // Server and app are both restarted, then the login below is an ordinary one rather
            // than a first one.
            rig.StartServer();
            rig.Restart();
            var login = rig.Login("tech", "Tech1234!");
            Assert.Contains("PAGE MainMenu", login);
            // No alert means the model without alias or macro model caused no error.
            Assert.DoesNotContain("ALERT", login);
            // Machine parameters were fetched twice in all: at first login and for the changed
            // version. Split gives one more piece than there are matches, hence the minus one.
            Assert.Equal(2, rig.ServerLog.Split("GET /api/machineParameters -> 200").Length - 1);
            File.Delete(seed);
        }

        [Fact]
        public void LoginErrorsAreShownAndStopTheLogin()
        {
            using (var rig = new Rig())
            {
                rig.Run("row LanguageList 1");
                // Only a username is typed, so the login is refused before any request.
                Assert.Contains("Please enter username and password.", rig.Do("type UsernameEntry tech", "tap loginBtn"));
                rig.Run("answer OK");
                Assert.Contains("Wrong username or password.", rig.Login("tech", "Wrong1234!"));
                rig.Run("answer OK");
                // A customer account is refused by the technician app.
                var customer = rig.Login("customer", "Cust1234!");
                Assert.Contains("Wrong username or password.", customer);
                // Refused without any page change.
                Assert.DoesNotContain("PAGE", customer);
            }
            // A seed whose server reports a newer version stops the login with the update message.
            using (var rig = new Rig(seed: Path.Combine(AppContext.BaseDirectory, "../../../Data/newer-version.json")))
            {
                var login = rig.FirstLogin();
                Assert.Contains("A new version is available: please update the app.", login);
                Assert.DoesNotContain("PAGE", login);
            }
            // The claims fetch fails once (the connection drops): the retry still refuses a customer account.
            using (var rig = new Rig(seed: Path.Combine(AppContext.BaseDirectory, "../../../Data/claims-dropped.json")))
            {
                // FirstLogin with customer credentials, against the seed that drops the first
                // claims call.
                var login = rig.FirstLogin("customer", "Cust1234!");
                Assert.Contains("Wrong username or password.", login);
                Assert.DoesNotContain("PAGE", login);
            }
        }

        [Fact]
        public void LoginPickerChangesLanguageKeepingTypedCredentials()
        {
            using var rig = new Rig();
            // Credentials are typed before the language changes.
            rig.Do("row LanguageList 1", "type UsernameEntry tech", "type PasswordEntry Tech1234!");
            // The language grid opens a picker, and answering with a language name picks it.
            Assert.Contains("PICKER", rig.Run("tap languageGRID"));
            Assert.Contains("PAGE LoginUser", rig.Run("answer Italiano"));
            var screen = rig.Screen();
            Assert.Contains("Label \"ACCEDI\" #loginLabel", screen);
            Assert.Contains("Label \"Italiano\" #labelLingua", screen);
            Assert.Contains("Entry \"tech\"", screen);
            // Both typed values survive the language change.
            Assert.Contains("Entry \"Tech1234!\"", screen);
            using var db = rig.Db();
            Assert.Equal("it", db.ExecuteScalar<string>("SELECT Language FROM LOCAL_Settings"));
        }

        [Fact]
        public void RememberedCredentialsFillTheNextStart()
        {
            using var rig = new Rig();
            rig.Run("row LanguageList 1");
            // The remember switch is turned on before login, so the credentials are kept for the
            // next start.
            rig.Run("toggle switchRememberPassword");
            Assert.Contains("PAGE MainMenu", rig.Login("tech", "Tech1234!"));
            rig.Restart();
            var screen = rig.Screen();
            Assert.Contains("Entry \"tech\"", screen);
            Assert.Contains("Entry \"Tech1234!\"", screen);
            // The switch itself is restored too.
            Assert.Contains("Switch on #switchRememberPassword", screen);
        }

        [Fact]
        public void ForgottenPasswordOpensTheServerPage()
        {
            using var rig = new Rig();
            rig.Run("row LanguageList 1");
            // The recovery link points at the rig's local server port.
            Assert.Contains($"OPEN http://127.0.0.1:{rig.ServerPort}/", rig.Run("tap recuperaPassword"));
        }

        [Fact]
        public void TopBarHomeReturnsToMainMenuAndLogoutToLogin()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            // The account button opens the top bar's home and logout entries.
            rig.Run("tap accountBtn");
            Assert.Contains("PAGE MainMenu", rig.Run("tap homeBtn"));
            rig.Run("tap accountBtn");
            Assert.Contains("Do you really want to log out?", rig.Run("tap logoutBtn"));
            // Confirming the logout returns to login.
            Assert.Contains("PAGE LoginUser", rig.Run("answer Yes"));
        }

        [Fact]
        public void PushMessageReachesTheNotificationManager()
        {
            using var rig = new Rig();
            rig.Run("row LanguageList 1");
            // The push works right after choosing a language, before any login, and shows up as a
            // NOTIFY line.
            Assert.Contains("\nNOTIFY : Service due on 123456", rig.Run("push Service due on 123456"));
        }
    }
}
