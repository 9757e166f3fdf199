// Stand-in for SQL Server: runs translated statements on DuckDB, one attached in-memory
// database per SQL Server database, and keeps the index registry that sys.indexes shows.
using System.Data;
using System.Globalization;
using DuckDB.NET.Data;

namespace SqlSunucu;

/// <summary>Bir deyimin sonucu: sonuç kümesi (Kolonlar != null) ya da etkilenen satır sayısı.</summary>
internal sealed class Sonuc
{
    public List<(string Ad, string Tip)> Kolonlar;
    public List<object[]> Satirlar;
    public long? Etkilenen;
}

internal sealed class Motor
{
    readonly DuckDBConnection _db;
    readonly object _kilit = new();
    string _kullanilan;

    public Motor()
    {
        _db = new DuckDBConnection("Data Source=:memory:");
        _db.Open();
        Yurut("SET default_collation = 'nocase'");
        Yurut("SET integer_division = true");
        Yurut("SET default_null_order = 'nulls_first_on_asc_last_on_desc'");
        Yurut("CREATE TABLE " + Katalog.IndeksTablosu + " (db VARCHAR, tablo VARCHAR, ad VARCHAR)");
        Yurut("ATTACH ':memory:' AS master");
        Yurut("CREATE SCHEMA master.dbo");
    }

    void Yurut(string sql)
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    object Tek(string sql)
    {
        using var cmd = _db.CreateCommand();
        cmd.CommandText = sql;
        return cmd.ExecuteScalar();
    }

    static string Tirnak(string ad) => "\"" + ad.Replace("\"", "\"\"") + "\"";
    static string Metin(string s) => "'" + s.Replace("'", "''") + "'";

    public bool VeritabaniVar(string ad)
    {
        lock (_kilit)
            return Convert.ToInt64(Tek("SELECT COUNT(*) FROM duckdb_databases() WHERE database_name = " + Metin(ad))) > 0;
    }

    /// <summary>Bir toplu metni (batch) oturumun veritabanında çalıştırır.</summary>
    public List<Sonuc> Calistir(Oturum o, string sql, Dictionary<string, string> parametreler)
    {
        lock (_kilit)
        {
            var sonuclar = new List<Sonuc>();
            foreach (var deyim in Cevirmen.Deyimler(Cevirmen.Ayir(sql)))
            {
                var s = Deyim(o, deyim, parametreler);
                if (s != null) sonuclar.Add(s);
            }
            return sonuclar;
        }
    }

    void Kullan(string db)
    {
        if (string.Equals(_kullanilan, db, StringComparison.OrdinalIgnoreCase)) return;
        Yurut("USE " + Tirnak(db) + ".dbo");
        _kullanilan = db;
    }

