/*
 * Lets the user mark expense codes that are left out of net profit and builds the profit/loss
 * report whose raw data that choice is applied to. KarZararRaporuAsync reads expenses, payments, a
 * discount total and optional product categories, caches the raw results in _masrafHam and
 * _karZararHam, then formats them through KarZararGorunumu. The exclusion dialog reads that cache,
 * so it only works after a report has been fetched. Saving goes through MasrafHaricKaydet, and the
 * expense or profit/loss view that is on screen is then redrawn from cache without querying again.
 */
using Guna.UI2.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        // ==================================================================
        //  Olay bağlama
        // ==================================================================
        private void btnMasrafHaric_Click(object sender, EventArgs e)
        {
            // Does nothing while _calisiyor is true.
            if (_calisiyor) return;
            // _masrafHam stays null until a report run fills it, so the user is told to fetch a
            // report first.
            if (_masrafHam == null) { MessageBox.Show("Önce Raporu Getir'e basın; liste dönemdeki masraf kodlarıyla açılır.", "Net kâra katılmayan masraflar", MessageBoxButtons.OK, MessageBoxIcon.Information); return; }

            // The VAT-inclusive setting picks which amount column is totalled.
            string tk = SeciliKdvDahil ? "TutarKdvli" : "Tutar";
            // Totals per trimmed, case-insensitive code, so rows "kira " 100 and "KIRA" 50 become
            // one entry of 150.
            Dictionary<string, decimal> tutarlar = _masrafHam.Kayitlar.Rows.Cast<DataRow>()
                .GroupBy(r => Convert.ToString(r["Kod"]).Trim(), StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Sum(r => Ondalik(r[tk])), StringComparer.OrdinalIgnoreCase);
            // Joins codes from the expense cards with codes that have amounts, drops empty ones,
            // and sorts by total descending (codes with no amount count as 0), breaking ties by
            // name.
            List<string> kodlar = _masrafHam.Kartlar.Keys.Concat(tutarlar.Keys).Where(k => k.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderByDescending(k => { decimal v; return tutarlar.TryGetValue(k, out v) ? v : 0m; })
                .ThenBy(k => MasrafAdi(k, "")).ToList();
            // Codes saved earlier start out checked.
            HashSet<string> kayitli = MasrafHaricKodlari();

            using (Form pencere = new Form
            {
                Text = "Net kâra katılmayan masraflar", Icon = IkonYardimci.Uygulama,
                BackColor = Color.White, Font = new Font("Segoe UI", 9f),
                StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(520, 480),
                MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false,
                FormBorderStyle = FormBorderStyle.FixedDialog
            })
            {
                var ust = new Label { Text = "İşaretlenen masraflar net kâra katılmaz", Font = new Font("Segoe UI Semibold", 11f), ForeColor = RenkYazi, Location = new Point(16, 12), Size = new Size(488, 22) };
                var alt = new Label { Text = "Gider olmayan çıkışlar için (tedarikçi ödemesi, kredi taksiti…). Raporda yine görünürler, yalnızca net kârdan düşülmezler. Seçim bu bilgisayarda " + SirketKodu + " için saklanır; veritabanına yazılmaz.", ForeColor = RenkSoluk, Location = new Point(16, 38), Size = new Size(488, 50) };
                var cl = new CheckedListBox { Location = new Point(16, 92), Size = new Size(488, 330), CheckOnClick = true, BorderStyle = BorderStyle.FixedSingle, IntegralHeight = false, FormattingEnabled = true };
                foreach (string k in kodlar)
                {
                    string ad = MasrafAdi(k, "");
                    // If the name equals the code, only the code is shown; otherwise "name
                    // (code)". The amount is added only when the total is nonzero.
                    string baslik = (string.Equals(ad, k, StringComparison.OrdinalIgnoreCase) ? k : ad + "  (" + k + ")") +
                                    (tutarlar.TryGetValue(k, out decimal t) && t != 0m ? "  —  " + Para(t) : "");
                    // Each item keeps the code as Key, so saving uses the code and not the display
                    // text.
                    cl.Items.Add(new KeyValuePair<string, string>(k, baslik), kayitli.Contains(k));
                }
                // Shows only the caption, not the default KeyValuePair text.
                cl.Format += (s, ev) => ev.Value = ((KeyValuePair<string, string>)ev.ListItem).Value;
                var tamam = new Guna2Button { Text = "Kaydet", Location = new Point(404, 434), Size = new Size(100, 32), BorderRadius = 6, FillColor = Color.FromArgb(41, 128, 185), ForeColor = Color.White, Font = new Font("Segoe UI Semibold", 9f), Cursor = Cursors.Hand, DialogResult = DialogResult.OK };
                var vaz = new Guna2Button { Text = "Vazgeç", Location = new Point(296, 434), Size = new Size(100, 32), BorderRadius = 6, BorderThickness = 1, BorderColor = Color.FromArgb(206, 212, 218), FillColor = Color.White, ForeColor = RenkYazi, Font = new Font("Segoe UI Semibold", 9f), Cursor = Cursors.Hand, DialogResult = DialogResult.Cancel };
                pencere.Controls.AddRange(new Control[] { ust, alt, cl, tamam, vaz }); pencere.AcceptButton = tamam; pencere.CancelButton = vaz;
                // Closing any way other than Kaydet returns without saving or redrawing.
                if (pencere.ShowDialog(this) != DialogResult.OK) return;
                MasrafHaricKaydet(cl.CheckedItems.Cast<KeyValuePair<string, string>>().Select(p => p.Key));
            }
            // Redraws only when the open report is one that uses the exclusion list and has
            // results, reusing the last period and duration.
            if (_rapor == Rapor.Masraf && _sonuc != null) SonucuGoster(MasrafGorunumu(), Rapor.Masraf, _sonucBas, _sonucSon, _sonSure);
            else if (_rapor == Rapor.KarZarar && _sonuc != null && _karZararHam != null) SonucuGoster(KarZararGorunumu(), Rapor.KarZarar, _sonucBas, _sonucSon, _sonSure);
        }

        // ==================================================================
        //  Raporlar
        // ==================================================================
        private async Task<RaporSonucu> KarZararRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            var ham = new KarZararHam();
            // The queries are awaited one after another on the same connection.
            ham.Masraf = await MasrafHamOkuAsync(conn, bas, son);
            ham.Odemeler = await OkuAsync(conn, OdemeSorgusu, Tarih("@bas", bas), Tarih("@son", son));
            // Any failure here is swallowed, so Indirim keeps its default and the report still
            // builds. The first column of the first row holds the total.
            try { DataTable ind = await OkuAsync(conn, IndirimSorgusu, Tarih("@bas", bas), Tarih("@son", son)); if (ind.Rows.Count > 0) ham.Indirim = Ondalik(ind.Rows[0][0]); }
            catch { /* İndirim alt satırı boş kalır, rapor akar. */ }
            if (_kategoriVar)
            {
                // MAX gives one category per product code; if trimmed codes collide, the later row
                // wins in the dictionary.
                using (var cmd = new SqlCommand("SELECT URUN_KOD, MAX(CATEGORY) FROM URUNKART WHERE URUN_KOD IS NOT NULL GROUP BY URUN_KOD", conn))
                using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                    while (await dr.ReadAsync()) ham.Kategoriler[dr.GetValue(0).ToString().Trim()] = dr.IsDBNull(1) ? "" : dr.GetValue(1).ToString().Trim();
            }
            // Both caches are kept so the dialog above can rebuild the view without another query.
            _masrafHam = ham.Masraf; _karZararHam = ham;
            return KarZararGorunumu();
        }
    }
}
