// Stand-in for the company's server that src/API.cs calls. It binds to 127.0.0.1 on
// ZENNELIX_SERVER_PORT (default 5080), serves the seed data in seed.json (the file named by
// ZENNELIX_SERVER_SEED replaces the tables it lists) and keeps in memory what the app sends, so later reads show it.
// Every request is printed as "VERB path?query -> status"; the mails it would send as "MAIL ...".
using System.Globalization;
using System.Text.Json.Nodes;
using Server;

var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!.AsObject();
// A seed named by ZENNELIX_SERVER_SEED replaces the tables it lists; the others stay as in seed.json.
if (Environment.GetEnvironmentVariable("ZENNELIX_SERVER_SEED") is { } variant)
    foreach (var (key, table) in JsonNode.Parse(File.ReadAllText(variant))!.AsObject()) seed[key] = table?.DeepClone();
var s = new Store(seed);
var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls("http://127.0.0.1:" + (Environment.GetEnvironmentVariable("ZENNELIX_SERVER_PORT") ?? "5080"));
var app = builder.Build();

// One request at a time: the store is plain in-memory JSON. Only login, labels and the app version
// are open; every other /api path needs the bearer token that login returned.
var gate = new SemaphoreSlim(1);
string[] open = { "/api/login", "/api/labels", "/api/versions/current" };
// A seed's config "delay" {path: ms} answers the next request to that path ms late, as a slow network does; config
// "drop" {path: n} drops the connection of the next n requests to that path, as a failing network does.
app.Use(async (c, next) =>
{
    var path = c.Request.Path.Value ?? "";
    var late = 0;
    lock (s)
        if (s.Db["config"]?["delay"] is JsonObject delay && delay[path] is JsonValue ms && delay.Remove(path))
            late = ms.GetValue<int>();
    await Task.Delay(late);
    await gate.WaitAsync();
    try
    {
        if (s.Db["config"]?["drop"] is JsonObject drop && drop[path] is JsonValue n && n.GetValue<int>() > 0)
        {
            drop[path] = n.GetValue<int>() - 1;
            c.Abort();
            return;
        }
        c.Items["me"] = s.UserOfToken(c.Request.Headers.Authorization.ToString());
        if (path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase) && c.Items["me"] == null && !open.Any(o => path.StartsWith(o, StringComparison.OrdinalIgnoreCase)))
            c.Response.StatusCode = 401;
        else
            await next();
    }
    finally
    {
        gate.Release();
        Console.WriteLine($"{c.Request.Method} {c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}");
    }
});

JsonObject Me(HttpContext c) => (JsonObject)c.Items["me"]!;
string Q(HttpContext c, string key) => c.Request.Query[key].ToString();
var relaxed = new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
IResult J(JsonNode? n) => Results.Text(n?.ToJsonString(relaxed) ?? "null", "application/json");
IResult Text(string t) => Results.Text(t, "text/plain");
async Task<JsonNode?> Body(HttpContext c) { try { return await JsonNode.ParseAsync(c.Request.Body); } catch { return null; } }
// The machine named by ?serialNumberMs=, if the user sees it.
IResult BySerial(HttpContext c, Func<JsonObject, IResult> f) => s.Machine(Me(c), Q(c, "serialNumberMs")) is { } m ? f(m) : Results.NotFound();
IResult Mail(JsonObject user, string subject)
{
    var to = user.Str("AUS_EmailContract");
    if (string.IsNullOrEmpty(to)) return Results.BadRequest();
    s.T("mails").Add(new JsonObject { ["to"] = to, ["subject"] = subject, ["date"] = Store.D(DateTime.Now) });
    Console.WriteLine($"MAIL to={to} subject={subject}");
    return J(true);
}

