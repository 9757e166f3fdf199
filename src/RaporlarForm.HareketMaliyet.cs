/*
 * Builds two report results for this form. The stock movement report reads an opening balance and
 * the movement rows, then lists them with a running balance and summary cards. The cost report
 * loads a cost calculator, reads the period's sales rows and keeps them in _maliyetHam.
 * MaliyetiTopla prices those rows into per-product totals, and MaliyetGorunumu turns the totals
 * into a product or category table plus shared summary cards. Switching the view or the price
 * method reuses the loaded rows without querying again, because MaliyetGorunumu re-aggregates
 * whenever the stored price label differs from the current selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace ZenvaBex {
public partial class RaporlarForm : Form {
        /// <summary>
        /// Reads the opening balance (devir) first, then the movements between bas and son. Each
        /// movement adds its entry and subtracts its exit, so the last row's Bakiye is the closing
        /// stock. A null depo is labelled "all depots" in the subtitle.
        /// </summary>
        private async Task<RaporSonucu> HareketRaporuAsync(SqlConnection conn,
            DateTime bas, DateTime son, string depo, StokOgesi stok) {
            double devir;
            using (var cmd = new SqlCommand(HareketDevirSorgusu, conn)) {
                cmd.CommandTimeout = 600;
                cmd.Parameters.Add(Metin("@stok", stok.Kod));
                cmd.Parameters.Add(Tarih("@bas", bas));
                cmd.Parameters.Add(Metin("@depo", depo));
                // The opening balance is rounded to three decimals, the same precision used for
                // every later balance step.
                devir = Math.Round(Sayi(await cmd.ExecuteScalarAsync()), 3);
            }

            var ham = await OkuAsync(conn, HareketSorgusu,
                Metin("@stok", stok.Kod), Tarih("@bas", bas), Tarih("@son", son), Metin("@depo", depo));

            var t = new DataTable();
            t.Columns.Add("Tarih", typeof(DateTime));
            t.Columns.Add("Hareket", typeof(string));
            t.Columns.Add("Fiş No", typeof(string));
            t.Columns.Add("Depo", typeof(string));
            t.Columns.Add("Giriş", typeof(double));
            t.Columns.Add("Çıkış", typeof(double));
            t.Columns.Add("Bakiye", typeof(double));
            Bicimle(t, "Tarih", Bicim.Tarih, false);
            Bicimle(t, "Giriş", Bicim.Miktar, true);
            Bicimle(t, "Çıkış", Bicim.Miktar, true);
            Bicimle(t, "Bakiye", Bicim.Miktar, false);

            // The first row carries the opening balance, dated at the start date. Its entry and
            // exit cells are DBNull so they stay blank.
            t.Rows.Add(bas, "Devir", "", "", DBNull.Value, DBNull.Value, devir);

            double bakiye = devir;
            double giris = 0, cikis = 0;
            foreach (DataRow s in ham.Rows) {
                var g = Math.Round(Sayi(s["Giris"]), 3);
                var c = Math.Round(Sayi(s["Cikis"]), 3);
                // Rounding after every step keeps floating-point error from building up in the
                // running balance. Example: devir 10, entry 2.5 gives 12.5; a following exit of 4
                // gives 8.5.
                bakiye = Math.Round(bakiye + g - c, 3);
                giris += g; cikis += c;
                string hareket = Convert.ToString(s["Hareket"]);
                // Rows of type "Adisyon" are relabelled with their line count, for example
                // "Adisyon düşümü (3 satır)".
                if (hareket == "Adisyon")
                    hareket = "Adisyon düşümü (" + Convert.ToInt32(s["Satir"]) + " satır)";
                // A zero entry or exit is written as DBNull, so each row shows only the side that
                // moved.
                t.Rows.Add(s["Tarih"], hareket, Convert.ToString(s["FisNo"]), Convert.ToString(s["Depo"]),
                    g != 0 ? (object)g : DBNull.Value, c != 0 ? (object)c : DBNull.Value, bakiye);
            }

            // The unit gets a leading space so it can be appended directly to the formatted
            // numbers, and it is empty when the stock has no unit.
            string birim = string.IsNullOrEmpty(stok.Birim) ? "" : " " + stok.Birim;
            var sonuc = new RaporSonucu {
                Tablo = t,
                AltBaslik = stok.Ad + " (" + stok.Kod + ")" +
                            (depo == null ? " · Tüm depolar" : " · Depo: " + depo)
            };
            sonuc.Ozet.Add(new OzetKarti("DEVİR", devir.ToString("#,##0.###") + birim,
                "Başlangıç tarihinden önceki bakiye"));
            // The totals are sums of values that were already rounded, and they are rounded again
            // because double addition can reintroduce small errors.
            sonuc.Ozet.Add(new OzetKarti("GİRİŞ", Math.Round(giris, 3).ToString("#,##0.###") + birim));
            sonuc.Ozet.Add(new OzetKarti("ÇIKIŞ", Math.Round(cikis, 3).ToString("#,##0.###") + birim));
            // The closing balance card turns red when stock is negative.
            sonuc.Ozet.Add(new OzetKarti("KALAN", bakiye.ToString("#,##0.###") + birim,
                null, bakiye < 0 ? RenkKirmizi : (Color?)null));
            return sonuc;
        }

        /// <summary>Maliyet raporunda seçilen fiyat yönteminin karşılığı.</summary>
        private MaliyetHesabi.Yontem SeciliFiyatYontemi {
            // Combo index mapping: 0 is last purchase with VAT, 1 is last purchase without VAT, 2
            // is period average with VAT, and 3 or higher is period average without VAT (see
            // SeciliKdvDahil). An index of -1 gives last purchase without VAT.
            get { return cmbFiyat.SelectedIndex >= 2 ? MaliyetHesabi.Yontem.Donem : MaliyetHesabi.Yontem.Son; }
        }
        private bool SeciliKdvDahil { get { return cmbFiyat.SelectedIndex == 0 || cmbFiyat.SelectedIndex == 2; } }

        private static string FiyatAdi(MaliyetHesabi.Yontem y, bool kdvDahil) {
            // The "Ortalama alış" label is used for any method other than Son or Donem.
            // SeciliFiyatYontemi itself only produces those two.
            string baz = y == MaliyetHesabi.Yontem.Son ? "Son alış"
                       : y == MaliyetHesabi.Yontem.Donem ? "Dönem içi ortalama"
                       : "Ortalama alış";
            return baz + (kdvDahil ? " (KDV dahil)" : " (KDV hariç)");
        }
        private static string FiyatAdi(MaliyetHesabi h) { return FiyatAdi(h.FiyatYontemi, h.KdvDahil); }

        private string SeciliFiyatAdi { get { return FiyatAdi(SeciliFiyatYontemi, SeciliKdvDahil); } }

        private static string KdvEtiketi(bool kdvDahil) { return kdvDahil ? "KDV dahil" : "KDV hariç"; }

        /// <summary>
        /// Copies the current combo selection into the calculator. It has to run before
        /// UrunMaliyeti is called, because the calculator prices by these settings.
        /// </summary>
        private void FiyatAyarla(MaliyetHesabi h) {
            h.FiyatYontemi = SeciliFiyatYontemi;
            h.KdvDahil = SeciliKdvDahil;
        }

        private async Task<RaporSonucu> MaliyetRaporuAsync(SqlConnection conn,
            DateTime bas, DateTime son) {
            // The calculator is loaded and limited to the period, and the raw sales rows are read
            // once. Pricing and view building happen afterwards in memory.
            var hesap = await MaliyetHesabi.YukleAsync(conn);
            hesap.DonemAyarla(bas, son);
            // The {F_DURUM} placeholder becomes the real status column when _fDurumVar is set, and
            // a typed NULL otherwise, so the query shape stays the same either way.
            var sql = MaliyetSatisSorgusuSablonu.Replace("{F_DURUM}", _fDurumVar ? "h.F_DURUM" : "CAST(NULL AS int)");
            var satislar = await OkuAsync(conn, sql, Tarih("@bas", bas), Tarih("@son", son));

            // Holding the calculator and raw rows here lets MaliyetGorunumu rebuild any view later
            // without another database round-trip.
            _maliyetHam = new MaliyetHam {
                Hesap = hesap, Satislar = satislar, Son = son
            };
            MaliyetiTopla();
            return MaliyetGorunumu();
        }

        /// <summary>Seçili fiyat yöntemiyle ürün bazında maliyet toplar ve görünüme hazırlar.</summary>
        private void MaliyetiTopla() {
            // Pushes the current price selection into the calculator before any row is priced.
            var hesap = _maliyetHam.Hesap;
            FiyatAyarla(hesap);

            // Products are keyed by trimmed code, ignoring case, so "ab" and "AB " merge into one
            // product.
            var urunler = new Dictionary<string, MaliyetUrunu>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow s in _maliyetHam.Satislar.Rows) {
                string kod = Convert.ToString(s["Kod"]).Trim();

                MaliyetUrunu u;
                if (!urunler.TryGetValue(kod, out u)) {
                    MaliyetHesabi.Urun baz;
                    // baz stays null when the calculator does not know the code. In that case the
                    // name falls back to the sales row and the category becomes empty.
                    hesap.Urunler.TryGetValue(kod, out baz);
                    urunler[kod] = u = new MaliyetUrunu {
                        Kod = kod,
                        Ad = baz != null && baz.Ad.Length > 0 ? baz.Ad : Convert.ToString(s["Ad"]).Trim(),
                        Kategori = baz?.Kategori ?? "",
                        ReceteVar = hesap.UrunReceteliMi(kod)
                    };
                }

                double miktar = Sayi(s["Miktar"]);
                // Each row is priced at its own sale day. Eksik lists ingredients without a
                // purchase price, and those are carried into the product's set.
                var birim = hesap.UrunMaliyeti(kod, (DateTime)s["Gun"]);
                // Example: a quantity of 3 at a unit cost of 12.50 gives a row cost of 37.50.
                decimal satirMaliyet = (decimal)miktar * birim.Maliyet;
                if (birim.Eksik.Count > 0) u.Eksik.UnionWith(birim.Eksik);

                // Only status "S" counts as a sale. Any other value, including an empty one, goes
                // to treats/waste, which add cost but no revenue.
                if (Convert.ToString(s["Durum"]) == "S") {
                    u.Miktar += miktar;
                    u.NetHaric += Ondalik(s["Net"]);
                    u.NetDahil += Ondalik(s["Brut"]);
                    u.Maliyet += satirMaliyet;
                } else {
                    // İkram ve zayi — satış hasılatına girmez, maliyeti ayrı verilir
                    u.IkramZayiMiktar += miktar;
                    u.IkramZayiMaliyet += satirMaliyet;
                }
            }

            // Net holds whichever revenue matches the chosen VAT setting, and every later total
            // and ratio reads Net.
            foreach (var u in urunler.Values) u.Net = hesap.KdvDahil ? u.NetDahil : u.NetHaric;
            // MaliyetGorunumu compares this label with SeciliFiyatAdi to decide whether the totals
            // are stale.
            _maliyetHam.Fiyat = FiyatAdi(hesap);
            _maliyetHam.KdvDahil = hesap.KdvDahil;
            // Products are sorted by revenue descending, with ties broken by quantity.
            _maliyetHam.Urunler = urunler.Values.OrderByDescending(u => u.Net).ThenByDescending(u => u.Miktar).ToList();
        }

        private bool UretimGorunumu { get { return cmbGorunum.SelectedIndex == GorunumYariMamul || cmbGorunum.SelectedIndex == GorunumMamul; } }

        /// <summary>Seçili görünüm: 0 ürün, 1 kategori, 2 birim maliyet, 3 ve 4 yarı mamul.</summary>
        private RaporSonucu MaliyetGorunumu() {
            // Returns null while no cost report has been loaded yet.
            if (_maliyetHam == null) return null;
            if (_maliyetHam.Fiyat != SeciliFiyatAdi) MaliyetiTopla();
            // Index 0, and any index not listed, shows the product view.
            switch (cmbGorunum.SelectedIndex) {
                case 1: return MaliyetKategorileri();
                case 2: return BirimMaliyetler();
                case GorunumYariMamul: return YariMamuller(false);
                case GorunumMamul: return YariMamuller(true);
                default: return MaliyetUrunleri();
            }
        }

        /// <summary>
        /// Math.Round on a decimal uses banker's rounding by default, so 2.345 becomes 2.34 and
        /// 2.355 becomes 2.36.
        /// </summary>
        private static decimal Yuvarla(decimal d) { return Math.Round(d, 2); }

        private List<OzetKarti> MaliyetOzeti() {
            var urunler = _maliyetHam.Urunler;
            // satis includes products without a recipe. The cost ratio and gross profit use
            // receteli only, because those products have no computable cost.
            decimal satis = urunler.Sum(u => u.Net);
            decimal receteli = urunler.Where(u => u.ReceteVar).Sum(u => u.Net);
            decimal maliyet = urunler.Sum(u => u.Maliyet);
            decimal ikramZayi = urunler.Sum(u => u.IkramZayiMaliyet);
            decimal recetesizSatis = satis - receteli;
            // Satışı ya da miktarı olan reçetesiz ürünler (ör. şişe su)
            int recetesizUrun = urunler.Count(u => !u.ReceteVar && (u.Net != 0 || u.Miktar != 0));
            var yoklar = new HashSet<string>(urunler.SelectMany(u => u.Eksik), StringComparer.OrdinalIgnoreCase);
            // The note reports the share of sales without a recipe. Example: 50 out of 1000 gives
            // 0.05, which P1 formats as a one-decimal percentage (5.0%) in the current culture.
            string kapsamNot = recetesizSatis != 0
                ? "Reçetesiz satış: " + Para(recetesizSatis) + " (" + recetesizUrun + " ürün, "
                  + (satis != 0 ? (recetesizSatis / satis).ToString("P1") : "-") + ") — maliyeti hesaplanamıyor."
                : "Satılan bütün ürünlerin reçetesi var.";

            // The four base cards are always present. Ratio and profit are computed against
            // recipe-based sales only, and the ratio shows "-" when there are none.
            var kartlar = new List<OzetKarti> {
                new OzetKarti("SATIŞ (" + KdvEtiketi(_maliyetHam.KdvDahil).ToUpper(new CultureInfo("tr-TR")) + ")", Para(satis),
                    "Satış satırları, " + KdvEtiketi(_maliyetHam.KdvDahil) + "; adisyon indirimi düşülmeden (En Çok Satan Ürünler'le aynı satırlar)"),
                new OzetKarti("MALİYET", Para(maliyet),
                    "Reçeteli ürünlerin reçete maliyeti; her satış günü o güne kadarki " + _maliyetHam.Fiyat.ToLower(new CultureInfo("tr-TR")) + " fiyatıyla"),
                new OzetKarti("MALİYET ORANI", receteli != 0 ? (maliyet / receteli).ToString("P1") : "-",
                    "Maliyet ÷ reçeteli ürünlerin satışı. " + kapsamNot),
                new OzetKarti("BRÜT KÂR", Para(receteli - maliyet),
                    "Reçeteli ürünlerin satışı − maliyeti. " + kapsamNot,
                    receteli - maliyet < 0 ? RenkKirmizi : (Color?)null)
            };
            if (ikramZayi != 0)
                kartlar.Add(new OzetKarti("İKRAM / ZAYİ MALİYETİ", Para(ikramZayi),
                    "İkram edilen ve zayi olan ürünlerin reçete maliyeti (satış getirmeyen maliyet)", RenkTuruncu));
            // The missing-purchase card takes precedence, so at most one of it and the recipe-less
            // sales card is added; the recipe-less note still appears inside its text.
            if (yoklar.Count > 0)
                kartlar.Add(new OzetKarti("ALIŞI OLMAYAN", yoklar.Count + " kalem",
                    "Bu hammadde / malzemelerin POS'ta fiyatlı alışı (alış faturası) yok, maliyeti 0 sayıldı. " + kapsamNot, RenkKirmizi));
            else if (recetesizSatis != 0)
                kartlar.Add(new OzetKarti("REÇETESİZ SATIŞ", Para(recetesizSatis), kapsamNot, RenkTuruncu));

            return kartlar;
        }

        /// <summary>
        /// Products without a recipe are marked as such. Recipe products show how many ingredients
        /// lack a purchase price, or an empty note.
        /// </summary>
        private static string MaliyetNotu(MaliyetUrunu u) {
            if (!u.ReceteVar) return "Reçetesiz";
            return u.Eksik.Count > 0 ? "Alışı yok: " + u.Eksik.Count + " kalem" : "";
        }

        private RaporSonucu MaliyetUrunleri() {
            var urunler = _maliyetHam.Urunler;
            // The treat/waste column is added only when at least one product has such a cost.
            bool ikramZayiVar = urunler.Any(u => u.IkramZayiMaliyet != 0);

            var t = new DataTable();
            t.Columns.Add("Sıra", typeof(int));
            t.Columns.Add("Kod", typeof(string));
            t.Columns.Add("Ürün", typeof(string));
            t.Columns.Add("Kategori", typeof(string));
            t.Columns.Add("Miktar", typeof(double));
            t.Columns.Add("Satış", typeof(decimal));
            t.Columns.Add("Birim Maliyet", typeof(decimal));
            t.Columns.Add("Maliyet", typeof(decimal));
            t.Columns.Add("Brüt Kâr", typeof(decimal));
            t.Columns.Add("Maliyet Oranı", typeof(double));
            if (ikramZayiVar) t.Columns.Add("İkram / Zayi Maliyeti", typeof(decimal));
            t.Columns.Add("Not", typeof(string));
            Bicimle(t, "Sıra", Bicim.Tamsayi, false);
            Bicimle(t, "Miktar", Bicim.Miktar, false);
            Bicimle(t, "Satış", Bicim.Para, true);
            Bicimle(t, "Birim Maliyet", Bicim.Para, false);
            Bicimle(t, "Maliyet", Bicim.Para, true);
            Bicimle(t, "Brüt Kâr", Bicim.Para, true);
            Bicimle(t, "Maliyet Oranı", Bicim.Yuzde, false);
            Bicimle(t, "İkram / Zayi Maliyeti", Bicim.Para, true);

            int sira = 0;
            foreach (var u in urunler) {
                var r = t.NewRow();
                r["Sıra"] = ++sira;
                r["Kod"] = u.Kod;
                r["Ürün"] = u.Ad;
                r["Kategori"] = u.Kategori;
                r["Miktar"] = Math.Round(u.Miktar, 3);
                r["Satış"] = Yuvarla(u.Net);
                // Cost, profit and ratio cells stay blank for products without a recipe.
                if (u.ReceteVar) {
                    // The near-zero check avoids dividing by a zero quantity. Example: 37.50 / 3
                    // gives a unit cost of 12.50.
                    if (Math.Abs(u.Miktar) > 1e-7) r["Birim Maliyet"] = Yuvarla(u.Maliyet / (decimal)u.Miktar);
                    r["Maliyet"] = Yuvarla(u.Maliyet);
                    r["Brüt Kâr"] = Yuvarla(u.Net - u.Maliyet);
                    // The ratio is stored as a fraction and formatted as a percentage, and it is
                    // left empty when revenue is zero or negative.
                    if (u.Net > 0) r["Maliyet Oranı"] = (double)(u.Maliyet / u.Net);
                }
                if (ikramZayiVar && u.IkramZayiMaliyet != 0) r["İkram / Zayi Maliyeti"] = Yuvarla(u.IkramZayiMaliyet);
                r["Not"] = MaliyetNotu(u);
                t.Rows.Add(r);
            }
            // The category column is dropped when no product has a category.
            if (urunler.All(u => string.IsNullOrWhiteSpace(u.Kategori))) t.Columns.Remove("Kategori");

            var sonuc = new RaporSonucu { Tablo = t, AltBaslik = "Satılan ürünler · " + _maliyetHam.Fiyat };
            sonuc.Ozet.AddRange(MaliyetOzeti());
            return sonuc;
        }

        private RaporSonucu MaliyetKategorileri() {
            // Categories are grouped by trimmed name, ignoring case in the current culture, and
            // blank names are collected under "(kategorisiz)". Groups are ordered by total
            // revenue.
            var satirlar = _maliyetHam.Urunler
                .GroupBy(u => string.IsNullOrWhiteSpace(u.Kategori) ? "(kategorisiz)" : u.Kategori.Trim(),
                    StringComparer.CurrentCultureIgnoreCase)
                .OrderByDescending(g => g.Sum(u => u.Net)).ToList();
            bool ikramZayiVar = _maliyetHam.Urunler.Any(u => u.IkramZayiMaliyet != 0);

            var t = new DataTable();
            t.Columns.Add("Kategori", typeof(string));
            t.Columns.Add("Ürün Çeşidi", typeof(int));
            t.Columns.Add("Satış", typeof(decimal));
            t.Columns.Add("Maliyet", typeof(decimal));
            t.Columns.Add("Brüt Kâr", typeof(decimal));
            t.Columns.Add("Maliyet Oranı", typeof(double));
            t.Columns.Add("Reçetesiz Satış", typeof(decimal));
            if (ikramZayiVar) t.Columns.Add("İkram / Zayi Maliyeti", typeof(decimal));
            t.Columns.Add("Not", typeof(string));
            Bicimle(t, "Ürün Çeşidi", Bicim.Tamsayi, true);
            Bicimle(t, "Satış", Bicim.Para, true);
            Bicimle(t, "Maliyet", Bicim.Para, true);
            Bicimle(t, "Brüt Kâr", Bicim.Para, true);
            Bicimle(t, "Maliyet Oranı", Bicim.Yuzde, false);
            Bicimle(t, "Reçetesiz Satış", Bicim.Para, true);
            Bicimle(t, "İkram / Zayi Maliyeti", Bicim.Para, true);

            foreach (var g in satirlar) {
                decimal satis = g.Sum(u => u.Net);
                decimal receteli = g.Where(u => u.ReceteVar).Sum(u => u.Net);
                decimal maliyet = g.Sum(u => u.Maliyet);
                // Counts distinct missing ingredients across the whole category, so an ingredient
                // shared by two products is counted once.
                int eksik = new HashSet<string>(g.SelectMany(u => u.Eksik), StringComparer.OrdinalIgnoreCase).Count;

                var r = t.NewRow();
                r["Kategori"] = g.Key;
                // Only products with revenue or quantity are counted, so a product that appears
                // only as a treat or waste is left out.
                r["Ürün Çeşidi"] = g.Count(u => u.Net != 0 || u.Miktar != 0);
                r["Satış"] = Yuvarla(satis);
                r["Maliyet"] = Yuvarla(maliyet);
                // Gross profit subtracts cost from recipe-based sales only, which matches the
                // summary cards.
                r["Brüt Kâr"] = Yuvarla(receteli - maliyet);
                if (receteli > 0) r["Maliyet Oranı"] = (double)(maliyet / receteli);
                // The recipe-less sales cell is filled only when some sales in the category have
                // no recipe.
                if (satis != receteli) r["Reçetesiz Satış"] = Yuvarla(satis - receteli);
                if (ikramZayiVar) r["İkram / Zayi Maliyeti"] = Yuvarla(g.Sum(u => u.IkramZayiMaliyet));
                r["Not"] = eksik > 0 ? "Alışı yok: " + eksik + " kalem" : "";
                t.Rows.Add(r);
            }

            var sonuc = new RaporSonucu { Tablo = t, AltBaslik = "Kategoriler · " + _maliyetHam.Fiyat };
            sonuc.Ozet.AddRange(MaliyetOzeti());
            return sonuc;
        }
}
}
