/*
 * Builds three report results for the reports form: a customer list for a period, an
 * hour-by-weekday activity grid, and one customer's account statement. Each builder turns query
 * rows or preloaded rows into a DataTable, sets display formats with Bicimle, and fills a
 * RaporSonucu with summary cards. The _mcpharVar and _mcphar2Var flags shape the SQL text: one
 * adds balance parts to the customer query template, the other picks the statement's movement
 * source. The hour report is synchronous and works on the already loaded _saatHam table and the
 * current view selection.
 */
using Guna.UI2.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        /// <summary>
        /// Dönemde sipariş veren müşteriler raporu. Hesap hareketi fonksiyonu varsa bitiş tarihi itibarıyla
        /// bakiyesi sıfır olmayan müşteriler de listeye alınır ve bakiye sütunu eklenir.
        /// </summary>
        private async Task<RaporSonucu> MusteriRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            // The query text is built from the template on each call, so whether a Bakiye column
            // exists depends on _mcpharVar; every Bakiye step below checks for the column first.
            var t = await OkuAsync(conn, MusteriSorgusu(), Tarih("@bas", bas), Tarih("@son", son), Metin("@tur", "Müşteri"));
            // The new column sits right after Tutar. Each row's value is Tutar divided by its
            // order count, e.g. 1,250.00 over 4 orders gives 312.50. Rows with no orders in the
            // period, which are listed only because of an open balance, get 0 instead of a
            // division by zero.
            var sepet = KolonEkle(t, "Ort. Sepet", typeof(decimal), t.Columns["Tutar"].Ordinal + 1, Bicim.Para, false);
            foreach (DataRow r in t.Rows)
            {
                int adet = Convert.ToInt32(r["Sipariş"]);
                r[sepet] = adet > 0 ? Math.Round(Ondalik(r["Tutar"]) / adet, 2) : 0m;
                if (t.Columns.Contains("Bakiye")) r["Bakiye"] = Math.Round(Sayi(r["Bakiye"]), 2);
            }
            Bicimle(t, "Sipariş", Bicim.Tamsayi, true);
            Bicimle(t, "Tutar", Bicim.Para, true);
            Bicimle(t, "Tüm Siparişler", Bicim.Tamsayi, false);
            Bicimle(t, "İlk Sipariş", Bicim.Tarih, false);
            Bicimle(t, "Son Sipariş", Bicim.Tarih, false);
            Bicimle(t, "Bakiye", Bicim.Para, true);
            // Only customers who ordered in the period feed the cards, so balance-only rows add
            // nothing to the customer count or the totals.
            var siparisVerenler = t.Rows.Cast<DataRow>().Where(r => Convert.ToInt32(r["Sipariş"]) > 0).ToList();
            decimal tutar = siparisVerenler.Sum(r => Ondalik(r["Tutar"]));
            var sonuc = new RaporSonucu { Tablo = t };
            sonuc.Ozet.Add(new OzetKarti("SİPARİŞ VEREN MÜŞTERİ", siparisVerenler.Count.ToString("N0")));
            sonuc.Ozet.Add(new OzetKarti("MÜŞTERİ SİPARİŞLERİ", Para(tutar), siparisVerenler.Sum(r => Convert.ToInt32(r["Sipariş"])).ToString("N0") + " adisyon"));
            // The average is total amount over total order count, so it is weighted by orders and
            // is not the mean of the per-row averages; Math.Max(1, ...) keeps the divisor
            // non-zero.
            sonuc.Ozet.Add(new OzetKarti("ORT. SEPET", Para(siparisVerenler.Count > 0 ? tutar / Math.Max(1, siparisVerenler.Sum(r => Convert.ToInt32(r["Sipariş"]))) : 0)));
            if (t.Columns.Contains("Bakiye"))
            {
                // The 0.005 threshold treats sub-cent residues as zero. Only positive balances,
                // where the customer owes, count here; negative balances are left out. Both cards
                // turn red when at least one debtor exists.
                var borclular = t.Rows.Cast<DataRow>().Where(r => Sayi(r["Bakiye"]) > 0.005).ToList();
                sonuc.Ozet.Add(new OzetKarti("BORÇLU MÜŞTERİ", borclular.Count.ToString("N0"), "Bitiş tarihi itibarıyla açık hesap borcu olan", borclular.Count > 0 ? RenkKirmizi : (Color?)null));
                sonuc.Ozet.Add(new OzetKarti("AÇIK HESAP", Para(borclular.Sum(r => Ondalik(r["Bakiye"]))), "Borçlu müşterilerin toplam bakiyesi (POS cari bakiyesi)", borclular.Count > 0 ? RenkKirmizi : (Color?)null));
            }
            return sonuc;
        }

        /// <summary>Müşteri sorgusu şablonunu doldurur; hesap hareketi fonksiyonu varsa bakiye bölümleri eklenir.</summary>
        private string MusteriSorgusu()
        {
            // When the flag is false, every placeholder becomes empty text, so the query returns
            // no Bakiye column and no extra rows.
            bool bakiyeVar = _mcpharVar;
            // The CTE nets debit minus credit per KODUM for non-deleted @tur entries dated before
            // the day after @son, which takes in the whole end day whatever the time, plus undated
            // entries. The LEFT JOIN with ISNULL gives 0 to customers with no movements, and the
            // added OR lets customers with a non-zero balance appear even without orders.
            return MusteriSorgusuSablonu
                .Replace("{BAKIYE_CTE}", bakiyeVar
                    ? ",\n            Bakiye AS (\n" +
                      "                SELECT KODUM AS Kod, SUM(ISNULL(BORC_YEREL, 0)) - SUM(ISNULL(ALACAK_YEREL, 0)) AS Bakiye\n" +
                      "                FROM   dbo.FN_MCPHAR()\n" +
                      "                WHERE  TUR = @tur AND DELETED IS NULL AND (KAP_TAR < DATEADD(dd, 1, @son) OR KAP_TAR IS NULL)\n" +
                      "                GROUP  BY KODUM)"
                    : "")
                .Replace("{BAKIYE_KOLON}", bakiyeVar ? ", ISNULL(b.Bakiye, 0) AS [Bakiye]" : "")
                .Replace("{BAKIYE_JOIN}", bakiyeVar ? "LEFT JOIN Bakiye b ON b.Kod = m.KOD" : "")
                .Replace("{BAKIYE_KOSUL}", bakiyeVar ? "OR ABS(ISNULL(b.Bakiye, 0)) > 0.005" : "");
        }

        /// <summary>Saat × Gün raporunun ham akışından seçili görünüme göre tabloyu ve özeti kurar.
        /// Saatler, işletmenin açılış saatinden başlayarak sıralanır (bkz. <see cref="AcilisSaati"/>).</summary>
        private RaporSonucu SaatSonucuOlustur()
        {
            // With no selection (-1) this falls back to view 0, the hour summary. Index 2 selects
            // the revenue grid, and any other index selects the receipt-count grid.
            int gorunumIdx = Math.Max(0, cmbGorunum.SelectedIndex);
            // Hours outside 0..23 are folded into a single -1 bucket, which later becomes the last
            // row.
            var satirlar = _saatHam.Rows.Cast<DataRow>()
                .Select(s => new { Gun = Convert.ToDateTime(s["Gun"]).Date, Saat = Convert.ToInt32(s["Saat"]), Adisyon = Convert.ToInt32(s["Adisyon"]), Ciro = Ondalik(s["Ciro"]) })
                .Select(s => new { s.Gun, Saat = s.Saat < 0 || s.Saat > 23 ? -1 : s.Saat, s.Adisyon, s.Ciro })
                .ToList();
            var gunler = satirlar.Select(s => s.Gun).Distinct().ToList();
            int gunSayisi = gunler.Count;
            // Counts how often each weekday occurs among the days present in the data. These
            // counts are the grid divisors, and days with no rows are not counted.
            var haftaGunuSayisi = new int[7];
            foreach (DateTime g in gunler) haftaGunuSayisi[GunSirasi(g)]++;

            var saatAdisyon = new int[24];
            foreach (var s in satirlar) if (s.Saat >= 0) saatAdisyon[s.Saat] += s.Adisyon;
            // Hours are laid out in a circle starting from the derived opening hour, so a shift
            // that crosses midnight stays contiguous.
            int baslangic = AcilisSaati(saatAdisyon);
            var tuketim = Enumerable.Range(0, 24).Select(i => (baslangic + i) % 24).ToList();
            // Leading and trailing hours with no receipts are trimmed, but empty hours inside the
            // active span stay. Example: opening hour 10 with activity from 11 to 2 gives rows
            // 11..23, 0, 1, 2. If no hour has receipts, no regular rows are shown.
            int ilk = tuketim.FindIndex(h => saatAdisyon[h] > 0), son = tuketim.FindLastIndex(h => saatAdisyon[h] > 0);
            var gosterilen = ilk < 0 ? new List<int>() : tuketim.GetRange(ilk, son - ilk + 1);
            if (satirlar.Any(s => s.Saat < 0)) gosterilen.Add(-1);

            int toplamAdisyon = satirlar.Sum(s => s.Adisyon);
            decimal toplamCiro = satirlar.Sum(s => s.Ciro);
            var tablo = new DataTable();
            tablo.Columns.Add("Saat", typeof(string));
            double maks = 0;

            if (gorunumIdx == 0)
            {
                tablo.Columns.Add("Adisyon", typeof(int));
                tablo.Columns.Add("Adisyon %", typeof(double));
                tablo.Columns.Add("Günlük Ort.", typeof(double));
                tablo.Columns.Add("Ciro", typeof(decimal));
                tablo.Columns.Add("Ciro %", typeof(double));
                tablo.Columns.Add("Ort. Sepet", typeof(decimal));
                foreach (int h in gosterilen)
                {
                    // For h = -1 this collects the out-of-range hours. Percentages are stored as
                    // fractions (0.25 for a quarter), and Günlük Ort. divides by all distinct
                    // days, so 45 receipts over 30 days gives 1.5.
                    var o = satirlar.Where(s => s.Saat == h).ToList();
                    int adisyon = o.Sum(s => s.Adisyon); decimal ciro = o.Sum(s => s.Ciro);
                    tablo.Rows.Add(Saat(h), adisyon,
                        toplamAdisyon > 0 ? (double)adisyon / toplamAdisyon : 0,
                        gunSayisi > 0 ? Math.Round((double)adisyon / gunSayisi, 1) : 0,
                        ciro, toplamCiro != 0 ? (double)(ciro / toplamCiro) : 0,
                        adisyon > 0 ? Math.Round(ciro / adisyon, 2) : 0m);
                    maks = Math.Max(maks, adisyon);
                }
                // maks holds the largest value in the columns flagged with the isi extended
                // property and is passed on as IsiMaks.
                tablo.Columns["Adisyon"].ExtendedProperties["isi"] = true;
                Bicimle(tablo, "Adisyon", Bicim.Tamsayi, true);
                Bicimle(tablo, "Adisyon %", Bicim.Yuzde, true);
                Bicimle(tablo, "Günlük Ort.", Bicim.Miktar, true);
                Bicimle(tablo, "Ciro", Bicim.Para, true);
                Bicimle(tablo, "Ciro %", Bicim.Yuzde, true);
                Bicimle(tablo, "Ort. Sepet", Bicim.Para, false);
            }
            else
            {
                bool ciroModu = gorunumIdx == 2;
                foreach (string g in GunKisa) tablo.Columns.Add(g, ciroModu ? typeof(decimal) : typeof(double));
                tablo.Columns.Add("Ortalama", ciroModu ? typeof(decimal) : typeof(double));
                foreach (int h in gosterilen)
                {
                    var satir = tablo.NewRow();
                    satir["Saat"] = Saat(h);
                    for (int gi = 0; gi < 7; gi++)
                    {
                        var o = satirlar.Where(s => s.Saat == h && GunSirasi(s.Gun) == gi).ToList();
                        int n = haftaGunuSayisi[gi];
                        if (ciroModu)
                        {
                            // Each cell is that hour-and-weekday total divided by the number of
                            // such weekdays, e.g. 30 receipts at 12:00 across 3 Mondays gives
                            // 10.0. Weekdays absent from the data yield 0.
                            decimal v = n > 0 ? Math.Round(o.Sum(s => s.Ciro) / n, 2) : 0m;
                            satir[GunKisa[gi]] = v; maks = Math.Max(maks, (double)v);
                        }
                        else
                        {
                            double v = n > 0 ? Math.Round((double)o.Sum(s => s.Adisyon) / n, 1) : 0;
                            satir[GunKisa[gi]] = v; maks = Math.Max(maks, v);
                        }
                    }
                    var saatSatirlari = satirlar.Where(s => s.Saat == h).ToList();
                    // Ortalama divides by all distinct days, so it is not the mean of the seven
                    // weekday cells.
                    if (ciroModu) satir["Ortalama"] = gunSayisi > 0 ? Math.Round(saatSatirlari.Sum(s => s.Ciro) / gunSayisi, 2) : 0m;
                    else satir["Ortalama"] = gunSayisi > 0 ? Math.Round((double)saatSatirlari.Sum(s => s.Adisyon) / gunSayisi, 1) : 0;
                    tablo.Rows.Add(satir);
                }
                foreach (string g in GunKisa)
                {
                    tablo.Columns[g].ExtendedProperties["isi"] = true;
                    Bicimle(tablo, g, ciroModu ? Bicim.Para : Bicim.Miktar, false);
                }
                Bicimle(tablo, "Ortalama", ciroModu ? Bicim.Para : Bicim.Miktar, false);
            }

            // The stable descending sort sends ties to the earliest hour in display order, and -1
            // means no regular hour is shown.
            int pikSaat = gosterilen.Where(h => h >= 0).OrderByDescending(h => saatAdisyon[h]).DefaultIfEmpty(-1).First();
            // The busiest weekday is the one with the highest average receipts per occurrence, and
            // ties go to the lowest weekday index. If every average is 0, the card shows "-".
            var pikGun = Enumerable.Range(0, 7)
                .Select(g => new { G = g, Ort = haftaGunuSayisi[g] > 0 ? (double)satirlar.Where(s => GunSirasi(s.Gun) == g).Sum(s => s.Adisyon) / haftaGunuSayisi[g] : 0 })
                .OrderByDescending(x => x.Ort).First();
            var sonuc = new RaporSonucu { Tablo = tablo, IsiMaks = maks };
            sonuc.AltBaslik = gorunumIdx == 0 ? "Saat özeti" : gorunumIdx == 1 ? "Gün × saat: ortalama adisyon" : "Gün × saat: ortalama ciro";
            sonuc.Ozet.Add(new OzetKarti("ADİSYON", toplamAdisyon.ToString("N0"), gunSayisi + " iş günü"));
            sonuc.Ozet.Add(new OzetKarti("GÜNLÜK ORT. ADİSYON", gunSayisi > 0 ? ((double)toplamAdisyon / gunSayisi).ToString("N1") : "-"));
            // The share's denominator includes receipts in the -1 bucket.
            sonuc.Ozet.Add(new OzetKarti("EN YOĞUN SAAT", pikSaat < 0 ? "-" : Saat(pikSaat) + " · " + (toplamAdisyon > 0 ? ((double)saatAdisyon[pikSaat] / toplamAdisyon).ToString("P1") : "")));
            sonuc.Ozet.Add(new OzetKarti("EN YOĞUN GÜN", pikGun.Ort > 0 ? GunUzun[pikGun.G] : "-", pikGun.Ort > 0 ? GunUzun[pikGun.G] + ": gün başına ortalama " + pikGun.Ort.ToString("N1") + " adisyon" : null));
            return sonuc;
        }


        /// <summary>
        /// Returns the hour after the longest circular run of hours with no receipts. Example:
        /// receipts from 10 to 1 leave zeros at 2..9, so the run starting at 2 has length 8 and 10
        /// is returned. When runs tie, the first one found scanning from hour 0 wins. With no
        /// receipts at all the result is 0. When every hour has receipts, the result is the hour
        /// after the quietest one, taking the first such hour if several tie.
        /// </summary>
        private static int AcilisSaati(int[] saatAdisyon)
        {
            if (saatAdisyon.All(a => a == 0)) return 0;
            int enUzun = 0, sonIdx = -1;
            for (int h = 0; h < 24; h++)
            {
                // A run is measured only from its first zero hour, whose previous hour (23 for
                // hour 0) is non-zero, so each gap is counted once.
                if (saatAdisyon[h] != 0 || saatAdisyon[(h + 23) % 24] == 0) continue;
                int uzunluk = 0;
                while (uzunluk < 24 && saatAdisyon[(h + uzunluk) % 24] == 0) uzunluk++;
                if (uzunluk > enUzun)
                {
                    enUzun = uzunluk;
                    sonIdx = (h + uzunluk) % 24;
                }
            }
            if (sonIdx >= 0) return sonIdx;
            int min = Array.IndexOf(saatAdisyon, saatAdisyon.Min());
            return (min + 1) % 24;
        }

        /// <summary>Ekstrenin okunacağı hesap hareketi kaynağı; FN_MCPHAR2 varsa o, yoksa FN_MCPHAR kullanılır.</summary>
        private string EkstreKaynagi(out string kosul)
        {
            // FN_MCPHAR2 takes the code and type as arguments, leaving only the type filter in
            // WHERE. The parameterless FN_MCPHAR is filtered by KODUM instead, so either way the
            // command must supply @kod and @tur.
            if (_mcphar2Var)
            {
                kosul = "TUR = @tur";
                return "dbo.FN_MCPHAR2(@kod, @tur)";
            }
            kosul = "KODUM = @kod AND TUR = @tur";
            return "dbo.FN_MCPHAR()";
        }

        private async Task<RaporSonucu> EkstreRaporuAsync(SqlConnection conn, DateTime bas, DateTime son, MusteriOgesi musteri)
        {
            string kosul, kaynak = EkstreKaynagi(out kosul);
            double devir;
            // The carry-over is debit minus credit of non-deleted entries dated before @bas, plus
            // undated entries. Undated entries therefore show up only here, because the period
            // query's date filter excludes NULL.
            using (var cmd = new SqlCommand(
                "SELECT ISNULL(SUM(ISNULL(BORC_YEREL, 0)) - SUM(ISNULL(ALACAK_YEREL, 0)), 0) FROM " + kaynak +
                " WHERE DELETED IS NULL AND " + kosul + " AND (KAP_TAR < @bas OR KAP_TAR IS NULL)", conn))
            {
                cmd.CommandTimeout = 600;
                cmd.Parameters.AddRange(MusteriParametreleri(musteri, bas, son));
                devir = Math.Round(Sayi(await cmd.ExecuteScalarAsync()), 2);
            }
            // A fresh parameter array is built here because SqlParameter objects already in one
            // command's collection cannot be added to another. Rows run from @bas through the
            // whole @son day and are ordered by date, ADTR and ID, which fixes the order of the
            // running balance.
            var ham = await OkuAsync(conn,
                "SELECT KAP_TAR AS Tarih, FIS_TURU AS Islem, CAST(FIS_NO AS nvarchar(30)) AS FisNo, CAST(ACIKLAMA AS nvarchar(200)) AS Aciklama, " +
                "       ISNULL(BORC_YEREL, 0) AS Borc, ISNULL(ALACAK_YEREL, 0) AS Alacak " +
                "FROM " + kaynak +
                " WHERE DELETED IS NULL AND " + kosul +
                "  AND KAP_TAR >= @bas AND KAP_TAR < DATEADD(dd, 1, @son) ORDER BY KAP_TAR, ADTR, ID",
                MusteriParametreleri(musteri, bas, son));
            var t = new DataTable();
            t.Columns.Add("Tarih", typeof(DateTime)); t.Columns.Add("İşlem", typeof(string));
            t.Columns.Add("Fiş No", typeof(string)); t.Columns.Add("Açıklama", typeof(string));
            t.Columns.Add("Borç", typeof(decimal)); t.Columns.Add("Alacak", typeof(decimal));
            t.Columns.Add("Bakiye", typeof(decimal));
            Bicimle(t, "Tarih", Bicim.Tarih, false); Bicimle(t, "Borç", Bicim.Para, true);
            Bicimle(t, "Alacak", Bicim.Para, true); Bicimle(t, "Bakiye", Bicim.Para, false);
            // The running balance starts from the carry-over, and each row adds debit minus
            // credit, each rounded to 2 decimals first. Example: a carry-over of 100.00, then a
            // 50.00 debit gives 150.00, then a 120.00 credit gives 30.00.
            decimal bakiye = (decimal)devir, borc = 0, alacak = 0;
            t.Rows.Add(bas, "Devir", "", "Başlangıç tarihinden önceki bakiye", DBNull.Value, DBNull.Value, bakiye);
            foreach (DataRow r in ham.Rows)
            {
                decimal b = Math.Round(Ondalik(r["Borc"]), 2), a = Math.Round(Ondalik(r["Alacak"]), 2);
                bakiye += b - a; borc += b; alacak += a;
                // Zero amounts are stored as DBNull, so they show as empty cells rather than 0.
                t.Rows.Add(r["Tarih"], Convert.ToString(r["Islem"]), Convert.ToString(r["FisNo"]), Convert.ToString(r["Aciklama"]).Trim(),
                    b != 0 ? (object)b : DBNull.Value, a != 0 ? (object)a : DBNull.Value, bakiye);
            }
            var sonuc = new RaporSonucu { Tablo = t, AltBaslik = musteri + (string.IsNullOrWhiteSpace(musteri.Telefon) ? "" : " · " + musteri.Telefon) };
            sonuc.Ozet.Add(new OzetKarti("DEVİR", Para(devir != 0 ? (decimal)devir : 0), "Başlangıç tarihinden önceki bakiye"));
            sonuc.Ozet.Add(new OzetKarti("BORÇ", Para(borc), "Dönemde müşteri adına açılan adisyonlar"));
            sonuc.Ozet.Add(new OzetKarti("ALACAK", Para(alacak), "Dönemde müşteri adına alınan ödeme ve tahsilatlar"));
            // The label follows the sign with a 0.005 tolerance: positive means the customer owes
            // and negative means the customer is in credit. The amount is shown as an absolute
            // value, and only a debt is red.
            sonuc.Ozet.Add(new OzetKarti(bakiye > 0.005m ? "BAKİYE (BORÇLU)" : bakiye < -0.005m ? "BAKİYE (ALACAKLI)" : "BAKİYE",
                Para(Math.Abs(bakiye)), "Bitiş tarihi itibarıyla", bakiye > 0.005m ? RenkKirmizi : (Color?)null));
            return sonuc;
        }
    }
}