#region Login, users, contracts
app.MapPost("/api/login", async (HttpContext c) =>
{
    var b = await Body(c);
    return s.Login(b.Str("username"), b.Str("password")) is { } token ? J(new JsonObject { ["token"] = token }) : Results.Unauthorized();
});
app.MapPost("/api/pushNotification", async (HttpContext c) =>
{
    var b = (await Body(c))?.AsObject();
    if (b == null) return Results.BadRequest();
    b["id"] = s.NextId("pushRegistrations", "id");
    s.T("pushRegistrations").Add(b);
    return J(b["id"]!.DeepClone());
});
app.MapGet("/api/users", (HttpContext c) => J(Store.Pub(Me(c))));
app.MapGet("/api/users/claims", (HttpContext c) => J(s.Claims(Me(c))));
app.MapGet("/api/customers/list", (HttpContext c) => J(new JsonArray(s.Customers(Me(c)).Select(u => (JsonNode)Store.Pub(u)).ToArray())));
app.MapGet("/api/users/dealer", (HttpContext c) => s.Dealer(Me(c)) is { } d ? J(Store.Pub(d)) : Results.NotFound());
app.MapGet("/api/userRelations", (HttpContext c) => J(Store.Arr(s.Relations(Me(c)))));
app.MapPut("/api/users/update", async (HttpContext c) =>
{
    var b = await Body(c);
    var u = s.User(b.Int("AUS_Id"));
    if (u == null) return Results.NotFound();
    if (u != Me(c) && !Store.IsAdmin(Me(c))) return Results.StatusCode(403);
    foreach (var k in new[] { "AUS_Name", "AUS_Surname", "AUS_Company", "AUS_RegisteredOffice", "AUS_VAT", "AUS_EmailContract", "AUS_Attorney" })
        u[k] = b![k]?.DeepClone();
    return J(true);
});
app.MapPut("/api/users/changePwd", async (HttpContext c) =>
{
    var b = await Body(c);
    if (Me(c).Str("password") != b.Str("oldPwd") || string.IsNullOrEmpty(b.Str("newPwd"))) return Results.BadRequest();
    Me(c)["password"] = b.Str("newPwd");
    return J(true);
});
app.MapPut("/api/users/contract={accept}/{culture}", (HttpContext c, bool accept, string culture) =>
{
    Me(c)["AUS_Contract"] = accept;
    s.T("contractLog").Add(new JsonObject { ["userId"] = Me(c).Int("AUS_Id"), ["accepted"] = accept, ["culture"] = culture, ["date"] = Store.D(DateTime.Now) });
    Console.WriteLine($"CONTRACT user={Me(c).Str("AUS_Username")} accepted={accept} culture={culture}");
    return J(true);
});
// A site responsible works under its customer's contract.
app.MapGet("/api/users/contract/check", (HttpContext c) =>
    J(Me(c).Str("AUS_Role") == "SiteResponsible" ? s.User(s.Rows("URE_UserRelations").FirstOrDefault(r => r.Int("URE_Type") == 5 && r.Int("URE_AUS_Id2") == Me(c).Int("AUS_Id")).Int("URE_AUS_Id1")).Bool("AUS_Contract") : Me(c).Bool("AUS_Contract")));
app.MapGet("/api/users/{id:int}/contract/html/{culture}", (HttpContext c, int id, string culture) =>
{
    var u = s.User(id);
    if (u == null || (u != Me(c) && !Store.IsAdmin(Me(c)))) return Results.NotFound();
    bool it = culture.StartsWith("it");
    string F(string k) => System.Net.WebUtility.HtmlEncode(u.Str(k) ?? "-");
    return Results.Text(it
        ? $"<html><body><h2>Contratto di licenza d'uso del software</h2><p>Tra Zennelix S.p.A. e {F("AUS_Company")}, con sede legale in {F("AUS_RegisteredOffice")}, P. IVA {F("AUS_VAT")}, rappresentata da {F("AUS_Attorney")}.</p><p>1. Oggetto: uso dell'app e del portale per la gestione della flotta.</p><p>2. Durata: un anno, rinnovo tacito.</p><p>3. Trattamento dei dati delle macchine e degli operatori.</p><p>Comunicazioni a: {F("AUS_EmailContract")}</p><p>Data: <span name=\"dataNowContract\"></span></p></body></html>"
        : $"<html><body><h2>Software licence agreement</h2><p>Between Zennelix S.p.A. and {F("AUS_Company")}, registered office {F("AUS_RegisteredOffice")}, VAT {F("AUS_VAT")}, represented by {F("AUS_Attorney")}.</p><p>1. Subject: use of the app and of the portal for fleet management.</p><p>2. Term: one year, renewed tacitly.</p><p>3. Processing of machine and operator data.</p><p>Notices to: {F("AUS_EmailContract")}</p><p>Date: <span name=\"dataNowContract\"></span></p></body></html>", "text/html");
});
app.MapGet("/api/users/{id:int}/contract/pdf/{culture}", (HttpContext c, int id, string culture) =>
    s.User(id) is { } u && (u == Me(c) || Store.IsAdmin(Me(c))) ? Mail(u, $"Software licence agreement ({culture}).pdf") : Results.NotFound());

