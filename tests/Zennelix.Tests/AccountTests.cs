/*
 * Drives the app through text commands sent to a Rig (tap, type, answer, toggle, row) and asserts
 * on the text each step prints, on the server's request log and on the local database. Each test
 * builds its own Rig in a using block, and customer: true selects the customer flavour. Alerts
 * must be answered before the app moves on, so most steps that raise one are followed by "answer
 * OK". Restart starts the app again on the same local data, which is how persistence across
 * launches is checked.
 */
using System;
using Xunit;

namespace Zennelix.Tests
{
    /// <summary>Issue 3: account, password, contract and settings pages, in both flavours.</summary>
    public class AccountTests
    {
        [Fact]
        public void EditedCompanyDataIsSavedAndShownAgain()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Do("tap accountBtn", "type registeredOfficeField Via Dante 5, Milano", "type vatNumberField IT11122233344", "type emailField legal@cleandealer.example", "type attorneyField Dario Venditti");
            // Saving shows a confirmation alert, and the main menu only appears in the output of
            // the step that answers it.
            Assert.Contains("Parameters saved.", rig.Run("tap saveBtn"));
            Assert.Contains("PAGE MainMenu", rig.Run("answer OK"));
            // Opened again after a new start and login: the data comes back from the server.
            rig.Restart();
            rig.Login("tech", "Tech1234!");
            var screen = rig.Do("tap accountBtn", "screen");
            foreach (var text in new[] { "Via Dante 5, Milano", "IT11122233344", "legal@cleandealer.example", "Dario Venditti" })
                Assert.Contains($"Entry \"{text}\"", screen);
        }

