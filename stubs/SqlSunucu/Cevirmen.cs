// Stand-in for SQL Server: translates the T-SQL that the program sends into DuckDB SQL.
// Only the dialect that the program's statements use is covered.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlSunucu;

internal enum TokTuru { Ad, Metin, Sayi, Param, Isaret, Ham }

/// <summary>Bir sözcük birimi. Ad: noktalı ad zinciri (Parcalar), Ham: çevrilmiş hazır metin.</summary>
internal sealed class Tok
{
    public TokTuru Tur;
    public string Deger;                 // Metin: çözülmüş içerik; Isaret/Sayi/Param/Ham: metni
    public List<(string Ad, bool Tirnakli)> Parcalar;
    public bool Metinsel;                // dizge değerli ifade (+ birleştirme için)

    public bool Kelime(string k) => Tur == TokTuru.Ad && Parcalar.Count == 1 && !Parcalar[0].Tirnakli && Parcalar[0].Ad.Equals(k, StringComparison.OrdinalIgnoreCase);
    public bool Is(string s) => Tur == TokTuru.Isaret && Deger == s;
    public string TekAd => Parcalar[^1].Ad;

    public override string ToString() => Tur switch
    {
        TokTuru.Metin => "'" + Deger.Replace("'", "''") + "'",
        TokTuru.Ad => string.Join(".", Parcalar.Select(p => p.Tirnakli ? "\"" + p.Ad.Replace("\"", "\"\"") + "\"" : p.Ad)),
        _ => Deger
    };

    public static Tok Hazir(string metin, bool metinsel = false) => new Tok { Tur = TokTuru.Ham, Deger = metin, Metinsel = metinsel };
}

/// <summary>Çevirinin sunucudan istediği bilgiler: katalog ve parametre değerleri.</summary>
internal interface ICeviriBaglami
{
    string Veritabani { get; }
    /// <summary>Nesne (tablo ya da fonksiyon) bu veritabanında varsa kimliği.</summary>
    long? NesneKimligi(string ad);
    /// <summary>Kolon varsa bayt uzunluğu.</summary>
    int? KolonUzunlugu(string tablo, string kolon);
    /// <summary>Bu addaki kolon bu veritabanında metin mi.</summary>
    bool MetinKolonu(string ad);
    /// <summary>@parametrenin DuckDB değişmezi; yoksa null.</summary>
    string Parametre(string ad);
}