// Rental contracts still to be accepted for the user's own machines.
IEnumerable<JsonObject> Rents(HttpContext c) => s.Rows("rentContracts").Where(r => r["accepted"] == null && s.Machines(Me(c)).Any(m => m.Int("MCC_Id") == r.Int("mccId") && m.Int("MCC_AUS_USR_Id") == Me(c).Int("AUS_Id")));
app.MapGet("/api/users/contractRent/list", (HttpContext c) => J(new JsonArray(Rents(c).Select(r => (JsonNode)new JsonObject { ["Item1"] = r.Int("mccId"), ["Item2"] = r.Str("responsible") }).ToArray())));
app.MapGet("/api/users/contractRent/html", (HttpContext c) =>
{
    var r = Rents(c).FirstOrDefault(x => x.Int("mccId").ToString() == Q(c, "mccId"));
    if (r == null) return Results.NoContent();
    var m = s.Rows("MCC_RGL_Machines").First(x => x.Int("MCC_Id") == r.Int("mccId"));
    return Results.Text($"<html><body><h2>Rental contract</h2><p>Machine {m.Str("MCC_Modello")}, serial {m.Str("MCC_Numero_Serie_ZENNELIX")} ({m.Str("MCC_Numero_Serie_ZENNELIX_Alias")}), rented to {System.Net.WebUtility.HtmlEncode(Me(c).Str("AUS_Company"))}.</p><p>Data processor: {r.Str("responsible")}.</p><p>Date: <span name=\"dataNowContract\"></span></p></body></html>", "text/html");
});
app.MapPut("/api/users/acceptContractRent", (HttpContext c) =>
{
    var r = Rents(c).FirstOrDefault(x => x.Int("mccId").ToString() == Q(c, "mccId"));
    if (r == null) return Results.NotFound();
    r["accepted"] = Q(c, "timeAccept");
    Console.WriteLine($"RENT mcc={Q(c, "mccId")} accepted={Q(c, "timeAccept")}");
    return J(true);
});
#endregion

#region Labels, versions, config
JsonArray Labels(string? locale, string since) => Store.Arr(s.Rows("LOC_Localizations").Where(l => (locale == null || l.Str("LocaleId") == locale)
    && (since == "" || l.Date("Updated") > JsonRead.ParseDate(since))));
app.MapGet("/api/labels", (HttpContext c) => J(Labels(null, Q(c, "datelastUpd"))));
app.MapGet("/api/labels/culture={lang}", (HttpContext c, string lang) => J(Labels(lang == "en-GB" ? "" : lang, Q(c, "dateLastUpd"))));
app.MapGet("/api/labels/first", () => J(Labels(null, "")));
app.MapGet("/api/versions/current", () => J(s.Rows("RVS_Versioni").OrderBy(v => v.Int("RVS_Id")).Last().DeepClone()));
app.MapGet("/api/telemetry/interval", () => Text(s.Db["config"]?["telemetryInterval"]?.GetValue<string>() ?? "20"));
#endregion

