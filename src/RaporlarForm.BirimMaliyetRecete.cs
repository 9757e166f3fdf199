/*
 * Builds the production-cost reports: unit costs of products that have a recipe, finished or
 * semi-finished stocks with a production recipe compared against the POS price, and the cost tree
 * of one selected recipe. The first two reports read the loaded data in _maliyetHam (its Hesap,
 * Son, Urunler and Fiyat). The recipe report loads its own MaliyetHesabi from SQL once and keeps
 * it in _receteHesap and _receteSon, so ReceteSonucu can rebuild from those fields. Each builder
 * returns a RaporSonucu holding a formatted DataTable, a subtitle and summary cards.
 * cmbFiyat_SelectedIndexChanged reacts to a price-source change by rerunning a SQL report or
 * redisplaying from cached data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        #region Üretim maliyetleri

        // Reçeteli ürünlerin birim maliyeti, bitiş tarihindeki fiyatlarla.
        private RaporSonucu BirimMaliyetler()
        {
            MaliyetHesabi hesap = _maliyetHam.Hesap;
            DateTime son = _maliyetHam.Son;
            // Sales are keyed by product code, ignoring case. ToDictionary throws if two sales
            // entries share a code that differs only by case, so codes in Urunler must be unique
            // under that comparison.
            Dictionary<string, MaliyetUrunu> satislar =
                _maliyetHam.Urunler.ToDictionary(u => u.Kod, StringComparer.OrdinalIgnoreCase);

            var tablo = new DataTable();
            tablo.Columns.Add("Kod", typeof(string));
            tablo.Columns.Add("Ürün", typeof(string));
            tablo.Columns.Add("Kategori", typeof(string));
            tablo.Columns.Add("Birim", typeof(string));
            tablo.Columns.Add("Birim Maliyet", typeof(decimal));
            tablo.Columns.Add("Ort. Satış Fiyatı", typeof(decimal));
            tablo.Columns.Add("Maliyet Oranı", typeof(double));
            tablo.Columns.Add("Satılan Miktar", typeof(double));
            tablo.Columns.Add("Not", typeof(string));
            Bicimle(tablo, "Birim Maliyet", Bicim.Para, false);
            Bicimle(tablo, "Ort. Satış Fiyatı", Bicim.Para, false);
            Bicimle(tablo, "Maliyet Oranı", Bicim.Yuzde, false);
            Bicimle(tablo, "Satılan Miktar", Bicim.Miktar, false);

            // eksikUrun counts products with at least one unpriced item. eksikKalemler gathers the
            // distinct unpriced item codes across all products, so an item missing in several
            // recipes is counted once.
            int eksikUrun = 0;
            var eksikKalemler = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var satirlar = new List<object[]>();
            foreach (string kod in hesap.ReceteliUrunler)
            {
                // The lookup result is ignored. A code with no product record leaves urun null,
                // and the row falls back through the ?. and ?? chain below.
                hesap.Urunler.TryGetValue(kod, out MaliyetHesabi.Urun urun);
                satislar.TryGetValue(kod, out MaliyetUrunu satis);
                MaliyetHesabi.Sonuc sonuc = hesap.UrunMaliyeti(kod, son);
                if (sonuc.Eksik.Count > 0)
                {
                    eksikUrun++;
                    eksikKalemler.UnionWith(sonuc.Eksik);
                }

                // The average selling price is net sales over quantity, e.g. Net 250 over 10 units
                // gives 25. It stays null when there are no sales, or when the quantity is not
                // above 1e-07, which keeps the division off zero and near-zero values.
                decimal? ortFiyat = satis != null && satis.Miktar > 1e-07
                    ? satis.Net / (decimal)satis.Miktar
                    : (decimal?)null;

                // Column order here must match the columns added above, and the sort below reads
                // r[1] (name) and r[2] (category) by position. The cost ratio is cost over average
                // price, e.g. 7.5 over 25 gives 0.3 shown as a percentage. It is DBNull when there
                // is no positive price.
                satirlar.Add(new object[]
                {
                    kod,
                    urun?.Ad ?? satis?.Ad ?? "",
                    urun?.Kategori ?? "",
                    urun?.Birim ?? "",
                    Yuvarla(sonuc.Maliyet),
                    ortFiyat.HasValue ? (object)Yuvarla(ortFiyat.Value) : DBNull.Value,
                    ortFiyat.HasValue && ortFiyat.Value > 0m ? (object)(double)(sonuc.Maliyet / ortFiyat.Value) : DBNull.Value,
                    satis != null && satis.Miktar != 0d ? (object)Math.Round(satis.Miktar, 3) : DBNull.Value,
                    sonuc.Eksik.Count > 0 ? "Alışı yok: " + sonuc.Eksik.Count + " kalem" : ""
                });
            }

            // Kategorisizler en sona, sonra kategori ve ürün adına göre.
            foreach (object[] satir in satirlar
                .OrderBy(r => (string)r[2] == "" ? 1 : 0)
                .ThenBy(r => (string)r[2])
                .ThenBy(r => (string)r[1]))
                tablo.Rows.Add(satir);

            // The Kategori column is dropped when every row's category is blank. All returns true
            // on an empty table, so a report with no rows also loses this column.
            if (tablo.Rows.Cast<DataRow>().All(r => string.IsNullOrWhiteSpace(Convert.ToString(r["Kategori"]))))
                tablo.Columns.Remove("Kategori");

            var sonucRapor = new RaporSonucu
            {
                Tablo = tablo,
                AltBaslik = "Reçeteli tüm ürünler · " + son.ToString("dd.MM.yyyy") + " · " + _maliyetHam.Fiyat
            };
            // One row is added per code in ReceteliUrunler, so the row count is the count of
            // products that have a recipe.
            sonucRapor.Ozet.Add(new OzetKarti("REÇETELİ ÜRÜN", tablo.Rows.Count.ToString("N0"),
                "Ürün reçetesi (URUNSTOKDETAY) olan ürünler", null));
            sonucRapor.Ozet.Add(new OzetKarti("FİYAT TARİHİ", son.ToString("dd.MM.yyyy"),
                "Birim maliyetler bitiş tarihinde geçerli fiyatlarla hesaplandı", null));
            sonucRapor.Ozet.Add(new OzetKarti("MALİYETİ EKSİK ÜRÜN", eksikUrun.ToString("N0"),
                "Reçetesinde fiyatı olmayan kalem bulunan ürünler",
                eksikUrun > 0 ? RenkKirmizi : (Color?)null));
            sonucRapor.Ozet.Add(new OzetKarti("ALIŞI OLMAYAN KALEM", eksikKalemler.Count.ToString("N0"),
                "POS'ta fiyatlı alışı (alış faturası) olmayan hammadde / malzemeler; maliyetleri 0 sayıldı",
                eksikKalemler.Count > 0 ? RenkKirmizi : (Color?)null));

            // AlisiVar is passed as a predicate. The card reads like "12 / 15": priced items out
            // of every item that needs a price.
            HashSet<string> fiyatGerekenler = hesap.FiyatGerekenler();
            sonucRapor.Ozet.Add(new OzetKarti("ALIŞI OLAN KALEM",
                fiyatGerekenler.Count(hesap.AlisiVar) + " / " + fiyatGerekenler.Count,
                "Reçetelerdeki hammadde / malzemelerden POS'ta fiyatlı alışı olanlar", null));
            return sonucRapor;
        }

        /// <summary>
        /// Only a stock card whose type, trimmed and compared case-insensitively, equals MAMUL
        /// counts as finished. A null card or a null type yields false, so stocks without a card
        /// land in the semi-finished report.
        /// </summary>
        private static bool MamulMu(MaliyetHesabi.Stok kart)
        {
            return kart != null && string.Equals((kart.Tur ?? "").Trim(), "MAMUL", StringComparison.OrdinalIgnoreCase);
        }

        // Üretim reçetesi olan stoklar: mamul ya da yarı mamul olarak ayrılır,
        // hesaplanan maliyet POS'un üretim fişindeki fiyatla karşılaştırılır.
        private RaporSonucu YariMamuller(bool mamul)
        {
            MaliyetHesabi hesap = _maliyetHam.Hesap;
            DateTime son = _maliyetHam.Son;
            // The per-code usage pair feeds the last two columns. Item1 is the number of using
            // products and Item2 the number of using stocks that have a recipe. A code missing
            // from the map gets (0,0) from TryGetValue and counts as unused.
            Dictionary<string, (int, int)> kullanim = hesap.YariMamulKullanimi();
            string sutunAdi = mamul ? "Mamul" : "Yarı Mamul";
            string baslik = mamul ? "Mamuller" : "Yarı mamuller";

            var tablo = new DataTable();
            tablo.Columns.Add("Kod", typeof(string));
            tablo.Columns.Add(sutunAdi, typeof(string));
            tablo.Columns.Add("Tür", typeof(string));
            tablo.Columns.Add("Birim", typeof(string));
            tablo.Columns.Add("Kalem", typeof(int));
            tablo.Columns.Add("Kat", typeof(int));
            tablo.Columns.Add("Birim Maliyet", typeof(decimal));
            tablo.Columns.Add("POS'taki Fiyat", typeof(decimal));
            tablo.Columns.Add("POS Fiyat Tarihi", typeof(DateTime));
            tablo.Columns.Add("Fark", typeof(double));
            tablo.Columns.Add("Kullanan Ürün", typeof(int));
            tablo.Columns.Add("Kullanan Reçeteli Stok", typeof(int));
            tablo.Columns.Add("Not", typeof(string));
            Bicimle(tablo, "Kalem", Bicim.Tamsayi, false);
            Bicimle(tablo, "Kat", Bicim.Tamsayi, false);
            Bicimle(tablo, "Birim Maliyet", Bicim.Para, false);
            Bicimle(tablo, "POS'taki Fiyat", Bicim.Para, false);
            Bicimle(tablo, "POS Fiyat Tarihi", Bicim.Tarih, false);
            Bicimle(tablo, "Fark", Bicim.Yuzde, false);
            Bicimle(tablo, "Kullanan Ürün", Bicim.Tamsayi, false);
            Bicimle(tablo, "Kullanan Reçeteli Stok", Bicim.Tamsayi, false);

            int eksikSayisi = 0;
            int farkliSayisi = 0;
            int kullanilmayanSayisi = 0;
            var eksikKalemler = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var satirlar = new List<object[]>();
            foreach (string kod in hesap.UretimReceteliler)
            {
                hesap.Stoklar.TryGetValue(kod, out MaliyetHesabi.Stok kart);
                // Both reports walk the same UretimReceteliler list. This filter keeps finished
                // stocks when mamul is true and everything else when it is false, so each code
                // shows in exactly one of the two.
                if (MamulMu(kart) != mamul) continue;

                MaliyetHesabi.Sonuc sonuc = hesap.YariMamulMaliyeti(kod, son);
                MaliyetHesabi.Fiyat posFiyat = hesap.AlisFiyati(kod, son);
                kullanim.TryGetValue(kod, out (int, int) kullanan);
                if (sonuc.Eksik.Count > 0)
                {
                    eksikSayisi++;
                    eksikKalemler.UnionWith(sonuc.Eksik);
                }

                // The difference is relative to the POS price: a cost of 11 against a POS price of
                // 10 gives 0.1. It is null when POS has no price source or the price is not
                // positive, which avoids dividing by zero.
                double? fark = posFiyat.Kaynak == MaliyetHesabi.Kaynak.Yok || !(posFiyat.Deger > 0m)
                    ? (double?)null
                    : (double)((sonuc.Maliyet - posFiyat.Deger) / posFiyat.Deger);
                // Rows with an absolute difference of at least 0.01 are counted. For example,
                // 0.012 counts and 0.005 does not.
                if (fark.HasValue && Math.Abs(fark.Value) >= 0.01) farkliSayisi++;
                if (kullanan.Item1 == 0 && kullanan.Item2 == 0) kullanilmayanSayisi++;

                // Only one note is shown, in priority order: unpriced items first, then a missing
                // POS price, then no usage anywhere.
                string not = sonuc.Eksik.Count > 0
                    ? "Alışı yok: " + sonuc.Eksik.Count + " kalem"
                    : posFiyat.Kaynak == MaliyetHesabi.Kaynak.Yok
                        ? "POS'ta fiyatlı üretim fişi yok"
                        : kullanan.Item1 == 0 && kullanan.Item2 == 0
                            ? "Hiçbir reçetede kullanılmıyor"
                            : "";

                satirlar.Add(new object[]
                {
                    kod,
                    kart?.Ad ?? "(stok kartı yok)",
                    kart?.Tur ?? "",
                    kart?.Birim ?? "",
                    hesap.KalemSayisi(kod),
                    hesap.ReceteDerinligi(kod),
                    Yuvarla(sonuc.Maliyet),
                    posFiyat.Kaynak != MaliyetHesabi.Kaynak.Yok ? (object)Yuvarla(posFiyat.Deger) : DBNull.Value,
                    posFiyat.Tarih.HasValue ? (object)posFiyat.Tarih.Value : DBNull.Value,
                    fark.HasValue ? (object)fark.Value : DBNull.Value,
                    kullanan.Item1,
                    kullanan.Item2,
                    not
                });
            }

            // Rows are sorted by the name column with current-culture, case-insensitive
            // comparison.
            foreach (object[] satir in satirlar.OrderBy(r => (string)r[1], StringComparer.CurrentCultureIgnoreCase))
                tablo.Rows.Add(satir);

            // Tek bir tür varsa sütun bilgi taşımıyor.
            if (tablo.Rows.Cast<DataRow>()
                    .Select(r => Convert.ToString(r["Tür"]).Trim())
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Count() <= 1)
                tablo.Columns.Remove("Tür");

            // Case conversion uses Turkish rules, so the dotted and dotless i are mapped
            // correctly. baslikKucuk is followed by the suffix "in" below, giving e.g.
            // "mamullerin".
            var tr = new CultureInfo("tr-TR");
            string baslikKucuk = baslik.ToLower(tr);

            var sonucRapor = new RaporSonucu
            {
                Tablo = tablo,
                AltBaslik = baslik + " · " + son.ToString("dd.MM.yyyy") + " · " + _maliyetHam.Fiyat
            };
            sonucRapor.Ozet.Add(new OzetKarti(sutunAdi.ToUpper(tr), tablo.Rows.Count.ToString("N0"),
                "Üretim reçetesi (STOKRECETE) olan, stok kartının türü " +
                (mamul ? "MAMUL" : "MAMUL olmayan (yarı mamul)") +
                " stoklar; maliyet 1 ana birim için", null));
            sonucRapor.Ozet.Add(new OzetKarti("FİYAT TARİHİ", son.ToString("dd.MM.yyyy"),
                "Birim maliyetler bitiş tarihinde geçerli fiyatlarla hesaplandı", null));
            sonucRapor.Ozet.Add(new OzetKarti("MALİYETİ EKSİK", eksikSayisi.ToString("N0"),
                eksikKalemler.Count <= 0
                    ? "Bütün " + baslikKucuk + "in kalemlerinin fiyatı var"
                    : "Reçetesinde ne alışı ne sayım fiyatı olan kalem bulunan " + baslikKucuk +
                      " (" + eksikKalemler.Count + " kalem; maliyetleri 0 sayıldı)",
                eksikSayisi > 0 ? RenkKirmizi : (Color?)null));
            sonucRapor.Ozet.Add(new OzetKarti("POS'TAN FARKLI", farkliSayisi.ToString("N0"),
                "Reçeteden hesaplanan maliyet ile POS'un üretim fişindeki fiyat arasında %1'den fazla fark olanlar (fişten sonra reçete ya da hammadde fiyatı değişmiş)",
                farkliSayisi > 0 ? RenkTuruncu : (Color?)null));
            // The unused card is added only when at least one such stock exists.
            if (kullanilmayanSayisi > 0)
                sonucRapor.Ozet.Add(new OzetKarti("KULLANILMAYAN", kullanilmayanSayisi.ToString("N0"),
                    "Hiçbir ürün reçetesinde ya da başka bir üretim reçetesinde geçmeyen " + baslikKucuk,
                    RenkSoluk));
            return sonucRapor;
        }

        #endregion

        #region Reçete dökümü

        /// <summary>
        /// Loads the cost data from the open connection and sets its period from bas to son. It
        /// then stores the data and the end date in fields before building, because ReceteSonucu
        /// reads only those fields. This is what lets a price-source change rebuild the view
        /// without another SQL load.
        /// </summary>
        private async Task<RaporSonucu> ReceteRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            _receteHesap = await MaliyetHesabi.YukleAsync(conn);
            _receteHesap.DonemAyarla(bas, son);
            _receteSon = son;
            return ReceteSonucu();
        }

        // Seçili ürünün (ya da yarı mamulün) reçete ağacı; hesap bir kez
        // yüklenir, fiyat seçimi değişince yalnız bu dönüşüm tekrarlanır.
        private RaporSonucu ReceteSonucu()
        {
            MaliyetHesabi hesap = _receteHesap;
            DateTime son = _receteSon;
            // FiyatAyarla runs first on every rebuild, before any tree or price lookup on hesap.
            FiyatAyarla(hesap);

            // A semi-finished selection uses the stock (production recipe) tree, and anything else
            // uses the product recipe tree. Both are priced at the end date.
            List<MaliyetHesabi.AgacSatiri> agac = _receteUrunu.YariMamul
                ? hesap.StokAgaci(_receteUrunu.Kod, son)
                : hesap.UrunAgaci(_receteUrunu.Kod, son);
            // The total sums only level 1 rows. Each row's share is its amount over this total, so
            // the level 1 shares add up to 1, e.g. an amount of 3 in a total of 12 gives 0.25.
            // When the total is zero every share is 0.
            decimal toplam = agac.Where(a => a.Seviye == 1).Sum(a => a.Tutar);

            var tablo = new DataTable();
            tablo.Columns.Add("Kalem", typeof(string));
            tablo.Columns.Add("Kod", typeof(string));
            tablo.Columns.Add("Kat", typeof(int));
            tablo.Columns.Add("Tür", typeof(string));
            tablo.Columns.Add("Reçete Miktarı", typeof(double));
            tablo.Columns.Add("Birim", typeof(string));
            tablo.Columns.Add("Birim Fiyat", typeof(decimal));
            tablo.Columns.Add("Fiyat Kaynağı", typeof(string));
            tablo.Columns.Add("Tutar", typeof(decimal));
            tablo.Columns.Add("Pay", typeof(double));
            Bicimle(tablo, "Kat", Bicim.Tamsayi, false);
            Bicimle(tablo, "Reçete Miktarı", Bicim.Miktar, false);
            Bicimle(tablo, "Birim Fiyat", Bicim.Para, false);
            Bicimle(tablo, "Tutar", Bicim.Para, false);
            Bicimle(tablo, "Pay", Bicim.Yuzde, false);
            // These patterns are set after Bicimle, so they are the values left under the "format"
            // key. Quantities show up to six decimals and amounts two to four.
            tablo.Columns["Reçete Miktarı"].ExtendedProperties["format"] = "#,##0.######";
            tablo.Columns["Tutar"].ExtendedProperties["format"] = "#,##0.00##";

            // Names are indented by five spaces per level below 1 plus a "└ " marker, e.g. level 3
            // gets ten spaces. Rows keep the order the tree method returned.
            foreach (MaliyetHesabi.AgacSatiri satir in agac)
                tablo.Rows.Add(new object[]
                {
                    new string(' ', 5 * (satir.Seviye - 1)) + (satir.Seviye > 1 ? "└ " : "") + satir.Ad,
                    satir.Kod,
                    satir.Seviye,
                    satir.Tur,
                    Math.Round(satir.ReceteMiktari, 6),
                    satir.Birim,
                    satir.Fiyat.Kaynak == MaliyetHesabi.Kaynak.Yok ? DBNull.Value : (object)Math.Round(satir.BirimFiyat, 2),
                    satir.Fiyat.Aciklama(),
                    Math.Round(satir.Tutar, 4),
                    toplam != 0m ? (double)(satir.Tutar / toplam) : 0d
                });

            // Codes with no price source are collected once each, even when the same item appears
            // at several places in the tree.
            var alisiOlmayan = new HashSet<string>(
                agac.Where(a => a.Fiyat.Kaynak == MaliyetHesabi.Kaynak.Yok).Select(a => a.Kod),
                StringComparer.OrdinalIgnoreCase);
            // The largest row by amount is searched across all levels, skipping rows whose price
            // comes from a recipe. The result is null for an empty tree.
            MaliyetHesabi.AgacSatiri enBuyuk = agac
                .Where(a => a.Fiyat.Kaynak != MaliyetHesabi.Kaynak.Recete)
                .OrderByDescending(a => a.Tutar)
                .FirstOrDefault();

            // The unit comes from the stock card or the product record, depending on the selection
            // type. Without one, the cost card has no " / unit" suffix.
            string birim = null;
            if (_receteUrunu.YariMamul)
            {
                if (hesap.Stoklar.TryGetValue(_receteUrunu.Kod, out MaliyetHesabi.Stok stok)) birim = stok.Birim;
            }
            else if (hesap.Urunler.TryGetValue(_receteUrunu.Kod, out MaliyetHesabi.Urun urun))
                birim = urun.Birim;
            string birimEki = !string.IsNullOrEmpty(birim) ? " / " + birim : "";

            var sonucRapor = new RaporSonucu
            {
                Tablo = tablo,
                AltBaslik = _receteUrunu.Ad + " (" + _receteUrunu.Kod + ") · " + son.ToString("dd.MM.yyyy") + " · " + FiyatAdi(hesap)
            };
            sonucRapor.Ozet.Add(new OzetKarti("BİRİM MALİYET", Para(Yuvarla(toplam)) + birimEki,
                (_receteUrunu.YariMamul
                    ? "1 ana birim yarı mamulün üretim reçetesi maliyeti, "
                    : "1 birim ürünün reçete maliyeti, ") + son.ToString("dd.MM.yyyy") + " fiyatlarıyla",
                null));

            if (_receteUrunu.YariMamul)
            {
                // The POS card appears only for semi-finished selections that have a POS price.
                // The difference is appended only when that price is positive, e.g. a total of 11
                // against 10 shows 10.0%.
                MaliyetHesabi.Fiyat posFiyat = hesap.AlisFiyati(_receteUrunu.Kod, son);
                if (posFiyat.Kaynak != MaliyetHesabi.Kaynak.Yok)
                    sonucRapor.Ozet.Add(new OzetKarti("POS'TAKİ FİYAT", Para(Yuvarla(posFiyat.Deger)) + birimEki,
                        "POS'un üretimden giriş fişindeki fiyat (" + posFiyat.Aciklama() + ")" +
                        (posFiyat.Deger > 0m ? "; fark " + ((toplam - posFiyat.Deger) / posFiyat.Deger).ToString("P1") : ""),
                        null));
            }

            // The average selling price is taken with or without VAT to match hesap.KdvDahil. The
            // cost-ratio card needs a positive price.
            decimal? ortFiyat = hesap.KdvDahil ? _receteUrunu.OrtFiyatDahil : _receteUrunu.OrtFiyatHaric;
            if (ortFiyat.HasValue)
            {
                sonucRapor.Ozet.Add(new OzetKarti("ORT. SATIŞ FİYATI", Para(Yuvarla(ortFiyat.Value)),
                    "Listedeki dönemde " + KdvEtiketi(hesap.KdvDahil) + " ortalama satış fiyatı", null));
                if (ortFiyat.Value > 0m)
                    sonucRapor.Ozet.Add(new OzetKarti("MALİYET ORANI", (toplam / ortFiyat.Value).ToString("P1"), null, null));
            }

            // The card always appears. It lists the unpriced item codes, comma-separated, only
            // when there are any.
            sonucRapor.Ozet.Add(new OzetKarti("ALIŞI OLMAYAN", alisiOlmayan.Count + " kalem",
                alisiOlmayan.Count > 0
                    ? "Fiyatlı alışı olmayan, maliyeti 0 sayılan kalemler: " + string.Join(", ", alisiOlmayan)
                    : null,
                alisiOlmayan.Count > 0 ? RenkKirmizi : (Color?)null));

            // Skipped when there is no candidate row or the total is zero, which avoids a division
            // by zero in the share.
            if (enBuyuk != null && toplam != 0m)
                sonucRapor.Ozet.Add(new OzetKarti("EN BÜYÜK KALEM",
                    enBuyuk.Ad + " · " + (enBuyuk.Tutar / toplam).ToString("P0"),
                    enBuyuk.Ad + ": " + Para(Yuvarla(enBuyuk.Tutar)), null));
            return sonucRapor;
        }

        #endregion

        // Fiyat seçimi değişti: SQL'e giden raporlar yeniden çalışır, eldeki
        // ham veriden üretilenler yalnız yeniden gösterilir.
        private void cmbFiyat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes are ignored while a report is running or before any result exists.
            if (_calisiyor || _sonuc == null) return;
            if (_rapor == Rapor.Stok || _rapor == Rapor.Fire)
            {
                // Stock and waste reports depend on SQL, so they are fetched again. The call is
                // not awaited.
                RaporuGetirAsync();
            }
            else if (_rapor == Rapor.Masraf && _masrafHam != null)
            {
                // The other reports are redrawn from cached data with the previous period and
                // duration. When their cached data is null, nothing happens.
                SonucuGoster(MasrafGorunumu(), Rapor.Masraf, _sonucBas, _sonucSon, _sonSure);
            }
            else if (_rapor == Rapor.KarZarar && _karZararHam != null)
            {
                SonucuGoster(KarZararGorunumu(), Rapor.KarZarar, _sonucBas, _sonucSon, _sonSure);
            }
            else if (_rapor == Rapor.Maliyet && _maliyetHam != null)
            {
                SonucuGoster(MaliyetGorunumu(), Rapor.Maliyet, _sonucBas, _sonucSon, _sonSure);
            }
            else if (_rapor == Rapor.Recete && _receteHesap != null && _receteUrunu != null)
            {
                SonucuGoster(ReceteSonucu(), Rapor.Recete, _sonucBas, _sonucSon, _sonSure);
            }
        }
    }
}
