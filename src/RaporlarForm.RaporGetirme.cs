/*
 * Selects a report, lays out the filter bar for it, runs its query and shows the result in the
 * grid or the summary panel. RaporSec stores the choice in _rapor, shows only the filters that
 * report uses, and blocks reports whose tables are missing; it then either fetches or shows a
 * hint. RaporuGetirAsync copies _rapor, _baglanti and _sube, opens one SqlConnection, calls the
 * matching report method and merges comparison data. It drops the result if any of those fields
 * changed while it ran. The _calisiyor flag stops two fetches from overlapping. OkuAsync runs
 * every report query after FisBaglantisi rewrites its FATFIS placeholders.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Guna.UI2.WinForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvaBex
{
    /// <summary>
    /// Raporlar: POS'un yatay liste şablonundan bağımsız, sorguyla üretilen
    /// salt okunur raporlar (ciro, ürün satışı, ödeme dağılımı, stok özeti /
    /// günlük hareket, stok hareket dökümü, kanal, personel, iptal denetimi,
    /// saatlik yoğunluk).
    /// </summary>
    public partial class RaporlarForm : Form
    {
        /// <summary>Rapor başlığındaki kısa açıklama (POS'taki butonun ipucu metni).</summary>
        private static string RaporAciklamasi(Rapor r)
        {
            // Any Rapor value without its own case, Rapor.Iptal among them, gets the default text
            // about cancelled, complimentary and wasted lines.
            switch (r)
            {
                case Rapor.Ciro: return "İş günü başına adisyon sayısı, ciro (indirim ve ikram düşülmüş, KDV dahil), ortalama adisyon ve iptaller.";
                case Rapor.Odeme: return "Satış ödemeleri türlerine göre (para üstü düşülmüş). Tahsilatlar ayrı. Görünümden günlere göre dağılım seçilebilir.";
                case Rapor.Urun: return "Ürün bazında satış (satır tutarı, adisyon indirimi düşülmeden). İkram, iptal ve zayi ayrı kolonlarda. Görünümden kategoriler seçilebilir.";
                case Rapor.Stok: return "Devir + giriş − çıkış = kalan (POS'un stok hesabıyla aynı); değer seçilen alış fiyatıyla. Satıra çift tıklayınca hareket dökümü açılır.";
                case Rapor.Hareket: return "Seçilen stoğun hareketleri ve yürüyen bakiyesi. Adisyon düşümleri gün başına tek satırda toplanır.";
                case Rapor.Kanal: return "Salon, paket ve platformlara (Yemeksepeti, Trendyol, Getir…) göre adisyon, ciro ve ortalama sepet.";
                case Rapor.Personel: return "Satırı giren kullanıcıya göre satış (ilk sipariş / ek sipariş) ve kullanıcının yaptığı iptal ve ikramlar.";
                case Rapor.Saat: return "Adisyonların açıldığı saate göre yoğunluk; gün, iş günüdür (gece yarısından sonrası o geceye sayılır). Görünümü üstten seçin.";
                case Rapor.Musteri: return "Dönemdeki siparişler ve bitiş tarihi itibarıyla açık hesap bakiyesi (POS cari bakiyesi; pozitif = müşteri borçlu). Çift tıklayınca ekstre açılır.";
                case Rapor.Ekstre: return "Müşterinin borç / alacak hareketleri ve yürüyen bakiyesi (POS'un müşteri ekstresiyle aynı kaynak: FN_MCPHAR2).";
                case Rapor.Maliyet: return "Satılan ürünlerin reçete maliyeti ve brüt kâr. Hammadde fiyatı POS'taki alışlardan (son alış ya da dönem içi ortalama, KDV dahil / hariç). Çift tıklayınca reçete açılır.";
                case Rapor.Fire: return "Teorik tüketim (adisyon ve üretim düşümü), kayıtlı fire / zayi ve sayım farkı; kayıp tutarı seçilen alış fiyatıyla. Açılış sayımı sayılmaz.";
                case Rapor.Masraf: return "Masraf faturaları ve kasa / banka / cari masraf ödemeleri. Satış varsa tahmini net kâr: satış − reçete maliyeti − masraf.";
                case Rapor.KarZarar: return "Kategori başına satış, reçete maliyeti ve brüt kâr; ödeme türüne göre komisyon, masraflar ve net kâr. Ayı AY SEÇ ile seçin; komisyon oranlarını sağ üstten girin.";
                case Rapor.Kontrol: return "Açık adisyon, gün sonu, eksi stok, reçete ve alış eksikleri. Satış kontrolleri tarih aralığına, stok bitiş tarihine göre. Özette çift tıklayınca bulgular açılır.";
                case Rapor.Panel: return "Seçilen iş gününün özeti: ciro ve düne / geçen haftanın aynı gününe göre farkı, açık adisyonlar, saatlik ciro, en çok satan ürünler ve ödemeler. Bugün seçiliyken açık iş günü gösterilir.";
                case Rapor.Recete: return "Ürünün 1 biriminin reçetesi hammaddeye kadar açılmış hâli ve kalem kalem maliyeti (seçilen alış fiyatıyla).";
                default: return "İptal, ikram ve zayi satırları ile silinen adisyonlar; kim girdi, kim işlem yaptı, saat kaçta. Üstteki Tür seçimiyle yalnızca birini gösterebilirsiniz.";
            }
        }

        /// <summary>Raporun başlığındaki ad (seçili ürün / stok / müşteri eklenerek).</summary>
        private string RaporBasligi(Rapor r)
        {
            // The recipe title gets the product name only once _receteUrunu is set; otherwise the
            // plain name from RaporAdi is used.
            if (r == Rapor.Recete && _receteUrunu != null)
                return RaporAdi(r) + " · " + _receteUrunu.Ad;
            // The type pattern fails when nothing is selected, so the title falls back to the
            // plain report name.
            if (r == Rapor.Hareket && cmbStok.SelectedItem is StokOgesi s)
                return RaporAdi(r) + " · " + s.Ad;
            // A customer with a blank name is shown by code; a real name is trimmed before it is
            // appended.
            if (r == Rapor.Ekstre && cmbMusteri.SelectedItem is MusteriOgesi mu)
                return RaporAdi(r) + " · " + (string.IsNullOrWhiteSpace(mu.Ad) ? mu.Kod : mu.Ad.Trim());
            return RaporAdi(r);
        }

        /// <summary>Sayfadaki koyu sınır çizgisinin altındaki açıklama.</summary>
        private string SayfaAciklamasi(Rapor r)
        {
            // YariMamul chooses the production-recipe wording ("1 ana birimi") over the
            // product-recipe wording.
            if (r == Rapor.Recete && _receteUrunu != null)
                return _receteUrunu.Kod + " · "
                    + (_receteUrunu.YariMamul
                        ? "üretim reçetesi: 1 ana biriminin hammaddeye kadar açılmış hâli ve kalem kalem maliyeti (seçilen alış fiyatıyla)."
                        : "ürün reçetesi: 1 biriminin hammaddeye kadar açılmış hâli ve kalem kalem maliyeti (seçilen alış fiyatıyla).");
            // The unit segment is dropped when Birim is null or empty, so no stray separator
            // appears.
            if (r == Rapor.Hareket && cmbStok.SelectedItem is StokOgesi s)
                return s.Kod + (string.IsNullOrEmpty(s.Birim) ? "" : " · " + s.Birim) + " · " + RaporAciklamasi(r);
            if (r == Rapor.Ekstre && cmbMusteri.SelectedItem is MusteriOgesi mu)
                return mu.Kod + (string.IsNullOrWhiteSpace(mu.Telefon) ? "" : " · " + mu.Telefon.Trim())
                    + " · " + RaporAciklamasi(r);
            return RaporAciklamasi(r);
        }

        /// <summary>
        /// Writes the title and description together and copies the description into a tooltip so
        /// long text can still be read in full.
        /// </summary>
        private void BaslikYaz(Rapor r)
        {
            lblRaporBaslik.Text = RaporBasligi(r);
            lblRaporAciklama.Text = SayfaAciklamasi(r);
            _ipucu.SetToolTip(lblRaporAciklama, lblRaporAciklama.Text);
        }

        /// <summary>
        /// Order matters: layout first, then the missing-table check, then the choice between
        /// fetching and a hint. getir asks for an immediate fetch; the Panel report fetches even
        /// when getir is false.
        /// </summary>
        private void RaporSec(Rapor r, bool getir)
        {
            _rapor = r;
            MenuyuIsaretle();
            BaslikYaz(r);
            // Fire also reads stock movements, so it gets the depot filter and the stock-table
            // check along with Stok and Hareket.
            bool stokKullanir = r == Rapor.Stok || r == Rapor.Hareket || r == Rapor.Fire;
            lblDepo.Visible = cmbDepo.Visible = stokKullanir;
            lblStok.Visible = cmbStok.Visible = r == Rapor.Hareket;
            lblMusteri.Visible = cmbMusteri.Visible = r == Rapor.Ekstre;
            lblTur.Visible = cmbTur.Visible = r == Rapor.Iptal;
            bool gorunumKullanir = r == Rapor.Saat || r == Rapor.Musteri || r == Rapor.Urun
                                   || r == Rapor.Odeme || r == Rapor.Maliyet || r == Rapor.Kontrol
                                   || r == Rapor.Masraf;
            lblGorunum.Visible = cmbGorunum.Visible = gorunumKullanir;
            GorunumSecenekleriniYaz(r);
            bool maliyetVeReceteRaporu = r == Rapor.Maliyet || r == Rapor.Recete;
            lblFiyat.Visible = cmbFiyat.Visible = maliyetVeReceteRaporu
                || r == Rapor.Stok || r == Rapor.Fire || r == Rapor.Masraf || r == Rapor.KarZarar;
            // Recete and KarZarar hide the view combo, so the price combo takes its slot. Stok and
            // Fire put it 14 px right of the depot combo, and Maliyet and Masraf put it 14 px
            // right of the visible view combo.
            cmbFiyat.Left = (r == Rapor.Recete || r == Rapor.KarZarar) ? cmbGorunum.Left
                            : (r == Rapor.Stok || r == Rapor.Fire) ? cmbDepo.Right + 14
                            : cmbGorunum.Right + 14;
            lblFiyat.Left = cmbFiyat.Left + 2;
            // The comparison filter shows only for reports where KarsilastirmaKolonlari returns
            // column definitions.
            lblKarsilastir.Visible = cmbKarsilastir.Visible = KarsilastirmaKolonlari(r) != null;
            btnMasrafHaric.Visible = (r == Rapor.Masraf || r == Rapor.KarZarar)
                                     && _baglanti != null && _masrafVar;
            btnKomisyon.Visible = r == Rapor.KarZarar && _baglanti != null;
            // The commission button's right edge sits 10 px left of the expense button when
            // expenses exist. Otherwise it lines up with that hidden button's right edge and takes
            // its place.
            btnKomisyon.Left = (_masrafVar ? btnMasrafHaric.Left - 10 : btnMasrafHaric.Right) - btnKomisyon.Width;
            // The comparison combo follows the view combo when that is visible; otherwise it moves
            // into its slot.
            cmbKarsilastir.Left = gorunumKullanir ? cmbGorunum.Right + 14 : cmbGorunum.Left;
            lblKarsilastir.Left = cmbKarsilastir.Left + 2;
            bool panel = r == Rapor.Panel;
            // Zero marks "not captured yet", so the designer position of dtBitis is stored only
            // once. Panel can then move the end picker onto the start picker's spot, and other
            // reports can restore it.
            if (_bitisSolu == 0) _bitisSolu = dtBitis.Left;
            lblBaslangic.Visible = dtBaslangic.Visible = !panel;
            dtBitis.Left = panel ? dtBaslangic.Left : _bitisSolu;
            lblBitis.Left = dtBitis.Left + 2;
            lblBitis.Text = panel ? "GÜN" : "BİTİŞ";
            lblAySec.Visible = !panel;
            lblAySec.Left = dtBitis.Right - lblAySec.Width;
            txtAra.Visible = !panel;
            // The label's right edge is read before its left edge moves, and the width is
            // recomputed from it. The right edge stays fixed while the Panel report widens the
            // label into the space of the hidden search box.
            if (_bilgiSolu == 0) _bilgiSolu = lblBilgi.Left;
            int bilgiSagi = lblBilgi.Right;
            lblBilgi.Left = panel ? txtAra.Left + 2 : _bilgiSolu;
            lblBilgi.Width = bilgiSagi - lblBilgi.Left;
            // Without a connection only the layout changes; no warning is shown and no fetch is
            // started.
            if (_baglanti == null) return;
            // Raporun gerektirdiği tablolar (stok, masraf, satış dönemi, müşteri,
            // cari hareket, reçete) yoksa boş ekran açıp hata döndürmek yerine uyarı:
            string eksik = stokKullanir ? (_stokVar ? null : "Bu veritabanında stok tabloları (STOKHAR, STOKKART) yok.")
                         : r == Rapor.Masraf ? (_masrafVar ? null : "Bu veritabanında masraf tablosu (MASRAF) yok.")
                         : !_satisVar ? "Bu veritabanında satış tabloları yok. Yıl veritabanını seçin (ör. …_2026)."
                         : (r == Rapor.Musteri || r == Rapor.Ekstre) && !_musteriVar
                             ? "Bu veritabanında müşteri tablosu (MUSTERI) yok."
                         : r == Rapor.Ekstre && !_mcpharVar && !_mcphar2Var
                             ? "Bu veritabanında POS'un cari hareket fonksiyonu (FN_MCPHAR) yok."
                         : maliyetVeReceteRaporu && !_receteVar
                             ? "Bu veritabanında ürün reçetesi tabloları (URUNSTOKDETAY, URUNSTOKHAR) yok."
                         : null;
            // The fetch button stays disabled for as long as a required table is missing.
            btnGetir.Enabled = eksik == null;
            if (eksik != null) { SonucuTemizle(eksik); return; }
            // Without a chosen product there is nothing to expand, so the recipe report stays
            // disabled until _receteUrunu is set.
            if (r == Rapor.Recete && _receteUrunu == null)
            {
                SonucuTemizle("Maliyet ve Kârlılık raporunda bir ürüne çift tıklayın.");
                btnGetir.Enabled = false;
                return;
            }
            // Hareket and Ekstre need a stock or customer selection first; the button stays
            // enabled so it can be pressed once one is picked.
            if (r == Rapor.Hareket && !(cmbStok.SelectedItem is StokOgesi))
                SonucuTemizle("Stok seçip Raporu Getir'e basın.\n"
                              + "(Stok Durumu'nda bir satıra çift tıklayarak da açabilirsiniz.)");
            else if (r == Rapor.Ekstre && !(cmbMusteri.SelectedItem is MusteriOgesi))
                SonucuTemizle("Müşteri seçip Raporu Getir'e basın.\n"
                              + "(Müşteriler raporunda bir satıra çift tıklayarak da açabilirsiniz.)");
            else if (getir || panel) RaporuGetirAsync();
            else SonucuTemizle("Tarih aralığını seçip Raporu Getir'e basın.");
        }

        /// <summary>
        /// Bitiş tarihlerinin yanındaki "AY SEÇ" — POS'taki gibi açılan ay menüsü:
        /// ay adına tıklayınca başlangıç o ayın ilk günü, bitiş o ayın son günü
        /// (bugünden sonrası değil) olur. 2026 gibi geriye dönük yıllarda yıl,
        /// veritabanı adından okunur (MobilPosDb_2026 → 2026).
        /// </summary>
        private void AySeciminiKur()
        {
            // The label sits in kartFiltre, right-aligned to the end picker's right edge at the
            // same height as the BİTİŞ label.
            lblAySec.Text = "AY SEÇ ▾";
            lblAySec.AutoSize = true;
            lblAySec.Font = lblBitis.Font;
            lblAySec.ForeColor = Color.FromArgb(31, 97, 141);
            lblAySec.BackColor = lblBitis.BackColor;
            lblAySec.Cursor = Cursors.Hand;
            kartFiltre.Controls.Add(lblAySec);
            lblAySec.Location = new Point(dtBitis.Right - lblAySec.PreferredWidth, lblBitis.Top);
            _ipucu.SetToolTip(lblAySec, "Bir ay seçin: başlangıç ve bitiş o ayın ilk ve son günü olur.");
            // The menu is rebuilt on every click, so the list of months and the checked item
            // follow the current dates.
            lblAySec.Click += (s, e) =>
            {
                AyMenusunuDoldur();
                _ayMenusu.Show(lblAySec, new Point(0, lblAySec.Height));
            };
        }

        /// <summary>Ay menüsünü bağlanan veritabanının yılı için doldurur.</summary>
        private void AyMenusunuDoldur()
        {
            var tr = System.Globalization.CultureInfo.GetCultureInfo("tr-TR");
            // The year comes from a trailing underscore and four digits in the database name (a
            // name ending "_2025" gives 2025); otherwise the current year is used.
            var m = Regex.Match(_dbAdi ?? "", @"_(\d{4})$");
            int yil = m.Success ? int.Parse(m.Groups[1].Value) : DateTime.Today.Year;
            // The current year lists months up to the current one, a past year lists all 12, and a
            // future year lists none (0). Example: today in month 3 of that year gives months 3,
            // 2, 1.
            int sonAy = yil == DateTime.Today.Year ? DateTime.Today.Month
                        : yil > DateTime.Today.Year ? 0 : 12;
            _ayMenusu.Items.Clear();
            if (sonAy == 0)
            {
                _ayMenusu.Items.Add(new ToolStripMenuItem(yil + " yılı henüz başlamadı") { Enabled = false });
                return;
            }
            // The loop counts down, so the newest month is listed first.
            for (int ay = sonAy; ay >= 1; ay--)
            {
                var bas = new DateTime(yil, ay, 1);
                // The month end is the first day of the next month minus one day; February of a
                // leap year gives the 29th. For the current month the end is cut back to today.
                var son = bas.AddMonths(1).AddDays(-1);
                if (son > DateTime.Today) son = DateTime.Today; // açık dönem: bugüne kadar
                string ad = bas.ToString("MMMM yyyy", tr)
                    + (bas.Year == DateTime.Today.Year && ay == DateTime.Today.Month ? "  (bu ay)" : "");
                // An item is checked only when the selected range matches that month's start and
                // capped end exactly.
                var it = new ToolStripMenuItem(ad)
                {
                    Checked = dtBaslangic.Value.Date == bas && dtBitis.Value.Date == son
                };
                // bas and son are declared inside the loop body, so each menu item keeps its own
                // month's range.
                it.Click += (s, e) => AySec(bas, son);
                _ayMenusu.Items.Add(it);
            }
        }

        /// <summary>Seçilen ayı tarih aralığına yazar; rapor seçiliyken otomatik getirir.</summary>
        private void AySec(DateTime bas, DateTime son)
        {
            dtBaslangic.Value = bas;
            dtBitis.Value = son;
            // The same selection rules as RaporSec apply. The report is fetched automatically only
            // when the button is enabled, so missing tables or a Recete without a product block
            // it.
            bool tamam = !(_rapor == Rapor.Hareket && !(cmbStok.SelectedItem is StokOgesi))
                && !(_rapor == Rapor.Ekstre && !(cmbMusteri.SelectedItem is MusteriOgesi));
            if (btnGetir.Enabled && tamam) RaporuGetirAsync();
        }

        /// <summary>
        /// The returned Task is not awaited; errors during the fetch are caught inside
        /// RaporuGetirAsync.
        /// </summary>
        private void btnGetir_Click(object sender, EventArgs e) => RaporuGetirAsync();

        private async Task RaporuGetirAsync()
        {
            // A request made while a fetch is running is dropped, not queued.
            if (_calisiyor || _baglanti == null) return;
            DateTime bas = dtBaslangic.Value.Date, son = dtBitis.Value.Date;
            // The Panel report covers one day, taken from the end picker alone.
            if (_rapor == Rapor.Panel) bas = son; // bir günlük rapor
            if (son < bas)
            {
                MessageBox.Show("Bitiş tarihi başlangıçtan önce olamaz.", "Tarih",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // A hidden depot combo, or its first entry, passes a null depot to the stock reports.
            string depo = cmbDepo.Visible && cmbDepo.SelectedIndex > 0 ? cmbDepo.SelectedItem.ToString() : null;
            var stok = cmbStok.SelectedItem as StokOgesi;
            if (_rapor == Rapor.Hareket && stok == null)
            {
                MessageBox.Show("Hareket dökümü için bir stok seçin.", "Stok",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            var musteri = cmbMusteri.SelectedItem as MusteriOgesi;
            if (_rapor == Rapor.Ekstre && musteri == null)
            {
                MessageBox.Show("Ekstre için bir müşteri seçin.", "Müşteri",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // _rapor, _baglanti and _sube are copied before any await. After the queries, the
            // copies are compared with the fields to detect a switch of report, database or branch
            // made meanwhile.
            _calisiyor = true;
            var rapor = _rapor;
            var baglanti = _baglanti;
            var sube = _sube;     // getirilen raporu, aynı anda değişen şube havuzuna karıştırma
            bool yenidenGetir = false;
            btnGetir.Enabled = false;
            btnExcel.Enabled = btnYazdir.Enabled = false;
            btnGetir.Text = "Getiriliyor…";
            SonucuTemizle("Rapor hazırlanıyor…");
            var sure = Stopwatch.StartNew();
            try
            {
                Karsilastirma karsi = null;
                // Comparison data is loaded before the main connection opens. Index 2 passes true
                // to KarsilastirmaVerisiAsync and index 1 passes false.
                if (cmbKarsilastir.SelectedIndex > 0 && KarsilastirmaKolonlari(rapor) != null)
                    karsi = await KarsilastirmaVerisiAsync(rapor, bas, son,
                        cmbKarsilastir.SelectedIndex == 2);

                // _urunKarsi is set even when karsi is null, so a comparison left from an earlier
                // product run does not carry over.
                if (rapor == Rapor.Urun) _urunKarsi = karsi;
                RaporSonucu sonuc;
                using (var conn = new SqlConnection(baglanti))
                {
                    await conn.OpenAsync();
                    switch (rapor)
                    {
                        case Rapor.Ciro: sonuc = await CiroRaporuAsync(conn, bas, son); break;
                        case Rapor.Odeme: sonuc = await OdemeRaporuAsync(conn, bas, son); break;
                        case Rapor.Urun: sonuc = await UrunRaporuAsync(conn, bas, son); break;
                        case Rapor.Stok: sonuc = await StokRaporuAsync(conn, bas, son, depo); break;
                        case Rapor.Hareket: sonuc = await HareketRaporuAsync(conn, bas, son, depo, stok); break;
                        case Rapor.Kanal: sonuc = await KanalRaporuAsync(conn, bas, son); break;
                        case Rapor.Personel: sonuc = await PersonelRaporuAsync(conn, bas, son); break;
                        case Rapor.Saat: sonuc = await SaatRaporuAsync(conn, bas, son); break;
                        case Rapor.Musteri: sonuc = await MusteriRaporuAsync(conn, bas, son); break;
                        case Rapor.Ekstre: sonuc = await EkstreRaporuAsync(conn, bas, son, musteri); break;
                        case Rapor.Maliyet: sonuc = await MaliyetRaporuAsync(conn, bas, son); break;
                        case Rapor.Recete: sonuc = await ReceteRaporuAsync(conn, bas, son); break;
                        case Rapor.Kontrol: sonuc = await KontrolRaporuAsync(conn, bas, son); break;
                        case Rapor.Fire: sonuc = await FireRaporuAsync(conn, bas, son, depo); break;
                        case Rapor.Masraf: sonuc = await MasrafRaporuAsync(conn, bas, son); break;
                        case Rapor.KarZarar: sonuc = await KarZararRaporuAsync(conn, bas, son); break;
                        case Rapor.Panel:
                            sonuc = await PanelRaporuAsync(conn, son);
                            // The panel method decides the shown day, which can differ from the
                            // picked one, so bas and son are reset to _panelVeri.Gun for the info
                            // line.
                            bas = son = _panelVeri.Gun;
                            break;
                        default: sonuc = await IptalRaporuAsync(conn, bas, son); break;
                    }
                }
                if (karsi != null)
                {
                    // For the product report the comparison is merged into the raw table _urunHam
                    // and the view is rebuilt from it, not merged into the already built result.
                    if (rapor == Rapor.Urun && _urunHam != null)
                    {
                        KarsilastirmayiEkle(_urunHam, karsi, rapor);
                        sonuc = UrunGorunumu();
                    }
                    else KarsilastirmayiEkle(sonuc, karsi, rapor);
                }
                sure.Stop();
                // The result is discarded, and finally leaves the button alone because RaporSec
                // already set it for the new report.
                if (rapor != _rapor) return;           // bu arada başka rapor seçildi: yok say
                // A changed connection or branch makes the result stale. It is cleared and
                // refetched when the branch changed or the report is Panel; the refetch runs in
                // finally after _calisiyor is reset, otherwise the guard would drop it.
                if (baglanti != _baglanti || sube != _sube)
                { yenidenGetir = rapor == Rapor.Panel || sube != _sube;
                  SonucuTemizle("Tarih aralığını seçip Raporu Getir'e basın."); return; }
                SonucuGoster(sonuc, rapor, bas, son, sure.Elapsed);
                MusteriSiralamasiniUygula();
            }
            catch (Exception ex)
            {
                // A query or connection error is shown as an empty-state message instead of
                // propagating.
                BosDurum("Rapor alınamadı:\n" + ex.Message);
            }
            finally
            {
                _calisiyor = false;
                btnGetir.Text = "Raporu Getir";
                // After a switch to another report, RaporSec has already set the button for it.
                if (rapor == _rapor) btnGetir.Enabled = true;
                // _calisiyor is already false at this point, so the new fetch passes the re-entry
                // guard.
                if (yenidenGetir) RaporuGetirAsync();
            }
        }

        /// <summary>
        /// _sonuc, its title and its date range are stored here for later use by other members, for
        /// example BilgiYaz.
        /// </summary>
        private void SonucuGoster(RaporSonucu sonuc, Rapor rapor, DateTime bas, DateTime son, TimeSpan sure)
        {
            _sonuc = sonuc;
            _sonucRaporAdi = RaporBasligi(rapor);
            // The title is rewritten only if this report is still selected, so the chosen stock,
            // customer or product name stays current.
            if (rapor == _rapor) BaslikYaz(rapor);     // aynı rapor tekrar getirildiyse seçili adı sür
            _sonucBas = bas;
            _sonucSon = son;
            OzetYaz(sonuc.Ozet);
            // The summary panel is hidden by default; only the Panel branch shows it instead of
            // the grid.
            ozetPaneli.Visible = false;
            if (rapor == Rapor.Panel)
            {
                dgvRapor.DataSource = null; dgvRapor.Visible = false; lblBos.Visible = false;
                ozetPaneli.Goster(_panelVeri);
                ozetPaneli.Visible = true; ozetPaneli.BringToFront();
                btnExcel.Enabled = btnYazdir.Enabled = true;
                _sonSure = sure;
                lblBilgi.Text = sonuc.AltBaslik + " · " + sure.TotalSeconds.ToString("0.0") + " sn"
                    + (_sube != null ? " · şube: " + SubeAdi : "");
                _ipucu.SetToolTip(lblBilgi, lblBilgi.Text);
                return;
            }
            // An empty result shows a message and a zero-row info line; the export buttons are not
            // re-enabled here.
            if (sonuc.Tablo.Rows.Count == 0)
            {
                BosDurum("Seçilen tarih aralığında kayıt yok.");
                lblBilgi.Text = "0 satır · " + sure.TotalSeconds.ToString("0.0") + " sn";
                return;
            }
            // The search text is cleared before binding so the previous report's filter is not
            // applied to new columns.
            txtAra.Text = "";                       // yeni rapor: önceki filtre temizlenir
            _icerikGenisligi.Clear();
            dgvRapor.DataSource = null;
            dgvRapor.DataSource = sonuc.Tablo.DefaultView;   // tüm satırlar istemcide
            if (rapor == Rapor.KarZarar)            // alt toplam satırı sabit kalsın diye sıralama kapalı
                foreach (DataGridViewColumn c in dgvRapor.Columns) c.SortMode = DataGridViewColumnSortMode.NotSortable;
            // This re-runs the filter with the now-empty search text.
            FiltreyiUygula();
            dgvRapor.Visible = true;
            lblBos.Visible = false;
            btnExcel.Enabled = btnYazdir.Enabled = true;
            BilgiYaz(sure);
        }

        /// <summary>Satır sayısını alt başlık ve filtre sayacıyla birlikte gösterir.</summary>
        private void BilgiYaz(TimeSpan? sure = null)
        {
            // Without a duration the last stored one is reused, so a refresh after filtering can
            // call this without timing.
            if (sure.HasValue) _sonSure = sure.Value;
            if (_sonuc == null) { lblBilgi.Text = ""; return; }
            int toplam = _sonuc.Tablo.Rows.Count, listede = _sonuc.Tablo.DefaultView.Count;
            // Example: 120 rows with 15 passing the filter and 0.84 s gives "15 / 120 satır
            // gösteriliyor · 0.8 sn", followed by the subtitle and branch when present.
            lblBilgi.Text = (listede == toplam ? toplam + " satır" : listede + " / " + toplam + " satır gösteriliyor")
                + " · " + _sonSure.TotalSeconds.ToString("0.0") + " sn"
                + (string.IsNullOrEmpty(_sonuc.AltBaslik) ? "" : " · " + _sonuc.AltBaslik)
                + (_sube != null ? " · şube: " + SubeAdi : "");
            _ipucu.SetToolTip(lblBilgi, lblBilgi.Text);
        }

        /// <summary>
        /// Sorgulardaki {FATFIS} belirtecini FATFIS tablosuyla, {KAP} belirtecini ise
        /// aynı fiş numarası, il ve fiş türüyle yinelenen FATFIS kayıtlarından yalnızca
        /// en küçük ID'liyi sayan (KAP_ID varsa onun eşleşmesiyle birlikte) koşulla değiştirir.
        /// </summary>
        internal static string FisBaglantisi(string sql, bool kapIdVar)
        {
            // The inserted text expects aliases h and f in the query. Example: undeleted FATFIS
            // rows with IDs 10 and 12 and the same FIS_NO, IL_ID and FIS_TURU let only ID 10
            // match. With KAP_ID, only rows with equal KAP_ID count as duplicates, and null is
            // compared as -1.
            string kapKosulu = kapIdVar ? "AND (h.KAP_ID IS NULL OR f.KAP_ID IS NULL OR h.KAP_ID = f.KAP_ID) " : "";
            return sql.Replace("{FATFIS}", "FATFIS")
                      .Replace("{KAP}", kapKosulu
                          + "AND NOT EXISTS (SELECT 1 FROM FATFIS f2 WHERE f2.FIS_NO = f.FIS_NO "
                          + "AND f2.IL_ID = f.IL_ID AND f2.FIS_TURU = f.FIS_TURU AND f2.DELETED IS NULL AND f2.ID < f.ID"
                          + (kapIdVar ? " AND ISNULL(f2.KAP_ID, -1) = ISNULL(f.KAP_ID, -1)" : "") + ")");
        }

        /// <summary>
        /// Every report query goes through here: placeholders are rewritten, parameters attached,
        /// and the whole result loaded into a DataTable.
        /// </summary>
        private async Task<DataTable> OkuAsync(SqlConnection conn, string sql, params SqlParameter[] parametreler)
        {
            sql = FisBaglantisi(sql, _kapIdVar);
            using (var cmd = new SqlCommand(sql, conn))
            {
                // 600 seconds lets long-range reports finish instead of failing at the default
                // timeout.
                cmd.CommandTimeout = 600;
                cmd.Parameters.AddRange(parametreler);
                // Sorgu @sube kullanıyor ve verilmediyse bağlı şubenin parametresi eklenir.
                if (sql.Contains("@sube") && !parametreler.Any(p => p.ParameterName == "@sube"))
                    cmd.Parameters.Add(SubeParametresi());
                var tablo = new DataTable();
                // DataTable.Load reads the whole reader before it is disposed, so the table
                // outlives the command.
                using (SqlDataReader dr = await cmd.ExecuteReaderAsync())
                    tablo.Load(dr);
                // Kolonlar sonradan yazılabilsin diye salt okunurluk kaldırılır.
                foreach (DataColumn k in tablo.Columns) k.ReadOnly = false;
                return tablo;
            }
        }

        /// <summary>
        /// Dates are sent as SQL DateTime.
        /// </summary>
        private static SqlParameter Tarih(string ad, DateTime deger)
        {
            return new SqlParameter(ad, SqlDbType.DateTime) { Value = deger };
        }
        private static SqlParameter Metin(string ad, string deger)
        {
            // A null string is sent as DBNull, so SQL receives NULL and not an empty string.
            return new SqlParameter(ad, SqlDbType.NVarChar, 100)
            { Value = (object)deger ?? DBNull.Value };
        }

        /// <summary>Kolonun görüntü biçimini ve toplama girip girmediğini kolonun ek özelliklerine yazar.</summary>
        private static void Bicimle(DataTable t, string kolon, Bicim b, bool toplam = false)
        {
            // A missing column is skipped silently, so shared formatting calls work on report
            // variants that lack it.
            if (!t.Columns.Contains(kolon)) return;
            // The "toplam" flag is only ever set, never removed; passing false leaves an earlier
            // true in place.
            t.Columns[kolon].ExtendedProperties["bicim"] = b;
            if (toplam) t.Columns[kolon].ExtendedProperties["toplam"] = true;
        }

        private static DataColumn KolonEkle(DataTable t, string ad, Type tip, int sira, Bicim b, bool toplam = false)
        {
            var c = t.Columns.Add(ad, tip);
            // The ordinal is clamped to the last position; with 3 columns plus the new one, sira
            // 10 gives ordinal 3.
            c.SetOrdinal(Math.Min(sira, t.Columns.Count - 1));
            Bicimle(t, ad, b, toplam);
            return c;
        }

        /// <summary>
        /// Null and DBNull read as 0, so sums over outer-joined columns need no null checks.
        /// </summary>
        private static decimal Ondalik(object deger)
            => deger == null || deger is DBNull ? 0m : Convert.ToDecimal(deger);
        private static double Sayi(object deger)
            => deger == null || deger is DBNull ? 0d : Convert.ToDouble(deger);
        /// <summary>
        /// N2 uses the current culture's separators, followed by the lira sign.
        /// </summary>
        private static string Para(decimal tutar) => tutar.ToString("N2") + " ₺";
    }
}