#region Models, telemetry definitions, parameter dictionaries
JsonNode LastUpdate(string table, string key) => Store.D(s.Rows(table).Max(r => r.Date(key)) ?? DateTime.MinValue);
IResult Above(HttpContext c, string table, string key) => J(Store.Arr(s.Rows(table).Where(r => r.Int(key) > (int.TryParse(Q(c, "maxId"), out var n) ? n : 0))));
app.MapGet("/api/models", () => J(s.T("MDL_Modelli")));
app.MapGet("/api/models/lastUpdate", () => J(LastUpdate("MDL_Modelli", "MDL_DtUpdate")));
app.MapGet("/api/models/images", (HttpContext c) => Above(c, "MDI_ModelImage", "MDI_Id"));
app.MapGet("/api/models/macromodels", (HttpContext c) => Above(c, "MCM_MacroModelli", "MCM_Id"));
app.MapGet("/api/models/macromodelboards", (HttpContext c) => Above(c, "MCB_MacroModelBoard", "MCB_Id"));
app.MapGet("/api/aliasModel", () => J(s.T("MDA_ModelliAlias")));
app.MapGet("/api/aliasModel/lastUpdate", () => J(LastUpdate("MDA_ModelliAlias", "MDA_DtUpdate")));
app.MapGet("/api/telemetryData", () => J(s.T("TLD_TelemetriaData")));
app.MapGet("/api/telemetryData/lastUpdate", () => J(LastUpdate("TLD_TelemetriaData", "TLD_Dt_Update")));
app.MapGet("/api/telemetryFlag", () => J(s.T("TLF_TelemetriaFlag")));
app.MapGet("/api/telemetryFlag/lastUpdate", () => J(LastUpdate("TLF_TelemetriaFlag", "TLF_Dt_Update")));
JsonNode? Version(string k) => s.Db["versions"]?[k]?.DeepClone();
app.MapGet("/api/machineParameters", () => J(s.T("PMC_ParametriMacchina")));
app.MapGet("/api/machineParameters/values", () => J(Version("PMC")));
app.MapGet("/api/machineParameters/dictionary", () => J(s.T("PMD_ParametriDizionari")));
app.MapGet("/api/machineParameters/dictionary/version", () => J(Version("PMD")));
app.MapGet("/api/machineParameters/dictionary/values", () => J(s.T("PMV_ParametriDizionariValori")));
app.MapGet("/api/machineParameters/dictionary/values/version", () => J(Version("PMV")));
app.MapGet("/api/machineParameters/group", () => J(s.T("PGR_ParametriGruppi")));
app.MapGet("/api/machineParameters/group/version", () => J(Version("PGR")));
app.MapGet("/api/machineParameters/group/values", () => J(s.T("PGV_ParametriGruppiValori")));
app.MapGet("/api/machineParameters/group/values/version", () => J(Version("PGV")));
#endregion

#region Machines, sites, locations
app.MapGet("/api/machines/list", (HttpContext c) => J(new JsonArray(s.Machines(Me(c)).Select(m => (JsonNode)s.MachineView(m)).ToArray())));
app.MapGet("/api/workspaces", (HttpContext c) => J(new JsonArray(s.Sites(Me(c)).Select(x => (JsonNode)s.Site(x)).ToArray())));
app.MapGet("/api/locations/currents", (HttpContext c) => J(Store.Arr(s.Machines(Me(c)).Select(m => s.Location(m.Int("MCC_Numero_Serie_MS"))).Where(l => l != null))));
app.MapGet("/api/locations/currents/serialNumberMs={n}", (HttpContext c, string n) =>
    s.Machine(Me(c), n) is { } m && s.Location(m.Int("MCC_Numero_Serie_MS")) is { } l ? J(l.DeepClone()) : Results.NotFound());
app.MapGet("/api/locations/currents/cantId={id:int}", (HttpContext c, int id) =>
    s.Machines(Me(c)).Where(m => m.Int("MCC_CAN_Id") == id).Select(m => s.Location(m.Int("MCC_Numero_Serie_MS"))).Where(l => l != null).OrderByDescending(l => l.Date("RGL_DateTime")).FirstOrDefault() is { } l
        ? J(l.DeepClone()) : Results.NotFound());

app.MapGet("/api/machines/alarms", (HttpContext c) => BySerial(c, m =>
{
    var lang = Q(c, "culture").StartsWith("it") ? "it" : "en";
    return J(new JsonArray(s.Rows("RGA_Allarmi").Where(a => a.Int("RGA_MCC_Numero_Serie_MS") == m.Int("MCC_Numero_Serie_MS")).OrderByDescending(a => a.Date("RGA_DateTime")).Select(a =>
    {
        var o = a.DeepClone().AsObject();
        var code = s.Db["alarmCodes"]?[a.Int("RGA_Allarmi1").ToString() ?? ""];
        o["RGA_Url_Tooltip"] = code.Str(lang) ?? "Alarm " + a.Int("RGA_Allarmi1");
        o["RGA_Url_Segnalazione"] = code.Str("icon") ?? "red.png";
        return (JsonNode)o;
    }).ToArray()));
}));

