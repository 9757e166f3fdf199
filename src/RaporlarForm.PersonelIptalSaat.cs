/*
 * Builds three reports (per-user sales with cancellations and comps, a list of cancelled, comped,
 * wasted and deleted items, and an hour-by-day report) from SQL templates whose placeholders are
 * filled according to which columns and tables the database has. Each report turns rows into a
 * formatted DataTable plus summary cards in a RaporSonucu. The view combo box is kept in step with
 * the current report: its items are refilled only when the report kind changes. A selection change
 * re-renders from raw data cached in fields such as _urunHam or _saatHam instead of querying
 * again. _gorunumYaziliyor suppresses the change handler while items are being rewritten.
 */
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
        async Task<RaporSonucu> PersonelRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            // If F_DURUM is missing, a typed NULL keeps the query's column shape. If SIPARIS_SAY
            // is missing, every row counts as 1.
            string sql = PersonelSorgusuSablonu
                .Replace("{F_DURUM}", _fDurumVar ? "h.F_DURUM" : "CAST(NULL AS int)")
                .Replace("{SIPARIS}", _siparisSayVar ? "ISNULL(h.SIPARIS_SAY, 1)" : "1");
            // Rows are then merged per trimmed, culture-insensitive name. Each group takes the
            // spelling of its first row, and users are ordered by sales amount, then by cancelled
            // amount, both descending.
            DataTable ham = await OkuAsync(conn, sql, Tarih("@bas", bas), Tarih("@son", son));
            // veri bozukluğu varyasyonları (baş/boşluk/Türkçe harf) tek kullanıcı sayılsın
            var kisiler = ham.Rows.Cast<DataRow>()
                .GroupBy(s => Convert.ToString(s["Kisi"]).Trim(), StringComparer.CurrentCultureIgnoreCase)
                .Select(g => new { Kisi = g.Key,
                    Adisyon = g.Sum(s => Convert.ToInt32(s["Adisyon"])), Satir = g.Sum(s => Convert.ToInt32(s["Satir"])),
                    Tutar = g.Sum(s => Ondalik(s["Tutar"])),
                    IlkTur = g.Sum(s => Convert.ToInt32(s["IlkTur"])), EkTur = g.Sum(s => Convert.ToInt32(s["EkTur"])),
                    EkTutar = g.Sum(s => Ondalik(s["EkTutar"])),
                    IptalAdet = g.Sum(s => Convert.ToInt32(s["IptalAdet"])), IptalTutar = g.Sum(s => Ondalik(s["IptalTutar"])),
                    IkramAdet = g.Sum(s => Convert.ToInt32(s["IkramAdet"])), IkramTutar = g.Sum(s => Ondalik(s["IkramTutar"])) })
                .OrderByDescending(k => k.Tutar).ThenByDescending(k => k.IptalTutar).ToList();
            // Rows.Add below fills these twelve columns by position, so adding or reordering a
            // column here must be matched in that call.
            DataTable t = new DataTable();
            t.Columns.Add("Kullanıcı", typeof(string)); t.Columns.Add("Adisyon", typeof(int));
            t.Columns.Add("Satış Satırı", typeof(int)); t.Columns.Add("Tutar", typeof(decimal));
            t.Columns.Add("Pay", typeof(double)); t.Columns.Add("Ort. Adisyon", typeof(decimal));
            t.Columns.Add("Ek Sipariş Satırı", typeof(int)); t.Columns.Add("Ek Sipariş Tutarı", typeof(decimal));
            t.Columns.Add("İptal", typeof(int)); t.Columns.Add("İptal Tutarı", typeof(decimal));
            t.Columns.Add("İkram", typeof(int)); t.Columns.Add("İkram Tutarı", typeof(decimal));
            Bicimle(t, "Adisyon", Bicim.Tamsayi, false); Bicimle(t, "Satış Satırı", Bicim.Tamsayi);
            Bicimle(t, "Tutar", Bicim.Para); Bicimle(t, "Pay", Bicim.Yuzde);
            Bicimle(t, "Ort. Adisyon", Bicim.Para, false);
            Bicimle(t, "Ek Sipariş Satırı", Bicim.Tamsayi); Bicimle(t, "Ek Sipariş Tutarı", Bicim.Para);
            Bicimle(t, "İptal", Bicim.Tamsayi); Bicimle(t, "İptal Tutarı", Bicim.Para);
            Bicimle(t, "İkram", Bicim.Tamsayi); Bicimle(t, "İkram Tutarı", Bicim.Para);
            // Share is the user's amount over the total, so 250 of 1000 gives 0.25 and is shown as
            // a percentage. A zero total gives 0 instead of dividing by zero.
            decimal toplam = kisiler.Sum(k => k.Tutar);
            // Average ticket is amount over ticket count rounded to 2 places: 250 over 3 tickets
            // gives 83.33. Users with no tickets get 0.
            foreach (var k in kisiler)
                t.Rows.Add(k.Kisi, k.Adisyon, k.Satir, k.Tutar,
                    toplam != 0 ? (double)(k.Tutar / toplam) : 0,
                    k.Adisyon > 0 ? Math.Round(k.Tutar / k.Adisyon, 2) : 0m,
                    k.EkTur, k.EkTutar, k.IptalAdet, k.IptalTutar, k.IkramAdet, k.IkramTutar);
            // The extra-order columns are removed only after all rows are added, because Rows.Add
            // relies on the full positional column list.
            if (!_siparisSayVar)
            {
                t.Columns.Remove("Ek Sipariş Satırı"); t.Columns.Remove("Ek Sipariş Tutarı");
            }
            // The list is already sorted by Tutar descending, so the first non-zero entry is the
            // top seller. If every amount is zero, the card shows "-".
            var ilk = kisiler.FirstOrDefault(k => k.Tutar != 0);
            int satir = kisiler.Sum(k => k.Satir), ek = kisiler.Sum(k => k.EkTur);
            // Picks the highest cancelled amount among users with at least one cancellation. When
            // there are none, the card shows "-" and gets no colour.
            var enCokIptal = kisiler.OrderByDescending(k => k.IptalTutar).FirstOrDefault(k => k.IptalAdet > 0);
            RaporSonucu sonuc = new RaporSonucu { Tablo = t };
            sonuc.Ozet.Add(new OzetKarti("SATIŞ TUTARI", Para(toplam),
                "Kullanıcıların girdiği satış satırlarının toplamı (En Çok Satan Ürünler'le aynı)"));
            sonuc.Ozet.Add(new OzetKarti("KULLANICI", kisiler.Count(k => k.Satir > 0).ToString(),
                "Dönemde satış satırı giren kullanıcı sayısı"));
            sonuc.Ozet.Add(new OzetKarti("EN ÇOK SATAN",
                ilk == null ? "-" : ilk.Kisi + " · " + (toplam != 0 ? (ilk.Tutar / toplam).ToString("P1") : "")));
            // Extra-order lines divided by sales lines, shown as P1: 30 of 200 gives 15.0 %. The
            // card is skipped when SIPARIS_SAY is unavailable.
            if (_siparisSayVar)
                sonuc.Ozet.Add(new OzetKarti("EK SİPARİŞ", satir > 0 ? ((double)ek / satir).ToString("P1") : "-",
                    "Adisyona sonradan eklenen siparişlerin satış satırlarına oranı (2. ve sonraki tur)"));
            sonuc.Ozet.Add(new OzetKarti("EN ÇOK İPTAL",
                enCokIptal == null ? "-" : enCokIptal.Kisi + " · " + Para(enCokIptal.IptalTutar),
                "Satırı iptal eden kullanıcı (paket siparişinde eşleştirilen platform satırları da iptal sayılır)",
                enCokIptal == null ? (Color?)null : RenkKirmizi));
            return sonuc;
        }

        /// <summary>
        /// With a PERSONEL table, the name is first plus last name trimmed. An empty result turns
        /// into NULL through NULLIF, so COALESCE falls back to the code. OUTER APPLY with TOP 1
        /// keeps rows without a match and never duplicates rows with several matches. Without the
        /// table, the join placeholder is emptied and only the code is used.
        /// </summary>
        string IptalSorgusu()
        {
            return IptalSorgusuSablonu
                .Replace("{F_DURUM}", _fDurumVar ? "h.F_DURUM" : "CAST(NULL AS int)")
                .Replace("{PERSONEL}", _personelVar
                    ? "COALESCE(NULLIF(LTRIM(RTRIM(ISNULL(p.ADI, '') + ' ' + ISNULL(p.SOYADI, ''))), ''), h.PERSONEL_KOD)"
                    : "h.PERSONEL_KOD")
                .Replace("{PERSONEL_JOIN}",
                    _personelVar ? "OUTER APPLY (SELECT TOP 1 ADI, SOYADI FROM PERSONEL WHERE Kod = h.PERSONEL_KOD) p" : "");
        }

        async Task<RaporSonucu> IptalRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            // The cleanup loop below edits the returned table in place before it is formatted.
            DataTable t = await OkuAsync(conn, IptalSorgusu(), Tarih("@bas", bas), Tarih("@son", son));
            // Saat saniyeli gelebilir — bu rapor dakikalık, 5 karakter yeter.
            // Miktar uzun ondalıklarla gösterilmesin diye 3 hanede yuvarlanır.
            foreach (DataRow s in t.Rows)
            {
                string saat = Convert.ToString(s["Saat"]).Trim();
                // "14:32:10" becomes "14:32". Shorter values are kept unchanged.
                s["Saat"] = saat.Length >= 5 ? saat.Substring(0, 5) : saat;
                // Null quantities are left as DBNull so they stay blank instead of becoming zero.
                if (s["Miktar"] != DBNull.Value) s["Miktar"] = Math.Round(Sayi(s["Miktar"]), 3);
            }
            // Personel adı hiçbir satırda dolmadıysa kolon kaldırılır
            if (t.Rows.Cast<DataRow>().All(s => string.IsNullOrWhiteSpace(Convert.ToString(s["Personel"]))))
                t.Columns.Remove("Personel");
            // Formatting runs after the optional Personel removal, so it only touches columns that
            // always remain.
            Bicimle(t, "Tarih", Bicim.Tarih, false); Bicimle(t, "Miktar", Bicim.Miktar, false); Bicimle(t, "Tutar", Bicim.Para);
            RaporSonucu sonuc = new RaporSonucu { Tablo = t };
            // Ad must equal the text in the Tür column exactly, since rows are matched with
            // ordinal string equality.
            var turler = new[] {
                    new { Ad = "İptal", Baslik = "İPTAL", Renk = RenkKirmizi,
                        Ipucu = "İptal edilen satırlar (F_DURUM 2). Paket siparişinde eşleştirilen platform satırları da POS'ta iptal işaretlenir." },
                    new { Ad = "İkram", Baslik = "İKRAM", Renk = RenkTuruncu,
                        Ipucu = "İkram satırları (F_DURUM 8) ve tutarı 0 kapanan adisyonlar" },
                    new { Ad = "Zayi", Baslik = "ZAYİ", Renk = RenkSoluk, Ipucu = "Zayi satırları (F_DURUM 7)" },
                    new { Ad = "Silinen adisyon", Baslik = "SİLİNEN ADİSYON", Renk = RenkKirmizi,
                        Ipucu = "Tamamı silinen adisyonlar; tutar adisyon tutarıdır" } };
            foreach (var tur in turler)
            {
                var satirlar = t.Rows.Cast<DataRow>().Where(s => Convert.ToString(s["Tür"]) == tur.Ad).ToList();
                // Only the Zayi card is dropped when empty. The other three always appear, showing
                // zero counts with no colour.
                if (satirlar.Count == 0 && tur.Ad == "Zayi") continue;
                // Deleted tickets are counted per ticket, while the other kinds are counted per
                // line.
                string birim = tur.Ad == "Silinen adisyon" ? " adisyon" : " satır";
                // For example, 3 rows totalling 120 give "3 satır · " followed by the formatted
                // 120.
                sonuc.Ozet.Add(new OzetKarti(tur.Baslik,
                    satirlar.Count.ToString("N0") + birim + " · " + Para(satirlar.Sum(s => Ondalik(s["Tutar"]))), tur.Ipucu, satirlar.Count > 0 ? tur.Renk : (Color?)null));
            }
            return sonuc;
        }

        // --- Saat-gün raporu ---

        // Haftanın günü: Pazartesi 0 … Pazar 6
        static int GunSirasi(DateTime t)
        {
            // DayOfWeek numbers Sunday as 0, so Sunday gives (0+6)%7 = 6 and Monday gives (1+6)%7
            // = 0.
            return ((int)t.DayOfWeek + 6) % 7;
        }

        async Task<RaporSonucu> SaatRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            // The raw rows are kept in _saatHam so that changing the view can rebuild the result
            // through SaatSonucuOlustur without a new query.
            _saatHam = await OkuAsync(conn, SaatSorgusu, Tarih("@bas", bas), Tarih("@son", son));
            return SaatSonucuOlustur();
        }

        void MusteriSiralamasiniUygula()
        {
            // Applies only to the customer report once a result exists.
            if (_rapor != Rapor.Musteri || _sonuc == null) return;
            // Index 1 is the second customer view. When it is chosen and a Bakiye column exists,
            // the view sorts by balance descending. Otherwise the empty sort restores source
            // order.
            _sonuc.Tablo.DefaultView.Sort = cmbGorunum.SelectedIndex == 1 && _sonuc.Tablo.Columns.Contains("Bakiye")
                ? "[Bakiye] DESC" : "";
        }

        void GorunumSecenekleriniYaz(Rapor r)
        {
            // Only these reports have view options. For any other report the combo box is left
            // untouched.
            if (r != Rapor.Saat && r != Rapor.Musteri && r != Rapor.Urun && r != Rapor.Odeme && r != Rapor.Maliyet && r != Rapor.Masraf && r != Rapor.Kontrol) return;
            if (_gorunumRaporu == r) return;   // aynı raporun aynı seçimi korunsun
            // Setting SelectedIndex below raises SelectedIndexChanged. The flag makes the handler
            // ignore that call so no early re-render happens.
            _gorunumYaziliyor = true;
            try
            {
                cmbGorunum.Items.Clear();
                if (r == Rapor.Saat)
                    cmbGorunum.Items.AddRange(new object[] { "Saat özeti", "Gün × saat (ort. adisyon)", "Gün × saat (ort. ciro)" });
                else if (r == Rapor.Urun)
                    cmbGorunum.Items.AddRange(new object[] { "Ürünler", "Kategoriler" });
                else if (r == Rapor.Odeme)
                    cmbGorunum.Items.AddRange(new object[] { "Türlere göre", "Günlere göre" });
                else if (r == Rapor.Maliyet)
                    cmbGorunum.Items.AddRange(new object[] { "Satılan ürünler", "Kategoriler", "Reçeteli tüm ürünler (birim maliyet)", "Yarı mamuller (üretim reçetesi)", "Mamuller (üretim reçetesi)" });
                else if (r == Rapor.Masraf)
                    cmbGorunum.Items.AddRange(new object[] { "Masraf türüne göre", "Aylara göre", "Tüm kayıtlar" });
                else if (r == Rapor.Kontrol)
                    cmbGorunum.Items.AddRange(new object[] { "Özet (kontrol başına)", "Tüm bulgular" });
                else
                    cmbGorunum.Items.AddRange(new object[] { "Dönemde sipariş verenler", "Borcu olanlar (açık hesap)", "Tümü" });
                cmbGorunum.SelectedIndex = 0;
                // The report is recorded only after the items were filled, so a failure here lets
                // the next call try again.
                _gorunumRaporu = r;
            }
            finally
            {
                // The flag is cleared even if filling throws, otherwise the handler would ignore
                // every later change.
                _gorunumYaziliyor = false;
            }
        }

        void cmbGorunum_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each branch below needs its cached raw data. When that data is null, nothing is
            // re-rendered.
            if (_gorunumYaziliyor || _sonuc == null || _calisiyor) return;
            if (_rapor == Rapor.Musteri)
            {
                // aynı müşteri setiyle kalır, sıralama DataView üzerinde (yeniden çekmeye gerek kalmaz)
                MusteriSiralamasiniUygula();
                // The filter is reapplied after sorting because both act on the same DataView.
                FiltreyiUygula();
            }
            else if (_rapor == Rapor.Urun && _urunHam != null)
                SonucuGoster(UrunGorunumu(), Rapor.Urun, _sonucBas, _sonucSon, _sonSure);
            else if (_rapor == Rapor.Odeme && _odemeHam != null)
                SonucuGoster(OdemeGorunumu(), Rapor.Odeme, _sonucBas, _sonucSon, _sonSure);
            else if (_rapor == Rapor.Maliyet && _maliyetHam != null)
                SonucuGoster(MaliyetGorunumu(), Rapor.Maliyet, _sonucBas, _sonucSon, _sonSure);
            else if (_rapor == Rapor.Masraf && _masrafHam != null)
                SonucuGoster(MasrafGorunumu(), Rapor.Masraf, _sonucBas, _sonucSon, _sonSure);
            else if (_rapor == Rapor.Kontrol && _kontrolHam != null)
            {
                // ham bulgu listesi aynı kalır: gösterim (özet/tüm bulgular) sadece sunumu değiştirir
                _kontrolSecimi = null;
                // The finding selection and the back point are cleared first, since the rebuilt
                // table can lay out the same findings differently.
                GeriNoktasiniUnut();
                SonucuGoster(KontrolGorunumu(), Rapor.Kontrol, _sonucBas, _sonucSon, _sonSure);
            }
            else if (_rapor == Rapor.Saat && _saatHam != null)
                SonucuGoster(SaatSonucuOlustur(), Rapor.Saat, _sonucBas, _sonucSon, _sonSure);
        }
    }
}
