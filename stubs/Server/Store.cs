// Stand-in for the company's server (data side): the seed data, the signed-in users and what the
// app has sent, kept in memory, with the visibility and calculation rules the endpoints share.
using System.Globalization;
using System.IO.Compression;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Server;

public class Store
{
    public readonly JsonObject Db;
    readonly Dictionary<string, int> tokens = new();
    public readonly HashSet<int> TelemetryRunning = new();

    public Store(JsonObject db)
    {
        Db = db;
        // Labels are kept in the seed as key -> one text per locale; the table the app reads has one row each.
        var rows = new JsonArray();
        var locales = T("labelLocales").Select(x => x!.GetValue<string>()).ToArray();
        foreach (var (key, texts) in db["labels"]!.AsObject())
            for (int i = 0; i < locales.Length; i++)
                rows.Add(new JsonObject { ["pk"] = rows.Count + 1, ["ResourceId"] = key, ["Value"] = texts![i]!.GetValue<string>(), ["LocaleId"] = locales[i], ["Updated"] = db["labelsUpdated"]!.GetValue<string>() });
        db["LOC_Localizations"] = rows;
    }

    public JsonArray T(string name) => (JsonArray)(Db[name] ??= new JsonArray());
    public IEnumerable<JsonObject> Rows(string name) => T(name).Select(x => x!.AsObject());
    public static JsonArray Arr(IEnumerable<JsonNode?> items) => new(items.Select(x => x?.DeepClone()).ToArray());
    public int NextId(string table, string key) => Rows(table).Select(r => r.Int(key) ?? 0).DefaultIfEmpty(0).Max() + 1;
    public static string D(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

    #region Users and visibility
    public JsonObject? User(int? id) => Rows("AUS_Users").FirstOrDefault(u => u.Int("AUS_Id") == id);

    public string? Login(string? username, string? password)
    {
        var u = Rows("AUS_Users").FirstOrDefault(x => string.Equals(x.Str("AUS_Username"), username, StringComparison.OrdinalIgnoreCase) && x.Str("password") == password);
        if (u == null) return null;
        var token = Guid.NewGuid().ToString("N");
        tokens[token] = u.Int("AUS_Id")!.Value;
        return token;
    }

    public JsonObject? UserOfToken(string authorization) =>
        authorization.StartsWith("Bearer ") && tokens.TryGetValue(authorization[7..].Trim(), out var id) ? User(id) : null;

    /// <summary>The user as the app receives it: no password, no seed-only fields.</summary>
    public static JsonObject Pub(JsonObject u)
    {
        var c = u.DeepClone().AsObject();
        c.Remove("password");
        c.Remove("claimsDenied");
        return c;
    }

    public static bool IsAdmin(JsonObject u) => u.Str("AUS_Role") is "Admin" or "SuperAdmin";
    IEnumerable<JsonObject> Rel => Rows("URE_UserRelations");
    int[] Upper(int id, params int[] types) => Rel.Where(r => r.Int("URE_AUS_Id2") == id && (types.Length == 0 || types.Contains(r.Int("URE_Type") ?? -1))).Select(r => r.Int("URE_AUS_Id1")!.Value).ToArray();

    /// <summary>Dealers whose machines the user works on: a dealer itself, or the dealers a technician or service centre is linked to.</summary>
    int[] Dealers(JsonObject me) => me.Str("AUS_Role") switch
    {
        "Dealer" or "DealerAdmin" or "SuperDealer" => new[] { me.Int("AUS_Id")!.Value },
        "Technical" or "ServiceCenter" => Upper(me.Int("AUS_Id")!.Value),
        _ => Array.Empty<int>()
    };

    public IEnumerable<JsonObject> Machines(JsonObject me)
    {
        var all = Rows("MCC_RGL_Machines");
        int id = me.Int("AUS_Id")!.Value;
        if (IsAdmin(me) || me.Bool("AUS_Monitor")) return all;
        var dealers = Dealers(me);
        if (dealers.Length > 0) return all.Where(m => dealers.Contains(m.Int("MCC_AUS_DLR_Id") ?? 0));
        if (me.Str("AUS_Role") == "SiteResponsible")
        {
            var customers = Upper(id, 5);
            var sites = Rows("CAN_Cantiere").Where(c => c.Int("CAN_AUS_USR_Id") == id).Select(c => c.Int("CAN_ID")).ToList();
            return all.Where(m => customers.Contains(m.Int("MCC_AUS_USR_Id") ?? 0) && sites.Contains(m.Int("MCC_CAN_Id")));
        }
        return all.Where(m => m.Int("MCC_AUS_USR_Id") == id);
    }

    public JsonObject? Machine(JsonObject me, string? serialMs) =>
        int.TryParse(serialMs, out var n) ? Machines(me).FirstOrDefault(m => m.Int("MCC_Numero_Serie_MS") == n) : null;

    public IEnumerable<JsonObject> Sites(JsonObject me)
    {
        var ids = Machines(me).Select(m => m.Int("MCC_CAN_Id")).ToHashSet();
        return Rows("CAN_Cantiere").Where(c => IsAdmin(me) || ids.Contains(c.Int("CAN_ID")) || c.Int("CAN_AUS_USR_Id") == me.Int("AUS_Id"));
    }

    public JsonObject Site(JsonObject c)
    {
        var o = c.DeepClone().AsObject();
        o["AUS_USR_Users"] = null;
        o["WFC_WiFiCantiere"] = Arr(Rows("WFC_WiFiCantiere").Where(w => w.Int("WFC_CAN_Id") == c.Int("CAN_ID")));
        return o;
    }

    public IEnumerable<JsonObject> Customers(JsonObject me)
    {
        var dealers = Dealers(me);
        return Rows("AUS_Users").Where(u => u.Str("AUS_Role") == "Customer" &&
            (IsAdmin(me) || Rel.Any(r => r.Int("URE_Type") == 0 && r.Int("URE_AUS_Id2") == u.Int("AUS_Id") && dealers.Contains(r.Int("URE_AUS_Id1") ?? 0))));
    }

    public JsonObject? Dealer(JsonObject me)
    {
        int id = me.Int("AUS_Id")!.Value;
        return me.Str("AUS_Role") switch
        {
            "Technical" or "ServiceCenter" => User(Upper(id).FirstOrDefault()),
            "Customer" => User(Upper(id, 0).FirstOrDefault()),
            "SiteResponsible" => User(Upper(Upper(id, 5).FirstOrDefault(), 0).FirstOrDefault()),
            _ => null
        };
    }

    public IEnumerable<JsonObject> Relations(JsonObject me)
    {
        int id = me.Int("AUS_Id")!.Value;
        var ids = Rel.Where(r => r.Int("URE_AUS_Id1") == id || r.Int("URE_AUS_Id2") == id).SelectMany(r => new[] { r.Int("URE_AUS_Id1"), r.Int("URE_AUS_Id2") }).Append(id).ToHashSet();
        return Rel.Where(r => IsAdmin(me) || ids.Contains(r.Int("URE_AUS_Id1")) || ids.Contains(r.Int("URE_AUS_Id2")));
    }

    public JsonArray Claims(JsonObject me)
    {
        var denied = me["claimsDenied"]?.AsArray().Select(x => x!.GetValue<string>()).ToHashSet() ?? new();
        return new JsonArray(T("claimTypes").Select(t => (JsonNode)new JsonObject { ["type"] = t!.GetValue<string>(), ["value"] = denied.Contains(t!.GetValue<string>()) ? "false" : "true" }).ToArray());
    }
    #endregion

    #region Machines
    public JsonObject? Data(JsonObject m) => Db["machineData"]?[m.Int("MCC_Numero_Serie_MS")?.ToString() ?? ""]?.AsObject();
    public JsonObject? Model(JsonObject m) => Rows("MDL_Modelli").FirstOrDefault(x => x.Int("MDL_Id") == m.Int("MCC_MDL_Id_Macchina"));

    public JsonObject? Location(int? serial) => Rows("RGL_Locations").Where(l => l.Int("RGL_MCC_Numero_Serie_MS") == serial).OrderByDescending(l => l.Date("RGL_DateTime")).FirstOrDefault();

    public IEnumerable<JsonObject> Interventions(JsonObject m) => Rows("interventions").Where(i => i.Int("serial") == m.Int("MCC_Numero_Serie_MS"));

    /// <summary>A machine row as the list sends it: its last location, total surface and site.</summary>
    public JsonObject MachineView(JsonObject m)
    {
        var o = m.DeepClone().AsObject();
        var l = Location(m.Int("MCC_Numero_Serie_MS"));
        o["RGL_DateTime"] = l == null ? null : l.Date("RGL_DateTime")!.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        o["RGL_MCC_Numero_Serie_MS"] = m.Int("MCC_Numero_Serie_MS") ?? 0;
        o["RGL_Latitudine"] = l?["RGL_Latitudine"]?.DeepClone();
        o["RGL_Longitudine"] = l?["RGL_Longitudine"]?.DeepClone();
        o["superficieTotale"] = Interventions(m).Sum(i => i.Dbl("areaMq")).ToString("0.##", CultureInfo.InvariantCulture);
        var site = Rows("CAN_Cantiere").FirstOrDefault(c => c.Int("CAN_ID") == m.Int("MCC_CAN_Id"));
        o["CAN_Cantiere"] = site == null ? null : Site(site);
        o["AUS_USR_Users"] = null;
        o["AUS_DLR_Users"] = null;
        return o;
    }

    public JsonObject Recharges(IEnumerable<JsonObject> machines)
    {
        var serials = machines.Select(m => m.Int("MCC_Numero_Serie_MS")).ToHashSet();
        var rows = Rows("batteryRecharges").Where(r => serials.Contains(r.Int("NumeroSerieMS"))).ToList();
        return new JsonObject
        {
            ["ricaricheTotali"] = rows.Count,
            ["ricaricheComplete"] = rows.Count(r => r.Str("esito") == "Carica completa"),
            ["batteriaGrid"] = Arr(rows)
        };
    }

    /// <summary>Telemetry values decoded from the machine's last frame with the TLD/TLF rows of its board, as the app decodes the board's frame.</summary>
    public JsonObject? Telemetry(JsonObject m)
    {
        var t = Data(m)?["telemetry"];
        if (t == null) return null;
        int serial = m.Int("MCC_Numero_Serie_MS")!.Value;
        bool running = TelemetryRunning.Contains(serial);
        // A machine that is switched on answers the start request: its frame is as fresh as now.
        if (running && m.Int("Stato") >= 0) t["date"] = D(DateTime.UtcNow) + "Z";
        var o = new JsonObject { ["dateTelemetria"] = t.Str("date"), ["dateNow"] = D(DateTime.UtcNow) + "Z", ["listaSemafori"] = new JsonObject(), ["listaRegistrazione"] = new JsonArray() };
        if (!running) return o;
        var frame = Convert.FromHexString(t.Str("frame")!);
        var mcm = Model(m)?.Int("MDL_MCM_Id");
        var board = Rows("MCB_MacroModelBoard").FirstOrDefault(b => b.Int("MCB_MCM_Id") == mcm && (m.Str("MCC_MCB_Board") == null || b.Str("MCB_Board") == m.Str("MCC_MCB_Board")));
        foreach (var d in Rows("TLD_TelemetriaData").Where(d => d.Int("TLD_TLC_Id") == board?.Int("MCB_TLC_Id")).OrderBy(d => d.Int("TLD_Position")))
        {
            int at = d.Int("TLD_Byte_To_Read")!.Value;
            double v = d.Str("TLD_Read_Mode") == "W" ? Math.Abs((short)(frame[at] << 8 | frame[at + 1])) : (sbyte)frame[at];
            if (d["TLD_Field_Multiplier"] != null) v *= d.Dbl("TLD_Field_Multiplier");
            o["listaRegistrazione"]!.AsArray().Add(new JsonObject { ["parametroTelemetria"] = d.Str("TLD_App_Key"), ["valore"] = Math.Round(v, 3), ["uom"] = d.Str("TLD_Unit_Of_Measure") });
        }
        // F1..F7 test the status bytes 19, 21, 23, 25, 29, 31 and 30 of the frame.
        int[] at7 = { 19, 21, 23, 25, 29, 31, 30 };
        foreach (var f in Rows("TLF_TelemetriaFlag").Where(f => f.Int("TLF_Tfc_Id") == board?.Int("MCB_TFC_Id")))
            if (f.Str("TLF_Flag") is { Length: 2 } flag && flag[0] == 'F' && flag[1] is >= '1' and <= '7')
                o["listaSemafori"]![f.Str("TLF_App_Key")!] = (frame[at7[flag[1] - '1']] & Convert.ToByte(f.Str("TLF_Byte_To_Check"), 16)) != 0;
        return o;
    }

    /// <summary>Register snapshot 1 (registers 1-500) or 2 (501-700) of the parameters the machine uploaded.</summary>
    public JsonObject? RegParameters(JsonObject m, int part)
    {
        var p = Data(m)?["regParams"];
        if (p == null) return null;
        var values = p["values"]!.AsObject();
        string pre = part == 1 ? "RGP_" : "RGP2_";
        var o = new JsonObject
        {
            [pre + "Id"] = p.Int("count"),
            [pre + "DateTime"] = part == 1 ? p.Date("date")!.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : p.Str("date"),
            [pre + "MCC_Numero_Serie_MS"] = m.Int("MCC_Numero_Serie_MS")
        };
        for (int r = part == 1 ? 1 : 501; r <= (part == 1 ? 500 : 700); r++)
            o[pre + "IDREG_" + r] = values[r.ToString()]?.DeepClone() ?? (r <= 120 ? 0 : null);
        return o;
    }

    /// <summary>A posted parameter name is a PMC_Parametro of the seed, or any name ending in the register number.</summary>
    public int? Register(string name)
    {
        var pmc = Rows("PMC_ParametriMacchina").FirstOrDefault(p => p.Str("PMC_Parametro") == name);
        if (pmc != null) return pmc.Int("PMC_Index");
        var match = Regex.Match(name, @"(\d+)$");
        return match.Success && int.Parse(match.Value) is >= 1 and <= 700 and var r ? r : null;
    }

    public JsonObject? WorkZone(JsonObject m)
    {
        var l = Location(m.Int("MCC_Numero_Serie_MS"));
        if (l == null) return null;
        double lat = l.Dbl("RGL_Latitudine"), lng = l.Dbl("RGL_Longitudine");
        return Data(m)?["zones"]?.AsArray().Select(z => z!.AsObject()).FirstOrDefault(z =>
        {
            var b = z["bounds"]!;
            if (z.Str("type") == "rectangle") return b.Dbl("north") >= lat && b.Dbl("south") <= lat && b.Dbl("east") >= lng && b.Dbl("west") <= lng;
            var p = z["paths"]!.AsArray().Select(x => (lat: x.Dbl("lat"), lng: x.Dbl("lng"))).ToList();
            bool inside = false;
            for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
                if ((p[i].lat < lat && p[j].lat >= lat || p[j].lat < lat && p[i].lat >= lat) && p[i].lng + (lat - p[i].lat) / (p[j].lat - p[i].lat) * (p[j].lng - p[i].lng) < lng)
                    inside = !inside;
            return inside;
        });
    }
    #endregion

    #region Beacons and maps
    public JsonObject? Beacon(int? id) => Rows("BEA_Beacon").FirstOrDefault(b => b.Int("BEA_Id") == id);

    /// <summary>Beacons where the given machines were last seen, with how many of them are there.</summary>
    public IEnumerable<(JsonObject bea, List<JsonObject> machines)> LastBeacons(IEnumerable<JsonObject> machines) =>
        machines.Where(m => Data(m)?.Int("lastBeacon") != null).GroupBy(m => Data(m)!.Int("lastBeacon"))
            .Where(g => Beacon(g.Key) != null).Select(g => (Beacon(g.Key)!, g.ToList()));

    public string Describe(JsonObject bea, List<JsonObject> machines) =>
        bea.Str("BEA_Description") + ": " + string.Join(", ", machines.Select(m => string.IsNullOrEmpty(m.Str("MCC_Numero_Serie_ZENNELIX_Alias")) ? m.Str("MCC_Numero_Serie_ZENNELIX") : m.Str("MCC_Numero_Serie_ZENNELIX_Alias")));

    public JsonObject BeaconNode(JsonObject bea)
    {
        var o = bea.DeepClone().AsObject();
        o["BEA_CMA"] = null;
        return o;
    }

    /// <summary>Marker kind of a beacon: washer-dryers, sweepers, or both kinds together.</summary>
    public int MarkerType(List<JsonObject> machines)
    {
        var kinds = machines.Select(m => Model(m)?.Int("MDL_Brusher") ?? 0).Distinct().ToList();
        return kinds.Count == 1 && kinds[0] < 2 ? kinds[0] : 2;
    }

    /// <summary>A site map drawn at the asked size: the map's beacons as grey squares and the given points as red dots, joined in order.</summary>
    public static string Draw(int w, int h, List<JsonObject> beacons, List<JsonObject> points)
    {
        (double x, double y) P(JsonObject b) => (b.Dbl("BEA_Perc_X") * w / 100, b.Dbl("BEA_Perc_Y") * h / 100);
        var marks = points.Select(P).ToList();
        var squares = beacons.Select(P).ToList();
        return Png(w, h, (x, y) =>
        {
            if (marks.Any(p => (x - p.x) * (x - p.x) + (y - p.y) * (y - p.y) <= 25)) return (228, 0, 0);
            if (squares.Any(p => Math.Abs(x - p.x) <= 4 && Math.Abs(y - p.y) <= 4)) return (120, 120, 120);
            for (int i = 1; i < marks.Count; i++)
            {
                var (a, b) = (marks[i - 1], marks[i]);
                double dx = b.x - a.x, dy = b.y - a.y, len = dx * dx + dy * dy;
                double t = len == 0 ? 0 : Math.Clamp(((x - a.x) * dx + (y - a.y) * dy) / len, 0, 1);
                double ex = a.x + t * dx - x, ey = a.y + t * dy - y;
                if (ex * ex + ey * ey <= 2.25) return (29, 143, 206);
            }
            if (x < 2 || y < 2 || x >= w - 2 || y >= h - 2) return (60, 60, 60);
            return (235, 235, 235);
        });
    }

    /// <summary>Base64 of an RGB PNG (8 bits, no interlace, filter 0 on every row).</summary>
    public static string Png(int w, int h, Func<int, int, (byte r, byte g, byte b)> pixel)
    {
        var idat = new MemoryStream();
        using (var z = new ZLibStream(idat, CompressionLevel.Fastest, true))
            for (int y = 0; y < h; y++)
            {
                z.WriteByte(0);
                for (int x = 0; x < w; x++) { var (r, g, b) = pixel(x, y); z.Write(new[] { r, g, b }); }
            }
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        void Chunk(string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var x in body) { crc ^= x; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1)); }
            png.Write(BE((uint)data.Length)); png.Write(body); png.Write(BE(~crc));
        }
        static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        Chunk("IHDR", BE((uint)w).Concat(BE((uint)h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        Chunk("IDAT", idat.ToArray());
        Chunk("IEND", Array.Empty<byte>());
        return Convert.ToBase64String(png.ToArray());
    }
    #endregion
}

public static class JsonRead
{
    public static int? Int(this JsonNode? o, string k) => o?[k] is JsonValue v
        ? v.TryGetValue<int>(out var i) ? i : v.TryGetValue<long>(out var l) ? (int)l : v.TryGetValue<double>(out var d) ? (int)d : v.TryGetValue<string>(out var s) && int.TryParse(s, out i) ? i : null
        : null;
    public static long? Long(this JsonNode? o, string k) => o?[k] is JsonValue v && (v.TryGetValue<long>(out var l) || v.TryGetValue<string>(out var s) && long.TryParse(s, out l)) ? l : null;
    public static double Dbl(this JsonNode? o, string k) => o?[k] is JsonValue v && v.TryGetValue<double>(out var d) ? d : 0;
    public static bool Bool(this JsonNode? o, string k) => o?[k] is JsonValue v && v.TryGetValue<bool>(out var b) && b;
    public static string? Str(this JsonNode? o, string k) => o?[k] is JsonValue v && v.TryGetValue<string>(out var s) ? s : o?[k]?.ToJsonString();
    public static DateTime? Date(this JsonNode? o, string k) => ParseDate(o.Str(k));
    public static DateTime? ParseDate(string? s) =>
        DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : null;
}
