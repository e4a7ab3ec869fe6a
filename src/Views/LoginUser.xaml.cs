/*
 * Login page that lets the user pick the interface language, enter credentials and sign in either
 * online against the remote API or offline against the locally cached user table when only the
 * Wi-Fi Modbus link answers. The constructor builds the language map, pre-fills remembered
 * credentials and wires the picker and tap handlers. Login_OnClicked calls checkLogin, which first
 * settles App.connectionType by probing the API host and then the Modbus endpoint, and then
 * branches on it. On the online path, showContratto and checkVersioneAsync can each clear the
 * shared possoFareLogin flag to keep the user on this page. The offline path checks the password
 * against the salted hash that hashPassword stored after an earlier online login.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Zennelix.Models;
using Zennelix.XamarinModBus;
using Newtonsoft.Json;
using Plugin.Connectivity;
using static Zennelix.Constants;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Globalization;
using System.Security.Cryptography;

#endregion

namespace Zennelix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginUser : GenericPage
	{
		/// <summary>
		/// Maps each display name shown in pickerGUI to the language code saved in settings.
		/// PickerGUI_SelectedIndexChanged reads the selected item back through this map, so the
		/// keys must match the picker items exactly.
		/// </summary>
		private Dictionary<string, string> pickerLingue;
		/// <summary>
		/// Gate shared by checkLogin, showContratto and checkVersioneAsync. Any of them can set it
		/// false to stop navigation away from this page. The constructor starts it as true.
		/// </summary>
		public bool possoFareLogin;

		/// <summary>
		/// Used when the page is rebuilt after a language change. this() runs first and may fill in
		/// remembered credentials; this body then overwrites both entries whenever either passed
		/// value is non-empty.
		/// </summary>
		public LoginUser(string username, string pwd) : this()
		{
			if (!string.IsNullOrEmpty(pwd) || !string.IsNullOrEmpty(username))
			{
				UsernameEntry.Text = username;
				PasswordEntry.Text = pwd;
			}
		}
		public LoginUser()
		{
			possoFareLogin = true;
			// The offered languages depend on the app type: one type gets only three. setLanguage
			// also knows a code that is offered in neither list.
			if (App.typeApp != AppType.Telvolor)
			{
				pickerLingue = new Dictionary<string, string>
				{
					{"Italiano", LOCAL_Language.IT.Value},
					{"English (UK)", LOCAL_Language.UK.Value},
					{"English (USA)", LOCAL_Language.US.Value},
					{"Español", LOCAL_Language.ES.Value},
					{"Français", LOCAL_Language.FR.Value},
					{"Deutsch", LOCAL_Language.DE.Value},
					{"Nederlandse", LOCAL_Language.NL.Value},
					{"Polski", LOCAL_Language.PL.Value},
					{"Pусский", LOCAL_Language.RU.Value},
					{"日本の", LOCAL_Language.JP.Value},
					{"Lietuvis", LOCAL_Language.LT.Value}
				};
			}
			else
			{
				pickerLingue = new Dictionary<string, string>
				{
					{"English (USA)", LOCAL_Language.US.Value},
					{"Español", LOCAL_Language.ES.Value},
					{"Français", LOCAL_Language.FR.Value}
				};
			}

			// Closes any modal pages still open so this login page is the visible root.
			foreach (var page in Navigation.ModalStack)
			{
				Navigation.PopModalAsync();
			}


			// Starts a location request with a short timeout. Any exception is swallowed so that
			// page construction always continues.
			try
			{
				var locator = Plugin.Geolocator.CrossGeolocator.Current;
				locator.DesiredAccuracy = 1000;
				locator.GetPositionAsync(TimeSpan.FromSeconds(3));
			}
			catch
			{

			}
			// Named controls exist only after InitializeComponent, so every control access has to
			// come after it.
			InitializeComponent();

			loading.IsVisible = false;
			loginLabel.Text = LOC_Localizations.getLabel("Login");
			GC.Collect();
			// The entries are always empty right after InitializeComponent. So the stored username
			// and password are filled in whenever RememberAccountAtLogin is set.
			if (String.IsNullOrEmpty(UsernameEntry.Text) && String.IsNullOrEmpty(PasswordEntry.Text) && DataFile.Instance.settings.RememberAccountAtLogin)
			{
				UsernameEntry.Text = DataFile.Instance.settings.Username;
				PasswordEntry.Text = DataFile.Instance.settings.Password;
				switchRememberPassword.IsToggled = DataFile.Instance.settings.RememberAccountAtLogin;
			}


			recuperaPassword.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(OnRecuperaPassword)
			});

			// Shows the flag and label for the stored language before the picker items are filled.
			setLanguage(DataFile.Instance.settings.Language);

			foreach (var lg in pickerLingue.Keys)
			{
				pickerGUI.Items.Add(lg);
			}

			pickerGUI.SelectedIndexChanged += PickerGUI_SelectedIndexChanged;

			// Tapping the language row opens the picker. Unfocusing an already focused picker
			// first lets Focus take effect again on a repeat tap.
			languageGRID.GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = new Command(() =>
				{
					if (pickerGUI.IsFocused)
					{
						pickerGUI.Unfocus();
					}
					pickerGUI.Focus();
				}),
				NumberOfTapsRequired = 1
			});
		}

		/// <summary>
		/// Saves the chosen code, switches the resource culture, then replaces the whole MainPage
		/// with a new LoginUser carrying the current entries so every label reloads in the new
		/// culture. For example, choosing "Deutsch" stores LOCAL_Language.DE.Value.
		/// </summary>
		private void PickerGUI_SelectedIndexChanged(object sender, EventArgs e)
		{
			var selectedItem = pickerGUI.SelectedItem.ToString();
			var lingua = pickerLingue[selectedItem];
			DataFile.Instance.settings.Language = lingua;
			App.database.Update(DataFile.Instance.settings);
			Language.AppResources.Culture = new System.Globalization.CultureInfo(DataFile.Instance.settings.Language);

			Application.Current.MainPage = new LoginUser(UsernameEntry.Text, PasswordEntry.Text);
		}

		/// <summary>
		/// Independent checks: an unknown code leaves the icon and the label as they were.
		/// </summary>
		public void setLanguage(string lng)
		{
			if (lng == LOCAL_Language.RU.Value)
			{
				bandieraIcon.Source = "rus.png";
				labelLingua.Text = "Pусский";
			}
			if (lng == LOCAL_Language.IT.Value)
			{
				bandieraIcon.Source = "ita.png";
				labelLingua.Text = "Italiano";
			}
			if (lng == LOCAL_Language.ES.Value)
			{
				bandieraIcon.Source = "esp.png";
				labelLingua.Text = "Español";
			}
			if (lng == LOCAL_Language.DE.Value)
			{
				bandieraIcon.Source = "deu.png";
				labelLingua.Text = "Deutsch";
			}
			if (lng == LOCAL_Language.FR.Value)
			{
				bandieraIcon.Source = "fra.png";
				labelLingua.Text = "Français";
			}
			if (lng == LOCAL_Language.UK.Value)
			{
				bandieraIcon.Source = "eng.png";
				labelLingua.Text = "English (UK)";
			}
			if (lng == LOCAL_Language.US.Value)
			{
				bandieraIcon.Source = "usa.png";
				labelLingua.Text = "English (USA)";
			}
			if (lng == LOCAL_Language.NL.Value)
			{
				bandieraIcon.Source = "ned.png";
				labelLingua.Text = "Nederlandse";
			}
			if (lng == LOCAL_Language.JP.Value)
			{
				bandieraIcon.Source = "jap.png";
				labelLingua.Text = "日本の";
			}
			if (lng == LOCAL_Language.CN.Value)
			{
				bandieraIcon.Source = "chi.png";
				labelLingua.Text = "中国";
			}
			if (lng == LOCAL_Language.PL.Value)
			{
				bandieraIcon.Source = "pol.png";
				labelLingua.Text = "Polski";
			}
			if (lng == LOCAL_Language.LT.Value)
			{
				bandieraIcon.Source = "ltu.png";
				labelLingua.Text = "Lietuvis";
			}
		}

		/// <summary>
		///     metodo di controllo del login
		/// </summary>
		public async void Login_OnClicked(object sender, EventArgs e)
		{
			// Both fields are required. The loading indicator stays visible for the whole of
			// checkLogin.
			if (!string.IsNullOrEmpty(UsernameEntry.Text) && !string.IsNullOrEmpty(PasswordEntry.Text))
			{
				loading.IsVisible = true;
				await checkLogin();
				loading.IsVisible = false;
			}
			else
			{
				await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
					LOC_Localizations.getLabel("riempiTuttiICampiDiLogin"), LOC_Localizations.getLabel("OK"));
			}
		}

		private async Task showContratto(AUS_Users user)
		{
			// In commercial builds, a customer with no accepted contract is always held back. If
			// any of the four company fields is empty they go to AccountPage; otherwise they go to
			// ContractPage with the rent list.
			if (App.IsCommercial)
			{
				if (user.AUS_Role == IdentityRoles.Customer)
				{
					if (!user.AUS_Contract)
					{
						possoFareLogin = false;
						if (string.IsNullOrEmpty(user.AUS_RegisteredOffice)
							|| string.IsNullOrEmpty(user.AUS_VAT)
							|| string.IsNullOrEmpty(user.AUS_EmailContract)
							|| string.IsNullOrEmpty(user.AUS_Attorney))
						{
							Application.Current.MainPage = new AccountPage(user, false);
						}
						else
						{
							var rm = await API.Instance.GetContractRentList();
							Application.Current.MainPage = new ContractPage(user, rm);
						}
					}
					else
					{
						// A customer who has a contract is stopped only when the rent list
						// returned is non-empty.
						var rm = await API.Instance.GetContractRentList();
						if (rm != null && rm.Count() > 0)
						{
							possoFareLogin = false;
							Application.Current.MainPage = new ContractPage(user, rm);
						}
					}
				}
				// A site responsible is blocked with an alert when CheckContract reports false.
				if (user.AUS_Role == IdentityRoles.SiteResponsible)
				{
					var hs = await API.Instance.CheckContract();
					if (!hs)
					{
						possoFareLogin = false;
						await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
							LOC_Localizations.getLabel("UserHasNotAcceptedContractYet"),
							LOC_Localizations.getLabel("OK"));
					}
				}
			}
			else
			{
				// In non-commercial builds, only dealers and service centers are sent to
				// ContractPage, and only when the rent list is non-empty.
				if (user.AUS_Role == IdentityRoles.Dealer || user.AUS_Role == IdentityRoles.ServiceCenter)
				{
					var rm = await API.Instance.GetContractRentList();
					if (rm != null && rm.Count() > 0)
					{
						Application.Current.MainPage = new ContractPage(user, rm);
					}
				}
			}
		}

		/// <summary>
		/// Resolves the connection mode, then logs in by it: NONE shows an alert, WIFI_CONN checks
		/// the local database, and DATA_CONN uses the API.
		/// </summary>
		public async Task checkLogin()
		{
			var username = string.Empty;
			var password = string.Empty;
			// Drops any current Modbus connection to App.IP and resets the mode to NONE, so the
			// probe below decides the mode from scratch.
			if (App.connectionType == ConnectionType.WIFI_CONN)
			{
				try
				{
					if (App.IP == App.modbus.getRemoteAddress())
					{
						App.modbus.forceDisconnection();
					}

					App.connectionType = ConnectionType.NONE;
				}
				catch (Exception e)
				{
					App.connectionType = ConnectionType.NONE;
				}
			}
			try
			{
				// The API host is probed on port 80 and raced against a 5-second delay, so a hung
				// check counts as unreachable. If the host is unreachable, a new WifiModBus to
				// App.IP:App.PORT is tried; if both fail, the mode is NONE.
				if (CrossConnectivity.Current != null && CrossConnectivity.Current.ConnectionTypes.Count() > 0)
				{
					var result = false;
					var t = CrossConnectivity.Current.IsRemoteReachable(Connection.urlAPI, 80, 5000);
					if (await Task.WhenAny(t, Task.Delay(5000)) == t)
					{
						// task completed within timeout
						result = t.Result;
					}
					else
					{
						// timeout logic
						result = false;
					}

					if (result)//test per verificare se il server è raggiungibile dalla connessione attiva
					{
						App.connectionType = ConnectionType.DATA_CONN;
					}
					else
					{
						App.modbus = new WifiModBus(App.IP, App.PORT);
						if (App.modbus.checkConnection(true))
						{
							App.connectionType = ConnectionType.WIFI_CONN;
						}
						else
						{
							App.connectionType = ConnectionType.NONE;
						}
					}
				}
				else
				{
					App.connectionType = ConnectionType.NONE;
				}
			}
			catch (Exception e)
			{
				App.connectionType = ConnectionType.NONE;
			}
			switch (App.connectionType)
			{
				case ConnectionType.NONE:
					loading.IsVisible = false;
					await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
						LOC_Localizations.getLabel("NoConnection"), LOC_Localizations.getLabel("OK"));
					break;
				case ConnectionType.WIFI_CONN:
					// Commercial builds cannot log in over the Modbus link.
					if (App.IsCommercial)
					{
						await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
						LOC_Localizations.getLabel("NoConnection"), LOC_Localizations.getLabel("OK"));
					}
					else
					{
						if (UsernameEntry.Text != string.Empty && PasswordEntry.Text != string.Empty)
						{
							// Offline login needs at least one cached user. Users are only written
							// after a successful online login.
							if (App.database.Table<AUS_Users>().Count() == 0)
							{
								await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
									LOC_Localizations.getLabel("primoAccesso"),
									LOC_Localizations.getLabel("riavvioAPP"));
								loading.IsVisible = false;
								return;
							}

							loading.IsVisible = false;
							username = UsernameEntry.Text.Trim();
							password = PasswordEntry.Text.Trim();
							// Filters by exact username first, then verifies the password in
							// memory with checkPassword. The salt is per user and stored inside
							// the hash string, so the check cannot run inside the query.
							var user = App.database.Table<AUS_Users>().Where(x => x.AUS_Username == username).ToList().Where(x => checkPassword(x.AUS_Password_Hash, password)).FirstOrDefault();
							// A matching user with AUS_Qualified equal to 0 is rejected like a
							// wrong password.
							if (user != null && user.AUS_Qualified != 0)
							{

								// Loads the cached models and attaches each one's macro model. A
								// failed lookup leaves MCM_MacroModelli unset.
								DataFile.Instance.modelliBase64Lists = App.database.Table<MDL_Modelli>().ToList();

								foreach (var md in DataFile.Instance.modelliBase64Lists)
								{
									if (md.MDL_MCM_Id.HasValue)
									{
										try
										{
											md.MCM_MacroModelli = App.database.Get<MCM_MacroModelli>(md.MDL_MCM_Id.Value);
										}
										catch (Exception ex)
										{

										}
									}
								}

								List<MDA_ModelliAlias> listaAlias = new List<MDA_ModelliAlias>();
								try
								{
									listaAlias = App.database.Table<MDA_ModelliAlias>().Where(x => x.MDA_AUS_Id == user.AUS_Id).ToList();
								}
								catch
								{

								}

								// When the user has no alias for a model, FirstOrDefault yields
								// null and reading MDA_Alias throws; the catch then falls back to
								// the macro model name, or null. For example, a model with no
								// alias under macro "X" gets Alias "X".
								List<MDL_Modelli> aggiustaAlias = new List<MDL_Modelli>();
								foreach (var model in DataFile.Instance.modelliBase64Lists)
								{
									try
									{
										model.Alias = listaAlias.Where(x => x.MDA_MDL_Id == model.MDL_Id).FirstOrDefault().MDA_Alias;
									}
									catch (Exception ex)
									{
										model.Alias = model.MCM_MacroModelli?.MCM_Name;
									}
									aggiustaAlias.Add(model);
								}
								// Offline access is limited to technical roles and admins. The
								// models are sorted by the resolved alias.
								if (user.HasTechRole || user.IsAdmin)
								{

									DataFile.Instance.modelliBase64Lists = aggiustaAlias.OrderBy(x => x.Alias).ToList();

									DataFile.Instance.settings.RememberAccountAtLogin = switchRememberPassword.IsToggled;
									DataFile.Instance.userLogged = user;
									Application.Current.MainPage = new MainMenu();
								}
								else
								{
									await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
										LOC_Localizations.getLabel("soloPerTecniciString"),
										LOC_Localizations.getLabel("OK"));
								}
							}
							else
							{
								await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
									LOC_Localizations.getLabel("erroreDiLoginUSernameEPasswordString"),
									LOC_Localizations.getLabel("OK"));
							}
							loading.IsVisible = false;
						}
						else
						{
							await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
								LOC_Localizations.getLabel("riempiTuttiICampiDiLogin"),
								LOC_Localizations.getLabel("OK"));
						}
					}
					break;
				case ConnectionType.DATA_CONN:
					if (UsernameEntry.Text != string.Empty && PasswordEntry.Text != string.Empty)
					{
						username = UsernameEntry.Text.Trim();
						password = PasswordEntry.Text.Trim();

						try
						{
							AUS_Users user = null;
							if (username != string.Empty && password != string.Empty)
							{
								try
								{
									// The returned bearer token is set on API for every later call
									// in this sequence.
									var bearerToken = await API.Instance.PostLogin(username, password);
									if (!string.IsNullOrEmpty(bearerToken))
									{
										possoFareLogin = true;
									}
									API.Instance.setBearerAuthToken(bearerToken);
									user = await API.Instance.GetUser();
									// Registers this device's push token under the user's id.
									var platformInfo = new PlatformInfo()
									{
										appArn = App.appConfig.applicationGCMArn,
										token = App.token,
										userId = user.AUS_Id
									};
									await API.Instance.PostPushNotification(platformInfo);
									DataFile.Instance.listClaims = await API.Instance.GetClaims();
									// A role that does not fit the build type gets the same
									// message as bad credentials and closes the gate.
									if (user.HasTechRole && App.IsCommercial)
									{
										await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
											LOC_Localizations.getLabel("erroreDiLoginUSernameEPasswordString"),
											LOC_Localizations.getLabel("OK"));
										possoFareLogin = false;
									}
									else
									{
										if (user.HasCommercialRole && !App.IsCommercial)
										{
											await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
												LOC_Localizations.getLabel("erroreDiLoginUSernameEPasswordString"),
												LOC_Localizations.getLabel("OK"));
											possoFareLogin = false;
										}
									}
									// Replaces the password hash with a locally salted hash of the
									// typed password. This is what lets the cached user pass
									// checkPassword later when offline.
									user.AUS_Password_Hash = hashPassword(password);
									await showContratto(user);
								}
								catch (UnauthorizeException e)
								{
									await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
										LOC_Localizations.getLabel("erroreDiLoginUSernameEPasswordString"),
										LOC_Localizations.getLabel("OK"));
									loading.IsVisible = false;
								}
								catch (Exception ex)
								{
									try
									{
										user = await API.Instance.GetUser();
										DataFile.Instance.listClaims = await API.Instance.GetClaims();
										if ((user.HasTechRole && App.IsCommercial) || (user.HasCommercialRole && !App.IsCommercial))
										{
											await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
												LOC_Localizations.getLabel("erroreDiLoginUSernameEPasswordString"),
												LOC_Localizations.getLabel("OK"));
											possoFareLogin = false;
										}
										user.AUS_Password_Hash = hashPassword(password);
										await showContratto(user);
									}
									catch (UnauthorizeException e)
									{
										await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
												LOC_Localizations.getLabel("erroreDiLoginUSernameEPasswordString"),
												LOC_Localizations.getLabel("OK"));
										loading.IsVisible = false;
									}
									catch (Exception e)
									{
										await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
										LOC_Localizations.getLabel("nonRiescoACollegarmiConIlserverString"),
										LOC_Localizations.getLabel("OK"));
										Application.Current.MainPage = new LoginUser();
									}
								}

								// Set before the checks, so it can hold null after a failed login.
								DataFile.Instance.userLogged = user;
								// Settings are committed and the app moves on only for a qualified
								// user while the gate is still open.
								if (user != null && user.AUS_Qualified != 0 && possoFareLogin)
								{
									DataFile.Instance.settings.RememberAccountAtLogin = switchRememberPassword.IsToggled;
									DataFile.Instance.settings.UserID = user.AUS_Id;
									DataFile.Instance.settings.Username = user.AUS_Username;
									// The plain password is persisted only while the remember
									// switch is on; otherwise null is stored.
									DataFile.Instance.settings.Password = switchRememberPassword.IsToggled ? password : null;
									App.database.Update(DataFile.Instance.settings);
									try
									{
										// Inserts or updates the user by username. Errors are
										// ignored, so login continues without the offline cache.
										if (App.database.Table<AUS_Users>().Where(X => X.AUS_Username == user.AUS_Username).Count() == 0)
										{
											App.database.Insert(user);
										}
										else
										{
											App.database.Update(user);
										}
									}
									catch (Exception e)
									{
									}
									// This point is reached only with the gate open, so only an
									// outdated app version can stop navigation here.
									await checkVersioneAsync();
									if (possoFareLogin)
									{
										Application.Current.MainPage = new LoadDataFromAPI();
									}
									else
									{
										loading.IsVisible = false;
										await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
																			 LOC_Localizations.getLabel("aggiornaAppMessaggio"),
																			 LOC_Localizations.getLabel("OK"));
									}
								}
							}
						}
						catch (Exception ex)
						{
							await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
																   LOC_Localizations.getLabel("nonRiescoACollegarmiConIlserverString") + " -> " + ex.StackTrace,
																   LOC_Localizations.getLabel("OK"));
							loading.IsVisible = false;
						}
					}
					else
					{
						loading.IsVisible = false;
						await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
							LOC_Localizations.getLabel("riempiTuttiICampiDiLogin"),
							LOC_Localizations.getLabel("OK"));
					}
					break;
			}
		}

		/// <summary>
		/// Compares App.Version with the server's current version. Any error, whether network or
		/// parse, leaves the gate open.
		/// </summary>
		public async Task checkVersioneAsync()
		{
			try
			{
				var currentVersion = await API.Instance.GetVersionsCurrent();
				// Parsed with the invariant culture, so "2.5" gives 2.5 regardless of device
				// locale.
				var versione = double.Parse(currentVersion.RVS_Version, CultureInfo.InvariantCulture);
				// A newer release marked itTest never blocks login.
				if (App.Version < versione && !currentVersion.itTest)//se la versione corrente è inferiore..
				{
					possoFareLogin = false;
					await DisplayAlert(LOC_Localizations.getLabel("attenzioneString"),
											LOC_Localizations.getLabel("aggiornaAppMessaggio"),
											LOC_Localizations.getLabel("OK"));
				}
				else
				{
					possoFareLogin = true;
				}
			}
			catch
			{
				possoFareLogin = true;
			}
		}

		/// <summary>
		///     salted hash of a password ("salt:hash", base64), kept in the local user table in place of the password
		/// </summary>
		public static string hashPassword(string password, string salt = null)
		{
			// Without a salt, 16 random bytes are generated. A given salt is base64-decoded, which
			// lets checkPassword recompute with a stored salt.
			var saltBytes = salt == null ? new byte[16] : Convert.FromBase64String(salt);
			if (salt == null)
				using (var random = RandomNumberGenerator.Create())
					random.GetBytes(saltBytes);
			// PBKDF2 with 100000 iterations and a 32-byte output. The result has the form "base64
			// salt:base64 hash".
			using (var pbkdf2 = new Rfc2898DeriveBytes(password, saltBytes, 100000))
				return Convert.ToBase64String(saltBytes) + ":" + Convert.ToBase64String(pbkdf2.GetBytes(32));
		}

		public static bool checkPassword(string stored, string password)
		{
			// A null stored value becomes empty. Exactly two parts are needed, so "abc" returns
			// false without hashing. The full "salt:hash" strings are then compared.
			var parts = (stored ?? string.Empty).Split(':');
			try
			{
				return parts.Length == 2 && hashPassword(password, parts[0]) == stored;
			}
			catch (FormatException)
			{
				return false;
			}
		}

		private void OnRecuperaPassword()
		{
			// The password-recovery tap opens the API base address through the platform launcher.
			Launcher.OpenAsync(new Uri(Connection.urlAPI));
		}
	}
}