internal static class Cevirmen
{
    public static List<Tok> Ayir(string sql)
    {
        var t = new List<Tok>();
        int i = 0;
        while (i < sql.Length)
        {
            char c = sql[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-') { while (i < sql.Length && sql[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*') { int s = sql.IndexOf("*/", i + 2); i = s < 0 ? sql.Length : s + 2; continue; }
            if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\''))
            {
                if (c != '\'') i++;
                var sb = new StringBuilder();
                i++;
                while (i < sql.Length)
                {
                    if (sql[i] == '\'') { if (i + 1 < sql.Length && sql[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                    sb.Append(sql[i++]);
                }
                t.Add(new Tok { Tur = TokTuru.Metin, Deger = sb.ToString(), Metinsel = true });
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
            {
                int s = i;
                while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                if (i < sql.Length && (sql[i] == 'e' || sql[i] == 'E')) { i++; if (i < sql.Length && (sql[i] == '+' || sql[i] == '-')) i++; while (i < sql.Length && char.IsDigit(sql[i])) i++; }
                t.Add(new Tok { Tur = TokTuru.Sayi, Deger = sql[s..i] });
                continue;
            }
            if (c == '@')
            {
                int s = i++;
                while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@')) i++;
                t.Add(new Tok { Tur = TokTuru.Param, Deger = sql[s..i] });
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '[' || c == '"' || c == '#')
            {
                var parcalar = new List<(string, bool)>();
                while (true)
                {
                    if (i < sql.Length && (sql[i] == '[' || sql[i] == '"'))
                    {
                        char kapa = sql[i] == '[' ? ']' : '"';
                        var sb = new StringBuilder();
                        i++;
                        while (i < sql.Length)
                        {
                            if (sql[i] == kapa) { if (i + 1 < sql.Length && sql[i + 1] == kapa) { sb.Append(kapa); i += 2; continue; } i++; break; }
                            sb.Append(sql[i++]);
                        }
                        parcalar.Add((sb.ToString(), true));
                    }
                    else
                    {
                        int s = i;
                        while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '#' || sql[i] == '$')) i++;
                        parcalar.Add((sql[s..i], false));
                    }
                    // "a.b", "[a].dbo.[b]", "a..b" (varsayılan şema) birleşir.
                    int j = i;
                    if (j < sql.Length && sql[j] == '.' && j + 1 < sql.Length && (char.IsLetter(sql[j + 1]) || sql[j + 1] == '_' || sql[j + 1] == '[' || sql[j + 1] == '"'))
                    { i = j + 1; continue; }
                    if (j + 1 < sql.Length && sql[j] == '.' && sql[j + 1] == '.') { parcalar.Add(("dbo", false)); i = j + 2; continue; }
                    if (j < sql.Length && sql[j] == '.' && j + 1 < sql.Length && sql[j + 1] == '*') { parcalar.Add(("*", false)); i = j + 2; }
                    break;
                }
                t.Add(new Tok { Tur = TokTuru.Ad, Parcalar = parcalar });
                continue;
            }
            string iki = i + 1 < sql.Length ? sql.Substring(i, 2) : "";
            if (iki is "<>" or "<=" or ">=" or "!=" or "||" or "::" or "!<" or "!>") { t.Add(new Tok { Tur = TokTuru.Isaret, Deger = iki == "!=" ? "<>" : iki }); i += 2; continue; }
            t.Add(new Tok { Tur = TokTuru.Isaret, Deger = c.ToString() });
            i++;
        }
        return t;
    }

    /// <summary>Toplu metni en üst düzeydeki ';' işaretlerinden deyimlere böler.</summary>
    public static List<List<Tok>> Deyimler(List<Tok> t)
    {
        var sonuc = new List<List<Tok>>();
        var cari = new List<Tok>();
        int derinlik = 0;
        foreach (var k in t)
        {
            if (k.Is("(")) derinlik++;
            if (k.Is(")")) derinlik--;
            if (k.Is(";") && derinlik == 0) { if (cari.Count > 0) sonuc.Add(cari); cari = new List<Tok>(); continue; }
            cari.Add(k);
        }
        if (cari.Count > 0) sonuc.Add(cari);
        return sonuc;
    }

    public static string Yaz(IEnumerable<Tok> t) => string.Join(" ", t.Select(k => k.ToString()));

    static int Eslesen(List<Tok> t, int ac)
    {
        int d = 0;
        for (int i = ac; i < t.Count; i++)
        {
            if (t[i].Is("(")) d++;
            else if (t[i].Is(")") && --d == 0) return i;
        }
        throw new TSqlHatasi(102, "Incorrect syntax near '('.");
    }

    static List<List<Tok>> Argumanlar(List<Tok> t)
    {
        var sonuc = new List<List<Tok>>();
        if (t.Count == 0) return sonuc;
        var cari = new List<Tok>();
        int d = 0, caseD = 0;
        foreach (var k in t)
        {
            if (k.Is("(")) d++;
            if (k.Is(")")) d--;
            if (k.Kelime("CASE")) caseD++;
            if (k.Kelime("END")) caseD--;
            if (k.Is(",") && d == 0 && caseD == 0) { sonuc.Add(cari); cari = new List<Tok>(); continue; }
            cari.Add(k);
        }
        sonuc.Add(cari);
        return sonuc;
    }