    Sonuc Deyim(Oturum o, List<Tok> t, Dictionary<string, string> parametreler)
    {
        Tok ilk = t[0];
        // These statements are skipped outright, so there are no transactions here: ROLLBACK
        // undoes nothing, unlike SQL Server.
        if (ilk.Kelime("SET") || ilk.Kelime("BEGIN") || ilk.Kelime("COMMIT") || ilk.Kelime("ROLLBACK") || ilk.Kelime("GO")) return null;
        if (ilk.Kelime("USE"))
        {
            string ad = t[1].TekAd;
            if (!VeritabaniVar(ad)) throw new TSqlHatasi(911, "Database '" + ad + "' does not exist. Make sure that the name is entered correctly.");
            o.Veritabani = ad;
            return null;
        }
        if (ilk.Kelime("CREATE") && t[1].Kelime("DATABASE"))
        {
            string ad = t[2].TekAd;
            // The new database lives only in memory and disappears with this process, unlike a SQL
            // Server database.
            Yurut("ATTACH ':memory:' AS " + Tirnak(ad));
            Yurut("CREATE SCHEMA " + Tirnak(ad) + ".dbo");
            return null;
        }
        if (ilk.Kelime("IF"))
        {
            // IF <koşul> SELECT … [ELSE SELECT …]: koşul ayrı sorulur, yalnız seçilen dal çalışır;
            // SQL Server da çalışmayan dalın tablolarını aramaz.
            int d = 0, vaka = 0, dal = -1, degilse = -1;
            for (int i = 1; i < t.Count && degilse < 0; i++)
            {
                if (t[i].Is("(")) d++;
                else if (t[i].Is(")")) d--;
                else if (d > 0) continue;
                else if (t[i].Kelime("CASE")) vaka++;
                else if (t[i].Kelime("END")) vaka--;
                else if (vaka == 0 && dal < 0 && t[i].Kelime("SELECT")) dal = i;
                else if (vaka == 0 && dal > 0 && t[i].Kelime("ELSE")) degilse = i;
            }
            var kosul = Cevirmen.Ayir("SELECT CASE WHEN");
            kosul.AddRange(t.GetRange(1, dal - 1));
            kosul.AddRange(Cevirmen.Ayir("THEN 1 ELSE 0 END"));
            if (Convert.ToInt32(Deyim(o, kosul, parametreler).Satirlar[0][0]) == 1)
                return Deyim(o, t.GetRange(dal, (degilse < 0 ? t.Count : degilse) - dal), parametreler);
            return degilse < 0 ? null : Deyim(o, t.GetRange(degilse + 1, t.Count - degilse - 1), parametreler);
        }
        Kullan(o.Veritabani);
        var baglam = new Baglam(this, o.Veritabani, parametreler);

        int indeks = t.FindIndex(x => x.Kelime("INDEX"));
        // CREATE INDEX only records the name in the registry and builds nothing, so it neither
        // speeds up queries nor enforces UNIQUE. Name clashes are checked across the whole
        // database, whereas SQL Server only requires index names to be distinct within one table.
        if (ilk.Kelime("CREATE") && indeks > 0 && indeks <= 3)
        {
            string ad = t[indeks + 1].TekAd;
            string tablo = t[indeks + 3].TekAd;
            if (baglam.NesneKimligi(tablo) == null) throw new TSqlHatasi(1088, "Cannot find the object \"" + tablo + "\" because it does not exist or you do not have permissions.");
            if (Convert.ToInt64(Tek("SELECT COUNT(*) FROM " + Katalog.IndeksTablosu + " WHERE db = " + Metin(o.Veritabani) + " AND ad = " + Metin(ad))) > 0)
                throw new TSqlHatasi(1913, "The operation failed because an index or statistics with name '" + ad + "' already exists on table 'dbo." + tablo + "'.");
            Yurut("INSERT INTO " + Katalog.IndeksTablosu + " VALUES (" + Metin(o.Veritabani) + ", " + Metin(tablo) + ", " + Metin(ad) + ")");
            return new Sonuc { Etkilenen = null };
        }
        if (ilk.Kelime("DROP") && t[1].Kelime("INDEX"))
        {
            string ad = t[2].TekAd;
            string tablo = t.Count > 4 ? t[4].TekAd : "";
            using var cmd = _db.CreateCommand();
            cmd.CommandText = "DELETE FROM " + Katalog.IndeksTablosu + " WHERE db = " + Metin(o.Veritabani) + " AND ad = " + Metin(ad) + " AND lower(tablo) = lower(" + Metin(tablo) + ")";
            if (cmd.ExecuteNonQuery() == 0) throw new TSqlHatasi(3701, "Cannot drop the index 'dbo." + tablo + "." + ad + "', because it does not exist or you do not have permission.", 11);
            return null;
        }
        if (ilk.Kelime("CREATE") && t[1].Kelime("TABLE")) { Yurut(TabloKur(o.Veritabani, t)); return null; }
        if (ilk.Kelime("CREATE") && (t[1].Kelime("FUNCTION") || t[1].Kelime("VIEW"))) { Yurut(FonksiyonKur(o.Veritabani, t, baglam)); return null; }

        string duck = Cevirmen.Yaz(Cevirmen.Cevir(t, baglam));
        try
        {
            using var cmd = _db.CreateCommand();
            cmd.CommandText = duck;
            if (ilk.Kelime("INSERT") || ilk.Kelime("UPDATE") || ilk.Kelime("DELETE"))
                return new Sonuc { Etkilenen = cmd.ExecuteNonQuery() };
            // Kolon tipleri (ondalık ölçeği dahil) DESCRIBE ile alınır; okuyucu yalnız "Decimal" der.
            var tipler = new List<string>();
            using (var tanim = _db.CreateCommand())
            {
                tanim.CommandText = "DESCRIBE " + duck;
                using var tr = tanim.ExecuteReader();
                while (tr.Read()) tipler.Add(tr.GetString(1));
            }
            using var r = cmd.ExecuteReader();
            var s = new Sonuc { Kolonlar = new(), Satirlar = new() };
            for (int i = 0; i < r.FieldCount; i++) s.Kolonlar.Add((r.GetName(i), i < tipler.Count ? tipler[i] : r.GetDataTypeName(i)));
            while (r.Read())
            {
                var satir = new object[r.FieldCount];
                for (int i = 0; i < r.FieldCount; i++) satir[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                s.Satirlar.Add(satir);
            }
            return s;
        }
        catch (DuckDBException e)
        {
            string ilkSatir = e.Message.Split('\n')[0];
            // Errors are sorted by DuckDB's error category into a few fixed numbers, so the number
            // and the message can differ from what SQL Server raises for the same statement.
            int no = ilkSatir.StartsWith("Catalog Error") ? 208 : ilkSatir.StartsWith("Binder Error") ? 207 : ilkSatir.StartsWith("Parser Error") ? 102 : 50000;
            Console.Error.WriteLine("[hata] " + ilkSatir + "\n  T-SQL: " + Cevirmen.Yaz(t) + "\n  DuckDB: " + duck);
            throw new TSqlHatasi(no, ilkSatir);
        }
    }

    string TabloKur(string db, List<Tok> t)
    {
        int ac = t.FindIndex(x => x.Is("("));
        var tanimlar = new List<string>();
        var cari = new List<Tok>();
        int d = 0;
        for (int i = ac + 1; i < t.Count; i++)
        {
            if (t[i].Is("(")) d++;
            if (t[i].Is(")")) { if (d == 0) break; d--; }
            if (t[i].Is(",") && d == 0) { tanimlar.Add(Kolon(cari)); cari = new(); continue; }
            cari.Add(t[i]);
        }
        if (cari.Count > 0) tanimlar.Add(Kolon(cari));
        return "CREATE TABLE " + Tirnak(db) + ".dbo." + Tirnak(t[2].TekAd) + " (" + string.Join(", ", tanimlar) + ")";

        static string Kolon(List<Tok> k)
        {
            // The type ends at the first of these words, and the rest of the definition is
            // dropped. As a result, NOT NULL, IDENTITY, PRIMARY KEY and DEFAULT are neither
            // enforced nor applied, unlike SQL Server.
            int son = k.FindIndex(1, x => x.Kelime("NULL") || x.Kelime("NOT") || x.Kelime("IDENTITY") || x.Kelime("PRIMARY") || x.Kelime("DEFAULT"));
            var tip = k.GetRange(1, (son < 0 ? k.Count : son) - 1);
            return Tirnak(k[0].TekAd) + " " + Cevirmen.Tip(tip);
        }
    }

    /// <summary>CREATE FUNCTION dbo.F(@p tip, ...) RETURNS TABLE AS RETURN (SELECT ...) → tablo makrosu.</summary>
    string FonksiyonKur(string db, List<Tok> t, Baglam baglam)
    {
        var ad = t[2];
        var parametreler = new List<string>();
        int i = 3;
        if (t[i].Is("("))
        {
            for (int d = 0; ; i++)
            {
                if (t[i].Is("(")) d++;
                if (t[i].Is(")") && --d == 0) break;
                if (t[i].Tur == TokTuru.Param) parametreler.Add(t[i].Deger.TrimStart('@'));
            }
            i++;
        }
        int govde = t.FindIndex(i, x => x.Kelime("RETURN"));
        if (govde < 0) govde = t.FindIndex(i, x => x.Kelime("AS"));
        var sorgu = t.GetRange(govde + 1, t.Count - govde - 1);
        if (sorgu[0].Is("(") && sorgu[^1].Is(")")) sorgu = sorgu.GetRange(1, sorgu.Count - 2);
        var makro = new Baglam(this, db, parametreler.ToDictionary(p => "@" + p, p => p, StringComparer.OrdinalIgnoreCase));
        string sql = Cevirmen.Yaz(Cevirmen.Cevir(sorgu, makro));
        return t[1].Kelime("VIEW")
            ? "CREATE VIEW " + Tirnak(db) + ".dbo." + Tirnak(ad.TekAd) + " AS " + sql
            : "CREATE MACRO " + Tirnak(db) + ".dbo." + Tirnak(ad.TekAd) + "(" + string.Join(", ", parametreler) + ") AS TABLE " + sql;
    }

    /// <summary>Çevirmenin katalog soruları; sorular aynı kilit altında sorulur.</summary>
    sealed class Baglam : ICeviriBaglami
    {
        readonly Motor _m;
        readonly Dictionary<string, string> _parametreler;
        HashSet<string> _metinKolonlari;
        public string Veritabani { get; }

        public Baglam(Motor m, string db, Dictionary<string, string> parametreler)
        {
            _m = m; Veritabani = db;
            _parametreler = new Dictionary<string, string>(parametreler ?? new(), StringComparer.OrdinalIgnoreCase);
        }

        public string Parametre(string ad) => _parametreler.TryGetValue(ad, out var v) ? v : null;

        (string Db, string Ad) Ayir(string ad)
        {
            var parcalar = Cevirmen.Ayir(ad ?? "").FirstOrDefault()?.Parcalar;
            if (parcalar == null) return (Veritabani, "");
            return (parcalar.Count >= 3 ? parcalar[^3].Ad : Veritabani, parcalar[^1].Ad);
        }

        public long? NesneKimligi(string ad)
        {
            var (db, n) = Ayir(ad);
            object id = _m.Tek("SELECT MIN(k) FROM (SELECT table_oid AS k FROM duckdb_tables() WHERE database_name = " + Metin(db) + " AND lower(table_name) = lower(" + Metin(n) + ") "
                + "UNION ALL SELECT view_oid FROM duckdb_views() WHERE database_name = " + Metin(db) + " AND lower(view_name) = lower(" + Metin(n) + ") "
                + "UNION ALL SELECT function_oid FROM duckdb_functions() WHERE database_name = " + Metin(db) + " AND lower(function_name) = lower(" + Metin(n) + "))");
            return id == null || id is DBNull ? null : Convert.ToInt64(id);
        }

        public int? KolonUzunlugu(string tablo, string kolon)
        {
            var (db, n) = Ayir(tablo);
            object tip = _m.Tek("SELECT MIN(data_type) FROM duckdb_columns() WHERE database_name = " + Metin(db) + " AND lower(table_name) = lower(" + Metin(n) + ") AND lower(column_name) = lower(" + Metin(kolon ?? "") + ")");
            if (tip == null || tip is DBNull) return null;
            return (string)tip switch { "INTEGER" => 4, "BIGINT" or "DOUBLE" or "TIMESTAMP" => 8, "SMALLINT" => 2, "BOOLEAN" => 1, "VARCHAR" => 200, _ => 9 };
        }

        public bool MetinKolonu(string ad)
        {
            if (_metinKolonlari == null)
            {
                _metinKolonlari = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var sayisal = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using var cmd = _m._db.CreateCommand();
                cmd.CommandText = "SELECT column_name, data_type FROM duckdb_columns() WHERE database_name = " + Metin(Veritabani);
                using var r = cmd.ExecuteReader();
                while (r.Read()) (r.GetString(1) == "VARCHAR" ? _metinKolonlari : sayisal).Add(r.GetString(0));
                _metinKolonlari.ExceptWith(sayisal);
            }
            return _metinKolonlari.Contains(ad);
        }
    }

    /// <summary>Örnek veri dosyasını (T-SQL) yükler.</summary>
    public void Yukle(string dosya)
    {
        var o = new Oturum { Veritabani = "memory" };
        foreach (var deyim in Cevirmen.Deyimler(Cevirmen.Ayir(File.ReadAllText(dosya))))
            lock (_kilit)
            {
                try { Deyim(o, deyim, null); }
                catch (Exception e) { throw new InvalidDataException(dosya + ": " + e.Message + "\n  " + Cevirmen.Yaz(deyim).Substring(0, Math.Min(200, Cevirmen.Yaz(deyim).Length)), e); }
            }
    }
}

/// <summary>Bir istemci bağlantısının durumu.</summary>
internal sealed class Oturum
{
    public string Veritabani = "master";
}
