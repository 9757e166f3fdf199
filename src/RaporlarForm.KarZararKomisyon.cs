/*
 * Builds the profit-and-loss report view and stores the per-company commission rates it uses. Each
 * sale row is costed through `masraf.Hesap`. Sales and costs are grouped by product category, and
 * the invoice (adisyon) discount is subtracted from sales. Commission is then taken from adisyon
 * payments using rates read from a JSON file, and POS expenses are grouped by code. Expenses whose
 * codes are in the excluded set are kept out of net profit and listed separately. The results
 * become a sectioned `DataTable` with bold and faded row sets, plus summary cards.
 * `KomisyonOranlariniKaydet` re-reads the whole file before writing, so other companies' rates
 * stay in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        // ---------------- KAR / ZARAR ----------------

        private RaporSonucu KarZararGorunumu()
        {
            // `kdvli` decides, throughout the method, whether the gross ("Brut", "TutarKdvli") or
            // net ("Net", "Tutar") columns feed the totals.
            KarZararHam ham = _karZararHam;
            MasrafHam masraf = ham.Masraf;
            bool kdvli = SeciliKdvDahil;

            // Maps a category name to a two-slot array: [0] is the chosen sales amount and [1] is
            // the cost. Names are compared case-insensitively.
            var kategoriler = new Dictionary<string, decimal[]>(StringComparer.OrdinalIgnoreCase);
            decimal ikramZayi = 0, receteMaliyetsiz = 0, ozetNet = 0, ozetBrut = 0;
            HashSet<string> maliyetEksik = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // `FiyatAyarla` is applied to the calculator once, before the loop, so every
            // `UrunMaliyeti` call below runs after it.
            if (masraf.Hesap != null) FiyatAyarla(masraf.Hesap);
            if (masraf.Satislar != null)
            {
                foreach (DataRow s in masraf.Satislar.Rows)
                {
                    string kod = Convert.ToString(s["Kod"]).Trim();
                    decimal maliyet = 0;
                    if (masraf.Hesap != null)
                    {
                        // Unit cost is looked up for the sale's day and multiplied by quantity,
                        // e.g. 3 × 12.50 = 37.50. Names reported as missing are collected for the
                        // note on the Toplam row.
                        MaliyetHesabi.Sonuc msonuc = masraf.Hesap.UrunMaliyeti(kod, (DateTime)s["Gun"]);
                        maliyet = (decimal)Sayi(s["Miktar"]) * msonuc.Maliyet;
                        if (msonuc.Eksik.Count > 0) maliyetEksik.UnionWith(msonuc.Eksik);
                    }
                    // For any Durum other than "S", only the cost is kept. The row adds nothing to
                    // category totals, the net/gross sums or the no-recipe sum.
                    if (Convert.ToString(s["Durum"]) != "S") { ikramZayi += maliyet; continue; } // ikram / zayi 0 para ile islenir
                    decimal satisFiyatSec = Ondalik(s[kdvli ? "Brut" : "Net"]);
                    // Net and gross are both summed whatever `kdvli` is. These two sums are used
                    // only to scale the discount below.
                    ozetNet += Ondalik(s["Net"]);
                    ozetBrut += Ondalik(s["Brut"]);
                    // A product with no category, or an empty one, goes under "(kategorisiz)".
                    string kat = ham.Kategoriler.TryGetValue(kod, out string k) && k.Length > 0 ? k : "(kategorisiz)";
                    if (!kategoriler.TryGetValue(kat, out decimal[] kt)) kategoriler[kat] = kt = new decimal[2];
                    kt[0] += satisFiyatSec;
                    kt[1] += maliyet;
                    // Sales of products without a recipe count as having zero cost. This applies
                    // to all sales when there is no calculator. The amount is shown in a warning
                    // note.
                    if (masraf.Hesap == null || !masraf.Hesap.UrunReceteliMi(kod)) receteMaliyetsiz += satisFiyatSec;
                }
            }
            decimal kalemToplam = kategoriler.Values.Sum(d => d[1]);
            // Example: a discount of 60, net sales of 500 and gross sales of 600 give 60 × 500 /
            // 600 = 50 in the net view. The gross view uses 60 as is. If gross is 0, the discount
            // is not scaled.
            decimal indirim = ham.Indirim == 0 ? 0 : (!kdvli && ozetBrut != 0 ? Math.Round(ham.Indirim * ozetNet / ozetBrut, 2) : ham.Indirim); // indirim KDVli satisla, net fiyat KDVsiz karsilastirmasinda orantilanir
            decimal satisNet = kategoriler.Values.Sum(d => d[0]) - indirim; // indirim sonrasi satis — oran paydasi
            decimal brutKar = satisNet - kalemToplam;

            var oranlar = KomisyonOranlari();
            var komisyonSatirlari = new List<(string Ad, decimal Tutar, decimal Oran, decimal KomisyonTutari)>();
            // Only payment rows of type "Adisyon" can carry commission. Payment types with no
            // rate, or a rate of 0, are skipped. Example: 1000 at rate 2.5 gives 25.00.
            foreach (DataRow o in ham.Odemeler.Rows)
            {
                if (Convert.ToString(o["Tür"]) != "Adisyon") continue;
                string ad = Convert.ToString(o["Ödeme Türü"]).Trim();
                if (!oranlar.TryGetValue(ad, out decimal oran) || oran == 0) continue;
                decimal tutar = Ondalik(o["Tutar"]);
                komisyonSatirlari.Add((ad, tutar, oran, Math.Round(tutar * oran / 100m, 2)));
            }
            decimal komisyonTutari = komisyonSatirlari.Sum(x => x.KomisyonTutari);
            string g = kdvli ? "TutarKdvli" : "Tutar";
            // `MasrafHaricKodlari` returns the expense codes excluded from net profit. They are
            // still listed, in their own section.
            var haric = MasrafHaricKodlari();
            // Expense rows are grouped by code, ignoring case. The display name comes from the
            // group's first description. Groups that total zero are dropped, and the rest are
            // sorted by amount, largest first.
            var masrafSatirlari = masraf.Kayitlar.Rows.Cast<DataRow>()
                .GroupBy(r => Convert.ToString(r["Kod"]).Trim(), StringComparer.OrdinalIgnoreCase)
                .Select(k => new { Kod = k.Key, Ad = MasrafAdi(k.Key, Convert.ToString(k.First()["Aciklama"]).Trim()), Tutar = k.Sum(r => Ondalik(r[g])), Haric = haric.Contains(k.Key) })
                .Where(x => x.Tutar != 0).OrderByDescending(x => x.Tutar).ToList();
            decimal masrafTutari = masrafSatirlari.Where(x => !x.Haric).Sum(x => x.Tutar);
            decimal haricTutari = masrafSatirlari.Where(x => x.Haric).Sum(x => x.Tutar);
            // Excluded expenses (`haricTutari`) are not subtracted here.
            decimal netKar = brutKar - ikramZayi - komisyonTutari - masrafTutari;

            DataTable t = new DataTable();
            t.Columns.Add("Bölüm", typeof(string)); t.Columns.Add("Kalem", typeof(string));
            t.Columns.Add("Satış", typeof(decimal)); t.Columns.Add("Maliyet", typeof(decimal));
            t.Columns.Add("Kâr", typeof(decimal)); t.Columns.Add("Gider", typeof(decimal));
            t.Columns.Add("Oran", typeof(double)); t.Columns.Add("Açıklama", typeof(string));
            foreach (string s in new[] { "Satış", "Maliyet", "Kâr", "Gider" }) Bicimle(t, s, Bicim.Para, false);
            Bicimle(t, "Oran", Bicim.Yuzde, false);
            // The bold and faded row sets travel with the table in `ExtendedProperties`, so
            // whatever renders the table can style those rows.
            var kalin = new HashSet<DataRow>(); var soluk = new HashSet<DataRow>();
            t.ExtendedProperties["kalin"] = kalin; t.ExtendedProperties["soluk"] = soluk;

            // Null arguments become `DBNull`, which leaves the cell empty. Each section passes
            // values only for the columns that apply to it.
            void Satir(string bolumAdi, string kalemAdi, decimal? satisD, decimal? maliyetD, decimal? karD, decimal? giderD, double? oranD, string aciklama, bool kalinMi = false, bool solukMu = false)
            {
                DataRow satir = t.Rows.Add(bolumAdi, kalemAdi,
                    (object)satisD ?? DBNull.Value, (object)maliyetD ?? DBNull.Value, (object)karD ?? DBNull.Value,
                    (object)giderD ?? DBNull.Value, (object)oranD ?? DBNull.Value, aciklama);
                if (kalinMi) kalin.Add(satir);
                if (solukMu) soluk.Add(satir);
            }

            string bolum = "SATIŞ VE MALİYET";
            foreach (var kv in kategoriler.OrderByDescending(x => x.Value[0]))
            {
                decimal satis = kv.Value[0], maliyet = kv.Value[1];
                // The Oran column is the category's margin over its own sales. The note gives the
                // category's share of total sales after the discount, as a percentage with one
                // decimal.
                Satir(bolum, kv.Key, satis, maliyet, satis - maliyet, null, Oran(satis - maliyet, satis), "Satışın " + Oran(satis, satisNet).GetValueOrDefault().ToString("P1") + "'i");
                bolum = ""; // bolum basligi yalniz ilk satirda yazar, gorunumde tekrar etmez
            }
            // The discount appears as a negative amount in both Satış and Kâr, so the category
            // rows plus this row add up to the Toplam row.
            if (indirim != 0) { Satir(bolum, "Adisyon indirimi", -indirim, null, -indirim, null, null, "Adisyon toplamından düşülen indirimler"); bolum = ""; }
            Satir(bolum, "Toplam", satisNet, kalemToplam, brutKar, null, Oran(brutKar, satisNet), "Maliyet: " + SeciliFiyatAdi.ToLower(new System.Globalization.CultureInfo("tr-TR")) + (receteMaliyetsiz != 0 ? " · reçetesiz ürün satışı " + Para(Math.Round(receteMaliyetsiz, 2)) + " maliyetsiz sayıldı" : "") + (maliyetEksik.Count > 0 ? " · alışı olmayan " + maliyetEksik.Count + " hammadde 0 sayıldı" : ""), true);

            bolum = "KOMİSYON";
            // With no commission rows, a single faded hint row stands in for the section.
            if (komisyonSatirlari.Count == 0)
                Satir(bolum, "Oran girilmemiş", null, null, null, null, null, "Sağ üstteki \"Komisyon oranları…\" ile ödeme türlerine oran girin (ör. YEMEKSEPETİ %39, KREDİ KARTI %2,5).", false, true);
            else
            {
                foreach (var x in komisyonSatirlari.OrderByDescending(x => x.KomisyonTutari))
                {
                    // Rates are stored as percentages, but the Oran column holds fractions: 2.5
                    // becomes 0.025, which the percent format shows as 2.5%.
                    Satir(bolum, x.Ad, x.Tutar, null, null, x.KomisyonTutari, (double)(x.Oran / 100m), "Ödeme " + Para(x.Tutar) + " × %" + x.Oran.ToString("0.##"));
                    bolum = "";
                }
                Satir(bolum, "Toplam", komisyonSatirlari.Sum(x => x.Tutar), null, null, komisyonTutari, Oran(komisyonTutari, satisNet), "Oran: satışa göre", true);
            }

            bolum = "MASRAF";
            var masrafListe = masrafSatirlari.Where(x => !x.Haric).ToList();
            if (masrafListe.Count == 0) Satir(bolum, "Kayıt yok", null, null, null, null, null, "Dönemde POS'a girilmiş masraf yok.", false, true);
            else
            {
                // The code is written in the note only when it differs from the display name.
                foreach (var x in masrafListe) { Satir(bolum, x.Ad, null, null, null, x.Tutar, Oran(x.Tutar, satisNet), x.Kod.Equals(x.Ad, StringComparison.OrdinalIgnoreCase) ? "" : x.Kod); bolum = ""; }
                Satir(bolum, "Toplam", null, null, null, masrafTutari, Oran(masrafTutari, satisNet), "Oran: satışa göre · " + KdvEtiketi(kdvli), true);
            }

            Satir("SONUÇ", "Satış", satisNet, null, null, null, null, KdvEtiketi(kdvli));
            Satir("", "Maliyet", null, kalemToplam, null, null, Oran(kalemToplam, satisNet), "Satılan ürünlerin reçete maliyeti");
            Satir("", "Brüt kâr", null, null, brutKar, null, Oran(brutKar, satisNet), "Satış − maliyet");
            if (ikramZayi != 0) Satir("", "İkram / zayi maliyeti", null, null, null, ikramZayi, Oran(ikramZayi, satisNet), "İkram ve zayi edilen ürünlerin reçete maliyeti");
            Satir("", "Komisyon", null, null, null, komisyonTutari, Oran(komisyonTutari, satisNet), "");
            Satir("", "Masraf", null, null, null, masrafTutari, Oran(masrafTutari, satisNet), haric.Count > 0 ? "Net kâra katılmayanlar hariç" : "");
            // The net-profit-over-cost ratio is added only when cost is nonzero, which avoids
            // dividing by zero.
            Satir("", "NET KÂR", null, null, netKar, null, Oran(netKar, satisNet), kalemToplam != 0 ? "Satışa göre oran · maliyete göre " + (netKar / kalemToplam).ToString("P1") + " (net kâr ÷ maliyet)" : "Satışa göre oran", true);
            var haricler = masrafSatirlari.Where(x => x.Haric).ToList();
            if (haricler.Count > 0)
            {
                bolum = "NET KÂRA KATILMAYAN";
                // Excluded expenses are faded, and the section is shown only when there is at
                // least one.
                foreach (var x in haricler) { Satir(bolum, x.Ad, null, null, null, x.Tutar, null, x.Kod.Equals(x.Ad, StringComparison.OrdinalIgnoreCase) ? "" : x.Kod, false, true); bolum = ""; }
                Satir(bolum, "Toplam", null, null, null, haricTutari, null, "Net kâra katılmayanlar… ile seçilen masraf kodları", true, true);
            }

            var kult = new System.Globalization.CultureInfo("tr-TR");
            RaporSonucu sonuc = new RaporSonucu
            {
                Tablo = t,
                AltBaslik = SeciliFiyatAdi + (oranlar.Count > 0 ? " · " + oranlar.Count + " komisyon oranı" : " · komisyon oranı yok")
                    + (haric.Count > 0 ? " · " + haric.Count + " masraf kodu net kâra katılmıyor" : ""),
            };
            sonuc.Ozet.Add(new OzetKarti("SATIŞ (" + KdvEtiketi(kdvli).ToUpper(kult) + ")", Para(Math.Round(satisNet, 2)), indirim != 0 ? "Ürün satışı − adisyon indirimi " + Para(indirim) : null, null));
            sonuc.Ozet.Add(new OzetKarti("MALİYET", Para(Math.Round(kalemToplam, 2)), "Reçete maliyeti, " + SeciliFiyatAdi.ToLower(kult), null) { Ek = Oran(kalemToplam, satisNet).GetValueOrDefault().ToString("P1") });
            sonuc.Ozet.Add(new OzetKarti("BRÜT KÂR", Para(Math.Round(brutKar, 2)), null, null) { Ek = Oran(brutKar, satisNet).GetValueOrDefault().ToString("P1") });
            sonuc.Ozet.Add(new OzetKarti("KOMİSYON", Para(komisyonTutari),
                komisyonSatirlari.Count == 0 ? "Komisyon oranı girilmemiş" : string.Join("\n", komisyonSatirlari.Select(x => x.Ad + ": " + Para(x.KomisyonTutari))), null));
            sonuc.Ozet.Add(new OzetKarti("MASRAF", Para(masrafTutari), haricTutari != 0 ? "Net kâra katılmayan: " + Para(haricTutari) : null, null));
            // The net profit card is red when the result is negative and green otherwise.
            sonuc.Ozet.Add(new OzetKarti("NET KÂR", Para(Math.Round(netKar, 2)),
                "Satış − maliyet − ikram/zayi maliyeti − komisyon − masraf" + (receteMaliyetsiz != 0 ? "\nReçetesiz ürünlerin satışı maliyetsiz sayıldı: gerçek kâr daha düşük." : ""),
                netKar < 0 ? RenkKirmizi : Color.FromArgb(25, 135, 84)) { Ek = Oran(netKar, satisNet).GetValueOrDefault().ToString("P1") });
            return sonuc;
        }


        // ---------------- KOMİSYON ORANLARI ----------------------------------
        //
        // Adisyon ödemelerinden net kâra düşülen komisyonun ödeme türüne göre yüzdesi;
        // sözlükte olmayan ödeme türü komisyonsuz geçer.
        //
        // Oranlar firma koduna göre yerel uygulama verisinde saklanır.
        //
        // Biçim: { "FirmaKodu": { "Ödeme Türü": oran } }.
        private static string KomisyonDosyasi => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Minemex", "Raporlar", "komisyon_oranlari.json");

        /// <summary>Tüm firmaların oranları (dosyanın tamamı).</summary>
        private static Dictionary<string, Dictionary<string, decimal>> KomisyonDosyasiniOku(bool kaydetmekIcin = false)
        {
            // The outer keys are company codes and the inner keys are payment types. Both are
            // compared case-insensitively.
            var sonuc = new Dictionary<string, Dictionary<string, decimal>>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // No file yet simply means no rates for any company.
                if (!File.Exists(KomisyonDosyasi)) return sonuc;
                var ham = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, decimal>>>(
                    File.ReadAllText(KomisyonDosyasi, Encoding.UTF8));
                if (ham != null)
                    foreach (var f in ham)
                    {
                        // The inner dictionaries are rebuilt because Json.NET creates them with
                        // the default case-sensitive comparer. A null inner map becomes empty.
                        var od = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
                        foreach (var kv in f.Value ?? new Dictionary<string, decimal>()) od[kv.Key] = kv.Value;
                        sonuc[f.Key] = od;
                    }
            }
            // A file that cannot be read counts as no rates for the report. Before a save the error
            // is passed on, so the file is not rewritten without the other companies' rates.
            catch (Exception) when (!kaydetmekIcin) { }
            return sonuc;
        }

        /// <summary>
        /// The file is read again on every call. A company with no entry gets an empty map, so no
        /// commission is charged.
        /// </summary>
        private Dictionary<string, decimal> KomisyonOranlari() =>
            KomisyonDosyasiniOku().TryGetValue(SirketKodu, out Dictionary<string, decimal> o)
                ? o : new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);

        private void KomisyonOranlariniKaydet(Dictionary<string, decimal> oranlar)
        {
            // Reading with `kaydetmekIcin` lets a read error propagate, so the write below is
            // never reached when the existing file cannot be read.
            var tum = KomisyonDosyasiniOku(kaydetmekIcin: true);
            // An empty rate set removes the company's entry instead of storing `{}`.
            if (oranlar.Count == 0) tum.Remove(SirketKodu); else tum[SirketKodu] = oranlar;
            // Creates the folder on first save. This call does nothing if the folder already
            // exists.
            Directory.CreateDirectory(Path.GetDirectoryName(KomisyonDosyasi));
            File.WriteAllText(KomisyonDosyasi, JsonConvert.SerializeObject(tum, Newtonsoft.Json.Formatting.Indented), Encoding.UTF8);
        }
    }
}
