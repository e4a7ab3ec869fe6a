/*
 * Wraps the server's JSON-over-HTTP API behind one lazily created API object. The first read of
 * Instance builds an HttpClient aimed at Connection.urlAPI with a JSON Accept header, and every
 * instance method sends its request through that shared static client. PostLogin returns a token,
 * which the caller must pass to setBearerAuthToken so that later requests carry a Bearer header.
 * Each method serializes its argument with Newtonsoft.Json, awaits the response and, on a success
 * status, deserializes the body into a model type; on a failure status most methods return null,
 * false, zero or DateTime.MinValue, while four of them throw UnauthorizeException on a 401.
 * Methods with a try block also turn transport and parsing exceptions into those fallback values,
 * and the rest let the exceptions reach the caller.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Globalization;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Zennelix.Models;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using System.Collections;

namespace Zennelix
{
    /// <summary>
    /// Implements IAPI. Callers normally reach it through Instance. The constructor is internal, so
    /// only code in the same assembly can create further instances.
    /// </summary>
    public class API : IAPI
    {

        /// <summary>
        /// Holds the object that Instance hands out. It stays null until the first read of that
        /// property.
        /// </summary>
        private static API instance = null;

        /// <summary>
        /// Static, so every API object and every call share it. Default headers set on it,
        /// including the Bearer token from setBearerAuthToken, go with every request made through
        /// it. Each run of the constructor replaces it with a new client that has no token.
        /// </summary>
        private static HttpClient client = null;

        internal API()
        {

            // Created once per construction and then reused by every request method, instead of
            // being created per call.
            client = new HttpClient();
            // Relative request paths resolve against this base. A path with a leading slash, such
            // as /api/login, replaces any path part of the base URL. A path without one, such as
            // api/customers/list, is appended to the base path when that path ends with a slash.
            client.BaseAddress = new Uri(Connection.urlAPI);
            // Clearing first leaves application/json as the only Accept value, so every call asks
            // the server for JSON.
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Posts the credentials to /api/login as a JSON-serialized AuthClass and returns the token
        /// field of the Token reply. It does not store the token; the caller hands it to
        /// setBearerAuthToken. A 401 raises UnauthorizeException with the localized login-error
        /// label. Any other failure status raises a plain Exception whose message is the HTTP
        /// reason phrase. Transport errors propagate unchanged.
        /// </summary>
        public async Task<string> PostLogin(string username, string password)
        {
            var auth = new AuthClass(username, password);
            var content = new StringContent(JsonConvert.SerializeObject(auth), Encoding.UTF8, "application/json");
            var response = await client.PostAsync("/api/login", content);
            
            if (response.IsSuccessStatusCode)
            {
                // The response has already been awaited, and the body is then read by blocking on
                // Result. Most methods below follow this pattern.
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                
                // If the JSON object has no token property, Newtonsoft leaves the field at its
                // default, so null is returned instead of an error.
                var res = JsonConvert.DeserializeObject<Token>(contentResponse);
                return res.token;
            }
            else
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // This exception type lets callers handle rejected credentials apart from
                    // other failures. Its text is looked up in the localization table by key.
                    throw new UnauthorizeException(LOC_Localizations.getLabel("erroreDiLoginUSernameEPasswordString"));
                }
                else
                {
                    // Any other non-success status, for example a 500, arrives here, and only the
                    // reason phrase is kept as the message.
                    throw new Exception(response.ReasonPhrase);
                }
                
            }
            
        }

        /// <summary>
        /// Sets the Authorization header on the shared static client, so it applies to every later
        /// request from any API object until it is replaced. Calling it again with another token
        /// overwrites the previous one. Call it after PostLogin and before any call that needs the
        /// token.
        /// </summary>
        public void setBearerAuthToken(string token)
        {
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        /// <summary>
        /// Builds the API object on the first read and returns that same object on every later
        /// read.
        /// </summary>
        public static API Instance
        {

            get
            {
                if (instance == null)
                {
                    instance = new API();
                }
                return instance;
            }

        }

        /// <summary>
        /// Posts the PlatformInfo as JSON and returns the integer parsed from the reply; for
        /// example, a body of 17 gives 17. A failure status, a network error or a body that is not
        /// an integer all give null, so a caller cannot tell these cases apart.
        /// </summary>
        public async Task<int?> PostPushNotification(PlatformInfo tkn)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(tkn), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("/api/pushNotification", content);

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;

                    var res = JsonConvert.DeserializeObject<int>(contentResponse);
                    return res;
                }
                else
                {
                    return null;
                }
                
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Returns the interval the server reports and falls back to 20 when the status is not a
        /// success or the body does not parse. Traces: a body of 45 gives 45. A body of abc, or a
        /// JSON-quoted "45", makes int.Parse throw; the empty catch swallows the exception and 20
        /// is returned. The request sits outside the try, so network errors still propagate.
        /// </summary>
        public async Task<int> GetTelemetryInterval()
        {
            int telemetryTime = 20;
            
            var response = await client.GetAsync("/api/telemetry/interval");
         
            if (response.IsSuccessStatusCode)
            {
                try
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    // int.Parse reads the raw text with the current culture. It accepts
                    // surrounding whitespace but not quotes or a decimal part such as 45.0.
                    telemetryTime = int.Parse(contentResponse);
                }
                catch
                {
                }
                
            }
            
            return telemetryTime;
        }

        /// <summary>
        /// Returns the response body as raw text without JSON decoding, so a JSON string reply
        /// keeps its quotes. A failure status gives null. The key is appended to the query as
        /// given, with no escaping.
        /// </summary>
        public async Task<string> GetCFGValue(string key)
        {
            var response = await client.GetAsync("/api/config?key=" + key);
            if (response.IsSuccessStatusCode)
            {
                return response.Content.ReadAsStringAsync().Result;
            }
            return null;
        }

        /// <summary>
        /// Reads the AUS_Users record from /api/users. A 401 throws UnauthorizeException with the
        /// login-error label. Any other failure status returns null, and transport errors
        /// propagate.
        /// </summary>
        public async Task<AUS_Users> GetUser()
        {
            AUS_Users user = null;
            var response = await client.GetAsync("/api/users");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                user = JsonConvert.DeserializeObject<AUS_Users>(contentResponse);
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizeException(LOC_Localizations.getLabel("erroreDiLoginUSernameEPasswordString"));
            }
            return user;
        }

        /// <summary>
        /// Returns the list from api/customers/list, or null on a failure status. The path has no
        /// leading slash, so it resolves relative to the base address path instead of the host
        /// root. string.Format with no placeholders returns its text unchanged.
        /// </summary>
        public async Task<List<AUS_Users>> GetUserCustomers()
        {
            List<AUS_Users> listClients = null;
            var response = await client.GetAsync(string.Format("api/customers/list"));
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listClients = JsonConvert.DeserializeObject<List<AUS_Users>>(contentResponse);
            }
            return listClients;
        }

        /// <summary>
        /// Returns the single AUS_Users record from api/users/dealer, or null on a failure status.
        /// Like the call above, the path has no leading slash and resolves relative to the base
        /// path.
        /// </summary>
        public async Task<AUS_Users> GetUserDealer()
        {
            AUS_Users dealer = null;
            var response = await client.GetAsync(string.Format("api/users/dealer"));
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                dealer = JsonConvert.DeserializeObject<AUS_Users>(contentResponse);
            }
            return dealer;
        }

        /// <summary>
        /// Returns the URE_UserRelations list, or null on a failure status. Network and JSON errors
        /// propagate because there is no try block.
        /// </summary>
        public async Task<List<URE_UserRelations>> GetUserRelations()
        {
            List<URE_UserRelations> listUre = null;
            var response = await client.GetAsync(string.Format("api/userRelations"));
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listUre = JsonConvert.DeserializeObject<List<URE_UserRelations>>(contentResponse);
            }
            return listUre;
        }

        /// <summary>
        /// Downloads the full MDL_Modelli list. A failure status gives null, and exceptions
        /// propagate.
        /// </summary>
        public async Task<List<MDL_Modelli>> GetModels()
        {
            List<MDL_Modelli> listModels = null;
            var response = await client.GetAsync("/api/models");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listModels = JsonConvert.DeserializeObject<List<MDL_Modelli>>(contentResponse);
            }
            return listModels;
        }

        /// <summary>
        /// Sends maxId in the query; for example, 120 gives /api/models/images?maxId=120. Returns
        /// the deserialized list, or null on a failure status.
        /// </summary>
        public async Task<List<MDI_ModelImage>> GetModelsImages(int maxId)
        {
            List<MDI_ModelImage> listModels = null;
            var response = await client.GetAsync($"/api/models/images?maxId={maxId.ToString()}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listModels = JsonConvert.DeserializeObject<List<MDI_ModelImage>>(contentResponse);
            }
            return listModels;
        }

        /// <summary>
        /// Same shape as GetModelsImages for the macromodels endpoint. maxId goes into the query as
        /// plain digits.
        /// </summary>
        public async Task<List<MCM_MacroModelli>> GetMacroModels(int maxId)
        {
            List<MCM_MacroModelli> listModels = null;
            var response = await client.GetAsync($"/api/models/macromodels?maxId={maxId.ToString()}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listModels = JsonConvert.DeserializeObject<List<MCM_MacroModelli>>(contentResponse);
            }
            return listModels;
        }

        /// <summary>
        /// Same shape again for macromodelboards. It returns null on a failure status and lets
        /// exceptions propagate.
        /// </summary>
        public async Task<List<MCB_MacroModelBoard>> GetMacroModelsBoard(int maxId)
        {
            List<MCB_MacroModelBoard> listModels = null;
            var response = await client.GetAsync($"/api/models/macromodelboards?maxId={maxId.ToString()}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listModels = JsonConvert.DeserializeObject<List<MCB_MacroModelBoard>>(contentResponse);
            }
            return listModels;
        }

        /// <summary>
        /// Returns the MCC_RGL_Machines list from /api/machines/list, or null on a failure status.
        /// </summary>
        public async Task<List<MCC_RGL_Machines>> GetMachines()
        {
            List<MCC_RGL_Machines> listMachines = null;
            var response = await client.GetAsync("/api/machines/list");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listMachines = JsonConvert.DeserializeObject<List<MCC_RGL_Machines>>(contentResponse);
            }
            return listMachines;
        }

        /// <summary>
        /// Returns the ClaimClass list from /api/users/claims, or null on a failure status.
        /// </summary>
        public async Task<List<ClaimClass>> GetClaims()
        {
            List<ClaimClass> listClaims = null;
            var response = await client.GetAsync("/api/users/claims");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listClaims = JsonConvert.DeserializeObject<List<ClaimClass>>(contentResponse);
            }
            return listClaims;
        }

        /// <summary>
        /// Fetches LOC_Localizations: all of them, or, when dateLastUpd is given, with that
        /// timestamp in the datelastUpd query parameter. Every failure returns null, whether it is
        /// a failure status, a network error or malformed JSON. An empty JSON array returns an
        /// empty list, so an empty list and null mean different things.
        /// </summary>
        public async Task<List<LOC_Localizations>> GetLabels(DateTime? dateLastUpd)
        {
            try
            {
                List<LOC_Localizations> listLabel = null;
                HttpResponseMessage response = null;
                if (dateLastUpd.HasValue)
                {
                    // The pattern gives a four-digit year, two-digit month and day, a literal T,
                    // 24-hour time and milliseconds, in the invariant culture whatever the device's.
                    response = await client.GetAsync($"/api/labels?datelastUpd={dateLastUpd.Value.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)}");
                }
                else
                {
                    // With no timestamp, the path carries no query string at all.
                    response = await client.GetAsync("/api/labels");
                }
                
                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    listLabel = JsonConvert.DeserializeObject<List<LOC_Localizations>>(contentResponse);
                }
                return listLabel;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Works like GetLabels but is scoped to DataFile.Instance.settings.Language. The language
        /// goes into the path as a culture=... segment, not a query parameter. The optional
        /// timestamp follows as the dateLastUpd query parameter, in the same invariant format. If
        /// reading the language throws, the try catches it and null is returned.
        /// </summary>
        public async Task<List<LOC_Localizations>> GetLabelsCulture(DateTime? dateLastUpd)
        {
            try
            {
                List<LOC_Localizations> listLabel = null;
                HttpResponseMessage response = null;
                if (dateLastUpd.HasValue)
                {
                    // For example, a language of it plus a timestamp gives
                    // /api/labels/culture=it?dateLastUpd= followed by the formatted time.
                    response = await client.GetAsync($"/api/labels/culture={DataFile.Instance.settings.Language}?dateLastUpd={dateLastUpd.Value.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture)}");
                }
                else
                {
                    // Without a timestamp, only the culture segment is sent.
                    response = await client.GetAsync($"/api/labels/culture={DataFile.Instance.settings.Language}");
                }

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    listLabel = JsonConvert.DeserializeObject<List<LOC_Localizations>>(contentResponse);
                }
                return listLabel;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches /api/labels/first with no parameters. Any failure, including exceptions, gives
        /// null.
        /// </summary>
        public async Task<List<LOC_Localizations>> GetLabelsFirst()
        {
            try
            {
                List<LOC_Localizations> listLabel = null;
                var response = await client.GetAsync("/api/labels/first");
                
                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    listLabel = JsonConvert.DeserializeObject<List<LOC_Localizations>>(contentResponse);
                }
                return listLabel;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the RVS_Versioni reply, or null on a failure status. Exceptions propagate.
        /// </summary>
        public async Task<RVS_Versioni> GetVersionsCurrent()
        {
            RVS_Versioni version = null;
            var response = await client.GetAsync("/api/versions/current");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                version = JsonConvert.DeserializeObject<RVS_Versioni>(contentResponse);
            }
            return version;
        }

        /// <summary>
        /// Returns the RGL_Locations list from /api/locations/currents, or null on a failure
        /// status.
        /// </summary>
        public async Task<List<RGL_Locations>> GetLocationsCurrents()
        {
            List<RGL_Locations> listLocations = null;
            var response = await client.GetAsync("/api/locations/currents");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listLocations = JsonConvert.DeserializeObject<List<RGL_Locations>>(contentResponse);
            }
            return listLocations;
        }

        /// <summary>
        /// The interpolated string has no placeholders, so the path is exactly /api/workspaces.
        /// Returns null on a failure status.
        /// </summary>
        public async Task<List<CAN_Cantiere>> GetCantieri()
        {
            List<CAN_Cantiere> listCantieri = null;
            var response = await client.GetAsync($"/api/workspaces");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listCantieri = JsonConvert.DeserializeObject<List<CAN_Cantiere>>(contentResponse);
            }
            return listCantieri;
        }

        /// <summary>
        /// This overload puts the serial into a path segment; for example, 1234 gives
        /// /api/locations/currents/serialNumberMs=1234. It returns one location, not a list.
        /// </summary>
        public async Task<RGL_Locations> GetLocationsCurrents(int numeroSerieMs)
        {
            RGL_Locations location = null;
            var response = await client.GetAsync($"/api/locations/currents/serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                location = JsonConvert.DeserializeObject<RGL_Locations>(contentResponse);
            }
            return location;
        }

        /// <summary>
        /// Same pattern as the serial overload, with a cantId=... path segment. Returns null on a
        /// failure status.
        /// </summary>
        public async Task<RGL_Locations> GetLocationsCurrentsCantiere(int cantId)
        {
            RGL_Locations location = null;
            var response = await client.GetAsync($"/api/locations/currents/cantId={cantId}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                location = JsonConvert.DeserializeObject<RGL_Locations>(contentResponse);
            }
            return location;
        }

        /// <summary>
        /// Returns the server's last-update time for models, or DateTime.MinValue. The ?? fallback
        /// never applies, because the deserialized value is a non-nullable DateTime that always has
        /// a value once converted. MinValue therefore comes only from a failure status or from an
        /// exception, such as a body that does not parse as a date.
        /// </summary>
        public async Task<DateTime> GetModelsLastUpdate()
        {
            try
            {
                var response = await client.GetAsync("/api/models/lastUpdate");
                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    // A JSON null here makes the non-nullable deserialization throw, which the
                    // catch turns into MinValue.
                    DateTime? dateLastUpd = JsonConvert.DeserializeObject<DateTime>(contentResponse);
                    return dateLastUpd ?? DateTime.MinValue;
                }
                return DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns the TLD_TelemetriaData list, or null on a failure status. Exceptions propagate.
        /// </summary>
        public async Task<List<TLD_TelemetriaData>> GetTelemetryData()
        {
            List<TLD_TelemetriaData> listData = null;
            var response = await client.GetAsync("/api/telemetryData");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listData = JsonConvert.DeserializeObject<List<TLD_TelemetriaData>>(contentResponse);
            }
            return listData;
        }

        /// <summary>
        /// Follows the same rules as GetModelsLastUpdate for telemetry data: MinValue on a failure
        /// status or any exception.
        /// </summary>
        public async Task<DateTime> GetTelemetryDataLastUpdate()
        {
            try
            {
                var response = await client.GetAsync("/api/telemetryData/lastUpdate");
                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    DateTime? dateLastUpd = JsonConvert.DeserializeObject<DateTime>(contentResponse);
                    return dateLastUpd ?? DateTime.MinValue;
                }
                return DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns the TLF_TelemetriaFlag list, or null on a failure status.
        /// </summary>
        public async Task<List<TLF_TelemetriaFlag>> GetTelemetryFlag()
        {
            List<TLF_TelemetriaFlag> listFlag = null;
            var response = await client.GetAsync("/api/telemetryFlag");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listFlag = JsonConvert.DeserializeObject<List<TLF_TelemetriaFlag>>(contentResponse);
            }
            return listFlag;
        }

        /// <summary>
        /// Follows the same MinValue rules as the other lastUpdate getters.
        /// </summary>
        public async Task<DateTime> GetTelemetryFlagLastUpdate()
        {
            try
            {
                var response = await client.GetAsync("/api/telemetryFlag/lastUpdate");
                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    DateTime? dateLastUpd = JsonConvert.DeserializeObject<DateTime>(contentResponse);
                    return dateLastUpd ?? DateTime.MinValue;
                }
                return DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns the MDA_ModelliAlias list, or null on a failure status.
        /// </summary>
        public async Task<List<MDA_ModelliAlias>> GetAliasModel()
        {
            List<MDA_ModelliAlias> listAlias = null;
            var response = await client.GetAsync("/api/aliasModel");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listAlias = JsonConvert.DeserializeObject<List<MDA_ModelliAlias>>(contentResponse);
            }
            return listAlias;
        }
  
        /// <summary>
        /// Follows the same MinValue rules as the other lastUpdate getters, for the alias endpoint.
        /// </summary>
        public async Task<DateTime> GetAliasModelLastUpdate()
        {
            try
            {
                var response = await client.GetAsync("/api/aliasModel/lastUpdate");
                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    DateTime? dateLastUpd = JsonConvert.DeserializeObject<DateTime>(contentResponse);
                    return dateLastUpd ?? DateTime.MinValue;
                }
                return DateTime.MinValue;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        /// <summary>
        /// Unlike most list getters, it wraps the request in try, so network and JSON errors give
        /// null just as a failure status does.
        /// </summary>
        public async Task<List<PMC_ParametriMacchina>> GetMachineParameters()
        {
            List<PMC_ParametriMacchina> listParams = null;
            try
            {
                var response = await client.GetAsync("/api/machineParameters");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    listParams = JsonConvert.DeserializeObject<List<PMC_ParametriMacchina>>(contentResponse);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return listParams;

        }
        /// <summary>
        /// JSON-decodes the body as a string and returns it; for example, a body of "42" in quotes
        /// gives 42 as text. A failure status or any exception gives null.
        /// </summary>
        public async Task<string> GetMachineParametersCount()
        {
            try
            {
                var response = await client.GetAsync("/api/machineParameters/values");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var version = JsonConvert.DeserializeObject<string>(contentResponse);
                    return version;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the PMV_ParametriDizionariValori list, or null on a failure status. Exceptions
        /// propagate.
        /// </summary>
        public async Task<List<PMV_ParametriDizionariValori>> GetMachineParametersDictValues()
        {
            List<PMV_ParametriDizionariValori> listParams = null;
            var response = await client.GetAsync("/api/machineParameters/dictionary/values");

            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listParams = JsonConvert.DeserializeObject<List<PMV_ParametriDizionariValori>>(contentResponse);
            }
            return listParams;
        }

        /// <summary>
        /// Returns the PGV_ParametriGruppiValori list, or null on a failure status. Exceptions
        /// propagate.
        /// </summary>
        public async Task<List<PGV_ParametriGruppiValori>> GetMachineParametersGroupValues()
        {
            List<PGV_ParametriGruppiValori> listParams = null;
            var response = await client.GetAsync("/api/machineParameters/group/values");

            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listParams = JsonConvert.DeserializeObject<List<PGV_ParametriGruppiValori>>(contentResponse);
            }
            return listParams;
        }
        /// <summary>
        /// Returns the PGR_ParametriGruppi list, or null on a failure status. Exceptions propagate.
        /// </summary>
        public async Task<List<PGR_ParametriGruppi>> GetMachineParametersGroup()
        {
            List<PGR_ParametriGruppi> listParams = null;
            var response = await client.GetAsync("/api/machineParameters/group");

            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listParams = JsonConvert.DeserializeObject<List<PGR_ParametriGruppi>>(contentResponse);
            }
            return listParams;
        }

        /// <summary>
        /// Returns the version string JSON-decoded, so a reply of "3" in quotes gives 3 without
        /// quotes, unlike GetCFGValue's raw body. A failure status or any exception gives null.
        /// </summary>
        public async Task<string> GetMachineParametersDictValuesVersion()
        {
            try
            {
                var response = await client.GetAsync("/api/machineParameters/dictionary/values/version");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var version = JsonConvert.DeserializeObject<string>(contentResponse);
                    return version;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same decoding and null rules as the other version getters.
        /// </summary>
        public async Task<string> GetMachineParametersGroupValuesVersion()
        {
            try
            {
                var response = await client.GetAsync("/api/machineParameters/group/values/version");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var version = JsonConvert.DeserializeObject<string>(contentResponse);
                    return version;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same decoding and null rules as the other version getters.
        /// </summary>
        public async Task<string> GetMachineParametersGroupVersion()
        {
            try
            {
                var response = await client.GetAsync("/api/machineParameters/group/version");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var version = JsonConvert.DeserializeObject<string>(contentResponse);
                    return version;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the PMD_ParametriDizionari list, or null on a failure status. Exceptions
        /// propagate.
        /// </summary>
        public async Task<List<PMD_ParametriDizionari>> GetMachineParametersDictionary()
        {
            List<PMD_ParametriDizionari> listParams = null;
            var response = await client.GetAsync("/api/machineParameters/dictionary");

            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                listParams = JsonConvert.DeserializeObject<List<PMD_ParametriDizionari>>(contentResponse);
            }
            return listParams;
        }

        /// <summary>
        /// Follows the same decoding and null rules as the other version getters.
        /// </summary>
        public async Task<string> GetMachineParametersDictionaryVersion()
        {
            try
            {
                var response = await client.GetAsync("/api/machineParameters/dictionary/version");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var version = JsonConvert.DeserializeObject<string>(contentResponse);
                    return version;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Puts the serial and the culture in the query, with the culture inserted as given; a null
        /// culture yields an empty culture= value. Returns the RGA_Allarmi list. A failure status
        /// or any exception gives null.
        /// </summary>
        public async Task<List<RGA_Allarmi>> GetMachineAlarms(int numeroSerieMs,string culture)
        {
            try
            {
                var response = await client.GetAsync($"/api/machines/alarms?serialNumberMs={numeroSerieMs}&culture={culture}");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var listAlarms = JsonConvert.DeserializeObject<List<RGA_Allarmi>>(contentResponse);
                    return listAlarms;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Requests /api/registeredParams/count for the serial and returns the integer reply. A
        /// failure status or any exception gives 0, which looks the same as a real count of zero.
        /// </summary>
        public async Task<int> GetMachineAlarmsCount(int numeroSerieMs)
        {
            try
            {
                var response = await client.GetAsync($"/api/registeredParams/count?serialNumberMs={numeroSerieMs}");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var count = JsonConvert.DeserializeObject<int>(contentResponse);
                    return count;
                }

                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// The fixed path segment 1 goes with the RGP_RegistrazioneParametri type.
        /// GetMachineRegParameters2 uses segment 2 and its own type. Returns null on a failure
        /// status, and exceptions propagate.
        /// </summary>
        public async Task<RGP_RegistrazioneParametri> GetMachineRegParameters(int numeroSerieMs)
        {
            RGP_RegistrazioneParametri parameters = null;
            var response = await client.GetAsync($"/api/machineRegParameters/1?serialNumberMs=" + numeroSerieMs);

            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                parameters = JsonConvert.DeserializeObject<RGP_RegistrazioneParametri>(contentResponse);
            }
            return parameters;
        }

        /// <summary>
        /// Counterpart of GetMachineRegParameters on path segment 2. It is deserialized into
        /// RGP_RegistrazioneParametri2.
        /// </summary>
        public async Task<RGP_RegistrazioneParametri2> GetMachineRegParameters2(int numeroSerieMs)
        {
            RGP_RegistrazioneParametri2 parameters = null;
            var response = await client.GetAsync($"/api/machineRegParameters/2?serialNumberMs=" + numeroSerieMs);

            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                parameters = JsonConvert.DeserializeObject<RGP_RegistrazioneParametri2>(contentResponse);
            }
            return parameters;
        }

        /// <summary>
        /// Returns the count from the reply. A failure status or any exception gives 0.
        /// </summary>
        public async Task<int> GetMachineRegParametersCount(int numeroSerieMs)
        {
            try
            {
                var response = await client.GetAsync($"/api/machineRegParameters/count?serialNumberMs={numeroSerieMs}");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var count = JsonConvert.DeserializeObject<int>(contentResponse);
                    return count;
                }

                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Sends the dictionary as a JSON object, for example {"a":1,"b":0}, with the serial in the
        /// query. Returns true only on a success status, and false on a failure status or any
        /// exception.
        /// </summary>
        public async Task<bool> PostMachineRegParameters(int numeroSerieMs,IDictionary<string, int> dictionary)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(dictionary), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("/api/machineRegParameters?serialNumberMs=" + numeroSerieMs, content);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Takes a long serial, where the other methods take an int, and passes it as
        /// serialNumberZennelix. Returns null on a failure status, and exceptions propagate.
        /// </summary>
        public async Task<List<RIM_Registrazione_Intervento_Manutenzione>> GetMachineMainteinance(long numeroSerieZennelix)
        {
            List<RIM_Registrazione_Intervento_Manutenzione> listMan = null;
            var response = await client.GetAsync("/api/mainteinance/list?serialNumberZennelix=" + numeroSerieZennelix);

            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;

                listMan = JsonConvert.DeserializeObject<List<RIM_Registrazione_Intervento_Manutenzione>>(contentResponse);
            }
            return listMan;
        }

        /// <summary>
        /// Posts a maintenance record and returns the integer id parsed from the reply. A failure
        /// status or any exception gives null.
        /// </summary>
        public async Task<int?> PostMainteinance(RIM_Registrazione_Intervento_Manutenzione rim)
        {
            try
            {
                // This writes to the caller's own object before serializing. The caller's RIM_Id
                // therefore stays 0 afterwards unless the caller stores the returned id. The query
                // also carries isUTC=true.
                rim.RIM_Id = 0;
                var content = new StringContent(JsonConvert.SerializeObject(rim), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("/api/mainteinance/new?isUTC=true", content);
                

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var id = JsonConvert.DeserializeObject<int>(contentResponse);
                   
                    return id;
                }

                return null;
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// Fetches the photo attachments of maintenance idMan and turns each one into an
        /// RII_RIM_Image that is given the directory. A failure status or any exception outside the
        /// loop gives null.
        /// </summary>
        public async Task<List<RII_RIM_Image>> GetListPhoto(int idMan, string directory)
        {
            try
            {
                var response = await client.GetAsync("/api/mainteinanceAttachment/list/photo?idMan=" + idMan);

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var riaLists = JsonConvert.DeserializeObject<List<RIA_RIMAttachedDown>>(contentResponse);
                    var retList = new List<RII_RIM_Image>();
                    // riaLists is null when the body is JSON null. The foreach then throws, and
                    // the outer catch returns null.
                    foreach (var r in riaLists)
                    {
                        try
                        {
                            // If this constructor throws for an item, that item is skipped. For
                            // example, five attachments with one failure give a list of four.
                            var image = new RII_RIM_Image(r,directory);
                            retList.Add(image);
                        }
                        catch (Exception )
                        {
                        }
                    }

                    return retList;
                }
                return null;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps the image and rimId in an RIA_RIMAttached, posts it, and returns the id from the
        /// reply. A failure status or any exception gives null.
        /// </summary>
        public async Task<int?> PostMainteinancePhoto(RII_RIM_Image rii,int rimId)
        {
            try
            {
                var ria = new RIA_RIMAttached(rii, rimId);
                var content = new StringContent(JsonConvert.SerializeObject(ria), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("/api/mainteinanceAttachment/new", content);

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var id = JsonConvert.DeserializeObject<int>(contentResponse);
                    return id;
                }
                return null;
                
            }
            catch
            {
                return null;
            }
        }

      

        /// <summary>
        /// Sends a PUT to /api/returns with the serial, command and boolOk in the query. The body
        /// is the current UTC time, formatted as text and then JSON-encoded. Returns true only on a
        /// success status, and false on a failure status or any exception.
        /// </summary>
        public async Task<bool> PutReturns(int numeroSerieMs, int boolOk, int command)
        {
            try
            {
                var now = DateTime.UtcNow;
                // Formatting before serializing means the server gets this text pattern, with a
                // space in place of T and no zone suffix, as a quoted JSON string instead of
                // Newtonsoft's own date form.
                var content = new StringContent(JsonConvert.SerializeObject(now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)), Encoding.UTF8, "application/json");
                var response = await client.PutAsync("/api/returns?serialNumberMs=" + numeroSerieMs + "&command=" + command+ "&boolOk="+ boolOk, content);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// PUTs the serialized user to /api/users/update. Returns true only on a success status,
        /// and false on a failure status or any exception.
        /// </summary>
        public async Task<bool> PutUsers(AUS_Users user)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
                var response = await client.PutAsync("/api/users/update", content);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the boolean from the reply. A failure status or any exception also gives false,
        /// so false covers both a negative answer and an error.
        /// </summary>
        public async Task<bool> CheckContract()
        {
            try
            {
                var response = await client.GetAsync($"/api/users/contract/check");
                if (response.IsSuccessStatusCode)
                {
                    var contentResponse = response.Content.ReadAsStringAsync().Result;
                    var check = JsonConvert.DeserializeObject<bool>(contentResponse);

                    return check;
                }
                
                return false;
            }
            catch(Exception )
            {
                return false;
            }
        }
        /// <summary>
        /// Has three outcomes: a 204 gives null, any other success status gives the HTML body, and
        /// a failure status gives an empty string. Network errors propagate, because there is no
        /// try block.
        /// </summary>
        public async Task<string> DownaloadContractRentToSignHtml(int mccId)
        {
            string html = null;

            // The URL is absolute, built from Connection.urlAPI, so HttpClient uses it as is and
            // does not apply BaseAddress. The client's default headers, including the token, are
            // still sent.
            var response =  await client.GetAsync($"{Connection.urlAPI}/api/users/contractRent/html?mccId={mccId}");
            if(response.IsSuccessStatusCode)
            {
                // A 204 counts as a success status, so it has to be tested inside the success
                // branch for the method to return null instead of reading an empty body.
                if(response.StatusCode == HttpStatusCode.NoContent)
                {
                    return null;
                }
                // The body read is awaited here, instead of blocking on Result as most other
                // methods do.
                html = await response.Content.ReadAsStringAsync();
              
            }
            else
            {
                return "";
            }

            return html;
        }
        /// <summary>
        /// Sends a PUT to acceptContractRent with mccId and the current UTC time, formatted as
        /// text, in the query. Returns true on a success status, and false on a failure status or
        /// any exception.
        /// </summary>
        public async Task<bool> PutContractRent(int mccId)
        {
            try
            {
                var now = DateTime.UtcNow;
                var nowStr = now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                // The body is empty. StringContent built from a plain string defaults to a
                // text/plain content type.
                var content = new StringContent(string.Empty);
                var response = await client.PutAsync($"/api/users/acceptContractRent?timeAccept={nowStr}&mccId={mccId}", content);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Newtonsoft maps each element onto Tuple&lt;int,string&gt; through its Item1 and Item2
        /// properties; for example, [{"Item1":3,"Item2":"x"}] gives one pair (3, x). A failure
        /// status or any exception gives null.
        /// </summary>
        public async Task<List<Tuple<int, string>>> GetContractRentList()
        {
            try
            {
               
                var response = await client.GetAsync("/api/users/contractRent/list");
                if (response.IsSuccessStatusCode)
                {
                    var contentResponse = response.Content.ReadAsStringAsync().Result;
                    return JsonConvert.DeserializeObject<List<Tuple<int, string>>>(contentResponse);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Only checks whether the request succeeds. The PDF body is not read or stored, so the
        /// result is just true or false.
        /// </summary>
        public async Task<bool> DownloadContractPdf(int userid, string culture)
        {
            try
            {
                var response = await client.GetAsync("/api/users/" + userid.ToString() + "/contract/pdf/" + culture);


                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                return false;
            }
            catch(Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Wraps both passwords in a changePwd object and PUTs it as JSON. Returns true only on a
        /// success status, and false on a failure status or any exception.
        /// </summary>
        public async Task<bool> ChangePwd(string oldPwd,string newPwd)
        {
            try
            {
                var arg = new changePwd(oldPwd, newPwd) ;
                var content = new StringContent(JsonConvert.SerializeObject(arg), Encoding.UTF8, "application/json");
                var response = await client.PutAsync("/api/users/changePwd", content);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds an absolute URL from Connection.urlAPI, the userid and the culture, so
        /// BaseAddress is not applied. Returns the HTML, or null on a failure status. Exceptions
        /// propagate.
        /// </summary>
        public async Task<string> DownloadContractHtml(int userid, string culture)
        {
            string html = null;

            var response = await client.GetAsync(Connection.urlAPI + "/api/users/" + userid.ToString() + "/contract/html/" + culture);

            if (response.IsSuccessStatusCode)
            {
                html = await response.Content.ReadAsStringAsync();
            }

            return html;
        }
        /// <summary>
        /// The bool is interpolated into the path as True or False; for example, true with en gives
        /// /api/users/contract=True/en. The user goes in the body. Returns false on a failure
        /// status or any exception.
        /// </summary>
        public async Task<bool> PutUsersContract(AUS_Users user, bool contract, string culture)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(user), Encoding.UTF8, "application/json");
                var response = await client.PutAsync($"/api/users/contract={contract}/{culture}", content);

                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts only a 200. Another success status such as 204 also gives null, as a failure
        /// status does. Exceptions propagate.
        /// </summary>
        public async Task<telemetriaJsonTransfer> GetTelemetry(int numeroSerieMs)
        {
            telemetriaJsonTransfer telemetry = null;
            var response = await client.GetAsync("/api/telemetry?serialNumberMs=" + numeroSerieMs);
            if (response.IsSuccessStatusCode && response.StatusCode == HttpStatusCode.OK)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                telemetry = JsonConvert.DeserializeObject<telemetriaJsonTransfer>(contentResponse);
            }
            return telemetry;
        }

        /// <summary>
        /// Returns the recharge view for one serial, or null on a failure status.
        /// </summary>
        public async Task<caricaBatterieView> GetBatteryRecharges(int numeroSerieMs)
        {
            caricaBatterieView recharge = null;
            var response = await client.GetAsync("/api/batteryRecharges?serialNumberMs=" + numeroSerieMs);
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                recharge = JsonConvert.DeserializeObject<caricaBatterieView>(contentResponse);
            }
            return recharge;
        }

        /// <summary>
        /// Same as the serial overload but with no query parameter. Returns null on a failure
        /// status.
        /// </summary>
        public async Task<caricaBatterieView> GetBatteryRecharges()
        {
            caricaBatterieView recharge = null;
            var response = await client.GetAsync("/api/batteryRecharges");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                recharge = JsonConvert.DeserializeObject<caricaBatterieView>(contentResponse);
            }
            return recharge;
        }

        /// <summary>
        /// Returns true on a success status and false otherwise. Network errors propagate, because
        /// there is no try block.
        /// </summary>
        public async Task<bool> DeleteBatteryRecharges(int numeroSerieMs)
        {
            var response = await client.DeleteAsync("/api/batteryRecharges?serialNumberMs=" + numeroSerieMs);
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The request is sent before the try, so network errors propagate, and only reading and
        /// parsing errors give null. A JSON null body deserializes to a null DateTime? without
        /// throwing.
        /// </summary>
        public async Task<DateTime?> GetMachinesNextMainteinance(int numeroSerieMs)
        {
            var response = await client.GetAsync($"api/machines/nextMainteinance?serialNumberMs={numeroSerieMs}");
            try
            {
                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    DateTime? date = JsonConvert.DeserializeObject<DateTime?>(contentResponse);
                    return date;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the same rules as GetMachinesNextMainteinance for the last-maintenance endpoint.
        /// </summary>
        public async Task<DateTime?> GetMachinesLastMainteinance(int numeroSerieMs)
        {
            var response = await client.GetAsync($"api/machines/lastMainteinance?serialNumberMs={numeroSerieMs}");
            try
            {
                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    DateTime? date = JsonConvert.DeserializeObject<DateTime?>(contentResponse);
                    return date;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the double from the reply, or 0 on a failure status. A body that is not a number
        /// throws to the caller.
        /// </summary>
        public async Task<double> GetMachinesTotalSurface(int numeroSerieMs)
        {
            var response = await client.GetAsync($"api/machines/totalSurface?serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var meter = JsonConvert.DeserializeObject<double>(contentResponse);
                return meter;
            }
            return 0;
        }

        /// <summary>
        /// Follows the same rules as GetMachinesTotalSurface: 0 on a failure status, and parse
        /// errors propagate.
        /// </summary>
        public async Task<double> GetMachinesTotalKw(int numeroSerieMs)
        {
            var response = await client.GetAsync($"api/machines/totalKw?serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var kw = JsonConvert.DeserializeObject<double>(contentResponse);
                return kw;
            }
            return 0;
        }

        /// <summary>
        /// JSON object keys arrive as strings, and Newtonsoft converts them to int keys; for
        /// example, {"5":12.5} gives key 5 with value 12.5. Returns null on a failure status.
        /// </summary>
        public async Task<Dictionary<int, double>> GetMachinesUserSurface(int numeroSerieMs)
        {
            var response = await client.GetAsync($"/api/machines/userSurface?serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var surfaces = JsonConvert.DeserializeObject<Dictionary<int, double>>(contentResponse);
                return surfaces;
            }
            return null;
        }

        /// <summary>
        /// Follows the same key conversion and null rule as GetMachinesUserSurface for the
        /// disinfection endpoint.
        /// </summary>
        public async Task<Dictionary<int, double>> GetMachinesUserSurfaceDisinfection(int numeroSerieMs)
        {
            var response = await client.GetAsync($"/api/machines/userSurfaceDisinfection?serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var surfaces = JsonConvert.DeserializeObject<Dictionary<int, double>>(contentResponse);
                return surfaces;
            }
            return null;
        }

        /// <summary>
        /// Only reading and deserializing the body sit inside the try, so a malformed reply gives
        /// null but network errors propagate.
        /// </summary>
        public async Task<INT_Interventi> GetInterventionsLast(int numeroSerieMs)
        {
            var response = await client.GetAsync($"api/interventions/last?serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                try
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var intervention = JsonConvert.DeserializeObject<INT_Interventi>(contentResponse);
                    return intervention;
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the INT_UserMinutes list, or null on a failure status. Exceptions propagate.
        /// </summary>
        public async Task<List<INT_UserMinutes>> GetInterventionsUserMinutes(int numeroSerieMs)
        {
            var response = await client.GetAsync($"api/interventions/userMinutes?serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var intervention = JsonConvert.DeserializeObject<List<INT_UserMinutes>>(contentResponse);
                return intervention;
            }
            return null;
        }

        /// <summary>
        /// Returns the tmpPercentange list, or null on a failure status. Exceptions propagate.
        /// </summary>
        public async Task<List<tmpPercentange>> GetInterventionsUserInt(int numeroSerieMs)
        {
            var response = await client.GetAsync($"api/interventions/userInt?serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var intervention = JsonConvert.DeserializeObject<List<tmpPercentange>>(contentResponse);
                return intervention;
            }
            return null;
        }

        /// <summary>
        /// Parses the raw body with Convert.ToInt16 instead of JSON, then widens the result to
        /// int?; for example, a body of 7 gives 7. A non-numeric body throws FormatException, and a
        /// value outside -32768 to 32767 throws OverflowException, to the caller. A failure status
        /// gives null.
        /// </summary>
        public async Task<int?> GetMachinesAnomalies(int numeroSerieMs)
        {
            var response = await client.GetAsync($"api/machines/anomalies?serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var anomalies = Convert.ToInt16(contentResponse);
                return anomalies;
            }
            return null;
        }

        /// <summary>
        /// Returns the TWT_TotalWorkingTime counters, or null on a failure status.
        /// </summary>
        public async Task<TWT_TotalWorkingTime> GetMachinesCounters(int numeroSerieMs)
        {
            var response = await client.GetAsync($"api/machines/counters?serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var counters = JsonConvert.DeserializeObject<TWT_TotalWorkingTime>(contentResponse);
                return counters;
            }
            return null;
        }

        /// <summary>
        /// Returns the ContatoriMelriTra counters, or null on a failure status.
        /// </summary>
        public async Task<ContatoriMelriTra> GetMachinesCountersMelritra(int numeroSerieMs)
        {
            var response = await client.GetAsync($"api/machines/countersMelritra?serialNumberMs={numeroSerieMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var contatori = JsonConvert.DeserializeObject<ContatoriMelriTra>(contentResponse);
                return contatori;
            }
            return null;
        }

        /// <summary>
        /// Returns one Zone for the serial, or null on a failure status.
        /// </summary>
        public async Task<Zone> GetWorkZone(int serialNumberMs)
        {
            var response = await client.GetAsync($"api/machines/workzone?serialNumberMs={serialNumberMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var zone = JsonConvert.DeserializeObject<Zone>(contentResponse);
                return zone;
            }
            return null;
        }
        /// <summary>
        /// A JSON null body gives a null DateTime? without throwing. A failure status also gives
        /// null, and exceptions propagate.
        /// </summary>
        public async Task<DateTime?> GetLastSendCommand(int serialNumberMs)
        {
            var response = await client.GetAsync($"api/machines/lastSendCommand?serialNumberMs={serialNumberMs}");
            if (response.IsSuccessStatusCode)
            {
              
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                DateTime? date = JsonConvert.DeserializeObject<DateTime?>(contentResponse);
                return date;
            }
            return null;
        }

        /// <summary>
        /// Returns the list of zones for the serial, or null on a failure status.
        /// </summary>
        public async Task<List<Zone>> GetWorkZoneList(int serialNumberMs)
        {
            var response = await client.GetAsync($"api/machines/workzoneList?serialNumberMs={serialNumberMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var zone = JsonConvert.DeserializeObject<List<Zone>>(contentResponse);
                return zone;
            }
            return null;
        }

        /// <summary>
        /// The serial goes into a numeroSerieMs=... path segment, not a query parameter. Returns
        /// null on a failure status.
        /// </summary>
        public async Task<InfoZone> GetInfoZone(int serialNumberMs)
        {
            var response = await client.GetAsync($"api/machines/infoZone/numeroSerieMs={serialNumberMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var infoZone = JsonConvert.DeserializeObject<InfoZone>(contentResponse);
                return infoZone;
            }
            return null;
        }

        /// <summary>
        /// Returns the weekly scheduled commands for the serial, or null on a failure status.
        /// </summary>
        public async Task<List<WSC_WeeklyScheduledCommands>> GetListScheduledCommand(int serialNumberMs)
        {
            var response = await client.GetAsync($"api/weeklyScheduledCommand?serialNumberMs={serialNumberMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;
                var info = JsonConvert.DeserializeObject<List<WSC_WeeklyScheduledCommands>>(contentResponse);
                return info;
            }
            return null;
        }

        /// <summary>
        /// Posts to the /new path. PostScheduledCommand uses the bare path. Returns true on a
        /// success status, and false otherwise. Exceptions propagate.
        /// </summary>
        public async Task<bool> PostNewScheduledCommand(WSC_WeeklyScheduledCommands wsc)
        {
            var content = new StringContent(JsonConvert.SerializeObject(wsc), Encoding.UTF8, "application/json");
            var response = await client.PostAsync("/api/weeklyScheduledCommand/new", content);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Posts the same JSON body to the bare path. Returns true on a success status, and false
        /// otherwise.
        /// </summary>
        public async Task<bool> PostScheduledCommand(WSC_WeeklyScheduledCommands wsc)
        {
            var content = new StringContent(JsonConvert.SerializeObject(wsc), Encoding.UTF8, "application/json");
            var response = await client.PostAsync("/api/weeklyScheduledCommand", content);
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes by wscId given in the query. Returns true on a success status, and false
        /// otherwise.
        /// </summary>
        public async Task<bool> DeleteScheduledCommand(int wscId)
        {
            var response = await client.DeleteAsync($"/api/weeklyScheduledCommand?wscId={wscId}");
            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the integer from the reply, or null only on a failure status. A body that is not
        /// an int throws to the caller.
        /// </summary>
        public async Task<int?> GetStopZoneCommandValue(int serialNumberMs)
        {
            var response = await client.GetAsync($"api/machines/zoneCommandValue?serialNumberMs={serialNumberMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;

                var info = JsonConvert.DeserializeObject<int>(contentResponse);
                return info;
            }
            return null;
        }

        /// <summary>
        /// Returns the boolean from the reply, or null only on a failure status. A null result
        /// therefore means the request failed, not that the state is false.
        /// </summary>
        public async Task<bool?> GetStopCommandState(int serialNumberMs)
        {
            var response = await client.GetAsync($"api/machines/stopCommandState?serialNumberMs={serialNumberMs}");
            if (response.IsSuccessStatusCode)
            {
                string contentResponse = response.Content.ReadAsStringAsync().Result;

                var info = JsonConvert.DeserializeObject<bool>(contentResponse);
                return info;
            }
            return null;
        }

        /// <summary>
        /// Sends the serial and the value in the query with an empty JSON body. A 401 throws
        /// UnauthorizeException with the login-error label, and any other failure status returns
        /// false.
        /// </summary>
        public async Task<bool> PostZoneCommand(int serialNumberMs, int value)
        {
            var dizionario = new Dictionary<string, object>();
            // An empty dictionary serializes to {}, so the POST carries a valid, empty JSON
            // object.
            var content = new StringContent(JsonConvert.SerializeObject(dizionario), Encoding.UTF8, "application/json");
            var response = await client.PostAsync($"/api/machines/setZoneCommand?serialNumberMs={serialNumberMs}&value={value}", content);
            if (response.IsSuccessStatusCode)
            {
                return true;
            } else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizeException(LOC_Localizations.getLabel("erroreDiLoginUSernameEPasswordString"));
            }
            return false;
        }

        /// <summary>
        /// The state is interpolated as True or False; for example, false gives state=False. A 401
        /// throws UnauthorizeException, and any other failure status returns false.
        /// </summary>
        public async Task<bool> PostStopCommand(int serialNumberMs, bool state)
        {
            var dizionario = new Dictionary<string, object>();
            var content = new StringContent(JsonConvert.SerializeObject(dizionario), Encoding.UTF8, "application/json");
            var response = await client.PostAsync($"/api/machines/setStopMachine?serialNumberMs={serialNumberMs}&state={state}", content);
            if (response.IsSuccessStatusCode)
            {
                return true;
            } else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new UnauthorizeException(LOC_Localizations.getLabel("erroreDiLoginUSernameEPasswordString"));
            }
            return false;
        }

        /// <summary>
        /// Returns the last beacon for the serial. A failure status or any exception gives null.
        /// </summary>
        public async Task<lastBeacon> getBeaconsLastMachine(int numeroSerieMs)
        {
            try
            {
                var response = await client.GetAsync($"/api/machines/beaconLast?serialNumberMs={numeroSerieMs}");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var beacon = JsonConvert.DeserializeObject<lastBeacon>(contentResponse);
             
                    return beacon;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// POSTs the machine ids as a JSON array, for example [3,7], and returns the beacon maps
        /// from the reply. A failure status or any exception gives null.
        /// </summary>
        public async Task<List<BeaconMapClass>> getBeaconMaps(List<int> listMccId)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(listMccId), Encoding.UTF8, "application/json");
                
                var response = await client.PostAsync("/api/beacon/beaconmaps", content);

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var beaconList = JsonConvert.DeserializeObject<List<BeaconMapClass>>(contentResponse);

                    return beaconList;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Puts cantId into a workspaceId=... path segment. A failure status or any exception gives
        /// null.
        /// </summary>
        public async Task<List<CMA_CantiereMappe>> getWorkspaceMaps(int cantId)
        {
            try
            {
                var response = await client.GetAsync($"/api/workspaceMaps/bitmap/workspaceId={cantId}");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var cMA_CantiereMappe = JsonConvert.DeserializeObject<List<CMA_CantiereMappe>>(contentResponse);

                    return cMA_CantiereMappe;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// POSTs the machine ids as a JSON array and sends the image size in the query, 400 by 400
        /// unless the caller gives other values. A failure status or any exception gives null.
        /// </summary>
        public async Task<List<MAP_Workspace>> getWorkspaceMapsList(List<int> machineList,int width = 400, int height = 400)
        {
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(machineList), Encoding.UTF8, "application/json");

                var response = await client.PostAsync($"/api/Beacon/mccposition?height={height}&width={width}", content);

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var mAP_Workspace = JsonConvert.DeserializeObject<List<MAP_Workspace>>(contentResponse);

                    return mAP_Workspace;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Takes a single machine id plus the current language from settings and sends them in the
        /// query. A failure status or any exception, including a failure to read the settings,
        /// gives null.
        /// </summary>
        public async Task<List<MAP_Workspace>> getLastIntMaps(int machineId, int width = 400, int height = 400)
        {
            try
            {
                // The POST body is an empty string labelled application/json, because this
                // endpoint takes all its input from the query.
                var content = new StringContent(string.Empty, Encoding.UTF8, "application/json");

                var response = await client.PostAsync($"/api/Beacon/interventionjourney?mccId={machineId}&culture={DataFile.Instance.settings.Language}&height={height}&width={width}", content);

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var mAP_Workspace = JsonConvert.DeserializeObject<List<MAP_Workspace>>(contentResponse);

                    return mAP_Workspace;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The cantId goes into the path before /beaconLast. A failure status or any exception
        /// gives null.
        /// </summary>
        public async Task<List<lastBeacon>> getBeaconsLastWorkspace(int cantId)
        {
            try
            {
                var response = await client.GetAsync($"/api/workspaces/{cantId}/beaconLast");

                if (response.IsSuccessStatusCode)
                {
                    string contentResponse = response.Content.ReadAsStringAsync().Result;
                    var beacon = JsonConvert.DeserializeObject<List<lastBeacon>>(contentResponse);

                    return beacon;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Static, and it uses its own HttpWebRequest instead of the shared client, so neither the
        /// base address nor the Bearer header applies. It returns the deserialized GoogleAPIRevGeo,
        /// and request errors reach the caller.
        /// </summary>
        public static async Task<GoogleAPIRevGeo> GetLocationsGoogleAPIMethod(double lat, double lon)
        {

            // This initial object is replaced by the deserialized reply whenever the request
            // succeeds.
            var address = new GoogleAPIRevGeo();
            Uri outUri = null;
            // A dot decimal separator keeps coordinates in a fixed form whatever the device
            // culture; for example, 45.5 and 9.25 give 45.5,9.25, not 45,5,9,25.
            NumberFormatInfo provider = new NumberFormatInfo();
            provider.NumberDecimalSeparator = ".";


            // The coordinates, joined by a comma, and the settings language are appended directly
            // to the prefix in Constants.getLocationGoogleAPI.
            Uri.TryCreate(Constants.getLocationGoogleAPI + lat.ToString(provider) + "," + lon.ToString(provider) + "&language=" + DataFile.Instance.settings.Language, UriKind.Absolute, out outUri);
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(outUri);
            req.Method = "GET";
            req.ContentType = "application/json";

            try
            {
                // Both the response and the reader are disposed when the block ends, even if
                // deserialization throws.
                using (var webResponse = await req.GetResponseAsync())
                using (var streamReader = new StreamReader(webResponse.GetResponseStream()))
                {
                    var responseText = streamReader.ReadToEnd();
                    address = JsonConvert.DeserializeObject<GoogleAPIRevGeo>(responseText);
                }


            }
            catch (WebException e)
            {
                // A WebException is rethrown to the caller. Other exceptions are not caught here,
                // so they reach the caller as well.
                throw e;
            }

            return address;
        }
    }
}