app.MapGet("/api/machineRegParameters/count", (HttpContext c) => BySerial(c, m => J(s.Data(m)?["regParams"].Int("count") ?? 0)));
app.MapGet("/api/machineRegParameters/{part:int}", (HttpContext c, int part) => BySerial(c, m => part is 1 or 2 && s.RegParameters(m, part) is { } p ? J(p) : Results.NotFound()));
app.MapPost("/api/machineRegParameters", async (HttpContext c) =>
{
    var m = s.Machine(Me(c), Q(c, "serialNumberMs"));
    var b = (await Body(c)) as JsonObject;
    if (m == null || s.Data(m) is not { } data) return Results.NotFound();
    if (b == null || b.Any(kv => s.Register(kv.Key) == null || kv.Value is not JsonValue v || !v.TryGetValue<int>(out _))) return Results.BadRequest();
    var p = (data["regParams"] ??= new JsonObject { ["count"] = 0, ["values"] = new JsonObject() }).AsObject();
    foreach (var (k, v) in b) p["values"]![s.Register(k)!.Value.ToString()] = v?.DeepClone();
    p["count"] = (p.Int("count") ?? 0) + 1;
    p["date"] = Store.D(DateTime.Now);
    Console.WriteLine($"PARAMS serial={m.Int("MCC_Numero_Serie_MS")} {b.ToJsonString()}");
    return J(true);
});

app.MapPut("/api/returns", (HttpContext c) => BySerial(c, m =>
{
    // command 1 is telemetry: boolOk 0 starts the machine sending it, 1 stops it.
    int serial = m.Int("MCC_Numero_Serie_MS")!.Value;
    if (Q(c, "command") == "1") { if (Q(c, "boolOk") == "0") s.TelemetryRunning.Add(serial); else s.TelemetryRunning.Remove(serial); }
    Console.WriteLine($"RETURNS serial={serial} command={Q(c, "command")} boolOk={Q(c, "boolOk")}");
    return J(true);
}));
app.MapGet("/api/telemetry", (HttpContext c) => BySerial(c, m => s.Telemetry(m) is { } t ? J(t) : Results.NotFound()));

app.MapGet("/api/batteryRecharges", (HttpContext c) => Q(c, "serialNumberMs") == "" ? J(s.Recharges(s.Machines(Me(c)))) : BySerial(c, m => J(s.Recharges(new[] { m }))));
app.MapDelete("/api/batteryRecharges", (HttpContext c) => BySerial(c, m =>
{
    foreach (var r in s.Rows("batteryRecharges").Where(r => r.Int("NumeroSerieMS") == m.Int("MCC_Numero_Serie_MS")).ToList()) s.T("batteryRecharges").Remove(r);
    return J(true);
}));

IEnumerable<JsonObject> Maint(JsonObject m) => s.Rows("RIM_Registrazione_Intervento_Manutenzione").Where(r => r.Int("RIM_MCC_Id") == m.Int("MCC_Id"));
app.MapGet("/api/machines/nextMainteinance", (HttpContext c) => BySerial(c, m => J(s.Data(m)?["nextMainteinance"]?.DeepClone())));
// Energy drawn from the charger: ampere-hours (sent as hundredths) times the battery voltage, in kWh.
app.MapGet("/api/machines/totalKw", (HttpContext c) => BySerial(c, m => J(Math.Round(s.Rows("batteryRecharges").Where(r => r.Int("NumeroSerieMS") == m.Int("MCC_Numero_Serie_MS"))
    .Sum(r => double.Parse(r.Str("ampereOra")!, CultureInfo.InvariantCulture) / 100) * (s.Data(m).Int("batteryVoltage") ?? 24) / 1000, 3))));
JsonObject PerCard(JsonObject m, string key) => new(s.Interventions(m).Where(i => i.Dbl(key) > 0).GroupBy(i => i.Int("cardReader")!.Value).Select(g => KeyValuePair.Create(g.Key.ToString(), (JsonNode?)g.Sum(i => i.Dbl(key)))));
app.MapGet("/api/machines/userSurface", (HttpContext c) => BySerial(c, m => J(PerCard(m, "areaMq"))));
app.MapGet("/api/machines/userSurfaceDisinfection", (HttpContext c) => BySerial(c, m => J(PerCard(m, "disinfectedMq"))));
app.MapGet("/api/interventions/last", (HttpContext c) => BySerial(c, m => s.Interventions(m).OrderByDescending(i => i.Date("dateStart")).FirstOrDefault() is { } i
    ? J(new JsonObject { ["areaMq"] = i.Dbl("areaMq"), ["interval"] = TimeSpan.FromMinutes(i.Int("minutes") ?? 0).ToString("c"), ["dateStart"] = i.Str("dateStart"), ["cardReader"] = i.Int("cardReader") })
    : J(null)));
