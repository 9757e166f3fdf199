/*
 * Builds a fixed set of nonclustered reporting indexes on a SQL Server database, at most once per
 * database name per process. HazirlaAsync reads the existing prefixed indexes, column lists and
 * table sizes in one batch. For each definition it then either removes older numbered versions of
 * an index that already exists, or builds the index with whichever included columns the table
 * actually has. On a large table, the build is deferred when the server cannot build online and
 * SakinMiAsync reports activity. Outcomes are collected as text notes, returned joined, and sent
 * through RaporBildirimi when anything was built, dropped or failed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
namespace ZenvaBex
{
    internal static class RaporIndeksleri
    {
        /// <summary>
        /// Every managed index has this prefix; the catalog query escapes the underscore so that
        /// LIKE treats it literally.
        /// </summary>
        private const string OnEk = "ZALNEZA_";
        /// <summary>
        /// A table whose data exceeds this many megabytes counts as large, which triggers the
        /// activity check and the basladi callback.
        /// </summary>
        private const int BuyukTabloMB = 100;
        /// <summary>
        /// Sent as SET LOCK_TIMEOUT before each CREATE and DROP, so a blocked statement fails after
        /// 5 seconds with error 1222 instead of waiting.
        /// </summary>
        private const int KilitBeklemeMs = 5000;
        private sealed class Tanim
        {
            public string Tablo, Ad;
            public string[] Anahtar, Ekler;
        }
        /// <summary>
        /// Each name ends in a version number, and EskileriKaldirAsync uses that suffix to find
        /// older versions with the same root. The three FATODEME definitions have different roots,
        /// so they never remove each other.
        /// </summary>
        private static readonly Tanim[] Tanimlar = {
            new Tanim { Tablo = "FATHAR", Ad = OnEk + "FATHAR_1",
                Anahtar = new[] { "FIS_TURU", "IL_TARIH" },
                Ekler = new[] { "DELETED", "FIS_NO", "IL_ID", "STOK_KOD", "ACIKLAMA", "F_GRUP", "ADET", "BIRIM_ADET", "DOVIZ_TUTARI", "KDV_SEKLI", "KDV_ORANI", "F_DURUM", "SIPARIS_SAY", "PERSONEL_KOD", "KAYDEDEN", "KAY_SAATI", "DUZELTEN", "DUZ_SAATI" } },
            new Tanim { Tablo = "FATFIS", Ad = OnEk + "FATFIS_2",
                Anahtar = new[] { "FIS_TURU", "IL_TARIH" },
                Ekler = new[] { "DELETED", "FIS_NO", "IL_ID", "NET_TUTAR", "TOPLAM_INDIRIM", "KAPANDI", "IKR_OR", "KISI_SAYISI", "SATIS_TURU", "MASA", "CARI_KOD", "KAYDEDEN", "BASLAMA_SAATI", "SILEN", "SIL_SAATI", "SUBE_KODU" } },
            new Tanim { Tablo = "FATODEME", Ad = OnEk + "FATODEME_2",
                Anahtar = new[] { "FIS_TURU", "IL_TARIH" },
                Ekler = new[] { "DELETED", "ODEME_TURU", "HESAP_TURU", "GER_TUTAR", "SUBE_KODU" } },
            new Tanim { Tablo = "FATODEME", Ad = OnEk + "FATODEME_CARI_1",
                Anahtar = new[] { "HESAP_TR", "HESAP_KODU" },
                Ekler = new[] { "DELETED", "FIS_TURU", "ODEME_TURU", "HESAP_TURU", "FIS_TARIHI", "BORC_DV", "ALACAK_DV" } },
            new Tanim { Tablo = "FATODEME", Ad = OnEk + "FATODEME_MASRAF_1",
                Anahtar = new[] { "YETKI_KODU", "IL_TARIH" },
                Ekler = new[] { "DELETED", "BORC_ST", "SUBE_KODU", "GZK" } },
            new Tanim { Tablo = "STOKHAR", Ad = OnEk + "STOKHAR_1",
                Anahtar = new[] { "STOK_KOD", "TARIH" },
                Ekler = new[] { "DELETED", "S_TIPI", "ADET", "BIRIM_ADET", "AMBAR_KOD", "FIS_TURU", "FIS_NO",
                                "NORMAL_IADE", "KDV_H_FIYAT", "KDV_H_TUTAR", "KDV_DAH_FIY", "KDV_DAH_TUT", "KDV_ORANI" } },
        };

        /// <summary>
        /// Tamam holds databases that are fully handled and Suruyor holds those with a run in
        /// progress; both are guarded by locking Tamam.
        /// </summary>
        private static readonly HashSet<string> Tamam = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> Suruyor = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private static string TabloListesi => string.Join(", ",
            Tanimlar.Select(t => "'" + t.Tablo + "'").Distinct());

        /// <summary>
        /// Returns an empty string when the connection string can't be parsed, or when the database
        /// is already done or busy. Otherwise it returns the notes joined by "; ". basladi receives
        /// the table name just before a large table's build starts.
        /// </summary>
        internal static async Task<string> HazirlaAsync(string baglanti, Action<string> basladi = null)
        {
            string db;
            try { db = new SqlConnectionStringBuilder(baglanti).InitialCatalog; }
            catch { return ""; }
            lock (Tamam) { if (Tamam.Contains(db) || Suruyor.Contains(db)) return ""; Suruyor.Add(db); }
            var notlar = new List<string>();
            bool eksikKaldi = false;
            try
            {
                using (var conn = new SqlConnection(baglanti))
                {
                    await conn.OpenAsync();
                    bool online;
                    // Engine edition 3 is the Enterprise-class engine. Only on that engine does
                    // the build get WITH (ONLINE = ON); on other engines it locks the table.
                    using (var cmd = new SqlCommand("SELECT CAST(SERVERPROPERTY('EngineEdition') AS int)", conn))
                        online = Convert.ToInt32(await cmd.ExecuteScalarAsync()) == 3;

                    var varOlan = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    var kolonlar = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
                    var boyutMB = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
                    using (var cmd = new SqlCommand(
                        @"SELECT t.name, i.name FROM sys.indexes i JOIN sys.tables t ON t.object_id = i.object_id
                          WHERE  i.name LIKE 'ZALNEZA\_%' ESCAPE '\';
                          SELECT t.name, c.name FROM sys.columns c JOIN sys.tables t ON t.object_id = c.object_id
                          WHERE  t.schema_id = SCHEMA_ID('dbo') AND t.name IN (" + TabloListesi + @")
                            AND  TYPE_NAME(c.system_type_id) NOT IN ('text', 'ntext', 'image');
                          SELECT t.name, SUM(a.total_pages) * 8 / 1024 FROM sys.tables t
                          JOIN   sys.partitions p ON p.object_id = t.object_id AND p.index_id IN (0, 1)
                          JOIN   sys.allocation_units a ON a.container_id = p.partition_id
                          WHERE  t.schema_id = SCHEMA_ID('dbo') AND t.name IN (" + TabloListesi + @")
                          GROUP  BY t.name", conn))
                    using (var dr = await cmd.ExecuteReaderAsync())
                    {
                        while (await dr.ReadAsync()) varOlan[dr.GetString(1)] = dr.GetString(0);
                        await dr.NextResultAsync();
                        // Groups column names by table, creating each set on first sight; text,
                        // ntext and image columns were excluded because they cannot be index key
                        // or included columns.
                        while (await dr.ReadAsync())
                            (kolonlar.TryGetValue(dr.GetString(0), out var k) ? k : kolonlar[dr.GetString(0)] =
                                new HashSet<string>(StringComparer.OrdinalIgnoreCase)).Add(dr.GetString(1));
                        await dr.NextResultAsync();
                        while (await dr.ReadAsync()) boyutMB[dr.GetString(0)] = Convert.ToInt64(dr.GetValue(1));
                    }

                    // Queried at most once per call, and only when a large table meets a server
                    // without online builds.
                    bool? sakin = null;
                    foreach (var t in Tanimlar)
                    {
                        // Kurulu olduğunda bile aynı tablonun eski sürüm index'lerini temizle.
                        if (varOlan.ContainsKey(t.Ad)) { await EskileriKaldirAsync(conn, t, varOlan, notlar); continue; }
                        if (!kolonlar.TryGetValue(t.Tablo, out var k) || !t.Anahtar.All(k.Contains)) continue;
                        long mb;
                        bool buyuk = boyutMB.TryGetValue(t.Tablo, out mb) && mb > BuyukTabloMB;
                        // When activity is found, or the check fails (SakinMiAsync then returns
                        // false), the index is deferred. eksikKaldi keeps the database out of
                        // Tamam so that a later call retries it.
                        if (buyuk && !online && (sakin ?? (sakin = await SakinMiAsync(conn))) == false)
                        { notlar.Add(t.Ad + ": açık adisyon var, ertelendi"); eksikKaldi = true; continue; }
                        if (buyuk) basladi?.Invoke(t.Tablo);
                        var ekler = t.Ekler.Where(k.Contains).Select(Ad);
                        // Produces, for example, CREATE NONCLUSTERED INDEX
                        // [ZALNEZA_FATODEME_MASRAF_1] ON dbo.[FATODEME] ([YETKI_KODU], [IL_TARIH])
                        // INCLUDE ([DELETED], ...), with ONLINE appended only on Enterprise-class
                        // servers.
                        string sql = "SET LOCK_TIMEOUT " + KilitBeklemeMs + ";"
                            + "\nCREATE NONCLUSTERED INDEX " + Ad(t.Ad) + " ON dbo." + Ad(t.Tablo) + " ("
                            + string.Join(", ", t.Anahtar.Select(Ad)) + ")"
                            + (ekler.Any() ? " INCLUDE (" + string.Join(", ", ekler) + ")" : "")
                            + (online ? " WITH (ONLINE = ON)" : "");
                        var sure = Stopwatch.StartNew();
                        // A failed build is noted, but only a lock timeout (1222) marks the
                        // database for retry.
                        try
                        {
                            // Allows an hour for the build itself; the lock timeout only bounds
                            // the wait for locks.
                            using (var cmd = new SqlCommand(sql, conn) { CommandTimeout = 3600 }) await cmd.ExecuteNonQueryAsync();
                            notlar.Add(t.Ad + ": kuruldu (" + sure.Elapsed.TotalSeconds.ToString("0.0") + " sn)");
                            // Recording the new index before cleanup matters, because
                            // EskileriKaldirAsync excludes this name and matches older versions by
                            // their table.
                            varOlan[t.Ad] = t.Tablo;
                            await EskileriKaldirAsync(conn, t, varOlan, notlar);
                        }
                        catch (SqlException ex)
                        { notlar.Add(t.Ad + ": kurulamadı (" + ex.Number + " " + ex.Message + ")"); if (ex.Number == 1222) eksikKaldi = true; }
                    }
                }
            }
            catch (Exception ex) { notlar.Add("bağlantı: " + ex.Message); eksikKaldi = true; }
            finally
            {
                // The in-progress mark is always cleared. The database is marked done only if
                // nothing was deferred, timed out on a lock, or hit an exception.
                lock (Tamam) { Suruyor.Remove(db); if (!eksikKaldi) Tamam.Add(db); }
            }
            // A notification is sent only when something was built, dropped or failed to be; a run
            // with only deferrals or a connection error sends none. Success means there is no
            // failure note.
            if (notlar.Any(n => n.Contains(": kuruldu") || n.Contains("kaldırıldı") || n.Contains("kurulamadı") || n.Contains("kaldırılamadı")))
                RaporBildirimi.Bildir("Raporlar · Rapor Index'leri", !notlar.Any(n => n.Contains("kurulamadı") || n.Contains("kaldırılamadı")), db, string.Join("\n", notlar));
            return string.Join("; ", notlar);
        }

        // Yeni sürüm kurulduğunda, aynı tablonun aynı köke sahip eski sürüm ZALNEZA_ index'leri kaldırılır. Kalsalar boşa yer etmekle kalmaz, yazma maliyeti de getirir.
        private static async Task EskileriKaldirAsync(SqlConnection conn, Tanim t, Dictionary<string, string> varOlan, List<string> notlar)
        {
            // Given "ZALNEZA_FATODEME_2", the root is "ZALNEZA_FATODEME". The pattern then matches
            // "ZALNEZA_FATODEME_1" but not "ZALNEZA_FATODEME_CARI_1".
            string kok = Regex.Replace(t.Ad, @"_\d+$", "");
            // Older versions are other indexes on the same table whose name is the root plus a
            // numeric suffix.
            var eskiler = varOlan.Where(v => !v.Key.Equals(t.Ad, StringComparison.OrdinalIgnoreCase)
                && v.Value.Equals(t.Tablo, StringComparison.OrdinalIgnoreCase)
                && Regex.IsMatch(v.Key, "^" + Regex.Escape(kok) + @"_\d+$", RegexOptions.IgnoreCase))
                .Select(v => v.Key).ToList();
            // Each drop is tried on its own; a failed drop is noted but does not stop the rest or
            // set eksikKaldi.
            foreach (var eski in eskiler)
                try
                {
                    using (var cmd = new SqlCommand("SET LOCK_TIMEOUT " + KilitBeklemeMs + "; DROP INDEX " + Ad(eski) + " ON dbo." + Ad(t.Tablo), conn) { CommandTimeout = 120 })
                        await cmd.ExecuteNonQueryAsync();
                    // Keeps varOlan in step with the database for later definitions on the same
                    // table.
                    varOlan.Remove(eski);
                    notlar.Add(eski + ": eski sürüm kaldırıldı");
                }
                catch (SqlException ex) { notlar.Add(eski + ": kaldırılamadı (" + ex.Number + ")"); }
        }

        /// <summary>
        /// Returns true only when the query finds no matching open FATFIS row; any error returns
        /// false, which defers the build.
        /// </summary>
        private static async Task<bool> SakinMiAsync(SqlConnection conn)
        {
            try
            {
                const string sql = @"SELECT CASE WHEN EXISTS (
                          SELECT 1 FROM FATFIS
                          WHERE  FIS_TURU = 'Adisyon' AND DELETED IS NULL AND ISNULL(KAPANDI, '') <> 'K'
                            AND  IL_ID = (SELECT MAX(ID) FROM BSR)) THEN 0 ELSE 1 END";
                using (var cmd = new SqlCommand(sql, conn) { CommandTimeout = 120 })
                    return Convert.ToInt32(await cmd.ExecuteScalarAsync()) == 1;
            }
            catch { return false; }
        }

        /// <summary>
        /// Bracket-quotes an identifier and doubles any closing bracket, so a]b becomes [a]]b].
        /// </summary>
        private static string Ad(string ad) => "[" + ad.Replace("]", "]]") + "]";
    }
}
