/*
 * Reads bill sales for each checked company from that company's SQL Server year databases, all
 * companies in parallel, merges them, and shows them as one of five branch-comparison tables with
 * summary cards. GetirAsync checks the date range and selection, runs KaynakOkuAsync once per
 * company, merges the returned parts into one Veri and stores it in _veri; Goster then builds a
 * DataTable for the chosen view, keeps it in _tablo and binds it to the grid. Changing the view
 * only calls Goster again on the cached _veri. Grid formatting, spreadsheet export and printing
 * all read the "bicim" and "toplam" extended properties that Kolon puts on each column.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenvaBex
{
    /// <summary>
    /// Seçilen şirketlerin şubelerini aynı raporlarda yan yana karşılaştırır: şube özeti,
    /// gün gün ciro, ürünler, ödeme türleri ve satış kanalları. Her şirket kendi sunucu
    /// bağlantısıyla ve paralel okunur; okunamayan şirket atlanıp hatası gösterilir.
    /// </summary>
    public class SubeRaporForm : Form
    {
        /// <summary>Yıl veritabanlarının öneki.</summary>
        private const string VeritabaniOnEki = "MIKOM_RSP_";

        /// <summary>
        /// Last merged result, or null until a fetch succeeds; view switching, export and print
        /// check it before use.
        /// </summary>
        private Veri _veri;
        /// <summary>
        /// Table currently bound to the grid; its column extended properties drive formatting,
        /// export and ToplamMi.
        /// </summary>
        private DataTable _tablo;
        /// <summary>
        /// True for the whole of a fetch: a second GetirAsync returns at once and view changes are
        /// ignored meanwhile.
        /// </summary>
        private bool _calisiyor;
        /// <summary>
        /// Kept so that a view change, which calls Goster(null), still shows the last fetch's
        /// duration in the info line.
        /// </summary>
        private TimeSpan _sure;

        #region Örnek (Veri)

        /// <summary>Listede bir şirket; kendi sunucu bağlantısı ve şirket koduyla.</summary>
        internal sealed class Kaynak
        {
            /// <summary>
            /// Also forms the front of every branch key and of the shown branch names.
            /// </summary>
            public string Ad;              // listede ve raporda görünür
            /// <summary>
            /// Connection string for the company's server; KaynakOkuAsync keeps its credentials and
            /// only swaps the catalog per year database.
            /// </summary>
            public string SunucuBaglantisi;
            /// <summary>
            /// Appended to the database prefix to find the company's databases, and compared with
            /// sales channel names to relabel them.
            /// </summary>
            public string SirketKodu;
            public override string ToString() => Ad;
        }

        /// <summary>
        /// One row of CiroSorgusu: one branch on one day from one year database. Sube holds the
        /// Anahtar key, not the raw code. The tables sum these rows, so repeated branch-day pairs
        /// simply add up.
        /// </summary>
        private sealed class CiroSatiri
        {
            public string Sube;
            public DateTime Gun;
            public int Adisyon;
            public int Kisi;
            public int Ikram;
            public int Iptal;
            public decimal Ciro;
            public decimal IptalTutar;
        }

        /// <summary>Ürün, ödeme ve kanal tablolarının ortak satırı.</summary>
        private sealed class TutarSatiri
        {
            public string Sube;
            public string Anahtar;   // Ad'ın büyük harfi — şirketler arası eşleme için
            public string Ad;
            public decimal Tutar;
            public double Miktar;    // Ürünlerde
            public int Adisyon;      // Kanallarda
        }

        /// <summary>
        /// Used both as one company's part returned by KaynakOkuAsync and as the merged whole; Bas
        /// and Son are set only on the merged one.
        /// </summary>
        private sealed class Veri
        {
            public DateTime Bas, Son;
            public List<CiroSatiri> Ciro = new List<CiroSatiri>();
            public List<TutarSatiri> Urun = new List<TutarSatiri>();
            public List<TutarSatiri> Odeme = new List<TutarSatiri>();
            public List<TutarSatiri> Kanal = new List<TutarSatiri>();
            /// <summary>Şirket + şube anahtarı → görünen şube adı.</summary>
            public Dictionary<string, string> SubeAdi = new Dictionary<string, string>();
            /// <summary>
            /// Year databases actually read, with the prefix removed; databases skipped by the
            /// probe query are not listed.
            /// </summary>
            public List<string> Okunan = new List<string>();
            /// <summary>
            /// One "company: message" line per failure, shown in the info line, the empty state and
            /// the export header.
            /// </summary>
            public List<string> Hatalar = new List<string>();
        }

        /// <summary>Kolon satır içi toplam kolonu mu.</summary>
        private bool ToplamMi(DataGridViewColumn k)
        {
            // Maps the grid column back to its DataTable column by DataPropertyName; false when
            // there is no table, no such column, or no true "toplam" property.
            object x = _tablo != null && _tablo.Columns.Contains(k.DataPropertyName)
                       ? _tablo.Columns[k.DataPropertyName].ExtendedProperties["toplam"] : null;
            return x is bool b && b;
        }

        #endregion

        #region Sorgular

        /// <summary>
        /// Shared palette for cards, grid headers and labels.
        /// </summary>
        private static readonly Color RenkKart = Color.FromArgb(248, 249, 250);
        private static readonly Color RenkCizgi = Color.FromArgb(222, 226, 230);
        private static readonly Color RenkYazi = Color.FromArgb(33, 37, 41);
        private static readonly Color RenkSoluk = Color.FromArgb(108, 117, 125);

        /// <summary>
        /// Turkish culture for day names, card numbers and upper-casing item keys, so dotted and
        /// dotless i map correctly.
        /// </summary>
        private static readonly CultureInfo Tr = CultureInfo.GetCultureInfo("tr-TR");
        private readonly ToolTip _ipucu = new ToolTip();
        /// <summary>
        /// Bold font for Toplam cells; created once and disposed in the FormClosed handler.
        /// </summary>
        private readonly Font _kalin = new Font("Segoe UI Semibold", 9.5f);
        /// <summary>
        /// Plain-text copies of the current summary cards, rebuilt by OzetYaz and handed to the
        /// print preview.
        /// </summary>
        private readonly List<RaporBaskisi.Kart> _kartlar = new List<RaporBaskisi.Kart>();

        private const string CiroSorgusu = @"
            SELECT LTRIM(RTRIM(ISNULL(f.SUBE_KODU, ''))) AS Sube, DATEADD(dd, DATEDIFF(dd, 0, f.IL_TARIH), 0) AS Gun,
                   SUM(CASE WHEN f.DELETED IS NULL THEN 1 ELSE 0 END) AS Adisyon,
                   SUM(CASE WHEN f.DELETED IS NULL THEN ISNULL(f.KISI_SAYISI, 0) ELSE 0 END) AS Kisi,
                   SUM(CASE WHEN f.DELETED IS NULL THEN ISNULL(f.NET_TUTAR, 0) ELSE 0 END) AS Ciro,
                   SUM(CASE WHEN f.DELETED IS NULL AND f.IKR_OR >= 100 THEN 1 ELSE 0 END) AS Ikram,
                   SUM(CASE WHEN f.DELETED IS NOT NULL THEN 1 ELSE 0 END) AS Iptal,
                   SUM(CASE WHEN f.DELETED IS NOT NULL THEN ISNULL(f.NET_TUTAR, 0) ELSE 0 END) AS IptalTutar
            FROM   FATFIS f
            WHERE  f.FIS_TURU = 'Adisyon' AND f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @son)
            GROUP  BY LTRIM(RTRIM(ISNULL(f.SUBE_KODU, ''))), DATEADD(dd, DATEDIFF(dd, 0, f.IL_TARIH), 0)";

        /// <summary>Ürünler: {FATFIS} ve {KAP} RaporlarForm.FisBaglantisi ile doldurulur, {F_DURUM}
        /// kolon varsa h.F_DURUM olur. F_DURUM 2/7/8 olan kalemler sayılmaz.</summary>
        private const string UrunSorgusuSablonu = @"
            SELECT LTRIM(RTRIM(ISNULL(f.SUBE_KODU, ''))) AS Sube, MAX(h.ACIKLAMA) AS Ad,
                   SUM(ISNULL(h.ADET, 0) * ISNULL(NULLIF(h.BIRIM_ADET, 0), 1)) AS Miktar, SUM(ISNULL(h.DOVIZ_TUTARI, 0)) AS Tutar
            FROM   FATHAR h
            JOIN   {FATFIS} f ON f.FIS_NO = h.FIS_NO AND f.IL_ID = h.IL_ID AND f.FIS_TURU = h.FIS_TURU AND f.DELETED IS NULL {KAP}
            WHERE  h.DELETED IS NULL AND h.ADET <> 0 AND h.FIS_TURU = 'Adisyon'
              AND  h.IL_TARIH >= @bas AND h.IL_TARIH < DATEADD(dd, 1, @son)
              AND  ISNULL({F_DURUM}, 0) NOT IN (2, 7, 8)
              AND  CASE WHEN f.NET_TUTAR = 0 AND f.KAPANDI = 'K' THEN 1 ELSE 0 END = 0
            GROUP  BY LTRIM(RTRIM(ISNULL(f.SUBE_KODU, ''))), h.STOK_KOD";

        /// <summary>
        /// A payment is named by ODEME_TURU unless that is null or starts with "PARA ", in which
        /// case HESAP_TURU (or "(boş)") is used. GROUP BY repeats the same CASE so each name gives
        /// one row per branch.
        /// </summary>
        private const string OdemeSorgusu = @"
            SELECT LTRIM(RTRIM(ISNULL(o.SUBE_KODU, ''))) AS Sube,
                   CASE WHEN o.ODEME_TURU IS NULL OR o.ODEME_TURU LIKE 'PARA %' THEN ISNULL(o.HESAP_TURU, N'(boş)') ELSE o.ODEME_TURU END AS Ad,
                   SUM(ISNULL(o.GER_TUTAR, 0)) AS Tutar
            FROM   FATODEME o
            WHERE  o.DELETED IS NULL AND o.FIS_TURU = 'Adisyon'
              AND  o.IL_TARIH >= @bas AND o.IL_TARIH < DATEADD(dd, 1, @son)
            GROUP  BY LTRIM(RTRIM(ISNULL(o.SUBE_KODU, ''))),
                   CASE WHEN o.ODEME_TURU IS NULL OR o.ODEME_TURU LIKE 'PARA %' THEN ISNULL(o.HESAP_TURU, N'(boş)') ELSE o.ODEME_TURU END";

        /// <summary>
        /// Empty or null SATIS_TURU is grouped under "(belirtilmemiş)"; each row carries the live
        /// bill count and summed net amount for one branch and channel.
        /// </summary>
        private const string KanalSorgusu = @"
            SELECT LTRIM(RTRIM(ISNULL(f.SUBE_KODU, ''))) AS Sube,
                   ISNULL(NULLIF(LTRIM(RTRIM(f.SATIS_TURU)), ''), N'(belirtilmemiş)') AS Ad,
                   COUNT(*) AS Adisyon, SUM(ISNULL(f.NET_TUTAR, 0)) AS Tutar
            FROM   FATFIS f
            WHERE  f.DELETED IS NULL AND f.FIS_TURU = 'Adisyon'
              AND  f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @son)
            GROUP  BY LTRIM(RTRIM(ISNULL(f.SUBE_KODU, ''))), ISNULL(NULLIF(LTRIM(RTRIM(f.SATIS_TURU)), ''), N'(belirtilmemiş)')";

        #endregion

        #region Görünüm

        /// <summary>
        /// Every source is added already checked. The range defaults to the first of the current
        /// month through today, and the first fetch starts by itself when the form is shown.
        /// </summary>
        internal SubeRaporForm(IEnumerable<Kaynak> kaynaklar)
        {
            InitializeComponent();
            Icon = IkonYardimci.Uygulama;

            foreach (Kaynak k in kaynaklar)
                clbKaynak.Items.Add(k, true);
            cmbGorunum.Items.AddRange(new object[] { "Şube özeti", "Gün gün ciro", "Ürünler", "Ödeme türleri", "Satış kanalları" });
            // This fires SelectedIndexChanged, but _veri is still null, so nothing is drawn yet.
            cmbGorunum.SelectedIndex = 0;

            dtBitis.Value = DateTime.Today;
            dtBaslangic.Value = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

            // Export and print stay off until Goster binds a non-empty table.
            btnExcel.Enabled = btnYazdir.Enabled = false;
            TabloGorunumu();
            // Shows the company count until the first Goster replaces it with the branch count.
            RozetYaz("●  " + clbKaynak.Items.Count + " şirket");

            // Card widths depend on the panel width, so they are recomputed on every resize.
            pnlOzet.Resize += (s, e) => KartlariYerlestir();
            Shown += async (s, e) => await GetirAsync();
            // The tooltip and bold font are not in components, so they are disposed here.
            FormClosed += (s, e) => { _ipucu.Dispose(); _kalin.Dispose(); };
            EkranaSigdir.Bagla(this);
        }

        /// <summary>
        /// Starts the same fetch as the Shown handler; the _calisiyor guard inside GetirAsync
        /// ignores clicks during a running fetch.
        /// </summary>
        private void btnGetir_Click(object sender, EventArgs e) => GetirAsync();

        /// <summary>
        /// Validates input, reads all checked companies in parallel, merges their parts into a new
        /// Veri and draws it with Goster. The buttons are disabled during the read and only the
        /// fetch button is re-enabled afterwards.
        /// </summary>
        private async Task GetirAsync()
        {
            if (_calisiyor)
                return;
            // Only the date parts are used; the queries themselves extend the end to the next
            // midnight.
            var bas = dtBaslangic.Value.Date;
            var son = dtBitis.Value.Date;
            if (son < bas)
            {
                MessageBox.Show(this, "Bitiş tarihi başlangıçtan önce olamaz.", "Tarih", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Companies are read in the list order of the checked items.
            List<Kaynak> secili = clbKaynak.CheckedItems.Cast<Kaynak>().ToList();
            if (secili.Count == 0)
            {
                BosDurum("Soldaki listeden en az bir şirket seçin.");
                return;
            }

            // Set before the first await so a repeated click or Shown cannot start a second read;
            // the finally block clears it.
            _calisiyor = true;
            btnGetir.Enabled = btnExcel.Enabled = btnYazdir.Enabled = false;
            btnGetir.Text = "Getiriliyor…";
            BosDurum(secili.Count + " şirket okunuyor…");
            var sure = Stopwatch.StartNew();
            try
            {
                // Her şirket kendi bağlantısıyla, paralel okunur.
                var veri = new Veri { Bas = bas, Son = son };
                // All company reads start at once, each on its own connection. KaynakOkuAsync
                // turns its read errors into Hatalar lines, so one failing company still lets
                // WhenAll finish.
                var gorevler = secili.Select(k => KaynakOkuAsync(k, bas, son)).ToList();
                // WhenAll returns results in the order of secili, so merged lists and error lines
                // follow the list order.
                foreach (Veri parca in await Task.WhenAll(gorevler))
                {
                    veri.Ciro.AddRange(parca.Ciro);
                    veri.Urun.AddRange(parca.Urun);
                    veri.Odeme.AddRange(parca.Odeme);
                    veri.Kanal.AddRange(parca.Kanal);
                    foreach (KeyValuePair<string, string> a in parca.SubeAdi)
                        veri.SubeAdi[a.Key] = a.Value;
                    veri.Okunan.AddRange(parca.Okunan);
                    veri.Hatalar.AddRange(parca.Hatalar);
                }

                // Example: with one company "X", the name "X · Merkez" becomes "Merkez". A
                // single-branch company is named just "X", which lacks the prefix and stays as it
                // is.
                if (secili.Count == 1)
                {
                    // Tek şirket seçildiyse şube adlarının başındaki "Şirket · " kırpılır.
                    string onEk = secili[0].Ad + " · ";
                    foreach (string anahtar in veri.SubeAdi.Keys.ToList())
                        if (veri.SubeAdi[anahtar].StartsWith(onEk, StringComparison.Ordinal))
                            veri.SubeAdi[anahtar] = veri.SubeAdi[anahtar].Substring(onEk.Length);
                }

                // Assigned only after the full merge, so _veri never holds a half-merged result.
                _veri = veri;
                sure.Stop();
                Goster(sure.Elapsed);
            }
            catch (Exception ex)
            {
                // The earlier _veri is kept; export and print stay disabled because they were
                // turned off before the read.
                BosDurum("Rapor alınamadı:\n" + ex.Message);
            }
            finally
            {
                // Export and print are re-enabled only by Goster when the table has rows.
                _calisiyor = false;
                btnGetir.Text = "Raporu Getir";
                btnGetir.Enabled = true;
            }
        }

        /// <summary>Bir şirketin yıl veritabanlarından özet satırları. Hata şirketin
        /// Hatalar listesine yazılır, diğer şirketler etkilenmez.</summary>
        private static async Task<Veri> KaynakOkuAsync(Kaynak k, DateTime bas, DateTime son)
        {
            var v = new Veri();
            // Raw branch codes seen in revenue rows across all year databases; their count decides
            // whether names carry a branch part.
            var subeKodlari = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Branch code to description from AA_SUBELER, matched case-insensitively.
            var subeAciklama = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // Matches names made of prefix, company code, an underscore, at least one
                // character, then an underscore and four digits at the end. The bare prefix plus
                // code does not match; it is picked up as the main database below.
                var yilKalibi = new Regex("^" + Regex.Escape(VeritabaniOnEki + k.SirketKodu + "_") + ".+_(\\d{4})$",
                                         RegexOptions.IgnoreCase);
                var yillar = new List<string>();
                string anaDb = null;       // AA_SUBELER buradan okunur
                using (var conn = new SqlConnection(k.SunucuBaglantisi))
                {
                    await conn.OpenAsync();
                    using (var cmd = new SqlCommand(@"SELECT name FROM sys.databases
                          WHERE name LIKE @kalip ESCAPE '\' AND state_desc = 'ONLINE' AND HAS_DBACCESS(name) = 1", conn))
                    {
                        // Underscores are escaped because "_" is a single-character wildcard in
                        // LIKE. The pattern also returns databases of longer codes (code 01 also
                        // finds 010…), which the regex and the equality check below then drop.
                        cmd.Parameters.AddWithValue("@kalip", (VeritabaniOnEki + k.SirketKodu).Replace("_", @"\_") + "%");
                        using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                            while (await dr.ReadAsync())
                            {
                                string ad = dr.GetString(0);
                                // Names that are neither a year database nor the main database are
                                // ignored.
                                if (yilKalibi.IsMatch(ad))
                                    yillar.Add(ad);
                                else if (ad.Equals(VeritabaniOnEki + k.SirketKodu, StringComparison.OrdinalIgnoreCase))
                                    anaDb = ad;
                            }
                    }
                    if (anaDb != null)
                        try
                        {
                            // The database name is bracket-quoted with "]" doubled so it stays a
                            // single identifier. Codes are trimmed to match the trimmed codes from
                            // the queries, rows with an empty description are skipped, and a
                            // repeated code keeps the last description.
                            using (var cmd = new SqlCommand("SELECT KOD, ACIKLAMA FROM [" + anaDb.Replace("]", "]]") + "].dbo.AA_SUBELER WHERE KOD IS NOT NULL", conn))
                            using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                                while (await dr.ReadAsync())
                                    if (!dr.IsDBNull(1) && dr.GetString(1).Trim().Length > 0)
                                        subeAciklama[dr.GetValue(0).ToString().Trim()] = dr.GetString(1).Trim();
                        }
                        catch (SqlException)
                        {
                            // AA_SUBELER okunamazsa şube kodu gösterilir.
                        }
                }
                // Without a year database the company contributes one error line and no rows.
                if (yillar.Count == 0)
                {
                    v.Hatalar.Add(k.Ad + ": yıl veritabanı bulunamadı");
                    return v;
                }

                // Read in ordinal name order, which is also the order shown in the "okunan" list.
                foreach (string db in yillar.OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
                {
                    // Same server and credentials; only the catalog changes to the year database.
                    var b = new SqlConnectionStringBuilder(k.SunucuBaglantisi) { InitialCatalog = db };
                    using (var conn = new SqlConnection(b.ConnectionString))
                    {
                        await conn.OpenAsync();
                        bool fDurum, kapIdVar;
                        // The first column is -1 if any of the three tables is missing, 0 if there
                        // is no Adisyon in the range, 1 if FATHAR lacks F_DURUM, and 2 otherwise.
                        // The second column is 1 only when both FATHAR and FATFIS have KAP_ID. The
                        // IF keeps the server from compiling the FATFIS query when a table is missing.
                        using (var cmd = new SqlCommand(@"IF OBJECT_ID('dbo.FATFIS') IS NULL OR OBJECT_ID('dbo.FATHAR') IS NULL OR OBJECT_ID('dbo.FATODEME') IS NULL SELECT -1, 0
                                     ELSE SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM FATFIS WHERE FIS_TURU = 'Adisyon' AND IL_TARIH >= @bas AND IL_TARIH < DATEADD(dd, 1, @son)) THEN 0
                                          WHEN COL_LENGTH('dbo.FATHAR', 'F_DURUM') IS NULL THEN 1 ELSE 2 END,
                                     CASE WHEN COL_LENGTH('dbo.FATHAR', 'KAP_ID') IS NULL OR COL_LENGTH('dbo.FATFIS', 'KAP_ID') IS NULL THEN 0 ELSE 1 END", conn))
                        {
                            cmd.Parameters.Add(Tarih("@bas", bas));
                            cmd.Parameters.Add(Tarih("@son", son));
                            int durum, kapId;
                            using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                            {
                                await dr.ReadAsync();
                                durum = Convert.ToInt32(dr.GetValue(0));
                                kapId = Convert.ToInt32(dr.GetValue(1));
                            }
                            // A missing table (-1) or no bills in the range (0) skips the
                            // database, which is then also left out of Okunan.
                            if (durum <= 0)
                                continue;
                            // F_DURUM filtering is used only when the probe confirmed the column.
                            fDurum = durum == 2;
                            kapIdVar = kapId == 1;
                        }
                        v.Okunan.Add(db.Substring(VeritabaniOnEki.Length));
                        // The trimmed raw code is recorded before it is turned into a
                        // company-qualified key.
                        foreach (DataRow r in (await OkuAsync(conn, CiroSorgusu, bas, son)).Rows)
                        {
                            string sube = Convert.ToString(r["Sube"]);
                            subeKodlari.Add(sube);
                            v.Ciro.Add(new CiroSatiri
                            {
                                Sube = Anahtar(k, sube), Gun = Convert.ToDateTime(r["Gun"]),
                                Adisyon = Convert.ToInt32(r["Adisyon"]), Kisi = Convert.ToInt32(r["Kisi"]),
                                Ikram = Convert.ToInt32(r["Ikram"]), Iptal = Convert.ToInt32(r["Iptal"]),
                                Ciro = Ondalik(r["Ciro"]), IptalTutar = Ondalik(r["IptalTutar"]),
                            });
                        }
                        // Without the F_DURUM column the placeholder becomes a typed NULL, so
                        // ISNULL(…,0) NOT IN (2,7,8) passes every line. The template then goes
                        // through RaporlarForm.FisBaglantisi with the KAP_ID flag. Quantity is
                        // ADET times BIRIM_ADET, with a zero or null multiplier counted as 1: ADET
                        // 3 with BIRIM_ADET 0 gives 3, with BIRIM_ADET 6 gives 18.
                        foreach (DataRow r in (await OkuAsync(conn, RaporlarForm.FisBaglantisi(
                                     UrunSorgusuSablonu.Replace("{F_DURUM}", fDurum ? "h.F_DURUM" : "CAST(NULL AS int)"), kapIdVar), bas, son)).Rows)
                            v.Urun.Add(Tutar(k, r, Convert.ToDouble(r["Miktar"]), 0));
                        // Payment rows carry no quantity or bill count.
                        foreach (DataRow r in (await OkuAsync(conn, OdemeSorgusu, bas, son)).Rows)
                            v.Odeme.Add(Tutar(k, r, 0, 0));
                        foreach (DataRow r in (await OkuAsync(conn, KanalSorgusu, bas, son)).Rows)
                        {
                            // Channel rows keep their bill count alongside the amount.
                            TutarSatiri t = Tutar(k, r, 0, Convert.ToInt32(r["Adisyon"]));
                            // Kanal olarak şirket kodu geçiyorsa Salon diye gösterilir.
                            if (t.Ad.Equals(k.SirketKodu, StringComparison.OrdinalIgnoreCase))
                            {
                                // Both name and key are replaced, so this channel from several
                                // companies merges into one "Salon" row in the pivot.
                                t.Ad = "Salon"; t.Anahtar = "SALON";
                            }
                            v.Kanal.Add(t);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the first line of the message is kept. Rows already read before the failure
                // stay in the part and are still shown.
                v.Hatalar.Add(k.Ad + ": " + ex.Message.Split('\n')[0].Trim());
            }
            // Names are built only from codes seen in revenue rows; a branch found only in product
            // or payment rows gets no entry, and Goster falls back to the key with the separator
            // shown as " · ".
            foreach (string kod in subeKodlari)
            {
                // Tek şubeli şirket yalnız şirket adıyla gösterilir.
                v.SubeAdi[Anahtar(k, kod)] = subeKodlari.Count == 1
                    ? k.Ad
                    : k.Ad + " · " + (subeAciklama.TryGetValue(kod, out string ad)
                                       ? ad : (kod.Length > 0 ? kod : "(şube kodu boş)"));
            }
            return v;
        }

        /// <summary>Şirket + şube kodu: iki şirkette aynı şube kodu geçebilir.</summary>
        private static string Anahtar(Kaynak k, string subeKodu)
            => k.Ad + "\x1f" + subeKodu;

        /// <summary>
        /// Builds a pivot row keyed by the company-qualified branch. Anahtar is the trimmed name
        /// upper-cased with the Turkish culture, so "çay" and "ÇAY" land in one group.
        /// </summary>
        private static TutarSatiri Tutar(Kaynak k, DataRow r, double miktar, int adisyon)
        {
            string ad = Convert.ToString(r["Ad"]).Trim();
            return new TutarSatiri
            {
                Sube = Anahtar(k, Convert.ToString(r["Sube"])), Ad = ad, Anahtar = ad.ToUpper(Tr),
                Tutar = Ondalik(r["Tutar"]), Miktar = miktar, Adisyon = adisyon,
            };
        }

        /// <summary>
        /// The 600-second timeout applies to each report query. The whole result is loaded into
        /// memory before the next query runs on the same connection.
        /// </summary>
        private static async Task<DataTable> OkuAsync(SqlConnection conn, string sql, DateTime bas, DateTime son)
        {
            using (var cmd = new SqlCommand(sql, conn) { CommandTimeout = 600 })
            {
                cmd.Parameters.Add(Tarih("@bas", bas));
                cmd.Parameters.Add(Tarih("@son", son));
                var t = new DataTable();
                using (var dr = await cmd.ExecuteReaderAsync())
                    t.Load(dr);
                return t;
            }
        }

        private static SqlParameter Tarih(string ad, DateTime d)
            => new SqlParameter(ad, SqlDbType.DateTime) { Value = d };

        /// <summary>Para alanı; NULL sıfır sayılır.</summary>
        private static decimal Ondalik(object d) => d == null || d == DBNull.Value ? 0m : Convert.ToDecimal(d);

        /// <summary>Görünüm değişince eldeki veri yeniden biçimlenir; veritabanı yeniden okunmaz.</summary>
        private void cmbGorunum_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Passing null keeps the duration of the last fetch.
            if (_veri != null && !_calisiyor)
                Goster(null);
        }

        /// <summary>
        /// Builds the summary cards, the badge, the info line and the table for the selected view
        /// from _veri. It shows the table, or the empty-state message when the table has no rows.
        /// </summary>
        private void Goster(TimeSpan? sure)
        {
            // Only a fresh fetch updates the stored duration.
            if (sure.HasValue)
                _sure = sure.Value;
            Veri v = _veri;
            // Shown name for a branch key, falling back to "company · code" when no name was
            // built.
            Func<string, string> ad = s => v.SubeAdi.TryGetValue(s, out string a) ? a : s.Replace("\x1f", " · ");
            // The union of branch keys from revenue, product and payment rows (channel rows are
            // not included), sorted by each branch's total revenue. A branch without revenue rows
            // sorts as 0, and ties keep first-seen order because the sort is stable.
            List<string> subeler = v.Ciro.Select(c => c.Sube).Concat(v.Urun.Select(u => u.Sube)).Concat(v.Odeme.Select(o => o.Sube))
                                        .Distinct().OrderByDescending(s => v.Ciro.Where(c => c.Sube == s).Sum(c => c.Ciro)).ToList();
            decimal toplamCiro = v.Ciro.Sum(c => c.Ciro);
            int toplamAdisyon = v.Ciro.Sum(c => c.Adisyon);
            // The top card names subeler[0], the branch with the highest revenue.
            OzetYaz(subeler.Count, toplamCiro, toplamAdisyon,
                    subeler.Count > 0 ? ad(subeler[0]) : null,
                    subeler.Count > 0 ? v.Ciro.Where(c => c.Sube == subeler[0]).Sum(c => c.Ciro) : 0m);
            RozetYaz("●  " + subeler.Count + " şube");

            DataTable t;
            // Indexes follow the items added in the constructor; any other index falls back to the
            // branch summary.
            switch (cmbGorunum.SelectedIndex)
            {
                case 1: t = GunGunTablosu(subeler, ad); break;
                case 2: t = PivotTablosu(v.Urun, subeler, ad, "Ürün", true); break;
                case 3: t = PivotTablosu(v.Odeme, subeler, ad, "Ödeme Türü", false); break;
                case 4: t = PivotTablosu(v.Kanal, subeler, ad, "Kanal", false); break;
                default: t = OzetTablosu(subeler, ad); break;
            }
            _tablo = t;
            string bilgi = subeler.Count + " şube · " + v.Bas.ToString("dd.MM.yyyy") + " – " + v.Son.ToString("dd.MM.yyyy")
                         + " · " + _sure.TotalSeconds.ToString("0.0") + " sn"
                         + (v.Okunan.Count > 0 ? " · okunan: " + string.Join(", ", v.Okunan) : "")
                         + (v.Hatalar.Count > 0 ? " · ⚠ " + string.Join(" · ", v.Hatalar) : "");
            lblBilgi.Text = bilgi;
            // The info line turns amber when any company failed.
            lblBilgi.ForeColor = v.Hatalar.Count > 0 ? Color.FromArgb(133, 100, 4) : RenkSoluk;
            // The tooltip puts each " · " part on its own line so long error lists stay readable.
            _ipucu.SetToolTip(lblBilgi, bilgi.Replace(" · ", "\n"));

            // Errors take priority in the empty state, since a failed company can be the reason
            // for an empty table.
            if (t.Rows.Count == 0)
            {
                BosDurum(v.Hatalar.Count > 0
                         ? "Okunamadı:\n" + string.Join("\n", v.Hatalar)
                         : "Seçilen tarih aralığında kayıt yok.");
            }
            else
            {
                // Clearing first makes the grid drop the previous table's columns before the new
                // schema is bound and DataBindingComplete formats it.
                dgvRapor.DataSource = null;
                dgvRapor.DataSource = t.DefaultView;
                dgvRapor.Visible = true;
                lblBos.Visible = false;
                btnExcel.Enabled = btnYazdir.Enabled = true;
            }
        }

        #endregion

        #region Tablolar

        /// <summary>Şube başına adisyon, ciro, ciro payı, ortalama adisyon, kişi, satış olan gün
        /// sayısı, günlük ortalama, ikram ve iptal.</summary>
        private DataTable OzetTablosu(List<string> subeler, Func<string, string> ad)
        {
            // Column order here fixes the order of values in Rows.Add below.
            var t = new DataTable();
            Kolon(t, "Şube", typeof(string), RaporlarForm.Bicim.Metin);
            Kolon(t, "Adisyon", typeof(int), RaporlarForm.Bicim.Tamsayi, toplam: true);
            Kolon(t, "Ciro", typeof(decimal), RaporlarForm.Bicim.Para, toplam: true);
            Kolon(t, "Ciro %", typeof(double), RaporlarForm.Bicim.Yuzde, toplam: true);
            Kolon(t, "Ort. Adisyon", typeof(decimal), RaporlarForm.Bicim.Para);
            Kolon(t, "Kişi", typeof(int), RaporlarForm.Bicim.Tamsayi, toplam: true);
            Kolon(t, "Gün", typeof(int), RaporlarForm.Bicim.Tamsayi);
            Kolon(t, "Günlük Ort.", typeof(decimal), RaporlarForm.Bicim.Para);
            Kolon(t, "İkram", typeof(int), RaporlarForm.Bicim.Tamsayi, toplam: true);
            Kolon(t, "İptal", typeof(int), RaporlarForm.Bicim.Tamsayi, toplam: true);
            Kolon(t, "İptal Tutarı", typeof(decimal), RaporlarForm.Bicim.Para, toplam: true);
            // Share of revenue is taken against all branches together.
            decimal toplamCiro = _veri.Ciro.Sum(c => c.Ciro);
            foreach (string s in subeler)
            {
                List<CiroSatiri> c = _veri.Ciro.Where(x => x.Sube == s).ToList();
                decimal ciro = c.Sum(x => x.Ciro);
                int adisyon = c.Sum(x => x.Adisyon);
                // Counts distinct days with at least one live bill; days with only cancellations
                // do not count.
                int gun = c.Where(x => x.Adisyon > 0).Select(x => x.Gun).Distinct().Count();
                // Example: revenue 9000 over 60 bills on 3 days, with a grand total of 36000,
                // gives an average bill of 150, a daily average of 3000 and a share of 0.25, shown
                // as 25.0%. Zero divisors give 0.
                t.Rows.Add(ad(s), adisyon, ciro,
                           toplamCiro != 0 ? (double)(ciro / toplamCiro) : 0d,
                           adisyon > 0 ? ciro / adisyon : 0m,
                           c.Sum(x => x.Kisi), gun, gun > 0 ? ciro / gun : 0m,
                           c.Sum(x => x.Ikram), c.Sum(x => x.Iptal), c.Sum(x => x.IptalTutar));
            }
            return t;
        }

        /// <summary>Gün gün ciro: her şube bir sütun, satır sonunda günün toplamı.</summary>
        private DataTable GunGunTablosu(List<string> subeler, Func<string, string> ad)
        {
            // One row per day that has any revenue row; days with no rows at all are not listed.
            var t = new DataTable();
            Kolon(t, "Tarih", typeof(DateTime), RaporlarForm.Bicim.Tarih);
            Kolon(t, "Gün", typeof(string), RaporlarForm.Bicim.Metin);
            // Columns are written through the column itself, since a repeated or fixed-looking
            // branch name gets a numbered title from Kolon.
            var kolonlar = new Dictionary<string, DataColumn>();
            foreach (string s in subeler)
                kolonlar[s] = Kolon(t, ad(s), typeof(decimal), RaporlarForm.Bicim.Para, toplam: true);
            DataColumn toplamKolonu = Kolon(t, "Toplam", typeof(decimal), RaporlarForm.Bicim.Para, toplam: true);
            // Only days present in the data appear; the range itself is not filled out day by day.
            foreach (DateTime gun in _veri.Ciro.Select(c => c.Gun.Date).Distinct().OrderBy(g => g))
            {
                DataRow r = t.NewRow();
                r["Tarih"] = gun;
                r["Gün"] = gun.ToString("dddd", Tr);
                decimal satir = 0;
                foreach (string s in subeler)
                {
                    // Sums every row for the branch and day, so the same day coming from two year
                    // databases adds up.
                    decimal deger = _veri.Ciro.Where(x => x.Sube == s && x.Gun.Date == gun).Sum(x => x.Ciro);
                    r[kolonlar[s]] = deger;
                    satir += deger;
                }
                r[toplamKolonu] = satir;
                t.Rows.Add(r);
            }
            return t;
        }

        /// <summary>Ürün, ödeme türü ve satış kanalı tablolarının ortak biçimi: kalem, (miktar),
        /// Toplam, Pay ve şube sütunları; kalemler toplama göre büyükten küçüğe.</summary>
        private DataTable PivotTablosu(List<TutarSatiri> satirlar, List<string> subeler, Func<string, string> ad, string kalemAdi, bool miktar)
        {
            // Columns are item, optional quantity, Toplam, Pay, then one column per branch in
            // subeler order.
            var t = new DataTable();
            Kolon(t, kalemAdi, typeof(string), RaporlarForm.Bicim.Metin);
            if (miktar)
                Kolon(t, "Miktar", typeof(double), RaporlarForm.Bicim.Miktar, toplam: true);
            Kolon(t, "Toplam", typeof(decimal), RaporlarForm.Bicim.Para, toplam: true);
            Kolon(t, "Pay", typeof(double), RaporlarForm.Bicim.Yuzde, toplam: true);
            var kolonlar = new Dictionary<string, DataColumn>();
            foreach (string s in subeler)
                kolonlar[s] = Kolon(t, ad(s), typeof(decimal), RaporlarForm.Bicim.Para, toplam: true);
            decimal toplam = satirlar.Sum(x => x.Tutar);
            // Kalem adı: aynı anahtarın en çok tutarlı yazılışı.
            foreach (IGrouping<string, TutarSatiri> g in satirlar.GroupBy(x => x.Anahtar)
                                                                 .OrderByDescending(g => g.Sum(x => x.Tutar)))
            {
                DataRow r = t.NewRow();
                // Example: under key "ÇAY", spellings "Çay" worth 300 and "ÇAY" worth 100 give the
                // label "Çay".
                r[kalemAdi] = g.GroupBy(x => x.Ad).OrderByDescending(a => a.Sum(x => x.Tutar)).First().Key;
                if (miktar)
                    r["Miktar"] = g.Sum(x => x.Miktar);
                decimal gToplam = g.Sum(x => x.Tutar);
                r["Toplam"] = gToplam;
                // Share of the grand total of all rows; 0 when that total is 0.
                r["Pay"] = toplam != 0 ? (double)(gToplam / toplam) : 0d;
                foreach (string s in subeler)
                    r[kolonlar[s]] = g.Where(x => x.Sube == s).Sum(x => x.Tutar);
                t.Rows.Add(r);
            }
            return t;
        }

        /// <summary>
        /// Adds a column with its display format and, if requested, marks it as a total column for
        /// the grid, export and print.
        /// </summary>
        private static DataColumn Kolon(DataTable t, string ad, Type tip, RaporlarForm.Bicim b, bool toplam = false)
        {
            string baslik = ad;
            // Aynı başlık ikinci kez gelirse sonuna sıra numarası eklenir.
            for (int i = 2; t.Columns.Contains(baslik); i++)
                baslik = ad + " (" + i + ")";
            DataColumn c = t.Columns.Add(baslik, tip);
            c.ExtendedProperties["bicim"] = b;
            if (toplam)
                c.ExtendedProperties["toplam"] = true;
            return c;
        }

        /// <summary>
        /// Visual defaults for the grid; it stays hidden until Goster binds rows.
        /// </summary>
        private void TabloGorunumu()
        {
            dgvRapor.DefaultCellStyle.Font = new Font("Segoe UI", 9.5f);
            dgvRapor.DefaultCellStyle.ForeColor = RenkYazi;
            dgvRapor.DefaultCellStyle.SelectionBackColor = Color.FromArgb(207, 226, 255);
            dgvRapor.DefaultCellStyle.SelectionForeColor = RenkYazi;
            dgvRapor.DefaultCellStyle.Padding = new Padding(4, 0, 4, 0);
            dgvRapor.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(252, 252, 253);
            dgvRapor.ColumnHeadersDefaultCellStyle.BackColor = RenkKart;
            dgvRapor.ColumnHeadersDefaultCellStyle.ForeColor = RenkSoluk;
            dgvRapor.ColumnHeadersDefaultCellStyle.SelectionBackColor = RenkKart;
            dgvRapor.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 9f);
            dgvRapor.ColumnHeadersDefaultCellStyle.Padding = new Padding(4, 0, 4, 0);
            dgvRapor.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
            dgvRapor.ColumnHeadersHeight = 48;         // iki satırlık başlık
            dgvRapor.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvRapor.Visible = false;
        }

        private void dgvRapor_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            if (_tablo == null)
                return;
            // Each grid column is matched to its DataTable column by DataPropertyName; columns
            // without a match keep their defaults.
            foreach (DataGridViewColumn k in dgvRapor.Columns)
            {
                if (!_tablo.Columns.Contains(k.DataPropertyName))
                    continue;
                object bicim = _tablo.Columns[k.DataPropertyName].ExtendedProperties["bicim"];
                var b = bicim is RaporlarForm.Bicim x ? x : RaporlarForm.Bicim.Metin;
                bool sag = b != RaporlarForm.Bicim.Metin && b != RaporlarForm.Bicim.Tarih;
                // Money gets two decimals, integers none, quantities up to three decimals, shares
                // one-decimal percent, dates dd.MM.yyyy.
                k.DefaultCellStyle.Format = b == RaporlarForm.Bicim.Para ? "N2"
                    : b == RaporlarForm.Bicim.Tamsayi ? "N0"
                    : b == RaporlarForm.Bicim.Miktar ? "#,##0.###"
                    : b == RaporlarForm.Bicim.Yuzde ? "P1"
                    : b == RaporlarForm.Bicim.Tarih ? "dd.MM.yyyy" : "";
                k.DefaultCellStyle.Alignment = sag ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
                k.HeaderCell.Style.Alignment = k.DefaultCellStyle.Alignment;
                // Example: a money column gets at least 112 px and weight 110; the first column,
                // usually the label, gets weight 140.
                k.MinimumWidth = b == RaporlarForm.Bicim.Para ? 112 : (k.Index == 0 ? 120 : 60);
                k.FillWeight = k.Index == 0 ? 140 : (b == RaporlarForm.Bicim.Para ? 110 : 80);
                k.SortMode = DataGridViewColumnSortMode.Automatic;
            }
            // Clearing the current cell leaves no row highlighted after binding.
            dgvRapor.CurrentCell = null;
            dgvRapor.ClearSelection();
        }

        private void dgvRapor_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            // Tested by DataPropertyName, so only the column literally named "Toplam" gets the
            // bold font.
            string s = dgvRapor.Columns[e.ColumnIndex].DataPropertyName;
            if (s == "Toplam")                      // satırın kendi toplamı kalın
                e.CellStyle.Font = _kalin;
            if (e.Value is decimal d && d == 0)     // sıfırlar soluk
                e.CellStyle.ForeColor = Color.FromArgb(173, 181, 189);
        }

        #endregion

        #region Özet kartları ve yerleşim

        /// <summary>
        /// Rebuilds the summary cards from scratch: old controls are removed and disposed, and
        /// _kartlar is cleared so the print preview gets only the current cards.
        /// </summary>
        private void OzetYaz(int sube, decimal ciro, int adisyon, string enYuksek, decimal enYuksekCiro)
        {
            pnlOzet.SuspendLayout();
            foreach (Control c in pnlOzet.Controls.Cast<Control>().ToList())
            {
                pnlOzet.Controls.Remove(c);
                c.Dispose();
            }
            _kartlar.Clear();

            Kart("TOPLAM CİRO", ciro.ToString("N2", Tr) + " ₺");
            Kart("ADİSYON", adisyon.ToString("N0", Tr));
            Kart("ORTALAMA ADİSYON", (adisyon > 0 ? ciro / adisyon : 0m).ToString("N2", Tr) + " ₺");
            Kart("ŞUBE", sube.ToString());
            // The top-branch card is added only when there is at least one branch.
            if (enYuksek != null)
                Kart("EN YÜKSEK CİRO", enYuksek, enYuksekCiro.ToString("N2", Tr) + " ₺ · cironun %"
                     + (ciro != 0 ? (enYuksekCiro / ciro * 100).ToString("0.0", Tr) : "0"));

            pnlOzet.ResumeLayout();
            KartlariYerlestir();
        }

        /// <summary>
        /// Adds one card to the panel and its text copy to _kartlar. Labels cut off long values, so
        /// the full value goes into the tooltip.
        /// </summary>
        private void Kart(string baslik, string deger, string ipucu = null)
        {
            _kartlar.Add(new RaporBaskisi.Kart { Baslik = baslik, Deger = deger });
            var kart = new Guna.UI2.WinForms.Guna2Panel
            {
                BorderRadius = 8, BorderColor = RenkCizgi, BorderThickness = 1,
                FillColor = RenkKart, BackColor = Color.Transparent,
                Size = new Size(160, 62), Margin = new Padding(0, 0, 8, 0),
            };
            var l = new Label
            {
                AutoSize = false, BackColor = RenkKart, Font = new Font("Segoe UI Semibold", 7.75f),
                ForeColor = RenkSoluk, Text = baslik, Location = new Point(12, 9), Size = new Size(136, 15),
                AutoEllipsis = true,
            };
            var b = new Label
            {
                AutoSize = false, BackColor = RenkKart, Font = new Font("Segoe UI Semibold", 12f),
                ForeColor = RenkYazi, Text = deger, Location = new Point(11, 27), Size = new Size(138, 26),
                AutoEllipsis = true,
            };
            kart.Controls.Add(l);
            kart.Controls.Add(b);
            string ipucuMetni = ipucu == null ? deger : deger + "\n" + ipucu;
            // The same tooltip is set on the card and both labels, since the labels cover most of
            // the card's surface.
            _ipucu.SetToolTip(kart, ipucuMetni);
            _ipucu.SetToolTip(l, ipucuMetni);
            _ipucu.SetToolTip(b, ipucuMetni);
            pnlOzet.Controls.Add(kart);
        }

        private void KartlariYerlestir()
        {
            int n = pnlOzet.Controls.Count;
            if (n == 0)
                return;
            // Cards share the width evenly after the 8 px gaps, clamped to 120–220. Example: 864
            // px and 5 cards give (864 − 32) / 5 = 166.
            int w = Math.Max(120, Math.Min(220, (pnlOzet.ClientSize.Width - 8 * (n - 1)) / n));
            foreach (Control c in pnlOzet.Controls)
            {
                c.Width = w;
                foreach (Control l in c.Controls)
                    l.Width = w - 24;
            }
        }

        private void RozetYaz(string metin)
        {
            lblRozet.Text = metin;
            // Width is the text width plus 28 px padding, capped at 420, and the badge stays 20 px
            // from the right edge.
            int g = Math.Min(TextRenderer.MeasureText(metin, lblRozet.Font).Width + 28, 420);
            pnlRozet.SetBounds(ClientSize.Width - 20 - g, pnlRozet.Top, g, pnlRozet.Height);
        }

        /// <summary>
        /// Hides the grid and shows a centred message in its place; the export buttons are left as
        /// they are.
        /// </summary>
        private void BosDurum(string mesaj)
        {
            dgvRapor.Visible = false;
            lblBos.Text = mesaj;
            lblBos.Visible = true;
            lblBos.BringToFront();
        }

        #endregion

        #region Excel'e aktar

        /// <summary>
        /// Exports the table of the current view; _tablo and _veri are checked because the button
        /// can be clicked before any data is loaded.
        /// </summary>
        private void btnExcel_Click(object sender, EventArgs e)
        {
            if (_tablo == null || _veri == null)
                return;
            string gorunum = Convert.ToString(cmbGorunum.SelectedItem);
            using (var dlg = new SaveFileDialog
            {
                Title = "Excel'e Aktar",
                Filter = "Excel Çalışma Kitabı (*.xlsx)|*.xlsx",
                FileName = DosyaAdi() + ".xlsx",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                OverwritePrompt = true,
            })
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // The header lines carry a creation time, which the print version leaves out.
                List<string> bilgi = RaporBilgisi(olusturma: true);
                try
                {
                    // The format enum is cast by its numeric value, so its members must line up
                    // with HucreBicimi.
                    var kolonlar = _tablo.Columns.Cast<DataColumn>().Select(k => new ExcelYazici.Kolon
                    {
                        Baslik = k.ColumnName,
                        Bicim = k.ExtendedProperties["bicim"] is RaporlarForm.Bicim b ? (ExcelYazici.HucreBicimi)b : ExcelYazici.HucreBicimi.Metin,
                        Toplam = k.ExtendedProperties["toplam"] is bool tp && tp,
                    }).ToList();
                    // Rows are read through DefaultView, which the bound grid's header-click sort
                    // reorders.
                    var satirlar = _tablo.DefaultView.Cast<DataRowView>().Select(r => r.Row.ItemArray).ToList();
                    ExcelYazici.Kaydet(dlg.FileName, "Şube Karşılaştırma", "Şube Karşılaştırma · " + gorunum, bilgi, kolonlar, satirlar);
                    RaporBildirimi.Bildir("Raporlar · Excel'e Aktar", true, null, $"Şube Karşılaştırma · {gorunum} ({satirlar.Count} satır)\n" + string.Join("\n", bilgi) + "\nDosya: " + dlg.FileName);
                }
                catch (IOException ex)
                {
                    // Only IOException is handled here; the method returns without offering to
                    // open the file.
                    MessageBox.Show(this, "Dosya yazılamadı. Excel'de açıksa kapatıp tekrar deneyin.\n\n" + ex.Message,
                                    "Excel'e Aktar", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                if (MessageBox.Show(this, "Rapor kaydedildi:\n" + dlg.FileName + "\n\nDosya açılsın mı?",
                                    "Excel'e Aktar", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    try
                    {
                        // UseShellExecute opens the file with whatever program is registered for
                        // .xlsx.
                        Process.Start(new ProcessStartInfo(dlg.FileName) { UseShellExecute = true });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "Dosya açılamadı:\n\n" + ex.Message, "Excel'e Aktar", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }

        /// <summary>Şubeler, tarih aralığı, görünüm ve okunamayan şirketler — Excel başlığı ve
        /// yazdırma çıktısı aynı bilgiyi verir.</summary>
        private List<string> RaporBilgisi(bool olusturma)
        {
            var bilgi = new List<string>();
            // Distinct, because two keys can map to the same shown name.
            bilgi.Add("Şubeler: " + string.Join(", ", _veri.SubeAdi.Values.Distinct()));
            bilgi.Add("Tarih: " + _veri.Bas.ToString("dd.MM.yyyy") + " – " + _veri.Son.ToString("dd.MM.yyyy")
                      + "   ·   Görünüm: " + cmbGorunum.SelectedItem
                      + (olusturma ? "   ·   Oluşturma: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") : ""));
            if (_veri.Hatalar.Count > 0)
                bilgi.Add("Okunamayan: " + string.Join(" · ", _veri.Hatalar));
            return bilgi;
        }

        private string DosyaAdi()
        {
            // The view name and dates form the name, and any character invalid in a file name
            // becomes "_".
            string ad = "Şube Karşılaştırma " + cmbGorunum.SelectedItem + " " + _veri.Bas.ToString("yyyy-MM-dd") + "_" + _veri.Son.ToString("yyyy-MM-dd");
            foreach (char z in Path.GetInvalidFileNameChars())
                ad = ad.Replace(z, '_');
            return ad;
        }

        #endregion

        #region Yazdır (önizleme)

        private void btnYazdir_Click(object sender, EventArgs e)
        {
            if (_tablo == null || _veri == null)
                return;
            // Same title and info as the export, without the creation time; _kartlar is copied so
            // a later refresh does not change the preview's cards.
            var icerik = new RaporBaskisi.Icerik
            {
                Baslik = "Şube Karşılaştırma · " + cmbGorunum.SelectedItem,
                Bilgi = RaporBilgisi(olusturma: false),
                KisaBilgi = _veri.Bas.ToString("dd.MM.yyyy") + " – " + _veri.Son.ToString("dd.MM.yyyy"),
                Kartlar = _kartlar.ToList(),
                Tablo = RaporBaskisi.IzgaradanOku(dgvRapor, dgvRapor_CellFormatting, k => ToplamMi(k)),
                DosyaAdi = DosyaAdi(),
            };
            using (var form = new BaskiOnizlemeForm(icerik))
                form.ShowDialog(this);
        }

        #endregion

        #region Tasarım

        private Label lblBaslik;
        private Label lblAciklama;
        private Guna.UI2.WinForms.Guna2Panel pnlRozet;
        private Label lblRozet;
        private Guna.UI2.WinForms.Guna2Panel kartSube;
        private Label lblSubeBaslik;
        private CheckedListBox clbKaynak;
        private Label lblSubeNot;
        private Guna.UI2.WinForms.Guna2Panel kartFiltre;
        private Label lblBaslangic;
        private Guna.UI2.WinForms.Guna2DateTimePicker dtBaslangic;
        private Label lblBitis;
        private Guna.UI2.WinForms.Guna2DateTimePicker dtBitis;
        private Label lblGorunum;
        private Guna.UI2.WinForms.Guna2ComboBox cmbGorunum;
        private Guna.UI2.WinForms.Guna2Button btnGetir;
        private FlowLayoutPanel pnlOzet;
        private Label lblBilgi;
        private Guna.UI2.WinForms.Guna2Button btnExcel;
        private Guna.UI2.WinForms.Guna2Button btnYazdir;
        private Guna.UI2.WinForms.Guna2Panel kartTablo;
        private Label lblBos;
        private DataGridView dgvRapor;
        private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places all controls. It also wires the combo, button and grid events, so the
        /// handlers above run only through these subscriptions.
        /// </summary>
        private void InitializeComponent()
        {
            lblBaslik = new Label();
            lblAciklama = new Label();
            pnlRozet = new Guna.UI2.WinForms.Guna2Panel();
            lblRozet = new Label();
            kartSube = new Guna.UI2.WinForms.Guna2Panel();
            lblSubeBaslik = new Label();
            clbKaynak = new CheckedListBox();
            lblSubeNot = new Label();
            kartFiltre = new Guna.UI2.WinForms.Guna2Panel();
            lblBaslangic = new Label();
            dtBaslangic = new Guna.UI2.WinForms.Guna2DateTimePicker();
            lblBitis = new Label();
            dtBitis = new Guna.UI2.WinForms.Guna2DateTimePicker();
            lblGorunum = new Label();
            cmbGorunum = new Guna.UI2.WinForms.Guna2ComboBox();
            btnGetir = new Guna.UI2.WinForms.Guna2Button();
            pnlOzet = new FlowLayoutPanel();
            lblBilgi = new Label();
            btnExcel = new Guna.UI2.WinForms.Guna2Button();
            btnYazdir = new Guna.UI2.WinForms.Guna2Button();
            kartTablo = new Guna.UI2.WinForms.Guna2Panel();
            lblBos = new Label();
            dgvRapor = new DataGridView();
            pnlRozet.SuspendLayout();
            kartSube.SuspendLayout();
            kartFiltre.SuspendLayout();
            kartTablo.SuspendLayout();
            ((ISupportInitialize)dgvRapor).BeginInit();
            SuspendLayout();
            // 
            // lblBaslik
            // 
            lblBaslik.AutoSize = true;
            lblBaslik.BackColor = Color.White;
            lblBaslik.Font = new Font("Segoe UI Semibold", 16f);
            lblBaslik.ForeColor = Color.FromArgb(33, 37, 41);
            lblBaslik.Location = new Point(17, 12);
            lblBaslik.Name = "lblBaslik";
            lblBaslik.Size = new Size(196, 30);
            lblBaslik.TabIndex = 0;
            lblBaslik.Text = "Şube Karşılaştırma";
            // 
            // lblAciklama
            // 
            lblAciklama.AutoSize = true;
            lblAciklama.BackColor = Color.White;
            lblAciklama.Font = new Font("Segoe UI", 9f);
            lblAciklama.ForeColor = Color.FromArgb(108, 117, 125);
            lblAciklama.Location = new Point(20, 48);
            lblAciklama.Name = "lblAciklama";
            lblAciklama.Size = new Size(560, 15);
            lblAciklama.TabIndex = 1;
            lblAciklama.Text = "Şubelerin ciro, ürün, ödeme ve kanal satışları yan yana ve toplamıyla. Kurallar Raporlar'daki ilgili raporlarla aynı.";
            // 
            // pnlRozet
            // 
            pnlRozet.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            pnlRozet.BackColor = Color.Transparent;
            pnlRozet.BorderRadius = 13;
            pnlRozet.Controls.Add(lblRozet);
            pnlRozet.FillColor = Color.FromArgb(231, 241, 255);
            pnlRozet.Location = new Point(900, 22);
            pnlRozet.Name = "pnlRozet";
            pnlRozet.Size = new Size(220, 28);
            pnlRozet.TabIndex = 2;
            // 
            // lblRozet
            // 
            lblRozet.BackColor = Color.Transparent;
            lblRozet.Dock = DockStyle.Fill;
            lblRozet.Font = new Font("Segoe UI Semibold", 8.5f);
            lblRozet.ForeColor = Color.FromArgb(31, 97, 141);
            lblRozet.Location = new Point(0, 0);
            lblRozet.Name = "lblRozet";
            lblRozet.Size = new Size(220, 28);
            lblRozet.TabIndex = 0;
            lblRozet.Text = "●  Şubeler";
            lblRozet.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // kartSube
            // 
            kartSube.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            kartSube.BackColor = Color.Transparent;
            kartSube.BorderColor = Color.FromArgb(222, 226, 230);
            kartSube.BorderRadius = 8;
            kartSube.BorderThickness = 1;
            kartSube.Controls.Add(lblSubeBaslik);
            kartSube.Controls.Add(clbKaynak);
            kartSube.Controls.Add(lblSubeNot);
            kartSube.FillColor = Color.FromArgb(248, 249, 250);
            kartSube.Location = new Point(20, 84);
            kartSube.Name = "kartSube";
            kartSube.Size = new Size(220, 616);
            kartSube.TabIndex = 3;
            // 
            // lblSubeBaslik
            // 
            lblSubeBaslik.AutoSize = true;
            lblSubeBaslik.BackColor = Color.FromArgb(248, 249, 250);
            lblSubeBaslik.Font = new Font("Segoe UI Semibold", 8f);
            lblSubeBaslik.ForeColor = Color.FromArgb(108, 117, 125);
            lblSubeBaslik.Location = new Point(16, 14);
            lblSubeBaslik.Name = "lblSubeBaslik";
            lblSubeBaslik.Size = new Size(66, 13);
            lblSubeBaslik.TabIndex = 0;
            lblSubeBaslik.Text = "ŞİRKETLER";
            // 
            // clbKaynak
            // 
            clbKaynak.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            clbKaynak.BackColor = Color.FromArgb(248, 249, 250);
            clbKaynak.BorderStyle = BorderStyle.None;
            clbKaynak.CheckOnClick = true;
            clbKaynak.Font = new Font("Segoe UI", 9.75f);
            clbKaynak.ForeColor = Color.FromArgb(33, 37, 41);
            clbKaynak.IntegralHeight = false;
            clbKaynak.Location = new Point(12, 36);
            clbKaynak.Name = "clbKaynak";
            clbKaynak.Size = new Size(198, 500);
            clbKaynak.TabIndex = 1;
            // 
            // lblSubeNot
            // 
            lblSubeNot.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lblSubeNot.BackColor = Color.FromArgb(248, 249, 250);
            lblSubeNot.Font = new Font("Segoe UI", 8.25f);
            lblSubeNot.ForeColor = Color.FromArgb(108, 117, 125);
            lblSubeNot.Location = new Point(14, 544);
            lblSubeNot.Name = "lblSubeNot";
            lblSubeNot.Size = new Size(194, 62);
            lblSubeNot.TabIndex = 2;
            lblSubeNot.Text = "Bir şirketin veritabanında birden fazla şube (SUBE_KODU) varsa her şube ayrı satır olarak gelir.";
            // 
            // kartFiltre
            // 
            kartFiltre.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            kartFiltre.BackColor = Color.Transparent;
            kartFiltre.BorderColor = Color.FromArgb(222, 226, 230);
            kartFiltre.BorderRadius = 8;
            kartFiltre.BorderThickness = 1;
            kartFiltre.Controls.Add(lblBaslangic);
            kartFiltre.Controls.Add(dtBaslangic);
            kartFiltre.Controls.Add(lblBitis);
            kartFiltre.Controls.Add(dtBitis);
            kartFiltre.Controls.Add(lblGorunum);
            kartFiltre.Controls.Add(cmbGorunum);
            kartFiltre.Controls.Add(btnGetir);
            kartFiltre.FillColor = Color.FromArgb(248, 249, 250);
            kartFiltre.Location = new Point(256, 84);
            kartFiltre.Name = "kartFiltre";
            kartFiltre.Size = new Size(864, 66);
            kartFiltre.TabIndex = 4;
            // 
            // lblBaslangic
            // 
            lblBaslangic.AutoSize = true;
            lblBaslangic.BackColor = Color.FromArgb(248, 249, 250);
            lblBaslangic.Font = new Font("Segoe UI Semibold", 8f);
            lblBaslangic.ForeColor = Color.FromArgb(108, 117, 125);
            lblBaslangic.Location = new Point(14, 8);
            lblBaslangic.Name = "lblBaslangic";
            lblBaslangic.Size = new Size(65, 13);
            lblBaslangic.TabIndex = 0;
            lblBaslangic.Text = "BAŞLANGIÇ";
            // 
            // dtBaslangic
            // 
            dtBaslangic.BackColor = Color.Transparent;
            dtBaslangic.BorderColor = Color.FromArgb(206, 212, 218);
            dtBaslangic.BorderRadius = 6;
            dtBaslangic.BorderThickness = 1;
            dtBaslangic.Checked = true;
            dtBaslangic.CheckedState.BorderColor = Color.FromArgb(206, 212, 218);
            dtBaslangic.CheckedState.FillColor = Color.White;
            dtBaslangic.CustomFormat = "dd.MM.yyyy";
            dtBaslangic.FillColor = Color.White;
            dtBaslangic.Font = new Font("Segoe UI", 9f);
            dtBaslangic.ForeColor = Color.FromArgb(33, 37, 41);
            dtBaslangic.Format = DateTimePickerFormat.Custom;
            dtBaslangic.Location = new Point(12, 26);
            dtBaslangic.Name = "dtBaslangic";
            dtBaslangic.Size = new Size(128, 30);
            dtBaslangic.TabIndex = 1;
            dtBaslangic.Value = new DateTime(2026, 1, 1, 0, 0, 0, 0);
            // 
            // lblBitis
            // 
            lblBitis.AutoSize = true;
            lblBitis.BackColor = Color.FromArgb(248, 249, 250);
            lblBitis.Font = new Font("Segoe UI Semibold", 8f);
            lblBitis.ForeColor = Color.FromArgb(108, 117, 125);
            lblBitis.Location = new Point(154, 8);
            lblBitis.Name = "lblBitis";
            lblBitis.Size = new Size(32, 13);
            lblBitis.TabIndex = 2;
            lblBitis.Text = "BİTİŞ";
            // 
            // dtBitis
            // 
            dtBitis.BackColor = Color.Transparent;
            dtBitis.BorderColor = Color.FromArgb(206, 212, 218);
            dtBitis.BorderRadius = 6;
            dtBitis.BorderThickness = 1;
            dtBitis.Checked = true;
            dtBitis.CheckedState.BorderColor = Color.FromArgb(206, 212, 218);
            dtBitis.CheckedState.FillColor = Color.White;
            dtBitis.CustomFormat = "dd.MM.yyyy";
            dtBitis.FillColor = Color.White;
            dtBitis.Font = new Font("Segoe UI", 9f);
            dtBitis.ForeColor = Color.FromArgb(33, 37, 41);
            dtBitis.Format = DateTimePickerFormat.Custom;
            dtBitis.Location = new Point(152, 26);
            dtBitis.Name = "dtBitis";
            dtBitis.Size = new Size(128, 30);
            dtBitis.TabIndex = 3;
            dtBitis.Value = new DateTime(2026, 1, 1, 0, 0, 0, 0);
            // 
            // lblGorunum
            // 
            lblGorunum.AutoSize = true;
            lblGorunum.BackColor = Color.FromArgb(248, 249, 250);
            lblGorunum.Font = new Font("Segoe UI Semibold", 8f);
            lblGorunum.ForeColor = Color.FromArgb(108, 117, 125);
            lblGorunum.Location = new Point(294, 8);
            lblGorunum.Name = "lblGorunum";
            lblGorunum.Size = new Size(58, 13);
            lblGorunum.TabIndex = 4;
            lblGorunum.Text = "GÖRÜNÜM";
            // 
            // cmbGorunum
            // 
            cmbGorunum.BackColor = Color.Transparent;
            cmbGorunum.BorderColor = Color.FromArgb(206, 212, 218);
            cmbGorunum.BorderRadius = 6;
            cmbGorunum.DrawMode = DrawMode.OwnerDrawFixed;
            cmbGorunum.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbGorunum.FocusedColor = Color.FromArgb(41, 128, 185);
            cmbGorunum.FocusedState.BorderColor = Color.FromArgb(41, 128, 185);
            cmbGorunum.Font = new Font("Segoe UI", 9f);
            cmbGorunum.ForeColor = Color.FromArgb(33, 37, 41);
            cmbGorunum.ItemHeight = 24;
            cmbGorunum.Location = new Point(292, 26);
            cmbGorunum.Name = "cmbGorunum";
            cmbGorunum.Size = new Size(210, 30);
            cmbGorunum.TabIndex = 5;
            cmbGorunum.SelectedIndexChanged += cmbGorunum_SelectedIndexChanged;
            // 
            // btnGetir
            // 
            btnGetir.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnGetir.BorderRadius = 6;
            btnGetir.Cursor = Cursors.Hand;
            btnGetir.DisabledState.FillColor = Color.FromArgb(233, 236, 239);
            btnGetir.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnGetir.FillColor = Color.FromArgb(41, 128, 185);
            btnGetir.Font = new Font("Segoe UI Semibold", 9.75f);
            btnGetir.ForeColor = Color.White;
            btnGetir.HoverState.FillColor = Color.FromArgb(31, 97, 141);
            btnGetir.Location = new Point(712, 18);
            btnGetir.Name = "btnGetir";
            btnGetir.Size = new Size(138, 36);
            btnGetir.TabIndex = 6;
            btnGetir.Text = "Raporu Getir";
            btnGetir.Click += btnGetir_Click;
            // 
            // pnlOzet
            // 
            pnlOzet.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pnlOzet.BackColor = Color.White;
            pnlOzet.Location = new Point(256, 160);
            pnlOzet.Margin = new Padding(0);
            pnlOzet.Name = "pnlOzet";
            pnlOzet.Size = new Size(864, 64);
            pnlOzet.TabIndex = 5;
            pnlOzet.WrapContents = false;
            // 
            // lblBilgi
            // 
            lblBilgi.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblBilgi.AutoEllipsis = true;
            lblBilgi.BackColor = Color.White;
            lblBilgi.Font = new Font("Segoe UI", 8.75f);
            lblBilgi.ForeColor = Color.FromArgb(108, 117, 125);
            lblBilgi.Location = new Point(258, 234);
            lblBilgi.Name = "lblBilgi";
            lblBilgi.Size = new Size(586, 32);
            lblBilgi.TabIndex = 6;
            lblBilgi.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // btnExcel
            // 
            btnExcel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnExcel.BorderColor = Color.FromArgb(206, 212, 218);
            btnExcel.BorderRadius = 6;
            btnExcel.BorderThickness = 1;
            btnExcel.Cursor = Cursors.Hand;
            btnExcel.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            btnExcel.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            btnExcel.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnExcel.FillColor = Color.White;
            btnExcel.Font = new Font("Segoe UI Semibold", 9.75f);
            btnExcel.ForeColor = Color.FromArgb(25, 135, 84);
            btnExcel.HoverState.BorderColor = Color.FromArgb(25, 135, 84);
            btnExcel.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnExcel.Location = new Point(980, 234);
            btnExcel.Name = "btnExcel";
            btnExcel.Size = new Size(140, 32);
            btnExcel.TabIndex = 7;
            btnExcel.Text = "Excel'e Aktar";
            btnExcel.Click += btnExcel_Click;
            // 
            // btnYazdir
            // 
            btnYazdir.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnYazdir.BorderColor = Color.FromArgb(206, 212, 218);
            btnYazdir.BorderRadius = 6;
            btnYazdir.BorderThickness = 1;
            btnYazdir.Cursor = Cursors.Hand;
            btnYazdir.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            btnYazdir.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            btnYazdir.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnYazdir.FillColor = Color.White;
            btnYazdir.Font = new Font("Segoe UI Semibold", 9.75f);
            btnYazdir.ForeColor = Color.FromArgb(31, 97, 141);
            btnYazdir.HoverState.BorderColor = Color.FromArgb(31, 97, 141);
            btnYazdir.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnYazdir.Location = new Point(852, 234);
            btnYazdir.Name = "btnYazdir";
            btnYazdir.Size = new Size(120, 32);
            btnYazdir.TabIndex = 30;
            btnYazdir.Text = "Yazdır / PDF";
            btnYazdir.Click += btnYazdir_Click;
            // 
            // kartTablo
            // 
            kartTablo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            kartTablo.BackColor = Color.Transparent;
            kartTablo.BorderColor = Color.FromArgb(222, 226, 230);
            kartTablo.BorderRadius = 8;
            kartTablo.BorderThickness = 1;
            kartTablo.Controls.Add(lblBos);
            kartTablo.Controls.Add(dgvRapor);
            kartTablo.FillColor = Color.White;
            kartTablo.Location = new Point(256, 276);
            kartTablo.Name = "kartTablo";
            kartTablo.Padding = new Padding(2, 8, 2, 8);
            kartTablo.Size = new Size(864, 424);
            kartTablo.TabIndex = 8;
            // 
            // lblBos
            // 
            lblBos.BackColor = Color.White;
            lblBos.Dock = DockStyle.Fill;
            lblBos.Font = new Font("Segoe UI", 9.75f);
            lblBos.ForeColor = Color.FromArgb(108, 117, 125);
            lblBos.Location = new Point(2, 8);
            lblBos.Name = "lblBos";
            lblBos.Size = new Size(860, 408);
            lblBos.TabIndex = 1;
            lblBos.Text = "Tarih aralığını seçip Raporu Getir'e basın.";
            lblBos.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // dgvRapor
            // 
            dgvRapor.AllowUserToAddRows = false;
            dgvRapor.AllowUserToDeleteRows = false;
            dgvRapor.AllowUserToResizeRows = false;
            dgvRapor.BackgroundColor = Color.White;
            dgvRapor.BorderStyle = BorderStyle.None;
            dgvRapor.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            dgvRapor.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dgvRapor.ColumnHeadersHeight = 38;
            dgvRapor.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dgvRapor.Dock = DockStyle.Fill;
            dgvRapor.EnableHeadersVisualStyles = false;
            dgvRapor.GridColor = Color.FromArgb(233, 236, 239);
            dgvRapor.Location = new Point(2, 8);
            dgvRapor.Name = "dgvRapor";
            dgvRapor.ReadOnly = true;
            dgvRapor.RowHeadersVisible = false;
            dgvRapor.RowTemplate.Height = 32;
            dgvRapor.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvRapor.Size = new Size(860, 408);
            dgvRapor.TabIndex = 0;
            dgvRapor.CellFormatting += dgvRapor_CellFormatting;
            dgvRapor.DataBindingComplete += dgvRapor_DataBindingComplete;
            // 
            // SubeRaporForm
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(1140, 720);
            Controls.Add(kartTablo);
            Controls.Add(btnExcel);
            Controls.Add(btnYazdir);
            Controls.Add(lblBilgi);
            Controls.Add(pnlOzet);
            Controls.Add(kartFiltre);
            Controls.Add(kartSube);
            Controls.Add(pnlRozet);
            Controls.Add(lblAciklama);
            Controls.Add(lblBaslik);
            Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            MinimumSize = new Size(1000, 700);
            Name = "SubeRaporForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Şube Karşılaştırma";
            pnlRozet.ResumeLayout(false);
            kartSube.ResumeLayout(false);
            kartSube.PerformLayout();
            kartFiltre.ResumeLayout(false);
            kartFiltre.PerformLayout();
            kartTablo.ResumeLayout(false);
            ((ISupportInitialize)dgvRapor).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