app.MapGet("/api/interventions/userInt", (HttpContext c) => BySerial(c, m =>
{
    var all = s.Interventions(m).ToList();
    return J(new JsonArray(all.GroupBy(i => i.Int("cardReader")).Select(g => (JsonNode)new JsonObject
        { ["cardReader"] = g.Key, ["percentage"] = Math.Round(100.0 * g.Count() / all.Count, 1), ["nInt"] = g.Count() }).ToArray()));
}));
// A machine that never sent its counters reads zero.
app.MapGet("/api/machines/counters", (HttpContext c) => BySerial(c, m => J(s.Data(m)?["counters"]?.DeepClone() ?? new JsonObject(new[] { "Id", "MCC_Id", "Code0", "Code1", "Code2", "Code3", "Code4", "Code5", "Code6", "Code7",
    "KD_Inattivo", "KD_DisPar", "KD_DisPav", "KD_DisParPav", "KD_LavDisPar", "KD_LavDisPav", "KD_LavDisParPav" }.Select(k => KeyValuePair.Create("TWT_" + k, (JsonNode?)(k == "MCC_Id" ? m.Int("MCC_Id") : 0)))))));
app.MapGet("/api/machines/countersMelritra", (HttpContext c) => BySerial(c, m => J(s.Data(m)?["countersMelritra"]?.DeepClone()
    ?? new JsonObject { ["ContatoreChiave"] = "0:00", ["ContatoreTrazione"] = "0:00", ["ContatoreSpazzole"] = "0:00", ["ContatoreAspirazione"] = "0:00" })));
#endregion

#region Zones and commands
app.MapGet("/api/machines/workzone", (HttpContext c) => BySerial(c, m => J(s.WorkZone(m)?.DeepClone())));
app.MapGet("/api/machines/workzoneList", (HttpContext c) => BySerial(c, m => J(s.Data(m)?["zones"]?.DeepClone() ?? new JsonArray())));
app.MapGet("/api/machines/infoZone/numeroSerieMs={n}", (HttpContext c, string n) => s.Machine(Me(c), n) is { } m ? J(new JsonObject
{
    ["isPlus"] = s.Model(m).Bool("MDL_Plus"),
    ["IsZoneProgrammingEnabled"] = s.Data(m).Bool("zoneProgramming"),
    ["ZoneProgrammingNumber"] = s.Data(m)?["zones"]?.AsArray().Count ?? 0,
    ["ZoneProgrammingNumberMax"] = 4
}) : Results.NotFound());
app.MapGet("/api/machines/lastSendCommand", (HttpContext c) => BySerial(c, m => J(s.Data(m)?["lastSendCommand"]?.DeepClone())));
app.MapGet("/api/machines/zoneCommandValue", (HttpContext c) => BySerial(c, m => J(s.Data(m).Int("zoneCommand") ?? 0)));
app.MapGet("/api/machines/stopCommandState", (HttpContext c) => BySerial(c, m => J(s.Data(m).Bool("stopState"))));
IResult Command(HttpContext c, string key, JsonNode value) => BySerial(c, m =>
{
    if (s.Data(m) is not { } data) return Results.NotFound();
    data[key] = value;
    data["lastSendCommand"] = Store.D(DateTime.Now);
    Console.WriteLine($"COMMAND serial={m.Int("MCC_Numero_Serie_MS")} {key}={value.ToJsonString()}");
    return J(true);
});
app.MapPost("/api/machines/setZoneCommand", (HttpContext c) => int.TryParse(Q(c, "value"), out var v) ? Command(c, "zoneCommand", v) : Results.BadRequest());
app.MapPost("/api/machines/setStopMachine", (HttpContext c) => bool.TryParse(Q(c, "state"), out var v) ? Command(c, "stopState", v) : Results.BadRequest());

