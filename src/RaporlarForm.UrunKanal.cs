/*
 * Builds the product, category and sales-channel reports of the reports form. The product and
 * channel reports each read a query over the @bas–@son range into a DataTable. They then add
 * derived columns (rank, average price, shares, basket) computed row by row against the column
 * totals, format the columns and attach summary cards. The product result is stored in _urunHam
 * before UrunGorunumu produces what is returned. KategoriSonucu regroups a product-report result
 * by category, optionally against a previous period, and the discount card comes from a separate
 * query that is skipped when it fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Guna.UI2.WinForms;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        /// <summary>
        /// Regroups product rows into one row per category, keyed by KategoriAnahtari and compared
        /// case-insensitively in the current culture. Categories are sorted by descending Tutar, so
        /// the first row is the top seller. When karsi has a table, its rows are grouped the same
        /// way into previous totals, and the comparison columns are added only in that case.
        /// </summary>
        private static RaporSonucu KategoriSonucu(RaporSonucu urun, Karsilastirma karsi = null)
        {
            var t = urun.Tablo;
            var kolonlar = new[] { "İkram Tutarı", "İptal Tutarı", "Zayi Tutarı" };
            var gruplar = t.Rows.Cast<DataRow>()
                .GroupBy(s => KategoriAnahtari(s), StringComparer.CurrentCultureIgnoreCase);
            // A category missing from the previous period gets no match, so its Önceki Tutar and
            // Değişim stay DBNull.
            var onceki = karsi?.Tablo == null ? null : karsi.Tablo.Rows.Cast<DataRow>()
                .GroupBy(s => KategoriAnahtari(s), StringComparer.CurrentCultureIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Sum(s => Ondalik(s["Tutar"])), StringComparer.CurrentCultureIgnoreCase);
            var tb = new DataTable();
            tb.Columns.Add("Kategori", typeof(string));
            tb.Columns.Add("Ürün Çeşidi", typeof(int));
            tb.Columns.Add("Tutar", typeof(decimal));
            if (onceki != null)
            {
                tb.Columns.Add("Önceki Tutar", typeof(decimal));
                tb.Columns.Add("Değişim", typeof(double));
                Bicimle(tb, "Önceki Tutar", Bicim.Para, true);
                Bicimle(tb, "Değişim", Bicim.Yuzde, false);
            }
            tb.Columns.Add("Pay", typeof(double));
            // Status columns are copied only if the product table still has them; the product
            // report drops the İkram, İptal or Zayi columns that had no records.
            foreach (var k in kolonlar) if (t.Columns.Contains(k)) tb.Columns.Add(k, typeof(decimal));
            Bicimle(tb, "Ürün Çeşidi", Bicim.Tamsayi);
            Bicimle(tb, "Tutar", Bicim.Para);
            Bicimle(tb, "Pay", Bicim.Yuzde);
            foreach (var k in kolonlar) Bicimle(tb, k, Bicim.Para);
            var toplam = t.Rows.Cast<DataRow>().Sum(s => Ondalik(s["Tutar"]));
            foreach (var grup in gruplar.OrderByDescending(g => g.Sum(s => Ondalik(s["Tutar"]))))
            {
                var r = tb.NewRow();
                var tutar = grup.Sum(s => Ondalik(s["Tutar"]));
                r["Kategori"] = grup.Key;
                // Counts only products with a nonzero amount or quantity, so rows that are zero in
                // both do not inflate the variety count.
                r["Ürün Çeşidi"] = grup.Count(s => Ondalik(s["Tutar"]) != 0 || Sayi(s["Miktar"]) != 0);
                r["Tutar"] = tutar;
                // Pay is the category's share of the overall total; for example, 250 out of 1000
                // gives 0.25, and a zero total gives 0.
                r["Pay"] = toplam != 0 ? (double)(tutar / toplam) : 0;
                foreach (var k in kolonlar)
                    if (tb.Columns.Contains(k)) r[k] = grup.Sum(s => Ondalik(s[k]));
                if (onceki != null && onceki.TryGetValue(grup.Key, out var onceTutar))
                {
                    r["Önceki Tutar"] = onceTutar;
                    // Change is relative to the previous amount: 1200 now against 1000 before
                    // gives 0.2. It stays null when the previous amount is 0, which avoids
                    // division by zero.
                    if (onceTutar != 0) r["Değişim"] = (double)((tutar - onceTutar) / onceTutar);
                }
                tb.Rows.Add(r);
            }
            var enCok = tb.Rows.Count > 0 ? tb.Rows[0] : null;
            var sonuc = new RaporSonucu { Tablo = tb, AltBaslik = "Kategoriler" };
            sonuc.Ozet.Add(new OzetKarti("SATIŞ TUTARI", Para(toplam)));
            // Reuses cards already computed for the product result, taking at most one of each
            // kind, and then at most two of the İKRAM/İPTAL/ZAYİ cards in their original order.
            sonuc.Ozet.AddRange(urun.Ozet.Where(k => k.Baslik == "İNDİRİM").Take(1));
            sonuc.Ozet.AddRange(urun.Ozet.Where(k => k.Baslik.EndsWith(" GÖRE")).Take(1));
            sonuc.Ozet.Add(new OzetKarti("KATEGORİ", tb.Rows.Count.ToString()));
            sonuc.Ozet.Add(new OzetKarti("EN ÇOK SATAN KATEGORİ", enCok == null ? "-" : $"{enCok["Kategori"]} · {(double)enCok["Pay"]:P1}"));
            sonuc.Ozet.AddRange(urun.Ozet.Where(k => k.Baslik == "İKRAM" || k.Baslik == "İPTAL" || k.Baslik == "ZAYİ").Take(2));
            return sonuc;
        }

        private async Task<RaporSonucu> UrunRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            var t = await OkuAsync(conn, UrunSorgusu(), Tarih("@bas", bas), Tarih("@son", son));

            // Sıra goes first, Ort. Fiyat takes Tutar's position so it sits just before Tutar, and
            // Pay goes right after Adisyon.
            var sira = KolonEkle(t, "Sıra", typeof(int), 0, Bicim.Tamsayi, toplam: false);
            var ortFiyat = KolonEkle(t, "Ort. Fiyat", typeof(decimal), t.Columns["Tutar"].Ordinal, Bicim.Para, toplam: false);
            var pay = KolonEkle(t, "Pay", typeof(double), t.Columns["Adisyon"].Ordinal + 1, Bicim.Yuzde);
            var toplam = t.Rows.Cast<DataRow>().Sum(s => Ondalik(s["Tutar"]));
            var i = 0;
            foreach (DataRow s in t.Rows)
            {
                // Ranks follow the row order returned by the query, starting at 1.
                s[sira] = ++i;
                // Miktar is read before the quantity columns are rounded, so the average price
                // uses the unrounded quantity.
                var miktar = Sayi(s["Miktar"]);
                var tutar = Ondalik(s["Tutar"]);
                foreach (var k in new[] { "Miktar", "İkram Miktar", "İptal Miktar", "Zayi Miktar" }) s[k] = Math.Round(Sayi(s[k]), 3);
                // For example, Tutar 150 and Miktar 4 give 37.50. A quantity that is practically
                // zero gives 0 instead of a division error.
                s[ortFiyat] = Math.Abs(miktar) > 1e-7 ? Math.Round(tutar / (decimal)miktar, 2) : 0m;
                s[pay] = toplam != 0 ? (double)(tutar / toplam) : 0;
            }

            var ekKartlar = new List<OzetKarti>();
            var durumlar = new[]
            {
                new { Ad = "İkram", Baslik = "İKRAM", Renk = RenkTuruncu,
                      Ipucu = "İkram edilen satırlar (F_DURUM 8) ve tutarı 0 kapanan adisyonlar" },
                new { Ad = "İptal", Baslik = "İPTAL", Renk = RenkKirmizi,
                      Ipucu = "İptal edilen satırlar (F_DURUM 2). Paket siparişinde eşleştirilen platform satırları da POS'ta iptal işaretlenir." },
                new { Ad = "Zayi", Baslik = "ZAYİ", Renk = RenkSoluk,
                      Ipucu = "Zayi satırları (F_DURUM 7)" }
            };
            foreach (var d in durumlar)
            {
                var tutar = t.Rows.Cast<DataRow>().Sum(s => Ondalik(s[d.Ad + " Tutarı"]));
                var kayitVar = tutar != 0 || t.Rows.Cast<DataRow>().Any(s => Sayi(s[d.Ad + " Miktar"]) != 0);
                // A status with neither amount nor quantity in any row loses both of its columns
                // and gets no summary card.
                if (!kayitVar) { t.Columns.Remove(d.Ad + " Miktar"); t.Columns.Remove(d.Ad + " Tutarı"); continue; }
                Bicimle(t, d.Ad + " Miktar", Bicim.Miktar, false);
                Bicimle(t, d.Ad + " Tutarı", Bicim.Para);
                ekKartlar.Add(new OzetKarti(d.Baslik, Para(tutar), d.Ipucu, d.Renk));
            }
            Bicimle(t, "Miktar", Bicim.Miktar, false);
            Bicimle(t, "Tutar", Bicim.Para);
            Bicimle(t, "Adisyon", Bicim.Tamsayi, false);

            var ilkOn = t.Rows.Cast<DataRow>().Take(10).Sum(s => Ondalik(s["Tutar"]));
            var ilk = t.Rows.Count > 0 ? t.Rows[0] : null;
            var sonuc = new RaporSonucu { Tablo = t };
            sonuc.Ozet.Add(new OzetKarti("SATIŞ TUTARI", Para(toplam),
                "Satış satırlarının toplamı (adisyon indirimleri düşülmeden); ikram, iptal ve zayi hariç"));
            var indirim = await IndirimKartiAsync(conn, bas, son, toplam);
            if (indirim != null) sonuc.Ozet.Add(indirim);
            sonuc.Ozet.Add(new OzetKarti("EN ÇOK SATAN", ilk == null ? "-" : Convert.ToString(ilk["Ürün"]),
                ilk == null ? null : $"{Convert.ToString(ilk["Ürün"])} · {Para(Ondalik(ilk["Tutar"]))}"));
            // The top-10 share card is shown only when fewer than three status cards follow, which
            // keeps the card row shorter. It sums the first ten rows in query order.
            if (ekKartlar.Count < 3) sonuc.Ozet.Add(new OzetKarti("İLK 10 ÜRÜNÜN PAYI", toplam != 0 ? (ilkOn / toplam).ToString("P1") : "-"));
            sonuc.Ozet.AddRange(ekKartlar);
            // The Kategori column is removed after sonuc is built, but sonuc.Tablo is the same
            // table, so the stored result loses the column too.
            if (!_kategoriVar || t.Rows.Cast<DataRow>().All(s => string.IsNullOrWhiteSpace(Convert.ToString(s["Kategori"])))) t.Columns.Remove("Kategori");
            // The raw result is kept in _urunHam, and the return value is whatever UrunGorunumu
            // builds from it.
            _urunHam = sonuc;
            return UrunGorunumu();
        }

        /// <summary>Adisyon indirimi tutarı (FATFIS); satırlara dağıtılmaz.</summary>
        private async Task<OzetKarti> IndirimKartiAsync(SqlConnection conn, DateTime bas, DateTime son, decimal satis)
        {
            try
            {
                // The query's first row holds the discount total in column 0 and the
                // daily-turnover figure in column 1.
                var t = await OkuAsync(conn, IndirimSorgusu, Tarih("@bas", bas), Tarih("@son", son));
                if (t.Rows.Count == 0) return null;
                var indirim = Ondalik(t.Rows[0][0]);
                var ciro = Ondalik(t.Rows[0][1]);
                if (indirim == 0) return null;
                // Checks whether sales minus discount matches turnover. For example, sales 1000,
                // discount 50 and turnover 950 leave 0, so the tooltip says it balances; otherwise
                // the remainder is shown with possible causes.
                var kalan = satis - indirim - ciro;
                return new OzetKarti("İNDİRİM", "−" + Para(indirim),
                    $"Adisyon indirimleri (ürün satırlarına dağıtılmıyor, adisyon toplamından düşülüyor).\n" +
                    $"Satış {Para(satis)} − İndirim {Para(indirim)} = {Para(satis - indirim)}\n" +
                    $"Günlük Ciro'daki toplam: {Para(ciro)}" + (Math.Abs(kalan) < 0.01m ? " (tutuyor)" :
                    $"\nKalan fark {Para(kalan)}: ürün satırı olmayan adisyon tutarları ya da yuvarlama."),
                    RenkTuruncu) { Ek = "= " + Para(ciro) };
            }
            catch { return null; }
        }

        private async Task<RaporSonucu> KanalRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            var t = await OkuAsync(conn, KanalSorgusu, Tarih("@bas", bas), Tarih("@son", son));
            // Adisyon % goes after Adisyon and Ciro % after Ciro. Ort. Sepet is placed by looking
            // up Ciro %, so it must be added after that column; Günlük Ort. is appended at the
            // end.
            var adisyonPayi = KolonEkle(t, "Adisyon %", typeof(double), t.Columns["Adisyon"].Ordinal + 1, Bicim.Yuzde);
            var ciroPayi = KolonEkle(t, "Ciro %", typeof(double), t.Columns["Ciro"].Ordinal + 1, Bicim.Yuzde);
            var sepet = KolonEkle(t, "Ort. Sepet", typeof(decimal), t.Columns["Ciro %"].Ordinal + 1, Bicim.Para, toplam: false);
            var gunluk = KolonEkle(t, "Günlük Ort.", typeof(decimal), t.Columns.Count, Bicim.Para, toplam: false);
            var ciro = t.Rows.Cast<DataRow>().Sum(s => Ondalik(s["Ciro"]));
            var adisyon = t.Rows.Cast<DataRow>().Sum(s => Convert.ToInt32(s["Adisyon"]));
            foreach (DataRow s in t.Rows)
            {
                var a = Convert.ToInt32(s["Adisyon"]);
                var gun = Convert.ToInt32(s["Gün"]);
                var c = Ondalik(s["Ciro"]);
                s[adisyonPayi] = adisyon > 0 ? (double)a / adisyon : 0;
                s[ciroPayi] = ciro != 0 ? (double)(c / ciro) : 0;
                // Average basket is turnover per bill, for example 1200 over 40 bills gives 30.00.
                // Günlük Ort. divides by the Gün column the same way, and a zero count yields 0.
                s[sepet] = a > 0 ? Math.Round(c / a, 2) : 0m;
                s[gunluk] = gun > 0 ? Math.Round(c / gun, 2) : 0m;
            }
            // The İkram column is dropped when no channel has any complimentary bills.
            if (t.Rows.Cast<DataRow>().All(s => Convert.ToInt32(s["İkram"]) == 0)) t.Columns.Remove("İkram");
            Bicimle(t, "Adisyon", Bicim.Tamsayi);
            Bicimle(t, "Ciro", Bicim.Para);
            Bicimle(t, "İndirim", Bicim.Para);
            Bicimle(t, "İkram", Bicim.Tamsayi);
            Bicimle(t, "Gün", Bicim.Tamsayi, false);
            var ilk = t.Rows.Count > 0 ? t.Rows[0] : null;
            var sonuc = new RaporSonucu { Tablo = t };
            sonuc.Ozet.Add(new OzetKarti("TOPLAM CİRO", Para(ciro)));
            sonuc.Ozet.Add(new OzetKarti("ADİSYON", adisyon.ToString("N0")));
            sonuc.Ozet.Add(new OzetKarti("ORT. SEPET", Para(adisyon > 0 ? ciro / adisyon : 0)));
            // The first row of the query result is taken as the largest channel, shown with its
            // turnover share.
            sonuc.Ozet.Add(new OzetKarti("EN BÜYÜK KANAL", ilk == null ? "-" : $"{ilk["Kanal"]} · {(double)ilk["Ciro %"]:P1}"));
            sonuc.Ozet.Add(new OzetKarti("KANAL", t.Rows.Count.ToString()));
            return sonuc;
        }
    }
}
