/*
 * Builds the report window's database side: it finds the company's year databases on the server,
 * probes the chosen one's schema, and loads customers, depots, stock cards and branches. On Shown,
 * VeritabanlariniYukleAsync fills the database combo, and selecting an item runs
 * VeritabaniDegistiAsync. That method rebuilds _baglanti, sets the capability flags from one probe
 * query, then starts index preparation and branch loading. RaporSec then reopens the current
 * report. The _yukleniyor and _subeYukleniyor flags are shared guards that stop combo change
 * handlers from reacting while the code fills those combos.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Guna.UI2.WinForms;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        /// <summary>
        /// Capability flags start true and are overwritten by the schema probe in
        /// VeritabaniDegistiAsync each time a database is selected.
        /// </summary>
        bool _urunKartiVar = true;
        bool _fDurumVar = true;
        bool _personelVar = true, _musteriVar = true, _mcpharVar = true, _mcphar2Var = true;
        bool _kategoriVar = true, _siparisSayVar = true, _kapIdVar = true;

        /// <summary>
        /// The overview panel is the report shown first; the constructor opens it through RaporSec.
        /// </summary>
        Rapor _rapor = Rapor.Panel;
        readonly ToolTip _ipucu = new ToolTip();
        readonly Label lblAySec = new Label();
        readonly ContextMenuStrip _ayMenusu = new ContextMenuStrip();
        /// <summary>
        /// Holds a measured width per grid column, keyed by the column object.
        /// </summary>
        readonly Dictionary<DataGridViewColumn, int> _icerikGenisligi = new Dictionary<DataGridViewColumn, int>();
        IContainer components = null;

        public RaporlarForm(string baglanti)
        {
            InitializeComponent();
            Icon = IkonYardimci.Uygulama;
            // The initial connection string is kept unchanged, and each year database's connection
            // is derived from it by swapping only InitialCatalog.
            _ilkBaglanti = baglanti;
            KarZararDugmeleriniKur();
            TabloGorunumu();
            dtBaslangic.Value = dtBitis.Value = DateTime.Today;
            // In overview mode the range collapses to a single day: when the end date moves to a
            // different day, the start date is pulled to it.
            dtBitis.ValueChanged += (s, e) => { if (_rapor == Rapor.Panel && dtBaslangic.Value.Date != dtBitis.Value.Date) dtBaslangic.Value = dtBitis.Value.Date; };
            AySeciminiKur();
            RaporSec(Rapor.Panel, false);
            // Export and print stay disabled until a report has produced a result.
            btnExcel.Enabled = btnYazdir.Enabled = false;
            cmbTur.Items.AddRange(new object[] { "Tümü", "İptal", "İkram", "Zayi", "Silinen adisyon" });
            cmbTur.SelectedIndex = 0;
            pnlOzet.Resize += (s, e) => OzetKartlariniYerlestir();
            dgvRapor.SizeChanged += (s, e) => KolonlariBoyutla();
            _ipucu.SetToolTip(cmbVeritabani, "Şirketin yıl veritabanları listelenir. Satış raporlarında tarihler iş gününe göredir.");
            cmbFiyat.Items.AddRange(new object[] { "Son alış (KDV dahil)", "Son alış (KDV hariç)", "Dönem içi ortalama (KDV dahil)", "Dönem içi ortalama (KDV hariç)" });
            cmbFiyat.DropDownWidth = 230;
            cmbFiyat.SelectedIndex = 0;
            cmbKarsilastir.Items.AddRange(new object[] { "Yok", "Önceki dönem", "Geçen yılın aynı dönemi" });
            cmbKarsilastir.SelectedIndex = 0;
            _ipucu.SetToolTip(cmbKarsilastir, "Önceki dönem: seçilen gün sayısı kadar hemen öncesi. Geçen yıl: aynı tarihler bir yıl önce (gerekirse önceki yıl veritabanından).");
            _ipucu.SetToolTip(cmbFiyat, "Hammadde fiyatı POS'taki alışlardan.\nSon alış: her satış günü için o güne kadarki son alışın fiyatı.\nDönem içi ortalama: yalnızca seçilen tarih aralığındaki alışların ağırlıklı ortalaması (dönemde alışı olmayan kalemde önceki ortalama).\nKDV dahil seçilince satış tutarları da KDV dahil gösterilir (maliyet oranı aynı esasla).");
            // Databases are loaded after the form is shown, so the window appears before the
            // server round-trips finish.
            Shown += async (s, e) => await VeritabanlariniYukleAsync();
            // Closing disposes the tooltip, the bold font if it was created, the context menu and
            // any hidden popup forms owned by the two date pickers.
            FormClosed += (s, e) => { _ipucu.Dispose(); _kalinYazi?.Dispose(); GizliAcilirFormlariKapat(dtBaslangic); GizliAcilirFormlariKapat(dtBitis); _ayMenusu.Dispose(); };
            EkranaSigdir.Bagla(this);
        }


        /// <summary>
        /// Uses reflection to walk the control's type chain up to, but not including, Control,
        /// reading public and private instance fields declared at each level. Any field typed as a
        /// Form that holds a live but invisible form has that form disposed. Reflection errors are
        /// swallowed, so closing the window never fails here.
        /// </summary>
        static void GizliAcilirFormlariKapat(Control denetim)
        {
            try
            {
                for (Type t = denetim.GetType(); t != null && t != typeof(Control); t = t.BaseType)
                    foreach (FieldInfo alan in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!typeof(Form).IsAssignableFrom(alan.FieldType)) continue;
                        Form f = alan.GetValue(denetim) as Form;
                        if (f != null && !f.IsDisposed && !f.Visible) f.Dispose();
                    }
            }
            catch { }
        }

        async Task VeritabanlariniYukleAsync()
        {
            string secili;
            // A malformed connection string leaves secili empty, which skips the server lookup
            // and, because of the empty check below, leaves the list empty.
            try { secili = new SqlConnectionStringBuilder(_ilkBaglanti).InitialCatalog; }
            catch { secili = ""; }

            List<string> adlar = new List<string>();
            try
            {
                if (secili.StartsWith(VeritabaniOnEki, StringComparison.OrdinalIgnoreCase))
                {
                    // The company code is the part after the prefix up to the first underscore.
                    // For example, prefix + "K1_Merkez_2024" gives "K1".
                    string sirket = secili.Substring(VeritabaniOnEki.Length).Split('_')[0];
                    // Underscores are escaped because in LIKE an underscore matches any single
                    // character. With the code "K1", the pattern is the escaped prefix + "K1\_%".
                    string kalip = (VeritabaniOnEki + sirket + "_").Replace("_", "\\_") + "%";
                    // LIKE alone accepts any suffix, so this regex narrows the list to names
                    // ending in an underscore and exactly four digits, e.g. prefix +
                    // "K1_Merkez_2023".
                    Regex yilKalibi = new Regex("^" + Regex.Escape(VeritabaniOnEki + sirket + "_") + ".+_\\d{4}$", RegexOptions.IgnoreCase);
                    using (SqlConnection conn = new SqlConnection(_ilkBaglanti))
                    {
                        await conn.OpenAsync();
                        using (SqlCommand cmd = new SqlCommand(@"SELECT name FROM sys.databases
                              WHERE name LIKE @kalip ESCAPE '\' AND state_desc = 'ONLINE' AND HAS_DBACCESS(name) = 1", conn))
                        {
                            cmd.Parameters.AddWithValue("@kalip", kalip);
                            using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                                while (await dr.ReadAsync()) { string d = dr.GetString(0); if (yilKalibi.IsMatch(d)) adlar.Add(d); }
                        }
                    }
                }
            }
            catch { /* bu bilgisayarda DRASATIX_RSP_ kaydı yoksa yalnız bulunduğu veritabanı gösterilir */ }
            // If the lookup failed or found nothing, only the connection's own database is
            // offered.
            if (adlar.Count == 0 && !string.IsNullOrEmpty(secili)) adlar.Add(secili);
            // Sorts by the last four characters as text, descending, so the newest year comes
            // first and equal years are ordered by name. Names shorter than four characters get an
            // empty key and sort last.
            adlar = adlar.OrderByDescending(a => a.Length >= 4 ? a.Substring(a.Length - 4) : "")
                         .ThenBy(a => a, StringComparer.OrdinalIgnoreCase).ToList();

            // Adding items raises no selection here; the guard still keeps the handler quiet until
            // the selection is set deliberately below.
            _yukleniyor = true;
            cmbVeritabani.Items.Clear();
            foreach (string ad in adlar) cmbVeritabani.Items.Add(new DbOgesi { Ad = ad });
            int seciliSira = adlar.FindIndex(a => a.Equals(secili, StringComparison.OrdinalIgnoreCase));
            _yukleniyor = false;
            if (cmbVeritabani.Items.Count == 0) { BosDurum("Veritabanı bulunamadı."); btnGetir.Enabled = false; return; }
            // Setting SelectedIndex fires cmbVeritabani_SelectedIndexChanged, which loads the
            // chosen database. If the original catalog is not in the list, the newest entry is
            // picked.
            cmbVeritabani.SelectedIndex = seciliSira >= 0 ? seciliSira : 0;
        }

        async void cmbVeritabani_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while the combos are being filled, or when the selection is not a database
            // item.
            if (_yukleniyor || !(cmbVeritabani.SelectedItem is DbOgesi oge)) return;
            await VeritabaniDegistiAsync(oge.Ad);
        }

        async Task VeritabaniDegistiAsync(string dbAdi)
        {
            _dbAdi = dbAdi;
            // The back point belongs to the previous database and is discarded before anything
            // else changes.
            GeriNoktasiniUnut();
            _baglanti = new SqlConnectionStringBuilder(_ilkBaglanti) { InitialCatalog = dbAdi }.ConnectionString;
            RozetYaz("●  " + dbAdi, false);
            SonucuTemizle("Yükleniyor…");
            btnGetir.Enabled = false;

            _yukleniyor = true;
            _sube = null;
            // Branch state is reset under its own guard so that clearing the branch combo does not
            // trigger a report run.
            _subeYukleniyor = true; cmbSube.Items.Clear(); cmbSube.Visible = false; _subeYukleniyor = false;
            cmbDepo.Items.Clear(); cmbStok.Items.Clear(); cmbMusteri.Items.Clear();
            try
            {
                using (SqlConnection conn = new SqlConnection(_baglanti))
                {
                    await conn.OpenAsync();
                    // One round-trip returns a single row of counts. Each flag below is true only
                    // when the count equals the number of names listed, e.g. all four sales tables
                    // present gives 4.
                    using (SqlCommand cmd = new SqlCommand(
                        @"SELECT (SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME IN ('FATFIS','FATHAR','FATODEME','BSR')),
                                 (SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME IN ('STOKHAR','STOKKART')),
                                 (SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'URUNKART' AND COLUMN_NAME = 'URUN_KOD'),
                                 (SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'FATHAR' AND COLUMN_NAME = 'F_DURUM'),
                                 (SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'PERSONEL' AND COLUMN_NAME IN ('Kod', 'ADI', 'SOYADI')),
                                 (SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'MUSTERI' AND COLUMN_NAME IN ('KOD', 'ADI')),
                                 CASE WHEN OBJECT_ID('dbo.FN_MCPHAR') IS NOT NULL THEN 1 ELSE 0 END,
                                 CASE WHEN OBJECT_ID('dbo.FN_MCPHAR2') IS NOT NULL THEN 1 ELSE 0 END,
                                 (SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'URUNKART' AND COLUMN_NAME = 'CATEGORY'),
                                 (SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'FATHAR' AND COLUMN_NAME = 'SIPARIS_SAY'),
                                 (SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME IN ('URUNSTOKDETAY', 'URUNSTOKHAR', 'STOKKART')),
                                 CASE WHEN OBJECT_ID('dbo.MASRAF') IS NOT NULL THEN 1 ELSE 0 END,
                                 CASE WHEN OBJECT_ID('dbo.FN_MASHAR') IS NOT NULL THEN 1 ELSE 0 END,
                                 CASE WHEN COL_LENGTH('dbo.FTRHAR', 'SUBE_KODU') IS NULL THEN 0 ELSE 1 END,
                                 CASE WHEN COL_LENGTH('dbo.FATHAR', 'KAP_ID') IS NULL OR COL_LENGTH('dbo.FATFIS', 'KAP_ID') IS NULL THEN 0 ELSE 1 END", conn))
                    using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                    {
                        await dr.ReadAsync();
                        _satisVar = dr.GetInt32(0) == 4; _stokVar = dr.GetInt32(1) == 2; _urunKartiVar = dr.GetInt32(2) > 0;
                        _fDurumVar = dr.GetInt32(3) > 0;
                        _personelVar = dr.GetInt32(4) == 3; _musteriVar = dr.GetInt32(5) == 2;
                        _mcpharVar = dr.GetInt32(6) == 1; _mcphar2Var = dr.GetInt32(7) == 1;
                        // Category is usable only when URUNKART also has URUN_KOD.
                        _kategoriVar = dr.GetInt32(8) > 0 && _urunKartiVar; _siparisSayVar = dr.GetInt32(9) > 0;
                        _receteVar = dr.GetInt32(10) == 3;
                        _masrafVar = dr.GetInt32(11) == 1; _fnMasharVar = dr.GetInt32(12) == 1;
                        _ftrharSubeVar = dr.GetInt32(13) == 1;
                        _kapIdVar = dr.GetInt32(14) == 1;
                    }
                    if (_musteriVar)
                    using (SqlCommand cmd = new SqlCommand(
                        @"SELECT KOD, LTRIM(RTRIM(ISNULL(ADI, '') + ' ' + ISNULL(SOYADI, ''))),
                                     COALESCE(NULLIF(LTRIM(RTRIM(CEP_TEL)), ''), NULLIF(LTRIM(RTRIM(TEL_1)), ''), TEL_2)
                              FROM   MUSTERI WHERE KOD IS NOT NULL
                              ORDER  BY CASE WHEN LTRIM(RTRIM(ISNULL(ADI, ''))) = '' THEN 1 ELSE 0 END, ADI, SOYADI, KOD", conn))
                    using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                        while (await dr.ReadAsync()) cmbMusteri.Items.Add(new MusteriOgesi { Kod = dr.GetValue(0).ToString(), Ad = dr.IsDBNull(1) ? "" : dr.GetValue(1).ToString(), Telefon = dr.IsDBNull(2) ? "" : dr.GetValue(2).ToString() });
                    if (_stokVar)
                    {
                        // "All depots" is always the first entry, so index 0 means no depot
                        // filter.
                        cmbDepo.Items.Add("Tüm depolar");
                        using (SqlCommand cmd = new SqlCommand("SELECT DISTINCT AMBAR_KOD FROM STOKHAR WHERE AMBAR_KOD IS NOT NULL AND AMBAR_KOD <> '' AND DELETED IS NULL ORDER BY AMBAR_KOD", conn))
                        using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                            while (await dr.ReadAsync()) cmbDepo.Items.Add(dr.GetValue(0).ToString());
                        cmbDepo.SelectedIndex = 0;
                        using (SqlCommand cmd = new SqlCommand("SELECT STOK_KOD, ACIKLAMA, ANA_BIRIM FROM STOKKART WHERE DELETED IS NULL AND STOK_KOD IS NOT NULL ORDER BY ACIKLAMA", conn))
                        using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                            while (await dr.ReadAsync()) cmbStok.Items.Add(new StokOgesi { Kod = dr.GetValue(0).ToString(), Ad = dr.IsDBNull(1) ? "" : dr.GetValue(1).ToString().Trim(), Birim = dr.IsDBNull(2) ? "" : dr.GetValue(2).ToString().Trim() });
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure both main capabilities are switched off and the method returns
                // before index preparation, branch loading and RaporSec. The finally block still
                // clears _yukleniyor.
                _satisVar = _stokVar = false;
                RozetYaz("●  Bağlanılamadı", true);
                BosDurum("Veritabanı okunamadı:\n" + ex.Message);
                return;
            }
            finally { _yukleniyor = false; }
            // The index task is stored rather than awaited, so other code can wait on it before
            // running reports.
            if (_satisVar || _stokVar) _indeksGorevi = IndeksleriHazirlaAsync(dbAdi);
            // Branch loading is started and not awaited; it checks on completion whether this
            // database is still selected.
            if (_satisVar) SubeleriYukleAsync(_baglanti, dbAdi);
            RaporSec(_rapor, false);
        }

        async Task IndeksleriHazirlaAsync(string dbAdi)
        {
            bool rozetDegisti = false;
            // The callback changes the badge to a "speeding up" message only while the form is
            // alive and the same database is still selected.
            string sonuc = await RaporIndeksleri.HazirlaAsync(_baglanti, tablo =>
            {
                if (IsDisposed || _dbAdi != dbAdi) return;
                RozetYaz("●  " + dbAdi + " · raporlar hızlandırılıyor…", false);
                rozetDegisti = true;
            });
            // A result that arrives after the user switched databases is dropped, so it cannot
            // overwrite the newer database's state.
            if (_dbAdi == dbAdi) _indeksSonucu = sonuc;
            if (rozetDegisti && !IsDisposed && _dbAdi == dbAdi) RozetYaz("●  " + dbAdi, false);
        }

        void RozetYaz(string metin, bool uyari)
        {
            lblRozet.Text = metin;
            pnlRozet.FillColor = uyari ? Color.FromArgb(255, 243, 205) : Color.FromArgb(231, 241, 255);
            lblRozet.ForeColor = uyari ? Color.FromArgb(133, 100, 4) : Color.FromArgb(31, 97, 141);
            // The badge width is the text width plus 28 px of padding, capped at 420. For example,
            // 200 px of text gives 228.
            int gen = Math.Min(TextRenderer.MeasureText(metin, lblRozet.Font).Width + 28, 420);
            // The badge is right-aligned 20 px from the client edge. The branches button and
            // branch combo are then placed to its left with 10 px gaps, because the badge width
            // changes with its text.
            pnlRozet.SetBounds(ClientSize.Width - 20 - gen, pnlRozet.Top, gen, pnlRozet.Height);
            btnSubeler.Left = pnlRozet.Left - btnSubeler.Width - 10; cmbSube.Left = btnSubeler.Left - cmbSube.Width - 10;
        }

        /// <summary>
        /// A null branch code is sent as DBNull, which is how "all branches" reaches the queries.
        /// </summary>
        SqlParameter SubeParametresi() => new SqlParameter("@sube", SqlDbType.NVarChar, 50) { Value = (object)_sube ?? DBNull.Value };
        string SubeAdi => (cmbSube.SelectedItem as SubeOgesi)?.ToString();

        async Task SubeleriYukleAsync(string baglanti, string dbAdi)
        {
            List<SubeOgesi> subeler = new List<SubeOgesi>();
            try
            {
                using (SqlConnection conn = new SqlConnection(baglanti))
                {
                    await conn.OpenAsync();
                    // Distinct trimmed branch codes from non-deleted adisyon headers. The long
                    // timeout allows for large header tables.
                    using (SqlCommand cmd = new SqlCommand(@"SELECT DISTINCT LTRIM(RTRIM(SUBE_KODU)) FROM FATFIS
                          WHERE  FIS_TURU = 'Adisyon' AND DELETED IS NULL AND LTRIM(RTRIM(ISNULL(SUBE_KODU, ''))) <> ''", conn) { CommandTimeout = 600 })
                    using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                        while (await dr.ReadAsync()) subeler.Add(new SubeOgesi { Kod = dr.GetString(0) });
                    string anaDb = VeritabaniOnEki + SirketKodu;
                    // Names are looked up only when there is more than one branch, because
                    // otherwise the combo stays hidden. They come from the company's main
                    // database, whose name is bracket-quoted with any ] doubled.
                    if (subeler.Count > 1)
                        try
                        {
                            using (SqlCommand cmd = new SqlCommand("SELECT KOD, ACIKLAMA FROM [" + anaDb.Replace("]", "]]") + "].dbo.AA_SUBELER WHERE KOD IS NOT NULL", conn))
                            using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                                while (await dr.ReadAsync())
                                {
                                    SubeOgesi s = subeler.FirstOrDefault(x => x.Kod.Equals(dr.GetValue(0).ToString().Trim(), StringComparison.OrdinalIgnoreCase));
                                    if (s != null && !dr.IsDBNull(1)) s.Ad = dr.GetValue(1).ToString().Trim();
                                }
                        }
                        catch (SqlException) { }
                }
            }
            catch { return; }
            // Results for a database the user has already left are discarded.
            if (IsDisposed || _dbAdi != dbAdi) return;
            _subeYukleniyor = true;
            try
            {
                cmbSube.Items.Clear(); cmbSube.Visible = subeler.Count > 1;
                if (subeler.Count <= 1) return;
                // The "all branches" entry is a plain string, so the SelectedItem cast in
                // cmbSube_SelectedIndexChanged turns it into a null branch code.
                cmbSube.Items.Add("Tüm şubeler");
                foreach (SubeOgesi s in subeler.OrderBy(s => s.ToString(), StringComparer.CurrentCultureIgnoreCase)) cmbSube.Items.Add(s);
                cmbSube.SelectedIndex = 0; cmbSube.DropDownWidth = 260;
                _ipucu.SetToolTip(cmbSube, "Bu veritabanında " + subeler.Count + " şube var. Seçilen şube bütün satış raporlarına uygulanır.");
            }
            finally { _subeYukleniyor = false; }
        }

        void cmbSube_SelectedIndexChanged(object sender, EventArgs e)
        {
            string eski = _sube;
            // _sube is updated before the guards run, so a selection made during loading still
            // sets the filter even though no report is started.
            _sube = (cmbSube.SelectedItem as SubeOgesi)?.Kod;
            if (_sube == eski || _subeYukleniyor || _yukleniyor || _baglanti == null) return;
            // The overview panel, or a report that already has a result, is rerun at once for the
            // new branch. Any other report is cleared and waits for the Get Report button.
            if (_rapor == Rapor.Panel || _sonuc != null) RaporuGetirAsync(); else SonucuTemizle("Tarih aralığını seçip Raporu Getir'e basın.");
        }

        void btnSubeler_Click(object sender, EventArgs e)
        {
            if (_baglanti == null || string.IsNullOrEmpty(SirketKodu)) return;
            // Opens the multi-branch report with a single source built from the server-level
            // connection and the company code.
            SubeRaporForm.Kaynak k = new SubeRaporForm.Kaynak { Ad = SirketKodu, SunucuBaglantisi = _ilkBaglanti, SirketKodu = SirketKodu };
            new SubeRaporForm(new SubeRaporForm.Kaynak[] { k }).Show();
        }

        // sol menü düğmesi → rapor eşlemesi
        Dictionary<Guna2Button, Rapor> MenuRaporlari => new Dictionary<Guna2Button, Rapor> {
            { btnRaporPanel, Rapor.Panel },{ btnRaporCiro, Rapor.Ciro }, { btnRaporOdeme, Rapor.Odeme },
            { btnRaporUrun, Rapor.Urun }, { btnRaporKanal, Rapor.Kanal }, { btnRaporPersonel, Rapor.Personel },
            { btnRaporIptal, Rapor.Iptal }, { btnRaporSaat, Rapor.Saat }, { btnRaporMusteri, Rapor.Musteri },
            { btnRaporStok, Rapor.Stok },{ btnRaporMaliyet, Rapor.Maliyet }, { btnRaporFire, Rapor.Fire }, { btnRaporMasraf, Rapor.Masraf }, { btnRaporKarZarar, Rapor.KarZarar },
            { btnRaporKontrol, Rapor.Kontrol } };
        /// <summary>
        /// Detail reports map to the menu button of their parent report: the statement to
        /// customers, stock movements to stock, and recipe to cost.
        /// </summary>
        static Rapor MenudekiKarsiligi(Rapor r) => r == Rapor.Ekstre ? Rapor.Musteri : r == Rapor.Hareket ? Rapor.Stok : r == Rapor.Recete ? Rapor.Maliyet : r;

        void MenuDugmesi_Click(object sender, EventArgs e)
        {
            Rapor r;
            // While a report is running, or for a button not in the map, the menu highlight is
            // restored to the current report. This undoes the checked state the click toggled.
            if (_calisiyor || !MenuRaporlari.TryGetValue((Guna2Button)sender, out r)) { MenuyuIsaretle(); return; }
            GeriNoktasiniUnut(); RaporSec(r, false);
        }

        void MenuyuIsaretle()
        {
            Rapor acik = MenudekiKarsiligi(_rapor);
            foreach (KeyValuePair<Guna2Button, Rapor> d in MenuRaporlari) d.Key.Checked = d.Value == acik;
        }

        /// <summary>
        /// Any value not listed, such as the cancellations report, falls through to the last title.
        /// </summary>
        static string RaporAdi(Rapor r) => r == Rapor.Ciro ? "Günlük Ciro" : r == Rapor.Odeme ? "Ödeme Türleri" : r == Rapor.Urun ? "En Çok Satan Ürünler" : r == Rapor.Stok ? "Stok Durumu" : r == Rapor.Hareket ? "Stok Hareket Dökümü" : r == Rapor.Kanal ? "Satış Kanalları" : r == Rapor.Personel ? "Personel Satışları" : r == Rapor.Saat ? "Saatlik Yoğunluk" : r == Rapor.Musteri ? "Müşteriler / Açık Hesap" : r == Rapor.Ekstre ? "Müşteri Ekstresi" : r == Rapor.Maliyet ? "Maliyet ve Kârlılık" : r == Rapor.Recete ? "Reçete Maliyeti" : r == Rapor.Kontrol ? "Veri Kontrolü" : r == Rapor.Fire ? "Fire ve Kayıp" : r == Rapor.Masraf ? "Masraflar" : r == Rapor.KarZarar ? "Aylık Kâr-Zarar" : r == Rapor.Panel ? "Genel Bakış" : "İptal / İkram / Zayi";
    }
}