bool MineMcc(HttpContext c, int? mccId) => s.Machines(Me(c)).Any(m => m.Int("MCC_Id") == mccId);
app.MapGet("/api/weeklyScheduledCommand", (HttpContext c) => BySerial(c, m => J(Store.Arr(s.Rows("WSC_WeeklyScheduledCommands").Where(w => w.Int("WSC_MCC_Id") == m.Int("MCC_Id"))
    .OrderBy(w => w.Int("WSC_Day")).ThenBy(w => w.Int("WSC_Index"))))));
// "/new" adds a row; the plain path saves a row, adding it when its id is unknown (the app's empty-week placeholder has id 0).
async Task<IResult> SaveWsc(HttpContext c, bool isNew)
{
    var b = (await Body(c)) as JsonObject;
    if (b == null || !MineMcc(c, b.Int("WSC_MCC_Id"))) return Results.BadRequest();
    var old = isNew ? null : s.Rows("WSC_WeeklyScheduledCommands").FirstOrDefault(w => w.Int("WSC_Id") == b.Int("WSC_Id"));
    if (old != null) s.T("WSC_WeeklyScheduledCommands").Remove(old);
    else b["WSC_Id"] = s.NextId("WSC_WeeklyScheduledCommands", "WSC_Id");
    s.T("WSC_WeeklyScheduledCommands").Add(b);
    return J(true);
}
app.MapPost("/api/weeklyScheduledCommand/new", async (HttpContext c) => { return await SaveWsc(c, true); });
app.MapPost("/api/weeklyScheduledCommand", async (HttpContext c) => { return await SaveWsc(c, false); });
app.MapDelete("/api/weeklyScheduledCommand", (HttpContext c) =>
{
    var w = s.Rows("WSC_WeeklyScheduledCommands").FirstOrDefault(x => x.Int("WSC_Id").ToString() == Q(c, "wscId") && MineMcc(c, x.Int("WSC_MCC_Id")));
    if (w == null) return Results.NotFound();
    s.T("WSC_WeeklyScheduledCommands").Remove(w);
    return J(true);
});
#endregion

#region Maintenance
app.MapGet("/api/mainteinance/list", (HttpContext c) =>
    long.TryParse(Q(c, "serialNumberZennelix"), out var zs) && s.Machines(Me(c)).FirstOrDefault(m => m.Long("MCC_Numero_Serie_ZENNELIX") == zs) is { } m
        ? J(Store.Arr(Maint(m).OrderByDescending(r => r.Date("RIM_DateTime")))) : Results.NotFound());
app.MapPost("/api/mainteinance/new", async (HttpContext c) =>
{
    var b = (await Body(c)) as JsonObject;
    if (b == null || !MineMcc(c, b.Int("RIM_MCC_Id"))) return Results.BadRequest();
    b["RIM_Id"] = s.NextId("RIM_Registrazione_Intervento_Manutenzione", "RIM_Id");
    b["RIM_AUS_Id"] ??= Me(c).Int("AUS_Id");
    b["RIM_Nome_Tecnico"] ??= $"{Me(c).Str("AUS_Name")} {Me(c).Str("AUS_Surname")}";
    s.T("RIM_Registrazione_Intervento_Manutenzione").Add(b);
    return J(b["RIM_Id"]!.DeepClone());
});
JsonObject? Rim(HttpContext c, int? id) => s.Rows("RIM_Registrazione_Intervento_Manutenzione").FirstOrDefault(r => r.Int("RIM_Id") == id && MineMcc(c, r.Int("RIM_MCC_Id")));
app.MapPost("/api/mainteinanceAttachment/new", async (HttpContext c) =>
{
    var b = (await Body(c)) as JsonObject;
    if (b == null || Rim(c, b.Int("RIA_RIM_Id")) == null || !Convert.TryFromBase64String(b.Str("RIA_Attached") ?? "", new byte[(b.Str("RIA_Attached")?.Length ?? 0)], out _)) return Results.BadRequest();
    b["RIA_Id"] = s.NextId("RIA_RIMAttached", "RIA_Id");
    s.T("RIA_RIMAttached").Add(b);
    return J(b["RIA_Id"]!.DeepClone());
});
app.MapGet("/api/mainteinanceAttachment/list/photo", (HttpContext c) => int.TryParse(Q(c, "idMan"), out var id) && Rim(c, id) != null
    ? J(Store.Arr(s.Rows("RIA_RIMAttached").Where(a => a.Int("RIA_RIM_Id") == id).OrderBy(a => a.Int("RIA_Order")))) : Results.NotFound());