    static readonly Dictionary<string, string> Birimler = new(StringComparer.OrdinalIgnoreCase)
    {
        ["dd"] = "day", ["d"] = "day", ["day"] = "day", ["mm"] = "month", ["m"] = "month", ["month"] = "month",
        ["yy"] = "year", ["yyyy"] = "year", ["year"] = "year", ["hh"] = "hour", ["hour"] = "hour",
        ["mi"] = "minute", ["n"] = "minute", ["minute"] = "minute", ["ss"] = "second", ["s"] = "second", ["second"] = "second",
        ["wk"] = "week", ["ww"] = "week", ["week"] = "week", ["qq"] = "quarter", ["q"] = "quarter", ["quarter"] = "quarter",
        ["dy"] = "dayofyear", ["y"] = "dayofyear", ["dw"] = "dow", ["weekday"] = "dow", ["ms"] = "millisecond"
    };

    static string Birim(List<Tok> a)
    {
        string k = a.Count == 1 ? (a[0].Tur == TokTuru.Metin ? a[0].Deger : a[0].Tur == TokTuru.Ad ? a[0].TekAd : "") : "";
        return Birimler.TryGetValue(k, out var b) ? b : throw new TSqlHatasi(155, "'" + k + "' is not a recognized datepart option.");
    }

    /// <summary>SQL Server'da 0 tarihi 1900-01-01'dir.</summary>
    static string Tarih(string ifade) => ifade.Trim() == "0" ? "TIMESTAMP '1900-01-01 00:00:00'" : "CAST(" + ifade + " AS TIMESTAMP)";

    /// <summary>T-SQL tip adını DuckDB tipine çevirir.</summary>
    public static string Tip(List<Tok> t)
    {
        string ad = t.Count > 0 && t[0].Tur == TokTuru.Ad ? t[0].TekAd.ToLowerInvariant() : "";
        var sayilar = t.Where(k => k.Tur == TokTuru.Sayi).Select(k => k.Deger).ToList();
        switch (ad)
        {
            case "nvarchar": case "varchar": case "nchar": case "char": case "text": case "ntext": case "sysname": case "xml": return "VARCHAR";
            case "int": case "integer": return "INTEGER";
            case "bigint": return "BIGINT";
            case "smallint": case "tinyint": return "SMALLINT";
            case "bit": return "BOOLEAN";
            case "float": return "DOUBLE";
            case "real": return "FLOAT";
            case "money": return "DECIMAL(19,4)";
            case "smallmoney": return "DECIMAL(10,4)";
            case "decimal": case "numeric":
                int p = sayilar.Count > 0 ? Math.Min(38, int.Parse(sayilar[0])) : 18, s = sayilar.Count > 1 ? int.Parse(sayilar[1]) : 0;
                return "DECIMAL(" + p + "," + s + ")";
            case "datetime": case "datetime2": case "smalldatetime": case "datetimeoffset": return "TIMESTAMP";
            case "date": return "DATE";
            case "time": return "TIME";
            case "uniqueidentifier": return "UUID";
            case "varbinary": case "binary": case "image": return "BLOB";
        }
        throw new TSqlHatasi(243, "Type " + ad + " is not a defined system type.");
    }

    static bool MetinTipi(string duck) => duck == "VARCHAR";

    /// <summary>LIKE kalıbını (köşeli sınıflarıyla) tam eşleşen düzenli ifadeye çevirir.</summary>
    static string KalipRegex(string kalip, char? kacis)
    {
        var sb = new StringBuilder("(?i)");
        for (int i = 0; i < kalip.Length; i++)
        {
            char c = kalip[i];
            if (kacis.HasValue && c == kacis.Value && i + 1 < kalip.Length) { sb.Append(Regex.Escape(kalip[++i].ToString())); continue; }
            if (c == '%') sb.Append(".*");
            else if (c == '_') sb.Append('.');
            else if (c == '[')
            {
                int son = kalip.IndexOf(']', i + 1);
                if (son < 0) { sb.Append("\\["); continue; }
                string ic = kalip.Substring(i + 1, son - i - 1);
                sb.Append('[').Append(ic.StartsWith("^") ? "^" + ic[1..].Replace("\\", "\\\\") : ic.Replace("\\", "\\\\")).Append(']');
                i = son;
            }
            else sb.Append(Regex.Escape(c.ToString()));
        }
        return sb.ToString();
    }

