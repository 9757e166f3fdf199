/*
 * Builds the expense report for the reports form and stores, per company, which expense codes are
 * kept out of net profit. MasrafGorunumu reads the raw expense and sales data in _masrafHam and
 * totals invoices and payments. It costs each sale through ham.Hesap and then fills one of three
 * table layouts, chosen by cmbGorunum, with summary cards beside it. The excluded codes come from
 * MasrafHaricKodlari, which reads the MasrafHaric user setting. MasrafHaricKaydet rewrites that
 * setting, and both key their entries by SirketKodu.
 */
using Guna.UI2.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        /// <summary>
        /// Returns the table, subtitle and summary cards. Every amount comes from one column, tk,
        /// so the VAT setting applies to totals, grouped rows and cards alike.
        /// </summary>
        private RaporSonucu MasrafGorunumu()
        {
            var ham = _masrafHam;
            string tk = SeciliKdvDahil ? "TutarKdvli" : "Tutar";
            var kayitlar = ham.Kayitlar.Rows.Cast<DataRow>().ToList();

            // Records for which FaturaMi is true count as invoices and all others as payments.
            // Every record lands in exactly one of the two sums, so masrafAlani is the total of
            // all records.
            decimal masraf       = kayitlar.Where(FaturaMi).Sum(r => Ondalik(r[tk]));
            decimal disOdeme     = kayitlar.Where(r => !FaturaMi(r)).Sum(r => Ondalik(r[tk]));
            decimal masrafAlani  = masraf + disOdeme;

            // Net kara katilmayan masraf kodlari ayri toplanir.
            var haric = MasrafHaricKodlari();
            // Codes are trimmed before lookup, and the set ignores case, so " k1" and "K1" both
            // match a stored "k1".
            Func<DataRow, bool> haricMi = r => haric.Contains(Convert.ToString(r["Kod"]).Trim());
            decimal disMasraf = kayitlar.Where(haricMi).Sum(r => Ondalik(r[tk]));
            // Example: invoices 800, payments 200 and excluded codes 150 give masrafAlani 1000 and
            // masrafNetKar 850.
            decimal masrafNetKar  = masrafAlani - disMasraf;

            var satisGun = new Dictionary<DateTime, decimal>();
            var maliyetGun = new Dictionary<DateTime, decimal>();
            decimal satis = 0, maliyet = 0, recetesizSatis = 0;
            if (ham.Satislar != null)
            {
                // FiyatAyarla runs once, before any UrunMaliyeti call in the loop below.
                if (ham.Hesap != null) FiyatAyarla(ham.Hesap);
                foreach (DataRow s in ham.Satislar.Rows)
                {
                    var gun = (DateTime)s["Gun"];
                    string kod = Convert.ToString(s["Kod"]).Trim();
                    // Unit cost is looked up per product and day and multiplied by quantity.
                    // Without ham.Hesap every cost is 0.
                    decimal mal = ham.Hesap != null ? (decimal)Sayi(s["Miktar"]) * ham.Hesap.UrunMaliyeti(kod, gun).Maliyet : 0;
                    maliyetGun[gun] = (maliyetGun.TryGetValue(gun, out var gunMaliyeti) ? gunMaliyeti : 0) + mal;
                    maliyet += mal;

                    // Cost was already added above, so rows whose Durum is not "S" raise cost
                    // without adding any sales.
                    if (Convert.ToString(s["Durum"]) != "S") continue;
                    decimal tutar = Ondalik(s[SeciliKdvDahil ? "Brut" : "Net"]);
                    satisGun[gun] = (satisGun.TryGetValue(gun, out var gunSatisi) ? gunSatisi : 0) + tutar;
                    satis += tutar;
                    // Recetesi olmayan urunun satisi maliyetsiz sayilir.
                    if (ham.Hesap == null || !ham.Hesap.UrunReceteliMi(kod)) recetesizSatis += tutar;
                }
            }
            // Cost and net profit are only reported when there were sales. This also keeps the
            // later division by satis from dividing by zero.
            bool maliyetVar = satis != 0;

            var t = new DataTable();
            string muavinKolonu;
            // Index 2 lists every record, index 1 totals by month, and any other index groups by
            // expense code.
            if (cmbGorunum.SelectedIndex == 2)
            {
                // Tum hareketler: her masraf kaydi, kaynagiyla birlikte.
                t.Columns.Add("Tarih", typeof(DateTime)); t.Columns.Add("Kaynak");
                t.Columns.Add("Masraf"); t.Columns.Add("Kod"); t.Columns.Add("Belge"); t.Columns.Add("Cari");
                t.Columns.Add("Açıklama"); t.Columns.Add("Tutar", typeof(decimal)); t.Columns.Add("Net Kâra");
                Bicimle(t, "Tarih", Bicim.Tarih, false); Bicimle(t, "Tutar", Bicim.Para, true);
                // Records whose Tarih is not a DateTime sort first, as DateTime.MinValue.
                foreach (var kayit in kayitlar.OrderBy(r => r["Tarih"] is DateTime a ? a : DateTime.MinValue))
                {
                    string kod = Convert.ToString(kayit["Kod"]), aciklama = Convert.ToString(kayit["Aciklama"]);
                    t.Rows.Add(kayit["Tarih"], FaturaMi(kayit) ? "Fatura" : "Ödeme · " + kayit["Kaynak"], MasrafAdi(kod, aciklama), kod, Convert.ToString(kayit["Belge"]), Convert.ToString(kayit["Cari"]).Trim(), aciklama, Ondalik(kayit[tk]), haricMi(kayit) ? "Katılmıyor" : "");
                }
                muavinKolonu = "Tüm kayıtlar";
            }
            else if (cmbGorunum.SelectedIndex == 1)
            {
                // Aylara gore toplam.
                var tr = new System.Globalization.CultureInfo("tr-TR");
                t.Columns.Add("Ay"); t.Columns.Add("Fatura", typeof(decimal)); t.Columns.Add("Ödeme", typeof(decimal)); t.Columns.Add("Masraf", typeof(decimal));
                Bicimle(t, "Fatura", Bicim.Para, true); Bicimle(t, "Ödeme", Bicim.Para, true); Bicimle(t, "Masraf", Bicim.Para, true);
                if (disMasraf != 0) { t.Columns.Add("Net Kâra Katılmayan", typeof(decimal)); Bicimle(t, "Net Kâra Katılmayan", Bicim.Para, true); }
                if (maliyetVar) { t.Columns.Add("Satış", typeof(decimal)); t.Columns.Add("Maliyet", typeof(decimal)); t.Columns.Add("Net Kâr", typeof(decimal)); t.Columns.Add("Masraf / Satış", typeof(double));
                    Bicimle(t, "Satış", Bicim.Para, true); Bicimle(t, "Maliyet", Bicim.Para, true); Bicimle(t, "Net Kâr", Bicim.Para, true); Bicimle(t, "Masraf / Satış", Bicim.Yuzde, false); }
                // The months are the union of expense months and sales months, so a month with
                // sales but no expenses still gets a row.
                var aylar = kayitlar.Where(r => r["Tarih"] is DateTime).Select(r => AyBasi((DateTime)r["Tarih"]))
                                    .Concat(satisGun.Keys.Select(AyBasi)).Distinct().OrderBy(a => a);
                foreach (var ay in aylar)
                {
                    // Records without a DateTime Tarih fall into no monthly group, so here they
                    // are missing from the monthly rows while still counted in the overall totals.
                    var grup = kayitlar.Where(r => r["Tarih"] is DateTime a && AyBasi(a) == ay).ToList();
                    decimal fat = grup.Where(FaturaMi).Sum(r => Ondalik(r[tk]));
                    decimal odm = grup.Where(r => !FaturaMi(r)).Sum(r => Ondalik(r[tk]));
                    var add = t.NewRow();
                    add["Ay"] = ay.ToString("MMMM yyyy", tr);
                    add["Fatura"] = fat; add["Ödeme"] = odm; add["Masraf"] = fat + odm;
                    decimal dis = grup.Where(haricMi).Sum(r => Ondalik(r[tk]));
                    if (disMasraf != 0) add["Net Kâra Katılmayan"] = dis;
                    if (maliyetVar)
                    {
                        decimal satisAy = satisGun.Where(g => AyBasi(g.Key) == ay).Sum(g => g.Value);
                        decimal maliyetAy = maliyetGun.Where(g => AyBasi(g.Key) == ay).Sum(g => g.Value);
                        // Monthly net profit is sales minus cost minus the expenses that enter
                        // profit. Example: sales 1000, cost 400, invoices 200, payments 50 and
                        // excluded 30 give 1000 − 400 − 220 = 380. The ratio below is then 0.22.
                        add["Satış"] = Math.Round(satisAy, 2); add["Maliyet"] = Math.Round(maliyetAy, 2); add["Net Kâr"] = Math.Round(satisAy - maliyetAy - (fat + odm - dis), 2);
                        // The ratio cell stays DBNull for months with no sales.
                        if (satisAy != 0) add["Masraf / Satış"] = (double)((fat + odm - dis) / satisAy);
                    }
                    t.Rows.Add(add);
                }
                muavinKolonu = "Aylara göre";
            }
            else // Masraf türleri
            {
                t.Columns.Add("Kod"); t.Columns.Add("Masraf"); t.Columns.Add("Grup"); t.Columns.Add("Fatura", typeof(decimal));
                t.Columns.Add("Ödeme", typeof(decimal)); t.Columns.Add("Toplam", typeof(decimal)); t.Columns.Add("Pay", typeof(double)); t.Columns.Add("Kayıt", typeof(int));
                t.Columns.Add("Net Kâra");
                Bicimle(t, "Fatura", Bicim.Para, true); Bicimle(t, "Ödeme", Bicim.Para, true); Bicimle(t, "Toplam", Bicim.Para, true); Bicimle(t, "Pay", Bicim.Yuzde, true); Bicimle(t, "Kayıt", Bicim.Tamsayi, true);
                // Codes are grouped case-insensitively and sorted by group total, largest first.
                foreach (var grp in kayitlar.GroupBy(r => Convert.ToString(r["Kod"]), StringComparer.OrdinalIgnoreCase).OrderByDescending(g => g.Sum(r => Ondalik(r[tk]))))
                {
                    decimal fat = grp.Where(FaturaMi).Sum(r => Ondalik(r[tk]));
                    decimal odm = grp.Where(r => !FaturaMi(r)).Sum(r => Ondalik(r[tk]));
                    // Ilk bos olmayan aciklama kullanilir.
                    var aciklama = grp.Select(r => Convert.ToString(r["Aciklama"])).FirstOrDefault(a => a.Length > 0) ?? "";
                    // Pay is the group's share of masrafAlani, so a group of 250 out of 1000 shows
                    // 0.25. The share is 0 when the total is zero. The group name comes from Item2
                    // of the card found under the untrimmed key.
                    t.Rows.Add(grp.Key, MasrafAdi(grp.Key, aciklama), ham.Kartlar.TryGetValue(grp.Key, out var k) ? k.Item2 : "", fat, odm, fat + odm, masrafAlani != 0 ? (double)((fat + odm) / masrafAlani) : 0d, grp.Count(), haric.Contains(grp.Key.Trim()) ? "Katılmıyor" : "");
                }
                // The Grup column is dropped when no code had a card value.
                if (t.Rows.Cast<DataRow>().All(r => Convert.ToString(r["Grup"]).Length == 0)) t.Columns.Remove("Grup");
                muavinKolonu = "Masraf türüne göre";
            }
            // Bos kalan kolonlar atlanir.
            if (t.Columns.Contains("Ödeme") && disOdeme == 0 && cmbGorunum.SelectedIndex != 1) t.Columns.Remove("Ödeme");
            if (t.Columns.Contains("Fatura") && masraf == 0 && cmbGorunum.SelectedIndex != 1) t.Columns.Remove("Fatura");
            // "Net Kara" kolonu yalniz katilmayan kayit varsa kalsin.
            if (haric.Count > 0 && t.Columns.Contains("Net Kâra") && t.Rows.Cast<DataRow>().All(r => Convert.ToString(r["Net Kâra"]).Length == 0)) t.Columns.Remove("Net Kâra");
            if (haric.Count == 0 && t.Columns.Contains("Net Kâra")) t.Columns.Remove("Net Kâra");

            // The subtitle joins the view name, the selected price name and, if any, the count of
            // excluded codes.
            var sonuc = new RaporSonucu { Tablo = t, AltBaslik = muavinKolonu + " · " + SeciliFiyatAdi + (haric.Count > 0 ? " · " + haric.Count + " masraf kodu net kâra katılmıyor" : "") };
            string ayrim = haric.Count == 0 ? "" : "\nNet kâra katılmayan (" + string.Join(", ", haric.OrderBy(k => k)) + "): " + Para(disMasraf);
            // The main card shows the expense that enters profit. Its detail lists the gross
            // total, the excluded codes in sorted order, the split between invoices and payments,
            // and a payment read error when there is one.
            sonuc.Ozet.Add(new OzetKarti(disMasraf != 0 ? "MASRAF (NET KÂRA GİREN)" : "TOPLAM MASRAF", Para(masrafNetKar), "Toplam masraf: " + Para(masrafAlani) + ayrim + "\nMasraf faturası (" + KdvEtiketi(SeciliKdvDahil) + "): " + Para(masraf) + "\nMasraf ödemesi (kasa / banka / cari): " + Para(disOdeme) + (ham.OdemeHatasi != null ? "\nÖdemeler okunamadı: " + ham.OdemeHatasi : "")));
            if (maliyetVar)
            {
                // Overall net profit uses the same formula as the monthly rows: sales minus recipe
                // cost minus masrafNetKar.
                decimal netKar = satis - maliyet - masrafNetKar;
                sonuc.Ozet.Add(new OzetKarti("SATIŞ (" + KdvEtiketi(SeciliKdvDahil).ToUpper(new System.Globalization.CultureInfo("tr-TR")) + ")", Para(Math.Round(satis,2))));
                sonuc.Ozet.Add(new OzetKarti("MALİYET", Para(Math.Round(maliyet,2)), "Reçete maliyeti (" + SeciliFiyatAdi.ToLower(new System.Globalization.CultureInfo("tr-TR")) + "), ikram ve zayi dahil"));
                sonuc.Ozet.Add(new OzetKarti("NET KÂR (TAHMİNİ)", Para(Math.Round(netKar,2)), "Satış − reçete maliyeti − masraf." + ayrim + (recetesizSatis != 0 ? "\nReçetesiz ürünlerin satışı (" + Para(Math.Round(recetesizSatis,2)) + ") maliyetsiz sayıldı: gerçek kâr daha düşük." : "") + "\nAlışı olmayan hammaddeler maliyette 0 sayılır." , netKar < 0 ? RenkKirmizi : Color.FromArgb(25,135,84)));
                // satis is non-zero in this branch, so the division is defined.
                sonuc.Ozet.Add(new OzetKarti("MASRAF / SATIŞ", (masrafNetKar / satis).ToString("P1"), "Net kâra giren masrafın satışa oranı"));
            }
            else
            {
                // Without sales, the cards show only invoice, payment and record totals.
                sonuc.Ozet.Add(new OzetKarti("FATURA", Para(masraf), "Masraf faturaları, " + KdvEtiketi(SeciliKdvDahil)));
                sonuc.Ozet.Add(new OzetKarti("ÖDEME", Para(disOdeme), "Kasa / banka / cari masraf ödemeleri (POS'un FN_MASHAR'ı)"));
                sonuc.Ozet.Add(new OzetKarti("KAYIT", kayitlar.Count.ToString("N0"), "Dönemde satış yok: net kâr hesaplanmadı"));
            }
            return sonuc;
        }

        // Her veritabani kendi net kara katilmayan masraf kodlarini sirket koduna gore saklar.
        private string SirketKodu => (_dbAdi ?? "").StartsWith(VeritabaniOnEki, StringComparison.OrdinalIgnoreCase)
            ? (_dbAdi ?? "").Substring(VeritabaniOnEki.Length).Split('_')[0] : (_dbAdi ?? "");

        /// <summary>
        /// Each setting entry is tab-separated, with the company code first and the excluded codes
        /// after it, for example "ABC\tK1\tK2". Only entries for the current company are read.
        /// </summary>
        private HashSet<string> MasrafHaricKodlari()
        {
            var h = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var ayar = Properties.Settings.Default.MasrafHaric;
            if (ayar == null) return h;
            foreach (var kayit in ayar)
            {
                var parca = (kayit ?? "").Split('\t');
                // Entries with no codes after the company, and empty or blank codes, are skipped.
                // Several matching entries are merged into one set.
                if (parca.Length > 1 && string.Equals(parca[0], SirketKodu, StringComparison.OrdinalIgnoreCase))
                    foreach (var kod in parca.Skip(1)) if (kod.Trim().Length > 0) h.Add(kod.Trim());
            }
            return h;
        }

        /// <summary>
        /// Replaces the current company's entries with a single new one and saves the settings at
        /// once.
        /// </summary>
        private void MasrafHaricKaydet(IEnumerable<string> kodlar)
        {
            var ayar = Properties.Settings.Default.MasrafHaric ?? new System.Collections.Specialized.StringCollection();
            // The loop walks backwards so that RemoveAt does not shift entries it has not checked
            // yet.
            for (int i = ayar.Count - 1; i >= 0; i--)
                if (string.Equals((ayar[i] ?? "").Split('\t')[0], SirketKodu, StringComparison.OrdinalIgnoreCase)) ayar.RemoveAt(i);
            // Codes are trimmed and de-duplicated without regard to case, and blank codes are
            // dropped.
            var liste = kodlar.Where(k => k.Trim().Length > 0).Select(k => k.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            // An empty list leaves no entry at all, which MasrafHaricKodlari reads back as an
            // empty set.
            if (liste.Count > 0) ayar.Add(SirketKodu + "\t" + string.Join("\t", liste));
            Properties.Settings.Default.MasrafHaric = ayar;
            Properties.Settings.Default.Save();
        }
    }
}