#endregion

#region Beacons and site maps
JsonObject BeaconMap(JsonObject bea, List<JsonObject> ms) => new()
{
    ["Bea"] = s.BeaconNode(bea), ["Description"] = s.Describe(bea, ms), ["MccCount"] = ms.Count,
    ["Marker"] = new JsonObject { ["MarkerType"] = s.MarkerType(ms), ["MarkerFileName"] = $"mapMarker{s.MarkerType(ms)}.png", ["MarkerHeight"] = 32, ["MarkerWidth"] = 32 }
};
async Task<List<JsonObject>> MachinesOfBody(HttpContext c)
{
    var ids = ((await Body(c)) as JsonArray)?.Select(x => x?.GetValue<int>()).ToList() ?? new();
    return s.Machines(Me(c)).Where(m => ids.Contains(m.Int("MCC_Id"))).ToList();
}
JsonObject? Map(int? cmaId) => s.Rows("CMA_CantiereMappe").FirstOrDefault(x => x.Int("CMA_Id") == cmaId);
List<JsonObject> BeaconsOn(int? cmaId) => s.Rows("BEA_Beacon").Where(b => b.Int("BEA_CMA_Id") == cmaId).ToList();
(int w, int h) Size(HttpContext c) => (int.TryParse(Q(c, "width"), out var w) && w is > 0 and <= 2000 ? w : 400, int.TryParse(Q(c, "height"), out var h) && h is > 0 and <= 2000 ? h : 400);

app.MapPost("/api/beacon/beaconmaps", async (HttpContext c) => { return J(new JsonArray(s.LastBeacons(await MachinesOfBody(c)).Select(x => (JsonNode)BeaconMap(x.bea, x.machines)).ToArray())); });
app.MapGet("/api/workspaceMaps/bitmap/workspaceId={id:int}", (HttpContext c, int id) =>
{
    if (!s.Sites(Me(c)).Any(x => x.Int("CAN_ID") == id)) return Results.NotFound();
    return J(new JsonArray(s.Rows("CMA_CantiereMappe").Where(x => x.Int("CMA_CAN_Id") == id).OrderBy(x => x.Int("CMA_Index")).Select(x =>
    {
        var o = x.DeepClone().AsObject();
        var img = s.Rows("CMI_CantiereMappeImmagini").First(i => i.Int("CMI_Id") == x.Int("CMA_CMI_Id"));
        o["Zoom"] = true;
        o["CMA_CAN"] = null;
        o["CMA_CMI"] = new JsonObject { ["CMI_Id"] = img.Int("CMI_Id"), ["CMI_ImageBase64"] = img.Str("CMI_ImageBase64"), ["CMA_CantiereMappe"] = new JsonArray() };
        o["BEA_Beacon"] = new JsonArray(BeaconsOn(x.Int("CMA_Id")).Select(b => (JsonNode)s.BeaconNode(b)).ToArray());
        return (JsonNode)o;
    }).ToArray()));
});
// The beacons the machine passed during its last intervention, one picture per map, in the order visited.
app.MapPost("/api/Beacon/interventionjourney", (HttpContext c) =>
{
    var m = s.Machines(Me(c)).FirstOrDefault(x => x.Int("MCC_Id").ToString() == Q(c, "mccId"));
    if (m == null) return Results.NotFound();
    var (w, h) = Size(c);
    var steps = s.Data(m)?["journey"]?.AsArray().Select(j => (bea: s.Beacon(j.Int("BEA_Id"))!, time: j.Date("time")!.Value)).ToList() ?? new();
    var maps = new JsonArray();
    foreach (var g in steps.GroupBy(x => x.bea.Int("BEA_CMA_Id")))
        maps.Add(new JsonObject
        {
            ["png"] = Store.Draw(w, h, BeaconsOn(g.Key), g.Select(x => x.bea).ToList()),
            ["description"] = Map(g.Key).Str("CMA_Description") + ": " + string.Join(" > ", g.Select(x => $"{x.bea.Str("BEA_Description")} {x.time:HH:mm}")),
            ["height"] = h, ["width"] = w
        });
    return J(maps);
});
#endregion

// Printed once bound, with the real port (ZENNELIX_SERVER_PORT=0 picks a free one).
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("Listening on " + string.Join(" ", app.Urls)));
app.Run();