    /// <summary>Bir düzeydeki (parantez içi ya da deyim) sözcükleri çevirir.</summary>
    public static List<Tok> Cevir(List<Tok> t, ICeviriBaglami b)
    {
        var o = new List<Tok>();
        string limit = null;
        for (int i = 0; i < t.Count; i++)
        {
            Tok k = t[i];
            bool cagri = k.Tur == TokTuru.Ad && i + 1 < t.Count && t[i + 1].Is("(");

            if (k.Tur == TokTuru.Param)
            {
                string deger = b.Parametre(k.Deger) ?? throw new TSqlHatasi(137, "Must declare the scalar variable \"" + k.Deger + "\".");
                o.Add(Tok.Hazir(deger, deger.StartsWith("'") || deger.StartsWith("CAST(NULL AS VARCHAR")));
                continue;
            }
            if (k.Tur == TokTuru.Ad && k.Parcalar.Count >= 2 && !cagri)
            {
                string sema = k.Parcalar[^2].Ad;
                string gorunum = Katalog.Gorunum(sema, k.TekAd, b.Veritabani);
                if (gorunum != null) { o.Add(Tok.Hazir("(" + gorunum + ")")); continue; }
            }
            if (k.Tur == TokTuru.Ad && !cagri && k.Parcalar.Count <= 2 && !k.Parcalar[^1].Tirnakli && k.TekAd != "*")
                k.Metinsel = b.MetinKolonu(k.TekAd);
            if (k.Tur == TokTuru.Ad && k.Parcalar.All(p => p.Tirnakli) && k.Parcalar.Count == 1)
                k.Metinsel = b.MetinKolonu(k.TekAd);

            if (k.Kelime("TOP") && i > 0 && (t[i - 1].Kelime("SELECT") || t[i - 1].Kelime("DISTINCT")))
            {
                if (t[i + 1].Is("(")) { int s = Eslesen(t, i + 1); limit = Yaz(Cevir(t.GetRange(i + 2, s - i - 2), b)); i = s; }
                else { limit = t[i + 1].Deger; i++; }
                continue;
            }
            if ((k.Kelime("OUTER") || k.Kelime("CROSS")) && i + 1 < t.Count && t[i + 1].Kelime("APPLY"))
            {
                o.Add(Tok.Hazir(k.Kelime("OUTER") ? "LEFT JOIN LATERAL" : "JOIN LATERAL"));
                int ac = i + 2, kapa = Eslesen(t, ac);
                o.Add(Tok.Hazir("(" + Yaz(Cevir(t.GetRange(ac + 1, kapa - ac - 1), b)) + ")"));
                i = kapa;
                if (i + 1 < t.Count && t[i + 1].Kelime("AS")) o.Add(t[++i]);
                if (i + 1 < t.Count && t[i + 1].Tur == TokTuru.Ad && !t[i + 1].Kelime("WHERE") && !t[i + 1].Kelime("ORDER") && !t[i + 1].Kelime("GROUP"))
                    o.Add(t[++i]);
                o.Add(Tok.Hazir("ON TRUE"));
                continue;
            }
            if (k.Kelime("CASE"))
            {
                int d = 0, son = i;
                for (; son < t.Count; son++)
                {
                    if (t[son].Kelime("CASE")) d++;
                    else if (t[son].Kelime("END") && --d == 0) break;
                }
                var ic = Cevir(t.GetRange(i + 1, son - i - 1), b);
                bool metinsel = false;
                for (int j = 0; j + 1 < ic.Count; j++)
                    if ((ic[j].Kelime("THEN") || ic[j].Kelime("ELSE")) && ic[j + 1].Metinsel) metinsel = true;
                o.Add(Tok.Hazir("CASE " + Yaz(ic) + " END", metinsel));
                i = son;
                continue;
            }
            if ((k.Kelime("LIKE")) && i + 1 < t.Count)
            {
                bool degil = o.Count > 0 && o[^1].Kelime("NOT");
                Tok kalip = t[i + 1];
                char? kacis = null;
                int atla = 1;
                if (i + 3 < t.Count && t[i + 2].Kelime("ESCAPE") && t[i + 3].Tur == TokTuru.Metin) { kacis = t[i + 3].Deger[0]; atla = 3; }
                if (kalip.Tur == TokTuru.Metin && (kalip.Deger.Contains('[') || kacis.HasValue))
                {
                    o.Add(Tok.Hazir("SIMILAR TO"));
                    o.Add(new Tok { Tur = TokTuru.Metin, Deger = KalipRegex(kalip.Deger, kacis) });
                    i += atla;
                    continue;
                }
                if (kalip.Tur == TokTuru.Param && kacis.HasValue)
                {
                    // Parametreli kalıp: değeri burada bilinir.
                    string ham = b.Parametre(kalip.Deger);
                    string deger = ham != null && ham.StartsWith("'") ? ham[1..^1].Replace("''", "'") : null;
                    if (deger != null)
                    {
                        o.Add(Tok.Hazir("SIMILAR TO"));
                        o.Add(new Tok { Tur = TokTuru.Metin, Deger = KalipRegex(deger, kacis) });
                        i += atla;
                        continue;
                    }
                }
                o.Add(Tok.Hazir("ILIKE"));
                continue;
            }
            if (k.Is("("))
            {
                int kapa = Eslesen(t, i);
                var ic = Cevir(t.GetRange(i + 1, kapa - i - 1), b);
                bool metinsel = (ic.Count == 1 && ic[0].Metinsel) || ic.Any(x => x.Is("||"));
                o.Add(Tok.Hazir("(" + Yaz(ic) + ")", metinsel));
                i = kapa;
                continue;
            }
            if (cagri)
            {
                int kapa = Eslesen(t, i + 1);
                var ham = t.GetRange(i + 2, kapa - i - 2);
                o.Add(Fonksiyon(k, ham, b));
                i = kapa;
                continue;
            }
            o.Add(k);
        }

        // '+' zincirlerinde bir öğe metinse zincir birleştirmedir.
        for (int i = 1; i < o.Count - 1; i++)
        {
            if (!o[i].Is("+")) continue;
            int bas = i, son = i;
            while (bas - 2 >= 1 && o[bas - 2].Is("+")) bas -= 2;
            while (son + 2 < o.Count - 1 && o[son + 2].Is("+")) son += 2;
            bool metin = false;
            for (int j = bas - 1; j <= son + 1; j += 2) metin |= o[j].Metinsel;
            if (metin)
                for (int j = bas; j <= son; j += 2) { o[j] = new Tok { Tur = TokTuru.Isaret, Deger = "||" }; }
            i = son;
        }
        if (limit != null) o.Add(Tok.Hazir("LIMIT " + limit));
        return o;
    }

