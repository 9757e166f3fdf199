/*
 * Opens SQL Server connections from a saved profile and lists company databases grouped by company
 * code. BaglantiCumlesi builds the connection string and uses TcpZorla to decide whether the
 * address needs a "tcp:" prefix. BaglanAsync tries the profile's near and far addresses in turn
 * and returns the master-catalog string that worked. SirketleriBulAsync then takes that string,
 * reads the matching database names and sorts each company's year databases newest first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ZenvaBex
{
    /// <summary>
    /// SQL Server ile bağlantı kurar ve Minemex şirket veritabanlarını modül/yıl'a göre bulur.
    /// </summary>
    internal static class SqlBaglanti
    {
        /// <summary>Şirket veritabanlarının başındaki önek: MIKOM_RSP_&lt;şirket&gt;_&lt;modül&gt;_&lt;yıl&gt;.</summary>
        internal const string VeritabaniOnEki = "MIKOM_RSP_";

        /// <summary>
        /// Connect timeouts in seconds: the near address gets a short wait, the far address a
        /// longer one; each is passed as ConnectTimeout.
        /// </summary>
        private const int YakinSaniye = 4;
        private const int UzakSaniye = 12;

        /// <summary>Profil ve adresten bağlantı cümlesini kurar.
        /// Yerel olmayan ve öneki yazılmamış adresler doğrudan TCP'ye zorlanır ("tcp:" öneki).</summary>
        internal static string BaglantiCumlesi(BaglantiProfili p, string adres, int saniye, string veritabani = "master")
        {
            // The builder quotes each value itself, so a password containing a semicolon or a
            // quote cannot break the string.
            var b = new SqlConnectionStringBuilder
            {
                DataSource = TcpZorla(adres.Trim()),
                InitialCatalog = veritabani,
                ConnectTimeout = saniye,
                TrustServerCertificate = true,
                ApplicationName = "Minemex Raporlar"
            };
            // With Windows identity the user and password are never set; otherwise only the user
            // name is trimmed and the password is kept exactly as typed.
            if (p.WindowsKimligi) b.IntegratedSecurity = true;
            else { b.UserID = p.Kullanici.Trim(); b.Password = p.Sifre; }
            return b.ConnectionString;
        }

        /// <summary>Yerel olmayan adrese açık "tcp:" öneki verir ya da adresi olduğu gibi bırakır.</summary>
        static string TcpZorla(string adres)
        {
            // An empty address, or any address with a colon such as "tcp:srv" or "np:..." that
            // already carries a protocol prefix, is returned unchanged.
            if (adres.Length == 0 || adres.Contains(":")) return adres;
            // The host is the text before any instance or port separator, e.g. "srv\INST,1433"
            // gives "srv", so the result is "tcp:srv\INST,1433"; ".\INST" stays as it is.
            string ana = adres.Split('\\', ',')[0].Trim();
            bool yerel = ana == "." || ana.Equals("(local)", StringComparison.OrdinalIgnoreCase)
                         || ana.StartsWith("(localdb)", StringComparison.OrdinalIgnoreCase)
                         || ana.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                         || ana.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            return yerel ? adres : "tcp:" + adres;
        }

        /// <summary>
        /// Returned by BaglanAsync; SunucuBaglantisi is the string later handed to
        /// SirketleriBulAsync, and Saniye covers only the successful open.
        /// </summary>
        internal sealed class Sonuc
        {
            public string Adres;        // bağlanılan adres
            public string Tur;          // "Yakın" / "Uzak"
            public string SunucuBaglantisi; // initial catalog master olan dize
            public double Saniye;
        }

        /// <summary>Adresler sırayla denenir; son başarılı adres türü uzaksa önce uzak adres denenir.
        /// Kimlik hatasında diğer adrese geçilmez.</summary>
        internal static async Task<Sonuc> BaglanAsync(BaglantiProfili p)
        {
            // Each entry holds the type label, the trimmed address and that address's timeout,
            // near first by default.
            var adresler = new List<Tuple<string, string, int>>(); // tür, adres, süre
            if (!string.IsNullOrWhiteSpace(p.YakinAdres)) adresler.Add(Tuple.Create("Yakın", p.YakinAdres.Trim(), YakinSaniye));
            if (!string.IsNullOrWhiteSpace(p.UzakAdres)) adresler.Add(Tuple.Create("Uzak", p.UzakAdres.Trim(), UzakSaniye));
            if (adresler.Count == 0) throw new InvalidOperationException("Bu bağlantıda adres yok. Düzenle'den yakın ya da uzak adres girin.");

            if (p.SonAdresTuru == "Uzak") adresler.Reverse();
            var hatalar = new List<string>();
            foreach (var a in adresler)
            {
                string sb = BaglantiCumlesi(p, a.Item2, a.Item3, "master");
                var sure = Stopwatch.StartNew();
                try
                {
                    // The connection is opened only to prove the address works and is disposed at
                    // once.
                    using (var conn = new SqlConnection(sb)) await conn.OpenAsync();
                    return new Sonuc { Adres = a.Item2, Tur = a.Item1, SunucuBaglantisi = sb, Saniye = sure.Elapsed.TotalSeconds };
                }
                catch (SqlException ex)
                {
                    hatalar.Add(a.Item1 + " (" + a.Item2 + "): " + KisaHata(ex));
                    // Only SqlException is caught, so any other exception leaves the loop
                    // immediately without trying the next address.
                    if (ex.Number == 18456) break; // kimlik hatası diğer adreste tekrar denenmez
                }
            }
            // Reached when every tried address failed, e.g. "Yakın (srv): sunucuya ulaşılamadı
            // ...", one line per attempt.
            throw new InvalidOperationException(string.Join("\n", hatalar));
        }

        internal static string KisaHata(SqlException ex)
        {
            switch (ex.Number)
            {
                case 18456: return "kullanıcı adı ya da şifre hatalı";
                case 4060: return "veritabanına erişim yok";
                // 0: Mono'nun yönetilen SNI'si kurulamayan bağlantıyı (SNI hatası 40) bu numarayla bildirir.
                case 0: case -1: case 2: case 26: case 53: case 64: case 40: case 10060: case 10061: case 1225: return "sunucuya ulaşılamadı (adres, örnek adı, port ya da güvenlik duvarı)";
                case -2: case 258: return "sunucu cevap vermedi (adres, port ya da güvenlik duvarı)";
                case 11001: return "adres bulunamadı (yazımı kontrol edin)";
            }
            // Unlisted error numbers fall back to the first line of the server message.
            return ex.Message.Split('\n')[0].Trim();
        }

        internal sealed class Sirket
        {
            public string Kod;
            public List<string> YilVeritabanlari = new List<string>();
            /// <summary>
            /// Relies on the descending order set in SirketleriBulAsync; null when the list is
            /// empty.
            /// </summary>
            public string EnYeni { get { return YilVeritabanlari.FirstOrDefault(); } }
            /// <summary>
            /// Takes the last four characters of each name, so "…_A_2024" and "…_A_2023" give
            /// "2024, 2023".
            /// </summary>
            public string Yillar { get { return string.Join(", ", YilVeritabanlari.Select(d => d.Substring(d.Length - 4))); } }
            public override string ToString() { return Kod; }
        }

        /// <summary>Sunucudaki erişilebilir, çevrimiçi Minemex şirket veritabanlarını bulur ve şirket koduna göre, yıl yeniden eskiye sıralı gruplar.
        /// Alt çizgi SQL'de tek karakterlik joker olduğundan LIKE deseninde ESCAPE ile harfiyen aranır.</summary>
        internal static async Task<List<Sirket>> SirketleriBulAsync(string sunucuBaglantisi)
        {
            // Group 1 is the company code up to the first underscore after the prefix, and group 2
            // is the four-digit year at the end, e.g. "MIKOM_RSP_ABC_X_2024" gives ABC and 2024.
            var yil = new Regex("^" + Regex.Escape(VeritabaniOnEki) + "([^_]+)_.+_(\\d{4})$", RegexOptions.IgnoreCase);
            // Combined with the upper-cased key, "abc" and "ABC" databases merge into one company.
            var sirketler = new Dictionary<string, Sirket>(StringComparer.OrdinalIgnoreCase);
            using (var conn = new SqlConnection(sunucuBaglantisi))
            {
                await conn.OpenAsync();
                using (var cmd = new SqlCommand(@"SELECT name FROM sys.databases
                      WHERE name LIKE 'MIKOM\_RSP\_%' ESCAPE '\' AND state_desc = 'ONLINE' AND HAS_DBACCESS(name) = 1", conn))
                using (var dr = await cmd.ExecuteReaderAsync())
                    while (await dr.ReadAsync())
                    {
                        string ad = dr.GetString(0);
                        var m = yil.Match(ad);
                        // Names without a trailing four-digit year are skipped.
                        if (!m.Success) continue;
                        string kod = m.Groups[1].Value.ToUpperInvariant();
                        Sirket s; if (!sirketler.TryGetValue(kod, out s)) sirketler[kod] = s = new Sirket { Kod = kod };
                        s.YilVeritabanlari.Add(ad);
                    }
            }
            // Sorts years newest first; databases from the same year, such as different modules,
            // are then ordered by name.
            foreach (var s in sirketler.Values) s.YilVeritabanlari = s.YilVeritabanlari.OrderByDescending(d => d.Substring(d.Length - 4)).ThenBy(d => d, StringComparer.OrdinalIgnoreCase).ToList();
            return sirketler.Values.OrderBy(s => s.Kod, StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