        [Fact]
        public void ChangedPasswordIsUsedForTheNextLogin()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Do("tap accountBtn", "tap changePwdBtn", "type passwordField Tech1234!", "type newPasswordField Newpass123", "type confirmPasswordField Newpass123");
            Assert.Contains("Password changed.", rig.Run("tap saveBtn"));
            Assert.Contains("PAGE AccountPage", rig.Run("answer OK"));
            // The two log lines must be adjacent, so the password change is followed at once by a
            // login request, and both succeed.
            Assert.Contains("PUT /api/users/changePwd -> 200\nPOST /api/login -> 200", rig.ServerLog);
            rig.Do("tap logoutBtn", "answer Yes");
            // The old password is now refused, and its alert has to be dismissed before the next
            // login attempt.
            Assert.Contains("Wrong username or password.", rig.Login("tech", "Tech1234!"));
            rig.Run("answer OK");
            Assert.Contains("PAGE MainMenu", rig.Login("tech", "Newpass123"));
        }

        [Fact]
        public void AccountInputRulesGiveTheirAlerts()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            // Returns the output of the commands, which holds the alert text, then dismisses that
            // alert so the next call starts back on the page.
            string Alert(params string[] commands)
            {
                var alert = rig.Do(commands);
                rig.Run("answer OK");
                return alert;
            }
            // Company data needs all four fields.
            Assert.Contains("The withdrawal could not be registered.", Alert("tap accountBtn", "type registeredOfficeField Via Dante 5, Milano", "type vatNumberField IT11122233344", "type emailField legal@cleandealer.example", "tap saveBtn"));
            rig.Run("tap changePwdBtn");
            Assert.Contains("Please fill in all the fields.", Alert("tap saveBtn"));
            // The current password is checked first. This attempt is wrong and its confirmation
            // also mismatches, yet only "Wrong password." shows.
            Assert.Contains("Wrong password.", Alert("type passwordField Tech9999!", "type newPasswordField Newpass123", "type confirmPasswordField Newpass124", "tap saveBtn"));
            // Only passwordField is retyped. The other fields keep Newpass123 and Newpass124, so
            // the mismatch is the next failure.
            Assert.Contains("The passwords do not match.", Alert("type passwordField Tech1234!", "tap saveBtn"));
            // The confirmation still holds Newpass124, yet each weak value gets the strength
            // alert, so strength is checked before the match. Short1a has only 7 characters,
            // newpass123 has no upper-case letter, NEWPASS123 has no lower-case letter, and
            // Newpassword has no digit.
            foreach (var weak in new[] { "Short1a", "newpass123", "NEWPASS123", "Newpassword" })
                Assert.Contains("At least 8 characters, with a lower-case letter, an upper-case letter and a digit.", Alert($"type newPasswordField {weak}", "tap saveBtn"));
            // None of the refused saves may reach the server.
            Assert.DoesNotContain("/api/users/update", rig.ServerLog);
            Assert.DoesNotContain("/api/users/changePwd", rig.ServerLog);
        }

        [Fact]
        public void ContractPdfIsMailedToTheContractAddress()
        {
            using var rig = new Rig(customer: true);
            rig.FirstLogin("customer", "Cust1234!");
            rig.Run("tap accountBtn");
            // Buttons without an id are tapped by their visible text.
            Assert.Contains("The contract has been sent to contracts@brightfloors.example.", rig.Run("tap E-mail me the contract"));
            Assert.Contains("MAIL to=contracts@brightfloors.example", rig.ServerLog);
        }

        [Fact]
        public void WithdrawnCustomerIsSentToTheContractOnNextLogin()
        {
            using var rig = new Rig(customer: true);
            rig.FirstLogin("customer", "Cust1234!");
            rig.Run("tap accountBtn");
            Assert.Contains("Do you really want to withdraw from the contract?", rig.Run("tap Withdraw from the contract"));
            // Confirming the withdrawal shows an alert, and answering it logs the user out to
            // LoginUser.
            Assert.Contains("Withdrawal registered.", rig.Run("answer Yes"));
            Assert.Contains("PAGE LoginUser", rig.Run("answer OK"));
            Assert.Contains("CONTRACT user=customer accepted=False", rig.ServerLog);
            // The server now holds the contract as not accepted, so logging in again leads to
            // ContractPage, not the menu.
            Assert.Contains("PAGE ContractPage", rig.Login("customer", "Cust1234!"));
        }

        [Fact]
        public void NewCustomerAcceptsTheContractsAndReachesTheMainMenu()
        {
            using var rig = new Rig(customer: true);
            // A new customer's first login lands on the account page, so the company data is
            // filled in before any contract.
            Assert.Contains("PAGE AccountPage", rig.FirstLogin("newcustomer", "NewCust1234!"));
            rig.Do("type registeredOfficeField Via Po 2, Torino", "type vatNumberField IT99988877766", "type emailField legal@nuovo.example", "type attorneyField Nico Nuovo", "tap saveBtn");
            Assert.Contains("PAGE ContractPage", rig.Run("answer OK"));
            var contract = rig.Screen();
            Assert.Contains("Between Zennelix S.p.A. and Nuovo Pulito Srl, registered office Via Po 2, Torino", contract);
            Assert.Contains("Date: " + DateTime.UtcNow.ToString("dd/MM/yyyy"), contract);
            // Two of the three switches are not enough, and the contract is refused until every
            // condition is on.
            Assert.Contains("Please accept all the conditions.", rig.Do("toggle Switch:0", "toggle Switch:1", "tap OK"));
            rig.Run("answer OK");
            Assert.Contains("Contract accepted.", rig.Do("toggle Switch:2", "tap OK"));
            Assert.Contains("PAGE LoginUser", rig.Run("answer OK"));
            Assert.Contains("CONTRACT user=newcustomer accepted=True", rig.ServerLog);
            // Next login: the pending rental contract of machine 223344.
            Assert.Contains("PAGE ContractPage", rig.Login("newcustomer", "NewCust1234!"));
            Assert.Contains("Rental contract", rig.Screen());
            Assert.Contains("Contract accepted.", rig.Do("toggle Switch:0", "toggle Switch:1", "toggle Switch:2", "tap OK"));
            Assert.Contains("PAGE LoginUser", rig.Run("answer OK"));
            Assert.Contains("RENT mcc=5", rig.ServerLog);
            Assert.Contains("PAGE MainMenu", rig.Login("newcustomer", "NewCust1234!"));
        }

        [Fact]
        public void SiteManagerAndTechnicianAreStoppedAtLoginInTheCustomerApp()
        {
            using var rig = new Rig(customer: true);
            // In the customer app a technician gets the same alert as a wrong password.
            Assert.Contains("Wrong username or password.", rig.FirstLogin("tech", "Tech1234!"));
            rig.Run("answer OK");
            rig.Login("customer", "Cust1234!");
            rig.Do("tap accountBtn", "tap Withdraw from the contract", "answer Yes", "answer OK");
            // The customer withdrew just above, so the site manager is blocked with a message and
            // no page change is printed.
            var login = rig.Login("siteresp", "Site1234!");
            Assert.Contains("The customer has not accepted the contract yet.", login);
            Assert.DoesNotContain("PAGE", login);
        }

        [Fact]
        public void SettingsLanguageAndUnitPersistToTheNextStart()
        {
            using var rig = new Rig();
            rig.FirstLogin();
            rig.Run("tap settingsBtn");
            rig.Run("toggle switchMeasure");
            Assert.Contains("Label \"Metric\" #measureSystem", rig.Screen());
            // Picking row 0 of the language list switches the texts to Italian ("FLOTTA") and
            // returns to the main menu.
            Assert.Contains("PAGE MainMenu", rig.Run("row listLang 0"));
            Assert.Contains("Label \"FLOTTA\" #fleetLabel", rig.Screen());
            rig.Restart();
            // Straight after Restart the login page already uses the chosen language.
            Assert.Contains("Label \"ACCEDI\" #loginLabel", rig.Screen());
            rig.Login("tech", "Tech1234!");
            rig.Run("tap settingsBtn");
            var screen = rig.Screen();
            Assert.Contains("Label \"Metrico\" #measureSystem", screen);
            Assert.Contains("Switch on #switchMeasure", screen);
            Assert.Contains("PAGE MainMenu", rig.Run("tap backBtn"));
            using var db = rig.Db();
            // Switching on the metric system is stored as 1 in unitaDiMisura.
            Assert.Equal(1, db.ExecuteScalar<int>("SELECT unitaDiMisura FROM LOCAL_Settings"));
        }
    }
}
