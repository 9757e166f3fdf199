/*
 * Computes the cost of products and semi-finished stocks from SQL Server data that YukleAsync
 * reads once into in-memory dictionaries: stock and product cards, production and product recipes,
 * purchase movements and count prices. Purchase prices per stock are kept as date-ordered lists
 * with running totals, so average, last-purchase and period prices come from index lookups. A
 * recipe's cost is the sum of component quantity × component cost, recursing through semi-finished
 * recipes while a path set stops cycles. Results are cached per code and day, and the cache is
 * cleared whenever the price method, VAT flag or period actually changes. Tree, depth and usage
 * queries walk the same recipe dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace ZenvaBex
{
    /// <summary>
    /// Ürün ve yarı mamul maliyeti.
    /// Maliyet = Σ ( reçete miktarı × bileşenin maliyeti ), hammaddede maliyet = alış fiyatı.
    /// Parametreler her yüklemede okunur, sabit yazılmaz. Ortalama, son alış veya dönem üzerinden
    /// ağırlıklı ortalama alış; hammaddede KDV dahil / hariç seçilebilir.
    /// </summary>
    internal sealed class MaliyetHesabi
    {
        /// <summary>
        /// Ortalama divides the running amount by the running quantity up to the day, Son takes the
        /// unit price of the last purchase, and Donem averages only the purchases inside the set
        /// period.
        /// </summary>
        internal enum Yontem { Ortalama, Son, Donem }
        /// <summary>
        /// Yok means neither a purchase nor a count price was found, and the value is then left at
        /// 0.
        /// </summary>
        internal enum Kaynak { Yok, Alis, Recete, Sayim }

        /// <summary>
        /// Keyed case-insensitively by the trimmed code; when a code appears twice, the first row
        /// read is kept.
        /// </summary>
        public readonly Dictionary<string, Stok> Stoklar;
        public readonly Dictionary<string, Urun> Urunler;
        /// <summary>
        /// Semi-finished stock code (STOK_SIRA) mapped to its components in SIRA order; only these
        /// codes count as recipe stocks in every cost and tree method.
        /// </summary>
        private readonly Dictionary<string, List<Kalem>> _uretim;
        private readonly Dictionary<string, List<Kalem>> _urunRecetesi;
        private readonly Dictionary<string, Alislar> _alislar;
        // Tarih sırasına dizili sayımlar.
        private readonly Dictionary<string, List<(DateTime Tarih, decimal Fiyat, decimal FiyatKdvli)>> _sayimlar;
        /// <summary>
        /// Keys take the form "S|code|yyyyMMdd" or "U|code|yyyyMMdd"; values depend on method, VAT
        /// flag and period, so any change to those must clear this.
        /// </summary>
        private readonly Dictionary<string, Sonuc> _onbellek;

        private Yontem _yontem = Yontem.Ortalama;
        /// <summary>
        /// The cache is cleared only when the value really changes, so assigning the same method
        /// again keeps cached results.
        /// </summary>
        public Yontem FiyatYontemi { get => _yontem; set { if (_yontem != value) { _yontem = value; _onbellek.Clear(); } } }
        private bool _kdvDahil;
        public bool KdvDahil { get => _kdvDahil; set { if (_kdvDahil != value) { _kdvDahil = value; _onbellek.Clear(); } } }
        /// <summary>
        /// The defaults span every date, so Donem without a DonemAyarla call averages all
        /// purchases.
        /// </summary>
        private DateTime _donemBas = DateTime.MinValue, _donemSon = DateTime.MaxValue.Date;
        public void DonemAyarla(DateTime bas, DateTime son)
        {
            // Only the date parts are compared and stored, so a time of day never narrows the
            // period.
            if (_donemBas == bas.Date && _donemSon == son.Date) return;
            _donemBas = bas.Date; _donemSon = son.Date; _onbellek.Clear();
        }
        public IEnumerable<string> ReceteliUrunler { get { return _urunRecetesi.Keys; } }
        public bool UrunReceteliMi(string kod) { return kod != null && _urunRecetesi.ContainsKey(kod); }
        public bool UretimReceteliMi(string kod) { return kod != null && _uretim.ContainsKey(kod); }
        /// <summary>
        /// Also true for stocks that have only count prices and no purchases.
        /// </summary>
        public bool AlisiVar(string kod) { return kod != null && (_alislar.ContainsKey(kod) || _sayimlar.ContainsKey(kod)); }

        /// <summary>
        /// Private, so instances come only from YukleAsync; every dictionary ignores case, so codes
        /// differing only in case merge.
        /// </summary>
        private MaliyetHesabi()
        {
            Stoklar = new Dictionary<string, Stok>(StringComparer.OrdinalIgnoreCase);
            Urunler = new Dictionary<string, Urun>(StringComparer.OrdinalIgnoreCase);
            _uretim = new Dictionary<string, List<Kalem>>(StringComparer.OrdinalIgnoreCase);
            _urunRecetesi = new Dictionary<string, List<Kalem>>(StringComparer.OrdinalIgnoreCase);
            _alislar = new Dictionary<string, Alislar>(StringComparer.OrdinalIgnoreCase);
            _sayimlar = new Dictionary<string, List<(DateTime, decimal, decimal)>>(StringComparer.OrdinalIgnoreCase);
            _onbellek = new Dictionary<string, Sonuc>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the tables one after another, each reader disposed before the next command runs; a
        /// table missing from the schema is skipped and its dictionary stays empty.
        /// </summary>
        public static async Task<MaliyetHesabi> YukleAsync(SqlConnection conn)
        {
            var h = new MaliyetHesabi();

            bool stokKart, uretim, urunRecete, urunKart, kategori, stokHar;
            using (var cmd = new SqlCommand(
                "SELECT CASE WHEN OBJECT_ID('dbo.STOKKART') IS NOT NULL THEN 1 ELSE 0 END,\n" +
                "                         CASE WHEN OBJECT_ID('dbo.STOKRECETE') IS NOT NULL THEN 1 ELSE 0 END,\n" +
                "                         CASE WHEN OBJECT_ID('dbo.URUNSTOKDETAY') IS NOT NULL AND OBJECT_ID('dbo.URUNSTOKHAR') IS NOT NULL THEN 1 ELSE 0 END,\n" +
                "                         CASE WHEN OBJECT_ID('dbo.URUNKART') IS NOT NULL THEN 1 ELSE 0 END,\n" +
                "                         (SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'URUNKART' AND COLUMN_NAME = 'CATEGORY'),\n" +
                "                         CASE WHEN OBJECT_ID('dbo.STOKHAR') IS NOT NULL THEN 1 ELSE 0 END", conn))
            using (var dr = await cmd.ExecuteReaderAsync())
            {
                // The probe has no FROM, so it returns exactly one row.
                await dr.ReadAsync();
                stokKart = dr.GetInt32(0) == 1; uretim = dr.GetInt32(1) == 1; urunRecete = dr.GetInt32(2) == 1;
                urunKart = dr.GetInt32(3) == 1; kategori = dr.GetInt32(4) > 0; stokHar = dr.GetInt32(5) == 1;
            }

            // Non-deleted cards are ordered first, and because the first row per code is kept, a
            // live card wins over a deleted one with the same code.
            if (stokKart) await OkuAsync(conn,
                "SELECT STOK_KOD, ACIKLAMA, ANA_BIRIM, KART_TURU FROM STOKKART WHERE STOK_KOD IS NOT NULL ORDER BY CASE WHEN DELETED IS NULL THEN 0 ELSE 1 END",
                dr => {
                    string kod = Metin(dr, 0).Trim();
                    if (kod.Length > 0 && !h.Stoklar.ContainsKey(kod))
                        h.Stoklar[kod] = new Stok { Kod = kod, Ad = Metin(dr, 1).Trim(), Birim = Metin(dr, 2).Trim(), Tur = Metin(dr, 3).Trim() };
                });
            // Without a CATEGORY column a typed NULL keeps column 3 present, and Metin turns it
            // into an empty category.
            if (urunKart) await OkuAsync(conn,
                "SELECT URUN_KOD, ACIKLAMA, ANA_BIRIM, " + (kategori ? "CATEGORY" : "CAST(NULL AS nvarchar(50))") +
                " FROM URUNKART WHERE URUN_KOD IS NOT NULL ORDER BY CASE WHEN DELETED IS NULL THEN 0 ELSE 1 END",
                dr => {
                    string kod = Metin(dr, 0).Trim();
                    if (kod.Length > 0 && !h.Urunler.ContainsKey(kod))
                        h.Urunler[kod] = new Urun { Kod = kod, Ad = Metin(dr, 1).Trim(), Birim = Metin(dr, 2).Trim(), Kategori = Metin(dr, 3).Trim() };
                });
            // A NULL quantity becomes 0, and rows whose parent or component code is empty after
            // trimming are dropped in Ekle.
            if (uretim) await OkuAsync(conn,
                "SELECT STOK_SIRA, STOK_KOD, ISNULL(STOK_MIKTARI, 0) FROM STOKRECETE WHERE STOK_SIRA IS NOT NULL AND STOK_KOD IS NOT NULL ORDER BY STOK_SIRA, SIRA",
                dr => Ekle(h._uretim, Metin(dr, 0).Trim(), Metin(dr, 1).Trim(), Convert.ToDouble(dr.GetValue(2))));
            if (urunRecete) await OkuAsync(conn,
                "SELECT d.URUN_KOD, x.STOK_KOD, ISNULL(x.MIKTAR, 0)\n" +
                "                      FROM   URUNSTOKDETAY d JOIN URUNSTOKHAR x ON x.DETID = d.ID\n" +
                "                      WHERE  d.URUN_KOD IS NOT NULL AND x.STOK_KOD IS NOT NULL\n" +
                "                      ORDER  BY d.URUN_KOD, x.SIRA",
                dr => Ekle(h._urunRecetesi, Metin(dr, 0).Trim(), Metin(dr, 1).Trim(), Convert.ToDouble(dr.GetValue(2))));
            // Purchases only: prices are divided by BIRIM_ADET (0 counted as 1) to get a base-unit
            // price, and amount and quantity count only when ADET > 0, so zero-quantity rows add a
            // price but no weight.
            if (stokHar) await OkuAsync(conn,
                "SELECT STOK_KOD, TARIH,\n" +
                "                             CAST(KDV_H_FIYAT / ISNULL(NULLIF(BIRIM_ADET, 0), 1) AS decimal(18, 6)),\n" +
                "                             CAST(CASE WHEN ADET > 0 THEN ISNULL(KDV_H_TUTAR, 0) ELSE 0 END AS decimal(18, 4)),\n" +
                "                             CAST(CASE WHEN ADET > 0 THEN ADET * ISNULL(NULLIF(BIRIM_ADET, 0), 1) ELSE 0 END AS decimal(18, 6)),\n" +
                // KDV dahil değer boş olan hareketlerde oran uygulanır.
                "                             CAST(ISNULL(NULLIF(KDV_DAH_FIY, 0), KDV_H_FIYAT * (1 + ISNULL(KDV_ORANI, 0) / 100.0)) / ISNULL(NULLIF(BIRIM_ADET, 0), 1) AS decimal(18, 6)),\n" +
                "                             CAST(CASE WHEN ADET > 0 THEN ISNULL(NULLIF(KDV_DAH_TUT, 0), ISNULL(KDV_H_TUTAR, 0) * (1 + ISNULL(KDV_ORANI, 0) / 100.0)) ELSE 0 END AS decimal(18, 4))\n" +
                "                      FROM   STOKHAR\n" +
                "                      WHERE  DELETED IS NULL AND S_TIPI = 1 AND KDV_H_FIYAT > 0 AND ADET >= 0 AND TARIH IS NOT NULL\n" +
                "                        AND  ISNULL(NORMAL_IADE, 1) = 1\n" +
                // Sayım ve stok transferi gerçek bir alış değildir.
                "                        AND  ISNULL(FIS_TURU, '') NOT LIKE N'%Sayım%' AND ISNULL(FIS_TURU, '') NOT LIKE N'%Transfer%'\n" +
                "                      ORDER  BY STOK_KOD, TARIH, ID",
                dr => {
                    string kod = Metin(dr, 0).Trim();
                    if (kod.Length == 0) return;
                    Alislar a;
                    if (!h._alislar.TryGetValue(kod, out a)) h._alislar[kod] = a = new Alislar();
                    // Each row stores the previous running total plus its own values, and the
                    // ORDER BY keeps the lists date-sorted for the FindIndex lookups; e.g. amounts
                    // 100 and 50 with quantities 10 and 5 give ToplamTutar [100, 150] and
                    // ToplamMiktar [10, 15].
                    decimal onceki = a.ToplamTutar.Count > 0 ? a.ToplamTutar[a.ToplamTutar.Count - 1] : 0m;
                    decimal onceKdv = a.ToplamTutarKdvli.Count > 0 ? a.ToplamTutarKdvli[a.ToplamTutarKdvli.Count - 1] : 0m;
                    decimal oncekiM = a.ToplamMiktar.Count > 0 ? a.ToplamMiktar[a.ToplamMiktar.Count - 1] : 0m;
                    a.Tarih.Add(dr.GetDateTime(1).Date); a.BirimFiyat.Add(dr.GetDecimal(2)); a.ToplamTutar.Add(onceki + dr.GetDecimal(3));
                    a.ToplamMiktar.Add(oncekiM + dr.GetDecimal(4)); a.BirimFiyatKdvli.Add(dr.GetDecimal(5)); a.ToplamTutarKdvli.Add(onceKdv + dr.GetDecimal(6));
                });
            // Sayım fiyatları ayrıca okunur; alışı olmayan stoklarda bunlar kullanılır.
            if (stokHar) await OkuAsync(conn,
                "SELECT STOK_KOD, TARIH,\n" +
                "                             CAST(KDV_H_FIYAT / ISNULL(NULLIF(BIRIM_ADET, 0), 1) AS decimal(18, 6)),\n" +
                "                             CAST(ISNULL(NULLIF(KDV_DAH_FIY, 0), KDV_H_FIYAT * (1 + ISNULL(KDV_ORANI, 0) / 100.0)) / ISNULL(NULLIF(BIRIM_ADET, 0), 1) AS decimal(18, 6))\n" +
                "                      FROM   STOKHAR\n" +
                "                      WHERE  DELETED IS NULL AND KDV_H_FIYAT > 0 AND TARIH IS NOT NULL AND ISNULL(FIS_TURU, '') LIKE N'%Sayım%'\n" +
                "                      ORDER  BY STOK_KOD, TARIH, ID",
                dr => {
                    string kod = Metin(dr, 0).Trim();
                    if (kod.Length == 0) return;
                    List<(DateTime, decimal, decimal)> l;
                    // Rows arrive ordered by code, date and ID, so each count list is date-sorted
                    // as SayimFiyati expects.
                    if (!h._sayimlar.TryGetValue(kod, out l)) h._sayimlar[kod] = l = new List<(DateTime, decimal, decimal)>();
                    l.Add((dr.GetDateTime(1).Date, dr.GetDecimal(2), dr.GetDecimal(3)));
                });
            return h;
        }

        private static async Task OkuAsync(SqlConnection conn, string sql, Action<SqlDataReader> satir)
        {
            // The callback runs once per row while the reader sits on that row; each query may run
            // for up to 300 seconds.
            using (var cmd = new SqlCommand(sql, conn) { CommandTimeout = 300 })
            using (var dr = await cmd.ExecuteReaderAsync())
                while (await dr.ReadAsync()) satir(dr);
        }
        /// <summary>
        /// NULL becomes an empty string, so callers can Trim without a null check.
        /// </summary>
        private static string Metin(SqlDataReader dr, int i) { return dr.IsDBNull(i) ? "" : dr.GetValue(i).ToString(); }
        private static void Ekle(Dictionary<string, List<Kalem>> sozluk, string ust, string kod, double miktar)
        {
            // Empty parent or component codes are ignored rather than stored.
            if (ust.Length == 0 || kod.Length == 0) return;
            List<Kalem> liste;
            if (!sozluk.TryGetValue(ust, out liste)) sozluk[ust] = liste = new List<Kalem>();
            liste.Add(new Kalem { Kod = kod, Miktar = miktar });
        }

        /// <summary>
        /// A purchase on or before the day wins; otherwise a count is preferred unless it also lies
        /// after the day. E.g. a count on the 1st and the only purchase on the 10th, asked for the
        /// 5th, gives the count; a count on the 8th instead gives the later purchase.
        /// </summary>
        public Fiyat AlisFiyati(string kod, DateTime gun)
        {
            var alis = AlislardanFiyat(kod, gun);
            if (alis.Kaynak == Kaynak.Alis && !alis.Sonraki) return alis;
            Fiyat sayim = SayimFiyati(kod, gun.Date);
            if (sayim == null) return alis;
            if (alis.Kaynak == Kaynak.Yok) return sayim;
            // Sonraki bir sayım değilse sayım fiyatı alıştan önce gelir.
            return sayim.Sonraki ? alis : sayim;
        }

        /// <summary>Bu tarihte geçerli olan sayım fiyatı: bu tarihten önceki son sayım, yoksa ilk sayım.</summary>
        private Fiyat SayimFiyati(string kod, DateTime gun)
        {
            List<(DateTime Tarih, decimal Fiyat, decimal FiyatKdvli)> l;
            if (kod == null || !_sayimlar.TryGetValue(kod, out l) || l.Count == 0) return null;
            // Takes the last count on or before the day; if every count is later, the first one is
            // used and marked Sonraki.
            int k = l.FindLastIndex(x => x.Tarih <= gun);
            bool sonraki = k < 0;
            if (sonraki) k = 0;
            return new Fiyat { Deger = _kdvDahil ? l[k].FiyatKdvli : l[k].Fiyat,
                Kaynak = Kaynak.Sayim, Yontem = _yontem, Tarih = l[k].Tarih, AlisSayisi = 1, Sonraki = sonraki };
        }

        /// <summary>
        /// Returns a Yok price with value 0 when the stock has no purchase rows.
        /// </summary>
        private Fiyat AlislardanFiyat(string kod, DateTime gun)
        {
            gun = gun.Date;
            Alislar a;
            if (kod == null || !_alislar.TryGetValue(kod, out a) || a.Tarih.Count == 0)
                return new Fiyat { Kaynak = Kaynak.Yok, Yontem = _yontem };
            var fiyatlar = a.Fiyatlar(_kdvDahil); var tutarlar = a.Tutarlar(_kdvDahil);
            bool donemdeYok = false;
            if (_yontem == Yontem.Donem)
            {
                // bas is the first purchase on or after the period start and son the last one on
                // or before its end; son >= bas means at least one purchase lies in the period.
                int bas = a.Tarih.FindIndex(t => t >= _donemBas);
                int son = a.Tarih.FindLastIndex(t => t <= _donemSon);
                if (bas >= 0 && son >= bas)
                {
                    // Running totals turn the period sum into a difference; e.g. ToplamTutar [100,
                    // 150, 210], ToplamMiktar [10, 15, 20], bas 1, son 2 gives 110 / 10 = 11. Zero
                    // quantity falls back to the last unit price.
                    decimal t = tutarlar[son] - (bas > 0 ? tutarlar[bas - 1] : 0m);
                    decimal m = a.ToplamMiktar[son] - (bas > 0 ? a.ToplamMiktar[bas - 1] : 0m);
                    return new Fiyat { Deger = m > 0 ? t / m : fiyatlar[son], Kaynak = Kaynak.Alis, Yontem = _yontem,
                        Tarih = a.Tarih[son], AlisSayisi = son - bas + 1 };
                }
                // With no purchase in the period, the cumulative average as of the period end is
                // used instead of the requested day, and DonemdeYok is set.
                donemdeYok = true; gun = _donemSon;
            }
            int idx = a.Tarih.FindLastIndex(t => t <= gun);
            bool sonraki = idx < 0;
            // When every purchase is after the day, the index moves to the last row sharing the
            // earliest date, so all purchases of that first day enter the average; e.g. dates [3,
            // 3, 7] asked for day 1 give index 1.
            if (sonraki) idx = a.Tarih.LastIndexOf(a.Tarih[0]);
            // AlisSayisi below becomes idx + 1 because the running totals at idx cover every
            // purchase from the first row onward.
            decimal deger = _yontem == Yontem.Son || a.ToplamMiktar[idx] <= 0 ? fiyatlar[idx] : tutarlar[idx] / a.ToplamMiktar[idx];
            return new Fiyat { Deger = deger, Kaynak = Kaynak.Alis, Yontem = _yontem, Tarih = a.Tarih[idx],
                AlisSayisi = idx + 1, Sonraki = sonraki, DonemdeYok = donemdeYok };
        }

        /// <summary>
        /// Recipe stocks get their recursive cost with source Recete, no date and any missing
        /// leaves discarded; other stocks get the purchase or count price.
        /// </summary>
        public Fiyat StokFiyati(string kod, DateTime gun)
        {
            return UretimReceteliMi(kod)
                ? new Fiyat { Deger = StokMaliyeti(kod, gun.Date, new HashSet<string>(StringComparer.OrdinalIgnoreCase)).Maliyet,
                    Kaynak = Kaynak.Recete, Yontem = _yontem }
                : AlisFiyati(kod, gun);
        }

        private Sonuc StokMaliyeti(string kod, DateTime gun, HashSet<string> yol)
        {
            // The key uses the day only, so calls for the same code and date share one cached
            // result.
            string anahtar = "S|" + kod + "|" + gun.ToString("yyyyMMdd");
            Sonuc onb;
            if (_onbellek.TryGetValue(anahtar, out onb)) return onb;
            Sonuc sonuc;
            if (UretimReceteliMi(kod))
            {
                // The code is already on the current path, so the recipe loops; this returns zero
                // cost with the code marked missing, and that result is not cached.
                if (!yol.Add(kod)) return new Sonuc { Eksik = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { kod }, ReceteVar = true };
                // The code is added before recursing and removed after, so yol holds only the
                // current path and a sub-recipe shared by two branches is not taken for a cycle.
                sonuc = Topla(_uretim[kod], gun, yol);
                yol.Remove(kod);
            }
            else
            {
                var f = AlisFiyati(kod, gun);
                // With no price at all the cost is 0 and the code is reported missing so callers
                // can list it.
                sonuc = new Sonuc { Maliyet = f.Deger, Eksik = f.Kaynak == Kaynak.Yok ? new HashSet<string>(StringComparer.OrdinalIgnoreCase) { kod } : BosKume };
            }
            _onbellek[anahtar] = sonuc;
            return sonuc;
        }

        /// <summary>
        /// Sums quantity × component cost, e.g. 2 × 5 + 0.5 × 8 = 14, and merges every component's
        /// missing codes; the set is created only when something is missing.
        /// </summary>
        private Sonuc Topla(List<Kalem> kalemler, DateTime gun, HashSet<string> yol)
        {
            decimal toplam = 0m; HashSet<string> eksik = null;
            foreach (var k in kalemler)
            {
                var s = StokMaliyeti(k.Kod, gun, yol);
                toplam += (decimal)k.Miktar * s.Maliyet;
                if (s.Eksik.Count > 0) { if (eksik == null) eksik = new HashSet<string>(StringComparer.OrdinalIgnoreCase); eksik.UnionWith(s.Eksik); }
            }
            return new Sonuc { Maliyet = toplam, Eksik = eksik ?? BosKume, ReceteVar = true };
        }

        /// <summary>
        /// Products are looked up only in product recipes, and their components go through
        /// StokMaliyeti; a product with no recipe gives cost 0 with ReceteVar false.
        /// </summary>
        public Sonuc UrunMaliyeti(string urunKod, DateTime gun)
        {
            gun = gun.Date;
            string anahtar = "U|" + urunKod + "|" + gun.ToString("yyyyMMdd");
            Sonuc onb;
            if (_onbellek.TryGetValue(anahtar, out onb)) return onb;
            Sonuc sonuc;
            List<Kalem> recete;
            sonuc = urunKod != null && _urunRecetesi.TryGetValue(urunKod, out recete)
                ? Topla(recete, gun, new HashSet<string>(StringComparer.OrdinalIgnoreCase))
                : new Sonuc { Eksik = BosKume, ReceteVar = false };
            _onbellek[anahtar] = sonuc;
            return sonuc;
        }

        /// <summary>
        /// Each top-level component starts its own depth-first walk at level 1 with a fresh path
        /// set.
        /// </summary>
        public List<AgacSatiri> UrunAgaci(string urunKod, DateTime gun)
        {
            var satirlar = new List<AgacSatiri>();
            List<Kalem> recete;
            if (urunKod != null && _urunRecetesi.TryGetValue(urunKod, out recete))
                foreach (var k in recete) AgacaEkle(satirlar, k.Kod, k.Miktar, k.Miktar, 1, gun.Date, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
            return satirlar;
        }

        /// <summary>
        /// miktar is the quantity accumulated along the path and receteMiktari the quantity in the
        /// direct recipe; e.g. a product using 2 of A, with A using 3 of B, gives B Miktar 6 and
        /// ReceteMiktari 3.
        /// </summary>
        private void AgacaEkle(List<AgacSatiri> satirlar, string kod, double receteMiktari, double miktar, int seviye, DateTime gun, HashSet<string> yol)
        {
            Stok st; Stoklar.TryGetValue(kod, out st);
            var f = StokFiyati(kod, gun);
            satirlar.Add(new AgacSatiri { Seviye = seviye, Kod = kod, Ad = st?.Ad ?? "(stok kartı yok)", Tur = st?.Tur ?? "",
                Birim = st?.Birim ?? "", Miktar = miktar, ReceteMiktari = receteMiktari, BirimFiyat = f.Deger, Tutar = (decimal)miktar * f.Deger, Fiyat = f });
            // Source Recete only comes from UretimReceteliMi, so _uretim[kod] exists here; a code
            // already on the path still gets its row but is not expanded again.
            if (f.Kaynak == Kaynak.Recete && yol.Add(kod))
            {
                foreach (var k in _uretim[kod]) AgacaEkle(satirlar, k.Kod, k.Miktar, miktar * k.Miktar, seviye + 1, gun, yol);
                yol.Remove(kod);
            }
        }

        /// <summary>
        /// Reçetelerde geçen bir kodun başlığı: "Ad  (kod)", ardından onu kullanan ilk reçetenin
        /// yolu (ustYolu ile) ve kullanan başka reçete varsa sayısı.
        /// </summary>
        public string ReceteBaslikOzeti(Func<string, string> ustYolu, string kod)
        {
            Stok st;
            string baslik = Stoklar.TryGetValue(kod, out st) ? st.Ad + "  (" + kod + ")" : kod;
            List<string> ustler = _urunRecetesi.Concat(_uretim)
                .Where(r => r.Value.Any(k => string.Equals(k.Kod, kod, StringComparison.OrdinalIgnoreCase)))
                .Select(r => r.Key).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToList();
            if (ustler.Count == 0) return baslik;
            return baslik + " · " + ustYolu(ustler[0]) + (ustler.Count > 1 ? " +" + (ustler.Count - 1) : "");
        }

        // ── Reçete sepeti ────────────────────────────────────────────────────
        public IEnumerable<string> UretimReceteliler { get { return _uretim.Keys; } }

        /// <summary>Yarı mamulun reçeteden çıkan birim maliyeti. Maliyeti olmayan bir bacak varsa eksik listelenir.</summary>
        public Sonuc YariMamulMaliyeti(string kod, DateTime gun)
        {
            return StokMaliyeti(kod, gun.Date, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Counts only direct components, not those of nested recipes.
        /// </summary>
        public int KalemSayisi(string kod) { List<Kalem> l; return kod != null && _uretim.TryGetValue(kod, out l) ? l.Count : 0; }
        public int ReceteDerinligi(string kod)
        {
            return Derinlik(kod, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
        }
        /// <summary>
        /// A leaf gives 0 and a recipe of leaves gives 1, e.g. A → B → leaf C gives 2 for A; a code
        /// met again on its own path counts as 0.
        /// </summary>
        private int Derinlik(string kod, HashSet<string> yol)
        {
            if (!UretimReceteliMi(kod) || !yol.Add(kod)) return 0;
            int en = 0;
            foreach (var k in _uretim[kod]) en = Math.Max(en, Derinlik(k.Kod, yol));
            yol.Remove(kod); return en + 1;
        }

        /// <summary>Yarı mamulun reçete ağacı — maliyete nereden geldiği görünsün diye ürün ağacıyla aynı biçim.</summary>
        public List<AgacSatiri> StokAgaci(string stokKod, DateTime gun)
        {
            var satirlar = new List<AgacSatiri>();
            List<Kalem> recete;
            // The root is placed on the path first, so a component that refers back to it is
            // listed but not expanded.
            if (stokKod != null && _uretim.TryGetValue(stokKod, out recete))
            {
                var yol = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { stokKod };
                foreach (var k in recete) AgacaEkle(satirlar, k.Kod, k.Miktar, k.Miktar, 1, gun.Date, yol);
            }
            return satirlar;
        }

        /// <summary>Her yarı mamulün kaç ürün ve kaç yarı mamul reçetesinde (alt düzeyler dahil) geçtiği.</summary>
        public Dictionary<string, (int Urun, int Yari)> YariMamulKullanimi()
        {
            var icindekiler = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            var o = _uretim.Keys.ToDictionary(k => k, k => (0, 0), StringComparer.OrdinalIgnoreCase);
            foreach (var r in _urunRecetesi.Values)
            {
                var altta = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var k in r) if (UretimReceteliMi(k.Kod)) { altta.Add(k.Kod); altta.UnionWith(Icindekiler(k.Kod, new HashSet<string>(StringComparer.OrdinalIgnoreCase))); }
                foreach (var k in altta) o[k] = (o[k].Item1 + 1, o[k].Item2);
            }
            // Then every recipe stock adds 1 to the second count of each semi-finished stock
            // inside it, excluding itself.
            foreach (var k in _uretim.Keys)
                foreach (var v in Icindekiler(k, new HashSet<string>(StringComparer.OrdinalIgnoreCase)))
                    if (!string.Equals(v, k, StringComparison.OrdinalIgnoreCase)) o[v] = (o[v].Item1, o[v].Item2 + 1);
            return o;

            // Collects the recipe stocks nested under a code at any depth, memoised per code
            // across the whole call.
            HashSet<string> Icindekiler(string kod, HashSet<string> yol)
            {
                HashSet<string> c;
                if (icindekiler.TryGetValue(kod, out c)) return c;
                c = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (UretimReceteliMi(kod) && yol.Add(kod))
                {
                    foreach (var k in _uretim[kod]) if (UretimReceteliMi(k.Kod)) { c.Add(k.Kod); c.UnionWith(Icindekiler(k.Kod, yol)); }
                    yol.Remove(kod);
                }
                icindekiler[kod] = c; return c;
            }
        }
        /// <summary>
        /// Shared empty set returned by many results, so it must never be added to.
        /// </summary>
        private static readonly HashSet<string> BosKume = new HashSet<string>();

        /// <summary>Reçeteli ürünlerde kullanılan, reçetesi olmayan bütün yaprak stoklar.</summary>
        public HashSet<string> FiyatGerekenler()
        {
            return new HashSet<string>(KullananUrunSayilari().Keys, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Her yaprak stoğun kaç reçeteli üründe kullanıldığı.</summary>
        public Dictionary<string, int> KullananUrunSayilari()
        {
            var yapraklar = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            var o = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var r in _urunRecetesi.Values)
            {
                var topla = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var k in r) topla.UnionWith(Yapraklar(k.Kod, new HashSet<string>(StringComparer.OrdinalIgnoreCase)));
                foreach (var s in topla) { int n; o[s] = o.TryGetValue(s, out n) ? n + 1 : 1; }
            }
            return o;

            // Memoised per code for the whole call; recipe stocks contribute the union of their
            // components' leaves.
            HashSet<string> Yapraklar(string kod, HashSet<string> yol)
            {
                HashSet<string> c;
                if (yapraklar.TryGetValue(kod, out c)) return c;
                c = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (!UretimReceteliMi(kod)) c.Add(kod);
                else if (yol.Add(kod)) { foreach (var k in _uretim[kod]) c.UnionWith(Yapraklar(k.Kod, yol)); yol.Remove(kod); }
                yapraklar[kod] = c; return c;
            }
        }

        internal sealed class Stok { public string Kod, Ad, Birim, Tur; }
        internal sealed class Urun { public string Kod, Ad, Birim, Kategori; }
        private sealed class Kalem { public string Kod; public double Miktar; }
        /// <summary>
        /// Parallel lists: one index is one purchase row, so every list must grow together.
        /// </summary>
        private sealed class Alislar
        {
            public readonly List<DateTime> Tarih = new List<DateTime>();
            public readonly List<decimal> BirimFiyat = new List<decimal>();
            public readonly List<decimal> BirimFiyatKdvli = new List<decimal>();
            // Kümülatif tutar ve miktarlar; dönem ortalaması iki sıranın farkından bulunur.
            public readonly List<decimal> ToplamTutar = new List<decimal>();
            public readonly List<decimal> ToplamTutarKdvli = new List<decimal>();
            public readonly List<decimal> ToplamMiktar = new List<decimal>();
            public List<decimal> Fiyatlar(bool kdvli) { return kdvli ? BirimFiyatKdvli : BirimFiyat; }
            public List<decimal> Tutarlar(bool kdvli) { return kdvli ? ToplamTutarKdvli : ToplamTutar; }
        }
        internal sealed class Fiyat
        {
            public decimal Deger;
            public Kaynak Kaynak;
            public Yontem Yontem;
            public DateTime? Tarih;
            public int AlisSayisi;
            public bool Sonraki, DonemdeYok;
            /// <summary>
            /// Builds the display label from source and method; e.g. Ortalama with AlisSayisi 4
            /// gives "Ortalama · 4 alış, son " followed by the date.
            /// </summary>
            public string Aciklama()
            {
                string t = Tarih.HasValue ? Tarih.Value.ToString("dd.MM.yyyy") : "";
                switch (Kaynak)
                {
                    case Kaynak.Recete: return "Reçeteden";
                    case Kaynak.Yok: return "ALIŞ YOK";
                    case Kaynak.Sayim: return "Sayım · " + t + (Sonraki ? " (sonraki sayım)" : "");
                    default:
                        // The period label appears only when purchases were found in the period;
                        // otherwise the text reads as an average and gets the
                        // no-purchase-in-period note.
                        string b = Yontem == Yontem.Son ? "Son alış · " + t
                            : (AlisSayisi <= 1 ? "Alış · " + t : (Yontem == Yontem.Donem && !DonemdeYok ? "Dönem ort. · " : "Ortalama · ") + AlisSayisi + " alış, son " + t);
                        if (DonemdeYok) b += " (dönemde alış yok)";
                        return Sonraki ? b + " (sonraki alış)" : b;
                }
            }
        }
        /// <summary>
        /// Eksik holds codes with no price found below this cost; ReceteVar is false only when a
        /// product had no recipe.
        /// </summary>
        internal sealed class Sonuc { public decimal Maliyet; public HashSet<string> Eksik; public bool ReceteVar; }
        /// <summary>
        /// One row of a recipe tree: depth, card fields, path quantity, direct recipe quantity,
        /// unit price, amount and the price's source.
        /// </summary>
        internal sealed class AgacSatiri
        {
            public int Seviye;
            public string Kod, Ad, Tur, Birim;
            public double Miktar, ReceteMiktari;
            public decimal BirimFiyat, Tutar;
            public Fiyat Fiyat;
        }
    }
}
