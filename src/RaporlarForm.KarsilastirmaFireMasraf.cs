/*
 * Builds report results for a partial report form: a comparison card with previous-period columns,
 * a loss report for waste and stock-count differences, and the raw load for the expense report.
 * The comparison path sums a value column of the current and earlier tables, inserts a card and
 * adds per-row previous values matched on a key column. The loss report reads per-stock totals,
 * derives actual consumption and loss, prices them at the period end, sorts rows by loss amount
 * and adds summary cards plus a separate count of count slips. The expense path stores its raw
 * data in the shared _masrafHam field before building the view, and MasrafAdi reads that field.
 */
using Guna.UI2.WinForms;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        /// <summary>
        /// When k.Tablo is null the card just says there is no data. Otherwise the colour is green
        /// when the current value is at least the previous one and red when it is lower. There is
        /// no colour when the previous value is zero.
        /// </summary>
        private OzetKarti KarsilastirmaKarti(Karsilastirma k, decimal simdi, decimal once, string ne)
        {
            // A database label is appended only when the comparison came from a database other
            // than _dbAdi, compared case-insensitively.
            string etiket = k.DbAdi != null && !k.DbAdi.Equals(_dbAdi, StringComparison.OrdinalIgnoreCase) ? " · " + new DbOgesi { Ad = k.DbAdi } : "";
            if (k.Tablo == null) return new OzetKarti(k.Baslik, "veri yok", k.Donem + " tarihlerinde hiçbir yıl veritabanında satış yok.");
            decimal fark = simdi - once;
            var kart = new OzetKarti(k.Baslik, DegisimMetni(simdi, once), "Bu dönem " + ne + ": " + Para(simdi) + "\n" + (k.GecenYil ? "Geçen yıl" : "Önceki dönem") + " (" + k.Donem + etiket + "): " + Para(once) + "\nFark: " + Para(fark), once == 0 ? (Color?)null : (simdi >= once ? Color.FromArgb(25, 135, 84) : RenkKirmizi));
            // Ek shows the signed difference, for example 1200 against 1000 gives "+" with
            // Para(200), and 800 against 1000 gives "−" with Para(200). It stays null when the two
            // values are equal.
            kart.Ek = fark == 0 ? null : (fark > 0 ? "+" : "−") + Para(Math.Abs(fark));
            return kart;
        }

        // Karşılaştırmalı Satış: bu dönem × önceki yıl, yan yana.
        private void KarsilastirmayiEkle(RaporSonucu sonuc, Karsilastirma k, Rapor rapor)
        {
            // Item1 is used as the row key for matching and Item2 as the value column that is
            // summed and compared.
            var kol = KarsilastirmaKolonlari(rapor);
            decimal simdi = KolonToplami(sonuc.Tablo, kol.Item2), once = KolonToplami(k.Tablo, kol.Item2);
            // Math.Min places the card second when a card already exists, or first when the list
            // is empty.
            sonuc.Ozet.Insert(Math.Min(1, sonuc.Ozet.Count), KarsilastirmaKarti(k, simdi, once, kol.Item2.ToLower(new CultureInfo("tr-TR"))));
            sonuc.AltBaslik = (string.IsNullOrEmpty(sonuc.AltBaslik) ? "" : sonuc.AltBaslik + " · ") + (k.GecenYil ? "geçen yıl " : "önceki dönem ") + k.Donem;
            // The previous-value columns need the key column in both tables; otherwise only the
            // card and subtitle change.
            if (k.Tablo == null || kol.Item1 == null || !sonuc.Tablo.Columns.Contains(kol.Item1) || !k.Tablo.Columns.Contains(kol.Item1)) return;
            // Earlier rows are grouped by trimmed key, case-insensitive in the current culture, so
            // "A" with 100 and " a" with 50 become one entry of 150.
            var eski = k.Tablo.Rows.Cast<DataRow>().GroupBy(r => Convert.ToString(r[kol.Item1]).Trim(), StringComparer.CurrentCultureIgnoreCase).ToDictionary(g => g.Key, g => g.Sum(r => Ondalik(r[kol.Item2])), StringComparer.CurrentCultureIgnoreCase);
            int sira = sonuc.Tablo.Columns[kol.Item2].Ordinal;
            // Both new columns are placed directly after the value column.
            var eskiKol = KolonEkle(sonuc.Tablo, "Önceki " + kol.Item2, typeof(decimal), sira + 1, Bicim.Para, true);
            var degKol = KolonEkle(sonuc.Tablo, "Değişim", typeof(double), sira + 2, Bicim.Yuzde, false);
            foreach (DataRow r in sonuc.Tablo.Rows)
            {
                // Rows without a match in the earlier period keep both new cells empty.
                decimal onceki; if (!eski.TryGetValue(Convert.ToString(r[kol.Item1]).Trim(), out onceki)) continue;
                r[eskiKol] = onceki;
                // For a current value of 150 against 100, the change is 0.5. A zero previous value
                // leaves Değişim empty instead of dividing by zero.
                if (onceki != 0) r[degKol] = (double)((Ondalik(r[kol.Item2]) - onceki) / onceki);
            }
        }

        private async Task<RaporSonucu> FireRaporuAsync(SqlConnection conn, DateTime bas, DateTime son, string depo)
        {
            // The period and price settings are applied before any StokFiyati call below reads
            // prices.
            var hesap = await MaliyetHesabi.YukleAsync(conn);
            hesap.DonemAyarla(bas, son);
            FiyatAyarla(hesap);
            var ham = await OkuAsync(conn, FireSorgusu, Tarih("@bas", bas), Tarih("@son", son), Metin("@depo", depo));
            var t = new DataTable();
            t.Columns.Add("Kod", typeof(string));
            t.Columns.Add("Stok", typeof(string));
            t.Columns.Add("Birim", typeof(string));
            t.Columns.Add("Teorik Tüketim", typeof(double));
            t.Columns.Add("Fire / Zayi", typeof(double));
            t.Columns.Add("Sayım Farkı", typeof(double));
            t.Columns.Add("Fiili Tüketim", typeof(double));
            t.Columns.Add("Kayıp", typeof(double));
            t.Columns.Add("Kayıp Oranı", typeof(double));
            t.Columns.Add("Birim Fiyat", typeof(decimal));
            t.Columns.Add("Kayıp Tutarı", typeof(decimal));
            t.Columns.Add("Sayım", typeof(int));
            foreach (var c in new[] { "Teorik Tüketim", "Fire / Zayi", "Sayım Farkı", "Fiili Tüketim", "Kayıp" }) Bicimle(t, c, Bicim.Miktar, false);
            Bicimle(t, "Kayıp Oranı", Bicim.Yuzde, false);
            Bicimle(t, "Birim Fiyat", Bicim.Para, false);
            Bicimle(t, "Kayıp Tutarı", Bicim.Para, true);
            Bicimle(t, "Sayım", Bicim.Tamsayi, false);
            decimal fireTutar = 0, sayimTutar = 0;
            int fiyatsiz = 0, acilis = 0;
            var satirlar = new List<object[]>();
            foreach (DataRow s in ham.Rows)
            {
                // Opening-count rows are summed before the zero-movement filter, so they include
                // items that are skipped.
                acilis += Convert.ToInt32(s["Acilis"]);
                double teorik = Math.Round(Sayi(s["Teorik"]), 3), fire = Math.Round(Sayi(s["Fire"]), 3), sayim = Math.Round(Sayi(s["SayimFarki"]), 3);
                if (teorik == 0 && fire == 0 && sayim == 0) continue;
                var kod = Convert.ToString(s["Kod"]).Trim();
                MaliyetHesabi.Stok st; hesap.Stoklar.TryGetValue(kod, out st);
                // Count difference is counted minus system stock, so a shortage lowers it and
                // raises the loss. For example, fire 2 and count difference −3 give a loss of 5,
                // and with theoretical consumption 10 the actual consumption is 15.
                double kayip = Math.Round(fire - sayim, 3);
                var f = hesap.StokFiyati(kod, son);
                // A price is usable only when it has a source and is positive. It is taken at the
                // end date son, and fire and count amounts are totalled separately.
                bool fiyatVar = f.Kaynak != MaliyetHesabi.Kaynak.Yok && f.Deger > 0;
                if (!fiyatVar && kayip != 0) fiyatsiz++;
                if (fiyatVar) { fireTutar += (decimal)fire * f.Deger; sayimTutar += (decimal)sayim * f.Deger; }
                // Each array follows the column order of t. The loss ratio is set only when
                // theoretical consumption is positive and loss is nonzero, for example 5 / 10 =
                // 0.5.
                satirlar.Add(new object[] { kod, st?.Ad ?? "(stok kartı yok)", st?.Birim ?? "", teorik, fire, sayim, Math.Round(teorik + fire - sayim, 3), kayip, teorik > 0 && kayip != 0 ? (object)(kayip / teorik) : DBNull.Value, fiyatVar ? (object)Math.Round(f.Deger, 2) : DBNull.Value, fiyatVar && kayip != 0 ? (object)Math.Round((decimal)kayip * f.Deger, 2) : DBNull.Value, Convert.ToInt32(s["Sayim"]) });
            }
            // Rows are sorted by loss amount (index 10, with an empty amount counting as 0), then
            // by absolute loss, then by theoretical consumption.
            foreach (var r in satirlar.OrderByDescending(r => r[10] is decimal d2 ? d2 : 0m).ThenByDescending(r => Math.Abs((double)r[7])).ThenByDescending(r => (double)r[3])) t.Rows.Add(r);
            int sayimSayisi;
            // The query counts distinct slip number and warehouse pairs of count slips. DATEADD
            // makes the end day inclusive, and a null depo covers all warehouses.
            using (var cmd = new SqlCommand("SELECT COUNT(DISTINCT CAST(FIS_NO AS nvarchar(30)) + N'|' + ISNULL(AMBAR_KOD, '')) FROM STOKHAR WHERE DELETED IS NULL AND FIS_TURU LIKE N'%Sayım%' AND TARIH >= @bas AND TARIH < DATEADD(dd, 1, @son) AND (@depo IS NULL OR AMBAR_KOD = @depo)", conn))
            {
                cmd.Parameters.Add(Tarih("@bas", bas));
                cmd.Parameters.Add(Tarih("@son", son));
                cmd.Parameters.Add(Metin("@depo", depo));
                sayimSayisi = Convert.ToInt32(await cmd.ExecuteScalarAsync());
            }
            // Net follows the same sign rule as per-row loss: fire amount minus count-difference
            // amount.
            decimal net = fireTutar - sayimTutar;
            var sonuc = new RaporSonucu { Tablo = t, AltBaslik = (depo == null ? "Tüm depolar" : "Depo: " + depo) + " · " + FiyatAdi(hesap) };
            sonuc.Ozet.Add(new OzetKarti("NET KAYIP", Para(Math.Round(net, 2)), "Fire / zayi + sayım eksikleri − sayım fazlaları, " + FiyatAdi(hesap).ToLower(new CultureInfo("tr-TR")) + " fiyatıyla", net > 0 ? RenkKirmizi : (Color?)null));
            sonuc.Ozet.Add(new OzetKarti("FİRE / ZAYİ", Para(Math.Round(fireTutar, 2)), "Fire fişi ve zai fişiyle kayda geçen", fireTutar > 0 ? RenkTuruncu : (Color?)null));
            sonuc.Ozet.Add(new OzetKarti("SAYIM FARKI", Para(Math.Round(sayimTutar, 2)), "Sayılan − sistemdeki (eksi = eksik çıktı). Açılış sayımları sayılmadı" + (acilis > 0 ? " (" + acilis + " satır)." : "."), sayimTutar < 0 ? RenkKirmizi : (Color?)null));
            sonuc.Ozet.Add(new OzetKarti("SAYIM", sayimSayisi.ToString("N0"), sayimSayisi == 0 ? "Dönemde sayım yok: sayım farkı görünmez; düzenli sayım yapın." : "Dönemdeki sayım fişi sayısı (depo başına)"));
            // This card appears only when some item has a loss but no usable price.
            if (fiyatsiz > 0) sonuc.Ozet.Add(new OzetKarti("ALIŞI OLMAYAN", fiyatsiz + " kalem", "Kaybı olan ama alış fiyatı bulunmayan kalemler; tutara katılmadı", RenkKirmizi));
            return sonuc;
        }

        #region Masraf giderleri

        /// <summary>
        /// _masrafHam is set before MasrafGorunumu runs, and MasrafAdi later reads its cards.
        /// </summary>
        private async Task<RaporSonucu> MasrafRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            _masrafHam = await MasrafHamOkuAsync(conn, bas, son);
            return MasrafGorunumu();
        }

        private async Task<MasrafHam> MasrafHamOkuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            var h = new MasrafHam { Kartlar = new Dictionary<string, Tuple<string, string>>(StringComparer.OrdinalIgnoreCase) };
            // Without _masrafVar the card dictionary stays empty and invoice rows are skipped too.
            if (_masrafVar)
            {
                // Non-deleted cards are read first and the first occurrence of a code is kept, so
                // a live card wins over a deleted card with the same code. Empty codes are
                // ignored.
                using (var cmd = new SqlCommand("SELECT KOD, ADI, MASRAF_GRUBU FROM MASRAF WHERE KOD IS NOT NULL ORDER BY CASE WHEN DELETED IS NULL THEN 0 ELSE 1 END", conn))
                using (var dr = await cmd.ExecuteReaderAsync())
                    while (await dr.ReadAsync()) { var kod2 = dr.GetValue(0).ToString().Trim(); if (kod2.Length > 0 && !h.Kartlar.ContainsKey(kod2)) h.Kartlar[kod2] = Tuple.Create(dr.IsDBNull(1) ? "" : dr.GetValue(1).ToString().Trim(), dr.IsDBNull(2) ? "" : dr.GetValue(2).ToString().Trim()); }
            }
            // FTRHAR/FTRDET yoksa faturalar atlanır (bilinmeyen şema varsayılmaz).
            bool fatura; using (var cmd = new SqlCommand("SELECT CASE WHEN OBJECT_ID('dbo.FTRHAR') IS NOT NULL AND OBJECT_ID('dbo.FTRDET') IS NOT NULL THEN 1 ELSE 0 END", conn)) fatura = _masrafVar && Convert.ToInt32(await cmd.ExecuteScalarAsync()) == 1;
            // The {SUBE} placeholder becomes a branch filter only when _ftrharSubeVar is set;
            // otherwise it is removed.
            h.Kayitlar = fatura ? await OkuAsync(conn, MasrafFaturaSorgusu.Replace("{SUBE}", _ftrharSubeVar ? "AND  (@sube IS NULL OR h.SUBE_KODU = @sube)" : ""), Tarih("@bas", bas), Tarih("@son", son)) : null;
            if (_fnMasharVar)
            {
                try
                {
                    var odeme = await OkuAsync(conn, MasrafOdemeSorgusu, Tarih("@bas", bas), Tarih("@son", son));
                    // Payment rows are merged into the invoice table with ImportRow. A
                    // SqlException is kept in OdemeHatasi instead of failing the whole load.
                    if (h.Kayitlar == null) h.Kayitlar = odeme; else foreach (DataRow r in odeme.Rows) h.Kayitlar.ImportRow(r);
                }
                catch (SqlException ex) { h.OdemeHatasi = ex.Message; }
            }
            // When neither source produced a table, an empty one with the expected columns is
            // created so later code can rely on them.
            if (h.Kayitlar == null) { h.Kayitlar = new DataTable(); foreach (var k in new[] { "Kaynak", "Kod", "Aciklama", "Belge", "Cari" }) h.Kayitlar.Columns.Add(k, typeof(string)); h.Kayitlar.Columns.Add("Tarih", typeof(DateTime)); h.Kayitlar.Columns.Add("Tutar", typeof(decimal)); h.Kayitlar.Columns.Add("TutarKdvli", typeof(decimal)); }
            // When _fDurumVar is false, F_DURUM is replaced with a typed NULL. The cost calculator
            // is loaded only when there are sales and _receteVar is set; otherwise Hesap stays
            // unset.
            if (_satisVar) { h.Satislar = await OkuAsync(conn, MaliyetSatisSorgusuSablonu.Replace("{F_DURUM}", _fDurumVar ? "h.F_DURUM" : "CAST(NULL AS int)"), Tarih("@bas", bas), Tarih("@son", son)); if (h.Satislar.Rows.Count > 0 && _receteVar) { h.Hesap = await MaliyetHesabi.YukleAsync(conn); h.Hesap.DonemAyarla(bas, son); } }
            return h;
        }

        private string MasrafAdi(string kod, string aciklama)
        {
            Tuple<string, string> kart;
            // The name is chosen in order: card name, then description, then code, then a
            // placeholder. Both arguments must be non-null because their Length is read.
            return _masrafHam.Kartlar.TryGetValue(kod, out kart) && kart.Item1.Length > 0 ? kart.Item1 : aciklama.Length > 0 ? aciklama : kod.Length > 0 ? kod : "(masraf kodu yok)";
        }
        #endregion
    }
}
