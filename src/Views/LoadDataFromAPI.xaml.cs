/*
 * Syncs the local database with the server while this page is shown, then replaces the app's main
 * page with MainMenu. The constructor starts three independent chains: the machine-parameter
 * dictionaries, clients plus models, and machines plus sites. Each chain checks at its end whether
 * the other chains have completed, so only the last one to finish makes the switch. Most chains
 * keep a stored timestamp or version string per table and download again only when the server
 * reports something different or newer. Results go both to the database and to the shared
 * DataFile.Instance lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Zennelix.Models;
using Constants = Zennelix.Constants;
using Xamarin.Forms.Internals;
using System.Diagnostics.CodeAnalysis;

namespace Zennelix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadDataFromAPI : GenericPage
    {
        /// <summary>
        /// Handles for the three sync chains started in the constructor. The completion checks at
        /// the end of each chain read them to decide when to open MainMenu.
        /// </summary>
        Task taskPar, taskClients, taskMachines;
        public LoadDataFromAPI()
        {
            InitializeComponent();

            // The calls are not awaited, so all three chains interleave on their awaits while the
            // page stays visible. Each field is assigned when its method first yields.
            taskPar = getParametriMacchinaDict();
            taskClients = getListClients();
            taskMachines = downloadMachines();
        }

        /// <summary>
        /// Refreshes customers and user relations, then runs the model update. The model update's
        /// final check stands in for this chain's own completion check.
        /// </summary>
        public async Task getListClients()
        {
            try
            {
                // Customer download happens only on a data connection in the non-commercial build,
                // and only for admins or the Dealer role.
                if (App.connectionType == Constants.ConnectionType.DATA_CONN && App.IsCommercial == false)
                {
                    if (DataFile.Instance.userLogged.IsAdmin || DataFile.Instance.userLogged.AUS_Role == "Dealer")
                    {
                        var usersCustomers = await API.Instance.GetUserCustomers();

                        foreach (var client in usersCustomers)
                        {
                            // Every downloaded account is stored with the Customer role, whatever
                            // the server sent.
                            client.AUS_Role = "Customer";
                            // Upsert by id: an existing row with the same AUS_Id is updated,
                            // otherwise a new row is inserted.
                            if (App.database.Table<AUS_Users>().Where(x => x.AUS_Id == client.AUS_Id).Count() > 0)
                                App.database.Update(client);
                            else
                                App.database.Insert(client);
                        }
                    }
                }

                // User relations are fetched for every role and connection type. getModelliAlias
                // later uses them to resolve the dealer.
                var userrelations = await API.Instance.GetUserRelations();

                foreach (var ure in userrelations)
                {
                    // Same upsert-by-id pattern as for customers, keyed on URE_Id.
                    if (App.database.Table<URE_UserRelations>().Where(x => x.URE_Id == ure.URE_Id).Count() > 0)
                        App.database.Update(ure);
                    else
                        App.database.Insert(ure);
                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed here. The message is kept only in a local, so the chain
                // continues to the model update.
                var msg = ex.Message;
            }

            // Runs even when the client sync failed. Its own errors are ignored, though
            // getModelUpd already catches and alerts internally.
            try
            {
                await getModelUpd();
            }
            catch { }
        }

        /// <summary>
        /// The only work here is the final check: it opens MainMenu when all three chains are
        /// complete.
        /// </summary>
        public async Task getCaricaBatteriaAll()
        {
            try
            {
                if (App.connectionType == Constants.ConnectionType.DATA_CONN)
                {
                    if (App.IsCommercial == false)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                // All three handles must report completion before the page is replaced.
                if (taskPar.IsCompleted && taskClients.IsCompleted && taskMachines.IsCompleted)
                    Xamarin.Forms.Application.Current.MainPage = new MainMenu();
            }
            catch { }
        }

        /// <summary>
        /// Reloads the model catalogue when the server's last-update time is newer than the newest
        /// local model. It then runs the alias and telemetry syncs.
        /// </summary>
        public async Task getModelUpd()
        {
            try
            {
                if (App.connectionType == Constants.ConnectionType.DATA_CONN)
                {

                    // Server timestamp for the model catalogue, compared below with the newest
                    // local MDL_DtUpdate.
                    var dataUpd = await API.Instance.GetModelsLastUpdate();
                    // Stays MinValue when there are no local models. Any later server time then
                    // triggers a full reload.
                    DateTime? lastModelsBaseImport = DateTime.MinValue;
                    List<MDL_Modelli> modelsBase = new List<MDL_Modelli>();
                    // If reading the table throws, the model tables are created and the list stays
                    // empty, which forces the reload.
                    try
                    {
                        modelsBase = App.database.Table<MDL_Modelli>().OrderByDescending(x => x.MDL_DtUpdate).ToList();
                    }
                    catch
                    {
                        App.database.CreateTable<MDL_Modelli>();
                        App.database.CreateTable<MCM_MacroModelli>();
                    }

                    // Rows are sorted newest first, so index 0 holds the latest local update time.
                    if (modelsBase.Count > 0)
                        lastModelsBaseImport = modelsBase[0].MDL_DtUpdate;

                    // A null local date or an older one triggers a reload. Example: local newest
                    // 10:00 and server 11:00 reloads; equal times skip the download.
                    if (!lastModelsBaseImport.HasValue || lastModelsBaseImport.Value < dataUpd)
                    {
                        // All four model tables are dropped and recreated together, so no rows
                        // from an older catalogue survive next to the new one.
                        App.database.DropTable<MDL_Modelli>();
                        App.database.DropTable<MCM_MacroModelli>();
                        App.database.DropTable<MDI_ModelImage>();
                        App.database.DropTable<MCB_MacroModelBoard>();
                        App.database.CreateTable<MDI_ModelImage>();
                        App.database.CreateTable<MDL_Modelli>();
                        App.database.CreateTable<MCM_MacroModelli>();
                        App.database.CreateTable<MCB_MacroModelBoard>();

                        // Images, boards and macromodels are stored before the models, because the
                        // loop below looks up each model's macromodel and image in the local
                        // tables.
                        var remoteModelsImages = await API.Instance.GetModelsImages(0);
                        App.database.InsertAll(remoteModelsImages, true);

                        var remoteModelsBoard = await API.Instance.GetMacroModelsBoard(0);
                        App.database.InsertAll(remoteModelsBoard, true);

                        var remoteMacroModels = await API.Instance.GetMacroModels(0);
                        App.database.InsertAll(remoteMacroModels, true);

                        // The downloaded models also become the in-memory list that
                        // getModelliAlias decorates and sorts.
                        DataFile.Instance.modelliBase64Lists = await API.Instance.GetModels();
                        App.database.InsertAll(DataFile.Instance.modelliBase64Lists, true);

                        // Attaches the related macromodel and image to each in-memory model. A
                        // missing foreign key leaves the reference unset, and an unmatched id sets
                        // it to null.
                        foreach (var tmp in DataFile.Instance.modelliBase64Lists)
                        {
                            if (tmp.MDL_MCM_Id != null)
                                tmp.MCM_MacroModelli = App.database.Table<MCM_MacroModelli>().Where(X => X.MCM_Id == tmp.MDL_MCM_Id.Value).FirstOrDefault();

                            if (tmp.MDL_MDI_Id != null)
                                tmp.MDI_ModelImage = App.database.Table<MDI_ModelImage>().Where(X => X.MDI_Id == tmp.MDL_MDI_Id.Value).FirstOrDefault();
                        }
                    }

                    // Alias sync is started before the telemetry syncs, so all of them run
                    // interleaved before being awaited.
                    var taskAlias = getModelliAlias();


                    // Telemetry tables are synced only in the non-commercial build.
                    if (App.IsCommercial == false)
                    {
                        var taskTelemetryFlag = getTelemetryFlag();
                        var taskTelemetryData = getTelemetryData();
                        await taskTelemetryFlag;
                        await taskTelemetryData;
                    }

                    await taskAlias;
                }
            }
            catch (Exception ex)
            {
                // Any failure in the steps above shows a cannot-connect alert. The final check
                // below still runs afterwards.
                var msg = ex;
                await DisplayAlert(Models.LOC_Localizations.getLabel("attenzioneString"), Models.LOC_Localizations.getLabel("nonRiescoACollegarmiConIlserverString"), Models.LOC_Localizations.getLabel("OK"));
            }
            // Acts as the completion check for the client chain, so only the other two handles are
            // tested.
            if (taskPar.IsCompleted && taskMachines.IsCompleted)
                Xamarin.Forms.Application.Current.MainPage = new MainMenu();
        }

        /// <summary>
        /// Replaces the local telemetry flags when the server reports a newer last-update time than
        /// the newest local TLF_Dt_Update. Unlike its siblings, it has no catch, so errors reach
        /// getModelUpd.
        /// </summary>
        public async Task getTelemetryFlag()
        {
            var dataFun = await API.Instance.GetTelemetryFlagLastUpdate();
            DateTime? lastImport = DateTime.MinValue;
            List<TLF_TelemetriaFlag> localList = new List<TLF_TelemetriaFlag>();
            try
            {
                // A failing read creates the table and keeps the empty list, so lastImport stays
                // MinValue.
                localList = App.database.Table<TLF_TelemetriaFlag>().OrderByDescending(x => x.TLF_Dt_Update).ToList();
            }
            catch { App.database.CreateTable<TLF_TelemetriaFlag>(); }

            if (localList.Count > 0)
                lastImport = localList[0].TLF_Dt_Update;

            // Any server time later than MinValue reloads an empty table; equal times keep the
            // local rows.
            if (!lastImport.HasValue || lastImport.Value < dataFun)
            {

                localList = await API.Instance.GetTelemetryFlag();
                // Deletes every row with an id of 1 or more before inserting the fresh list.
                App.database.Table<TLF_TelemetriaFlag>().Delete(x => x.TLF_Id >= 1);
                App.database.InsertAll(localList, true);
            }

        }

        /// <summary>
        /// Same timestamp-driven refresh as getTelemetryFlag, applied to the telemetry data table.
        /// </summary>
        public async Task getTelemetryData()
        {
            var dataFun = await API.Instance.GetTelemetryDataLastUpdate();
            DateTime? lastImport = DateTime.MinValue;
            List<TLD_TelemetriaData> localList = new List<TLD_TelemetriaData>();
            try
            {
                localList = App.database.Table<TLD_TelemetriaData>().OrderByDescending(x => x.TLD_Dt_Update).ToList();
            }
            catch { App.database.CreateTable<TLD_TelemetriaData>(); }

            if (localList.Count > 0)
                lastImport = localList[0].TLD_Dt_Update;

            // Reloads when there is no local date or it is older than the server time.
            if (!lastImport.HasValue || lastImport.Value < dataFun)
            {
                localList = await API.Instance.GetTelemetryData();
                App.database.Table<TLD_TelemetriaData>().Delete(x => x.TLD_Id >= 1);
                App.database.InsertAll(localList, true);
            }

        }

        /// <summary>
        /// Syncs model aliases, resolves the dealer whose aliases apply to the logged user, and
        /// writes those aliases onto the in-memory models, sorted by alias.
        /// </summary>
        public async Task getModelliAlias()
        {
            // Stays at DateTime's default (MinValue) if the timestamp call fails. Then MinValue <
            // MinValue is false, so no alias download happens even on an empty table.
            var lastUpd = new DateTime();
            try
            {
                lastUpd = await API.Instance.GetAliasModelLastUpdate();
            }
            catch { }

            DateTime? lastDateAlias = DateTime.MinValue;

            List<MDA_ModelliAlias> localList = new List<MDA_ModelliAlias>();
            try
            {
                localList = App.database.Table<MDA_ModelliAlias>().OrderByDescending(x => x.MDA_DtUpdate).ToList();
            }
            catch { App.database.CreateTable<MDA_ModelliAlias>(); }

            if (localList.Count > 0)
                lastDateAlias = localList[0].MDA_DtUpdate;

            // The alias table is dropped and recreated rather than emptied row by row before the
            // new list is inserted.
            if (!lastDateAlias.HasValue || lastDateAlias.Value < lastUpd)
            {
                localList = await API.Instance.GetAliasModel();
                App.database.DropTable<MDA_ModelliAlias>();
                App.database.CreateTable<MDA_ModelliAlias>();
                App.database.InsertAll(localList, true);
            }

            // By default the logged user's own id is used, which covers dealers and other roles.
            int dealerId = DataFile.Instance.userLogged.AUS_Id;
            // A customer's dealer is the Id1 side of a DealerToCustomer relation whose Id2 is
            // settings.UserID. FirstOrDefault yields 0 when no relation exists.
            if (DataFile.Instance.userLogged.AUS_Role == "Customer")
                dealerId = App.database.Table<URE_UserRelations>().Where(userRealtions => userRealtions.URE_AUS_Id2 == DataFile.Instance.settings.UserID && userRealtions.URE_Type == (int)Constants.UserRelation.DealerToCustomer).Select(userRealtions => userRealtions.URE_AUS_Id1).FirstOrDefault();
            else if (DataFile.Instance.userLogged.AUS_Role == "SiteResponsible")
            {
                // A site responsible takes two hops: first to its customer through
                // CustomerToSiteResp, then from that customer to its dealer.
                int customerId = App.database.Table<URE_UserRelations>().Where(userRealtions => userRealtions.URE_AUS_Id2 == DataFile.Instance.settings.UserID && userRealtions.URE_Type == (int)Constants.UserRelation.CustomerToSiteResp).Select(userRealtions => userRealtions.URE_AUS_Id1).FirstOrDefault();
                dealerId = App.database.Table<URE_UserRelations>().Where(userRealtions => userRealtions.URE_AUS_Id2 == customerId && userRealtions.URE_Type == (int)Constants.UserRelation.DealerToCustomer).Select(userRealtions => userRealtions.URE_AUS_Id1).FirstOrDefault();
            }

            // Only aliases stored for the resolved dealer are kept for matching.
            localList = App.database.Table<MDA_ModelliAlias>().Where(x => x.MDA_AUS_Id == dealerId).ToList();

            List<MDL_Modelli> models = new List<MDL_Modelli>();

            // Iterates the in-memory models loaded by getModelUpd, not the database table.
            foreach (var model in DataFile.Instance.modelliBase64Lists)
            {
                try
                {
                    // With no matching alias FirstOrDefault returns null and reading MDA_Alias
                    // throws. The catch then falls back to the macromodel name.
                    model.Alias = localList.Where(x => x.MDA_MDL_Id == model.MDL_Id).FirstOrDefault().MDA_Alias;
                    // A matching alias with a null text also falls back to the macromodel name,
                    // which may itself be null.
                    if (model.Alias == null)
                        model.Alias = model.MCM_MacroModelli?.MCM_Name;
                }
                catch
                {
                    model.Alias = model.MCM_MacroModelli?.MCM_Name;
                }

                models.Add(model);
            }
            // The shared list is replaced by an alias-sorted copy; models with a null alias sort
            // first under the default string comparer.
            DataFile.Instance.modelliBase64Lists = models.OrderBy(x => x.Alias).ToList();

            // Requires all three chain handles to be complete before opening MainMenu.
            if (taskPar.IsCompleted && taskClients.IsCompleted && taskMachines.IsCompleted)
                Xamarin.Forms.Application.Current.MainPage = new MainMenu();
        }

        /// <summary>
        /// Syncs the parameter dictionary by comparing the stored version string with the server's.
        /// It then runs four more versioned parameter syncs and performs this chain's completion
        /// check.
        /// </summary>
        public async Task getParametriMacchinaDict()
        {
            try
            {
                if (App.connectionType == Constants.ConnectionType.DATA_CONN)
                {
                    // The comparison below is plain string inequality, not a numeric version
                    // order, so any difference triggers a download.
                    string localVersion = DataFile.Instance.settings.PMDversion;

                    // On first run the table is created and "0.0" is saved. localVersion keeps the
                    // empty value, so it still differs from any non-empty server version.
                    if (string.IsNullOrEmpty(localVersion))
                    {
                        App.database.CreateTable<PMD_ParametriDizionari>(); //create the table
                        DataFile.Instance.settings.PMDversion = "0.0";
                        App.database.Update(DataFile.Instance.settings);
                    }

                    string remoteVersion = await API.Instance.GetMachineParametersDictionaryVersion();

                    if (localVersion != remoteVersion)
                    {
                        List<PMD_ParametriDizionari> listPar = await API.Instance.GetMachineParametersDictionary();

                        // Deleting the old rows, inserting the new ones and saving the new version
                        // happen inside one transaction, so the version is stored only with its
                        // data.
                        App.database.BeginTransaction();

                        try
                        {
                            App.database.Table<PMD_ParametriDizionari>().Delete(x => x.PMD_Id >= 1);
                            App.database.InsertAll(listPar, true);
                            DataFile.Instance.settings.PMDversion = remoteVersion;
                            App.database.Update(DataFile.Instance.settings);
                        }
                        catch (Exception ex)
                        {

                            App.database.Rollback();
                            // The error is rethrown to the outer catch, which shows the
                            // cannot-connect alert.
                            throw ex;
                        }
                        finally
                        {
                            App.database.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = ex.Message;
                await DisplayAlert(Models.LOC_Localizations.getLabel("attenzioneString"), Models.LOC_Localizations.getLabel("nonRiescoACollegarmiConIlserverString"), Models.LOC_Localizations.getLabel("OK"));
            }


            // Runs even when the dictionary sync failed. The four syncs are started together and
            // then awaited in order.
            try
            {
                var taskParam = getParametriMacchina();
                var taskDictVal = getParametriDictVal();
                var taskGroupVal = getParametriGroupVal();
                var taskGroup = getParametriGroup();

                await taskParam;
                await taskDictVal;
                await taskGroupVal;
                await taskGroup;

                // Completion check for this chain: the other two handles must already be done.
                if (taskClients.IsCompleted && taskMachines.IsCompleted)
                    Xamarin.Forms.Application.Current.MainPage = new MainMenu();
            }
            catch { }
        }

        /// <summary>
        /// Versioned sync of the machine parameters, following the same pattern as the dictionary
        /// sync. The server value compared with PMCversion comes from GetMachineParametersCount.
        /// </summary>
        public async Task getParametriMacchina()
        {
            try
            {
                if (App.connectionType == Constants.ConnectionType.DATA_CONN)
                {
                    string localVersion = DataFile.Instance.settings.PMCversion;

                    if (string.IsNullOrEmpty(localVersion))
                    {
                        App.database.CreateTable<PMC_ParametriMacchina>(); //create the table
                        DataFile.Instance.settings.PMCversion = "0.0";
                        App.database.Update(DataFile.Instance.settings);
                    }

                    string remoteVersion = await API.Instance.GetMachineParametersCount();

                    if (localVersion != remoteVersion)
                    {
                        List<PMC_ParametriMacchina> listPar = await API.Instance.GetMachineParameters();
                        // The table is dropped and recreated before the transaction, so the delete
                        // inside it runs on an already empty table.
                        App.database.DropTable<PMC_ParametriMacchina>();
                        App.database.CreateTable<PMC_ParametriMacchina>();

                        App.database.BeginTransaction();

                        try
                        {
                            App.database.Table<PMC_ParametriMacchina>().Delete(x => x.PMC_Id >= 1);
                            App.database.InsertAll(listPar, true);
                            DataFile.Instance.settings.PMCversion = remoteVersion;
                            App.database.Update(DataFile.Instance.settings);
                        }
                        catch (Exception ex)
                        {

                            App.database.Rollback();
                            throw ex;
                        }
                        finally
                        {
                            App.database.Commit();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Errors only raise the cannot-connect alert; the calling chain goes on with the
                // other syncs.
                await DisplayAlert(Models.LOC_Localizations.getLabel("attenzioneString"), Models.LOC_Localizations.getLabel("nonRiescoACollegarmiConIlserverString"), Models.LOC_Localizations.getLabel("OK"));
            }
        }

        /// <summary>
        /// Versioned sync of the dictionary values, keyed on PMVversion. Same create, compare and
        /// replace-in-transaction steps as the dictionary sync.
        /// </summary>
        public async Task getParametriDictVal()
        {
            try
            {
                if (App.connectionType == Constants.ConnectionType.DATA_CONN)
                {
                    string localVersion = DataFile.Instance.settings.PMVversion;

                    if (string.IsNullOrEmpty(localVersion))
                    {
                        App.database.CreateTable<PMV_ParametriDizionariValori>(); //create the table
                        DataFile.Instance.settings.PMVversion = "0.0";
                        App.database.Update(DataFile.Instance.settings);
                    }

                    string remoteVersion = await API.Instance.GetMachineParametersDictValuesVersion();

                    if (localVersion != remoteVersion)
                    {
                        List<PMV_ParametriDizionariValori> listPar = await API.Instance.GetMachineParametersDictValues();
                        App.database.BeginTransaction();
                        try
                        {
                            App.database.Table<PMV_ParametriDizionariValori>().Delete(x => x.PMV_Id >= 1);
                            App.database.InsertAll(listPar, true);
                            DataFile.Instance.settings.PMVversion = remoteVersion;
                            App.database.Update(DataFile.Instance.settings);
                        }
                        catch (Exception ex)
                        {

                            App.database.Rollback();
                            throw ex;
                        }
                        finally
                        {
                            App.database.Commit();
                        }
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert(Models.LOC_Localizations.getLabel("attenzioneString"), Models.LOC_Localizations.getLabel("nonRiescoACollegarmiConIlserverString"), Models.LOC_Localizations.getLabel("OK"));
            }
        }

        /// <summary>
        /// Versioned sync of the parameter groups, keyed on PGRversion. Same pattern as the other
        /// parameter syncs.
        /// </summary>
        public async Task getParametriGroup()
        {
            try
            {
                if (App.connectionType == Constants.ConnectionType.DATA_CONN)
                {
                    string localVersion = DataFile.Instance.settings.PGRversion;

                    if (string.IsNullOrEmpty(localVersion))
                    {
                        App.database.CreateTable<PGR_ParametriGruppi>(); //create the table
                        DataFile.Instance.settings.PGRversion = "0.0";
                        App.database.Update(DataFile.Instance.settings);
                    }

                    string remoteVersion = await API.Instance.GetMachineParametersGroupVersion();

                    if (localVersion != remoteVersion)
                    {
                        List<PGR_ParametriGruppi> listPar = await API.Instance.GetMachineParametersGroup();
                        App.database.BeginTransaction();
                        try
                        {
                            App.database.Table<PGR_ParametriGruppi>().Delete(x => x.PGR_Id >= 1);
                            App.database.InsertAll(listPar, true);
                            DataFile.Instance.settings.PGRversion = remoteVersion;
                            App.database.Update(DataFile.Instance.settings);
                        }
                        catch (Exception ex)
                        {

                            App.database.Rollback();
                            throw ex;
                        }
                        finally
                        {
                            App.database.Commit();
                        }
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert(Models.LOC_Localizations.getLabel("attenzioneString"), Models.LOC_Localizations.getLabel("nonRiescoACollegarmiConIlserverString"), Models.LOC_Localizations.getLabel("OK"));
            }
        }

        /// <summary>
        /// Versioned sync of the group values, keyed on PGVversion. Same pattern as the other
        /// parameter syncs.
        /// </summary>
        public async Task getParametriGroupVal()
        {
            try
            {
                if (App.connectionType == Constants.ConnectionType.DATA_CONN)
                {
                    string localVersion = DataFile.Instance.settings.PGVversion;

                    if (string.IsNullOrEmpty(localVersion))
                    {
                        App.database.CreateTable<PGV_ParametriGruppiValori>(); //create the table
                        DataFile.Instance.settings.PGVversion = "0.0";
                        App.database.Update(DataFile.Instance.settings);
                    }

                    string remoteVersion = await API.Instance.GetMachineParametersGroupValuesVersion();

                    if (localVersion != remoteVersion)
                    {
                        List<PGV_ParametriGruppiValori> listPar = await API.Instance.GetMachineParametersGroupValues();

                        App.database.BeginTransaction();
                        try
                        {
                            App.database.Table<PGV_ParametriGruppiValori>().Delete(x => x.PGV_Id >= 1);
                            App.database.InsertAll(listPar, true);
                            DataFile.Instance.settings.PGVversion = remoteVersion;
                            App.database.Update(DataFile.Instance.settings);
                        }
                        catch (Exception ex)
                        {

                            App.database.Rollback();
                            throw ex;
                        }
                        finally
                        {
                            App.database.Commit();
                        }
                    }
                }
            }
            catch (Exception)
            {
                await DisplayAlert(Models.LOC_Localizations.getLabel("attenzioneString"), Models.LOC_Localizations.getLabel("nonRiescoACollegarmiConIlserverString"), Models.LOC_Localizations.getLabel("OK"));
            }
        }

        /// <summary>
        /// Replaces all stored sites and their Wi-Fi entries, builds a role-filtered machine list,
        /// and loads the current locations into DataFile. Nothing here is caught, so an error ends
        /// downloadMachines before its completion check.
        /// </summary>
        public async Task populateCantieri()
        {
            List<MCC_RGL_Machines> machinesUSR = new List<MCC_RGL_Machines>();
            var locations = await API.Instance.GetCantieri();
            // Both tables are emptied (every id of 0 or more) before the fresh sites are inserted.
            App.database.Table<CAN_Cantiere>().Delete(x => x.CAN_ID >= 0);
            App.database.Table<WFC_WiFiCantiere>().Delete(x => x.WFC_Id >= 0);
            App.database.InsertAll(locations, true);
            // Each site's Wi-Fi entries come nested in the site object and are inserted
            // separately.
            foreach (var loc in locations)
            {
                App.database.InsertAll(loc.WFC_WiFiCantiere, true);
            }

            // Admin sees every machine, Dealer only those with its id as dealer, and any other
            // role only those with its id as user.
            if (DataFile.Instance.userLogged.AUS_Role == "Admin")
            {
                machinesUSR = DataFile.Instance.machinesLists;
            }
            else
            {
                machinesUSR = DataFile.Instance.machinesLists;

                if (DataFile.Instance.userLogged.AUS_Role == "Dealer")
                    machinesUSR = machinesUSR.Where(x => x.MCC_AUS_DLR_Id == DataFile.Instance.userLogged.AUS_Id).ToList();
                else
                    machinesUSR = machinesUSR.Where(x => x.MCC_AUS_USR_Id == DataFile.Instance.userLogged.AUS_Id).ToList();
            }

            DataFile.Instance.locationsLists = await API.Instance.GetLocationsCurrents();
        }

        /// <summary>
        /// Replaces the stored machines with the server list, then refreshes sites and locations.
        /// It finishes with this chain's completion check.
        /// </summary>
        public async Task downloadMachines()
        {
            try
            {
                DataFile.Instance.machinesLists = await API.Instance.GetMachines();
                // Rows with an id above 0 are deleted before the downloaded machines are inserted.
                App.database.Table<MCC_RGL_Machines>().Delete(x => x.MCC_Id > 0);
                App.database.InsertAll(DataFile.Instance.machinesLists, true);
            }
            catch (Exception ex)
            {
                // Unlike the other alerts, this one appends the exception message to the
                // cannot-connect text.
                await DisplayAlert(Models.LOC_Localizations.getLabel("attenzioneString"), Models.LOC_Localizations.getLabel("nonRiescoACollegarmiConIlserverString") + " Errore:" + ex.Message,
                                                        Models.LOC_Localizations.getLabel("OK"));
            }

            // Runs even when the machine download failed, using whatever machine list DataFile
            // already holds.
            await populateCantieri();

            // Completion check for the machine chain: the other two handles must already be done.
            if (taskPar.IsCompleted && taskClients.IsCompleted)
                Xamarin.Forms.Application.Current.MainPage = new MainMenu();
        }
    }
}