    static Tok Fonksiyon(Tok ad, List<Tok> ham, ICeviriBaglami b)
    {
        string f = ad.Parcalar.Count == 1 ? ad.TekAd.ToUpperInvariant() : "";
        List<List<Tok>> a;
        string Arg(int n) => Yaz(Cevir(a[n], b));
        bool MetinArg() => a.Any(x => { var c = Cevir(x, b); return c.Count == 1 && c[0].Metinsel || c.Any(y => y.Is("||")); });
        string Sabit(int n) => a[n].Count == 1 && a[n][0].Tur == TokTuru.Metin ? a[n][0].Deger : a[n].Count == 1 && a[n][0].Tur == TokTuru.Param ? b.Parametre(a[n][0].Deger)?.Trim('\'') : null;
        switch (f)
        {
            case "CAST":
            {
                int asi = ham.FindLastIndex(x => x.Kelime("AS"));
                string tip = Tip(ham.GetRange(asi + 1, ham.Count - asi - 1));
                return Tok.Hazir(f + "(" + Yaz(Cevir(ham.GetRange(0, asi), b)) + " AS " + tip + ")", MetinTipi(tip));
            }
            case "CONVERT":
            {
                a = Argumanlar(ham);
                string tip = Tip(a[0]);
                return Tok.Hazir("CAST(" + Arg(1) + " AS " + tip + ")", MetinTipi(tip));
            }
        }
        a = Argumanlar(ham);
        switch (f)
        {
            case "ISNULL": return Tok.Hazir("coalesce(" + Arg(0) + ", " + Arg(1) + ")", MetinArg());
            case "COALESCE": case "NULLIF": case "MAX": case "MIN":
                return Tok.Hazir(ad + "(" + string.Join(", ", a.Select((_, n) => Arg(n))) + ")", MetinArg());
            case "DATALENGTH": return Tok.Hazir("(2 * strlen(CAST(" + Arg(0) + " AS VARCHAR)))");
            case "DATEADD":
            {
                string u = Birim(a[0]);
                return Tok.Hazir("(" + Tarih(Arg(2)) + " + to_" + (u == "dayofyear" || u == "dow" ? "day" : u) + "s(CAST(" + Arg(1) + " AS INTEGER)))");
            }
            case "DATEDIFF": return Tok.Hazir("date_diff('" + Birim(a[0]) + "', " + Tarih(Arg(1)) + ", " + Tarih(Arg(2)) + ")");
            case "DATEPART":
            {
                string u = Birim(a[0]);
                return Tok.Hazir(u == "dow" ? "(dayofweek(" + Arg(1) + ") + 1)" : "date_part('" + u + "', " + Arg(1) + ")");
            }
            case "LTRIM": case "RTRIM": case "LEFT":
                return Tok.Hazir(f.ToLowerInvariant() + "(" + string.Join(", ", a.Select((_, n) => Arg(n))) + ")", true);
            case "OBJECT_ID":
            {
                long? id = b.NesneKimligi(Sabit(0));
                return Tok.Hazir(id.HasValue ? id.Value.ToString(CultureInfo.InvariantCulture) : "CAST(NULL AS INTEGER)");
            }
            case "COL_LENGTH":
            {
                int? u = b.KolonUzunlugu(Sabit(0), Sabit(1));
                return Tok.Hazir(u.HasValue ? u.Value.ToString(CultureInfo.InvariantCulture) : "CAST(NULL AS INTEGER)");
            }
            case "SCHEMA_ID": return Tok.Hazir(string.Equals(Sabit(0), "dbo", StringComparison.OrdinalIgnoreCase) ? "1" : "CAST(NULL AS INTEGER)");
            case "SERVERPROPERTY":
                return Tok.Hazir(string.Equals(Sabit(0), "EngineEdition", StringComparison.OrdinalIgnoreCase) ? "2"
                    : string.Equals(Sabit(0), "ProductVersion", StringComparison.OrdinalIgnoreCase) ? "'16.0.1000.6'" : "CAST(NULL AS VARCHAR)");
            case "DB_NAME": return Tok.Hazir("'" + b.Veritabani.Replace("'", "''") + "'", true);
            case "HAS_DBACCESS": return Tok.Hazir("(CASE WHEN " + Arg(0) + " IS NULL THEN NULL ELSE 1 END)");
            case "TYPE_NAME": return Tok.Hazir("(CASE " + Arg(0) + Katalog.TipAdlari + " END)", true);
        }
        // Bilinen bir dönüşümü olmayan çağrılar olduğu gibi geçer (SUM, COUNT, ROUND, ABS, tablo fonksiyonları...).
        var args = a.Select((_, n) => Arg(n));
        return Tok.Hazir(ad + "(" + string.Join(", ", args) + ")");
    }
}

/// <summary>İstemciye SQL Server hatası olarak dönen hata.</summary>
internal sealed class TSqlHatasi : Exception
{
    public readonly int Numara;
    public readonly byte Sinif;
    public TSqlHatasi(int numara, string mesaj, byte sinif = 16) : base(mesaj) { Numara = numara; Sinif = sinif; }
}
