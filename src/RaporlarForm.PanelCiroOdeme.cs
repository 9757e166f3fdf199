/*
 * Builds the results behind a reporting form: a one-day dashboard, a revenue report over a date
 * range, a payment-type report with a per-day pivot view, and the product query text. Each async
 * report runs its SQL through OkuAsync on the given connection, one query after another. It then
 * derives extra columns and totals, formats columns with Bicimle and returns a RaporSonucu holding
 * a table plus summary cards. State is shared through fields: the dashboard stores _panelVeri, and
 * the payment report stores _odemeHam and _odemeGunHam for OdemeGorunumu. OdemeGorunumu and
 * UrunGorunumu pick the raw or regrouped result from cmbGorunum.SelectedIndex, so the matching
 * report must run first for the alternate view to appear. The flags _fDurumVar, _urunKartiVar and
 * _kategoriVar decide which SQL fragments go into the query templates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        /// <summary>
        /// Picks the business day, fills an OzetPaneli.Veri that it stores in _panelVeri, and
        /// returns an export table plus six summary cards.
        /// </summary>
        private async Task<RaporSonucu> PanelRaporuAsync(SqlConnection conn, DateTime secilen)
        {
            // Bugün seçiliyse ve son kayıt son üç gün içindeki önceki bir güne aitse
            // gün sonu yapılmamış demektir: rapor o açık iş gününe alınır.
            var gun = secilen.Date;
            var acikGun = false;
            if (gun == DateTime.Today)
            {
                // Takes the BSR row with the highest ID, not the latest TARIH. Example: today is
                // the 10th and that row is dated the 8th, so the report moves to the 8th and is
                // marked open. If it is dated the 6th (four days back), or the value is not a
                // DateTime, the report stays on today.
                using (var cmd = new SqlCommand("SELECT TOP 1 TARIH FROM BSR ORDER BY ID DESC", conn))
                {
                    object r = await cmd.ExecuteScalarAsync();
                    if (r is DateTime dt && dt.Date < gun && dt.Date >= gun.AddDays(-3))
                    {
                        gun = dt.Date;
                        acikGun = true;
                    }
                }
            }
            var veri = new OzetPaneli.Veri { Gun = gun };

            // Son 8 iş günü.
            DataTable gunler = await OkuAsync(conn, CiroSorgusu, Tarih("@bas", gun.AddDays(-7)), Tarih("@son", gun));
            // Scans the rows one by one and returns the first row whose date matches, or null. A
            // day with no row then reads as zero everywhere below.
            DataRow px(DateTime d)
            {
                foreach (DataRow s in gunler.Rows)
                    if (Convert.ToDateTime(s["Tarih"]).Date == d) return s;
                return null;
            }
            // Counting i down from 7 lists the days oldest first and ends on gun, so Gunler always
            // gets exactly eight entries.
            for (var i = 7; i >= 0; i--)
            {
                var s = px(gun.AddDays(-i));
                veri.Gunler.Add(Tuple.Create(gun.AddDays(-i), s == null ? 0m : Ondalik(s["Ciro"]), s == null ? 0 : Convert.ToInt32(s["Adisyon"])));
            }

            var bugun = px(gun);
            var dun = px(gun.AddDays(-1));
            // Same weekday one week back, which is also the first of the eight days.
            var gecenHafta = px(gun.AddDays(-7));
            decimal ciro = bugun == null ? 0m : Ondalik(bugun["Ciro"]);
            int adisyon = bugun == null ? 0 : Convert.ToInt32(bugun["Adisyon"]);
            int iptal = bugun == null ? 0 : Convert.ToInt32(bugun["İptal"]);
            int ikram = bugun == null ? 0 : Convert.ToInt32(bugun["İkram"]);
            decimal iptalTutar = bugun == null ? 0m : Ondalik(bugun["İptal Tutarı"]);
            decimal dunCiro = dun == null ? 0m : Ondalik(dun["Ciro"]);
            decimal haftaCiro = gecenHafta == null ? 0m : Ondalik(gecenHafta["Ciro"]);

            // Açık adisyon.
            int acik = 0;
            decimal acikTutar = 0;
            using (var cmd = new SqlCommand(PanelAcikSorgusu, conn))
            {
                // Only the day itself and the branch parameter are passed here, with no end date.
                cmd.Parameters.Add(Tarih("@bas", gun));
                cmd.Parameters.Add(SubeParametresi());
                // Only the first result row is read; with no rows, both the count and the amount
                // stay 0.
                using (var dr = await cmd.ExecuteReaderAsync())
                    if (await dr.ReadAsync())
                    {
                        acik = dr.GetInt32(0);
                        acikTutar = dr.IsDBNull(1) ? 0m : Convert.ToDecimal(dr.GetValue(1));
                    }
            }

            // Saatlik dağılım, ürünler ve ödemeler sırayla okunur.
            foreach (DataRow s in (await OkuAsync(conn, SaatSorgusu, Tarih("@bas", gun), Tarih("@son", gun))).Rows)
            {
                int saat = Convert.ToInt32(s["Saat"]);
                // Hours outside 0–23 are dropped, and rows with the same hour add up in one slot.
                if (saat >= 0 && saat < 24)
                {
                    veri.SaatCiro[saat] += Ondalik(s["Ciro"]);
                    veri.SaatAdisyon[saat] += Convert.ToInt32(s["Adisyon"]);
                }
            }
            // Puts the real column into the template when _fDurumVar is set, otherwise a typed
            // NULL so the query still compiles.
            var urunler = await OkuAsync(conn, PanelUrunSorgusuSablonu.Replace("{F_DURUM}", _fDurumVar ? "h.F_DURUM" : "CAST(NULL AS int)"), Tarih("@bas", gun));
            foreach (DataRow s in urunler.Rows) veri.Urunler.Add(Tuple.Create(Convert.ToString(s["Ad"]).Trim(), Ondalik(s["Tutar"]), Sayi(s["Miktar"])));

            // Ödeme türü — beşten fazla tür varsa küçükler "Diğer"de toplanır.
            var odemeler = (await OkuAsync(conn, OdemeSorgusu, Tarih("@bas", gun), Tarih("@son", gun))).Rows.Cast<DataRow>()
                .Where(s => (string)s["Tür"] == "Adisyon")
                .GroupBy(s => Convert.ToString(s["Ödeme Türü"]).Trim())
                .Select(g => Tuple.Create(g.Key, g.Sum(s => Ondalik(s["Tutar"]))))
                .Where(o => o.Item2 != 0)
                .OrderByDescending(o => o.Item2).ToList();
            // Keeps only "Adisyon" rows, groups them by trimmed type, drops zero totals and sorts
            // largest first. Example: with seven types, the top four are kept and "Diğer (3 tür)"
            // sums the other three; with exactly five, all five are listed.
            veri.Odemeler.AddRange(odemeler.Take(odemeler.Count > 5 ? 4 : 5));
            if (odemeler.Count > 5) veri.Odemeler.Add(Tuple.Create("Diğer (" + (odemeler.Count - 4) + " tür)", odemeler.Skip(4).Sum(o => o.Item2)));
            // The dashboard data is published before the export table is built.
            _panelVeri = veri;

            // Dışa aktarma tablosu (özetin satır karşılıkları).
            var t = new DataTable();
            t.Columns.Add("Bölüm", typeof(string));
            t.Columns.Add("Kalem", typeof(string));
            t.Columns.Add("Tutar", typeof(decimal));
            // Adet is double so it can hold fractional product quantities; counts are cast to
            // double, and payment rows leave it as DBNull.
            t.Columns.Add("Adet", typeof(double));
            t.Rows.Add("Gün", "Ciro", ciro, (double)adisyon);
            t.Rows.Add("Gün", "Açık adisyon", acikTutar, (double)acik);
            t.Rows.Add("Gün", "İptal (silinen adisyon)", iptalTutar, (double)iptal);
            // "ddd" gives the day name in the current culture.
            foreach (var g in veri.Gunler) t.Rows.Add("Son 8 iş günü", g.Item1.ToString("dd.MM.yyyy ddd"), g.Item2, (double)g.Item3);
            // Hours with zero revenue are left out even if their receipt count is not zero.
            for (var s = 0; s < 24; s++)
                if (veri.SaatCiro[s] != 0) t.Rows.Add("Saatlik ciro", s.ToString("00") + ":00", veri.SaatCiro[s], (double)veri.SaatAdisyon[s]);
            foreach (var u in veri.Urunler) t.Rows.Add("En çok satan", u.Item1, u.Item2, u.Item3);
            foreach (var o in veri.Odemeler) t.Rows.Add("Ödeme türleri", o.Item1, o.Item2, DBNull.Value);
            Bicimle(t, "Tutar", Bicim.Para);
            Bicimle(t, "Adet", Bicim.Miktar);

            // Özet kartları (panelle aynı dil).
            var sonuc = new RaporSonucu { Tablo = t, AltBaslik = "İş günü " + gun.ToString("dd.MM.yyyy dddd") + (acikGun ? " (açık gün; gün sonu yapılmadı)" : "") };
            // A null difference means the earlier revenue was zero. The card then drops the title
            // suffix and uses no colour.
            string dunFark = Fark(ciro, dunCiro), haftaFark = Fark(ciro, haftaCiro);
            sonuc.Ozet.Add(new OzetKarti(
                "CİRO" + (dunFark == null ? "" : " · DÜN " + dunFark),
                Para(ciro),
                "Dün: " + Para(dunCiro) + (dunFark == null ? "" : " (" + dunFark + ")"),
                dunFark == null ? null : (Color?)(ciro >= dunCiro ? Color.FromArgb(25, 135, 84) : RenkKirmizi)));
            sonuc.Ozet.Add(new OzetKarti(
                "GEÇEN HAFTAYA",
                haftaFark ?? "-",
                gun.AddDays(-7).ToString("dd.MM.yyyy dddd") + " cirosu: " + Para(haftaCiro),
                haftaFark == null ? null : (Color?)(ciro >= haftaCiro ? Color.FromArgb(25, 135, 84) : RenkKirmizi)));
            sonuc.Ozet.Add(new OzetKarti("ADİSYON", adisyon.ToString("N0")));
            // Guards against division by zero on a day with no receipts.
            sonuc.Ozet.Add(new OzetKarti("ORTALAMA ADİSYON", Para(adisyon > 0 ? ciro / adisyon : 0)));
            sonuc.Ozet.Add(new OzetKarti("AÇIK ADİSYON", acik.ToString("N0") + " · " + Para(acikTutar), "Kapanmamış adisyonlar (ciroya dahil)", acik > 0 ? RenkTuruncu : (Color?)null));
            sonuc.Ozet.Add(new OzetKarti("İPTAL · İKRAM", iptal.ToString("N0") + " · " + ikram.ToString("N0"),
                "Silinen adisyon: " + iptal + " (" + Para(iptalTutar) + ", ciroya dahil değil)\nİkram adisyonu: " + ikram, iptal > 0 ? RenkKirmizi : (Color?)null));
            return sonuc;
        }

        /// <summary>
        /// Percentage change, formatted with an arrow. Example: 1200 vs 1000 gives 20, so "▲
        /// %20.0"; 800 vs 1000 gives -20, so "▼ %20.0". No change shows ▲, and a zero base returns
        /// null.
        /// </summary>
        private static string Fark(decimal simdi, decimal onceki)
        {
            if (onceki == 0) return null;
            var yuzde = (simdi - onceki) / onceki * 100;
            return (yuzde >= 0 ? "▲ %" : "▼ %") + Math.Abs(yuzde).ToString("0.0");
        }

        private async Task<RaporSonucu> CiroRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            var t = await OkuAsync(conn, CiroSorgusu, Tarih("@bas", bas), Tarih("@son", son));
            // Inserts the average column right after Ciro.
            var ort = KolonEkle(t, "Ort. Adisyon", typeof(decimal), t.Columns["Ciro"].Ordinal + 1, Bicim.Para, false);
            decimal ciro = 0, iptalTutar = 0; int adisyon = 0, iptal = 0, kisi = 0, ikram = 0;
            foreach (DataRow s in t.Rows)
            {
                int a = Convert.ToInt32(s["Adisyon"]);
                decimal c = Ondalik(s["Ciro"]);
                // Rounded to two places. Example: revenue 1000 over 3 receipts gives 333.33; a day
                // with 0 receipts gets 0.
                s[ort] = a > 0 ? Math.Round(c / a, 2) : 0m;
                ciro += c; adisyon += a; kisi += Convert.ToInt32(s["Kişi"]); ikram += Convert.ToInt32(s["İkram"]);
                iptal += Convert.ToInt32(s["İptal"]); iptalTutar += Ondalik(s["İptal Tutarı"]);
            }
            // Drops the Kişi and İkram columns when their whole-period total is zero.
            if (kisi == 0) t.Columns.Remove("Kişi");
            if (ikram == 0) t.Columns.Remove("İkram");
            Bicimle(t, "Tarih", Bicim.Tarih);
            Bicimle(t, "Gün No", Bicim.Tamsayi);
            Bicimle(t, "Adisyon", Bicim.Tamsayi, true); Bicimle(t, "Kişi", Bicim.Tamsayi, true); Bicimle(t, "Ciro", Bicim.Para, true);
            Bicimle(t, "İndirim", Bicim.Para, true); Bicimle(t, "İkram", Bicim.Tamsayi, true); Bicimle(t, "İptal", Bicim.Tamsayi, true); Bicimle(t, "İptal Tutarı", Bicim.Para, true);
            // Counts days that have a row, not calendar days, so days without business don't lower
            // the daily average.
            int gun = t.Rows.Count;
            var sonuc = new RaporSonucu { Tablo = t };
            sonuc.Ozet.Add(new OzetKarti("TOPLAM CİRO", Para(ciro), gun + " iş günü"));
            sonuc.Ozet.Add(new OzetKarti("ADİSYON", adisyon.ToString("N0")));
            sonuc.Ozet.Add(new OzetKarti("ORTALAMA ADİSYON", Para(adisyon > 0 ? ciro / adisyon : 0)));
            sonuc.Ozet.Add(new OzetKarti("GÜNLÜK ORTALAMA", Para(gun > 0 ? ciro / gun : 0)));
            sonuc.Ozet.Add(new OzetKarti("İPTAL", iptal.ToString("N0") + " · " + Para(iptalTutar), "Silinen adisyonlar (ciroya dahil değil)", iptal > 0 ? RenkKirmizi : (Color?)null));
            return sonuc;
        }

        private async Task<RaporSonucu> OdemeRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            var t = await OkuAsync(conn, OdemeSorgusu, Tarih("@bas", bas), Tarih("@son", son));
            // Appends the share column at the end of the table.
            var pay = KolonEkle(t, "Pay", typeof(double), t.Columns.Count, Bicim.Yuzde);
            // Both sums are taken while Tür still holds the raw "Adisyon" value. The loop below
            // rewrites Tür to "Satış"/"Tahsilat", and later lines filter on the new labels.
            decimal satis = t.Rows.Cast<DataRow>().Where(s => (string)s["Tür"] == "Adisyon").Sum(s => Ondalik(s["Tutar"]));
            decimal tahsilat = t.Rows.Cast<DataRow>().Where(s => (string)s["Tür"] != "Adisyon").Sum(s => Ondalik(s["Tutar"]));
            foreach (DataRow s in t.Rows)
            {
                bool satisMi = (string)s["Tür"] == "Adisyon";
                decimal payda = satisMi ? satis : tahsilat;
                // Each row's share is measured within its own group. Example: sales total 2000 and
                // a row of 500 give 0.25, shown as a percentage.
                s[pay] = payda != 0 ? (double)(Ondalik(s["Tutar"]) / payda) : 0.0;
                s["Tür"] = satisMi ? "Satış" : "Tahsilat";
            }
            Bicimle(t, "İşlem", Bicim.Tamsayi, true); Bicimle(t, "Tutar", Bicim.Para, true);
            // Uses the first "Satış" row in the order the query returned the rows.
            var enCok = t.Rows.Cast<DataRow>().FirstOrDefault(s => (string)s["Tür"] == "Satış");
            var sonuc = new RaporSonucu { Tablo = t };
            sonuc.Ozet.Add(new OzetKarti("SATIŞ ÖDEMELERİ", Para(satis)));
            sonuc.Ozet.Add(new OzetKarti("AÇIK HESAP TAHSİLATI", Para(tahsilat), "Önceki açık hesap borçlarının tahsilatı; ciroya dahil değil"));
            // The cast to double holds because the loop set Pay on every row.
            sonuc.Ozet.Add(new OzetKarti("EN ÇOK KULLANILAN", enCok == null ? "-" : enCok["Ödeme Türü"] + " · " + ((double)enCok["Pay"]).ToString("P1")));
            sonuc.Ozet.Add(new OzetKarti("ÖDEME TÜRÜ", t.Rows.Cast<DataRow>().Count(s => (string)s["Tür"] == "Satış").ToString()));
            // The raw result is kept so the view can be switched later without querying again.
            _odemeHam = sonuc;
            // Raw per-day rows are kept for the "Günlere göre" view.
            _odemeGunHam = await OkuAsync(conn, OdemeGunSorgusu, Tarih("@bas", bas), Tarih("@son", son)); // "Günlere göre" modu için
            return OdemeGorunumu();
        }

        /// <summary>
        /// Returns the raw result unless the second view is selected and per-day data has been
        /// loaded.
        /// </summary>
        private RaporSonucu OdemeGorunumu()
        {
            // "Günlere göre": her gün bir satır, sütunlar ödeme türü
            if (cmbGorunum.SelectedIndex != 1 || _odemeGunHam == null) return _odemeHam;
            var kayit = _odemeGunHam.Rows.Cast<DataRow>()
                .Select(s => new { Gun = Convert.ToDateTime(s["Gun"]).Date, Satis = Convert.ToString(s["Tur"]) == "Adisyon", Odeme = Convert.ToString(s["OdemeTuru"]), Tutar = Ondalik(s["Tutar"]) })
                .ToList();
            // Payment-type columns are ordered by their period sales total, largest first.
            var odemeTurleri = kayit.Where(s => s.Satis)
                .GroupBy(s => s.Odeme).OrderByDescending(g => g.Sum(s => s.Tutar)).Select(g => g.Key).ToList();
            bool tahsilatVar = kayit.Any(s => !s.Satis && s.Tutar != 0);
            var t = new DataTable();
            t.Columns.Add("Tarih", typeof(DateTime));
            Bicimle(t, "Tarih", Bicim.Tarih);
            foreach (string ad in odemeTurleri)
            {
                // On a name clash, such as a type called "Tarih", spaces are appended until the
                // name is unique. The true type name is kept in the "tur" property.
                string kolon = ad; while (t.Columns.Contains(kolon)) kolon += " ";
                // The "tur" property marks payment columns; the row loop uses it to tell them
                // apart from the others.
                t.Columns.Add(kolon, typeof(decimal)).ExtendedProperties["tur"] = ad;
                Bicimle(t, kolon, Bicim.Para, true);
            }
            t.Columns.Add("Toplam", typeof(decimal)); Bicimle(t, "Toplam", Bicim.Para, true);
            if (tahsilatVar) { t.Columns.Add("Tahsilat", typeof(decimal)); Bicimle(t, "Tahsilat", Bicim.Para, true); }

            // One row per day that has data, in ascending date order.
            foreach (var gun in kayit.GroupBy(s => s.Gun).OrderBy(g => g.Key))
            {
                DataRow r = t.NewRow();
                r["Tarih"] = gun.Key;
                decimal top = 0;
                foreach (DataColumn c in t.Columns)
                {
                    // Skips Tarih, Toplam and Tahsilat, which have no "tur" property.
                    if (!(c.ExtendedProperties["tur"] is string tur)) continue;
                    decimal tutar = gun.Where(s => s.Satis && s.Odeme == tur).Sum(s => s.Tutar);
                    r[c] = tutar; top += tutar;
                }
                r["Toplam"] = top;
                // Collections are listed separately and not added into Toplam.
                if (tahsilatVar) r["Tahsilat"] = gun.Where(s => !s.Satis).Sum(s => s.Tutar);
                t.Rows.Add(r);
            }
            // Reuses the summary cards of the raw result.
            return new RaporSonucu { Tablo = t, Ozet = _odemeHam.Ozet, AltBaslik = "Günlere göre" };
        }

        // Ürün sorgusu: şablondaki yer tutucular, ilgili tablo ve kolonların varlığına göre doldurulur.
        private string UrunSorgusu()
        {
            // When URUNKART exists, a group with no matching card row is labelled 'Platform
            // ürünü'. The card join is first reduced to one row per URUN_KOD, by GROUP BY or
            // DISTINCT, so it does not multiply sale rows. Without the card table, the join is
            // left out.
            return UrunSorgusuSablonu
                .Replace("{F_DURUM}", _fDurumVar ? "h.F_DURUM" : "CAST(NULL AS int)")
                .Replace("{GRUP}", _urunKartiVar
                    ? "CASE WHEN MAX(CASE WHEN k.URUN_KOD IS NULL THEN 0 ELSE 1 END) = 0 THEN N'Platform ürünü' ELSE MAX(s.F_GRUP) END"
                    : "MAX(s.F_GRUP)")
                .Replace("{KATEGORI}", _kategoriVar ? "MAX(k.CATEGORY)" : "CAST(NULL AS nvarchar(50))")
                .Replace("{KART}", !_urunKartiVar ? ""
                    : _kategoriVar ? "LEFT JOIN (SELECT URUN_KOD, MAX(CATEGORY) AS CATEGORY FROM URUNKART WHERE URUN_KOD IS NOT NULL GROUP BY URUN_KOD) k ON k.URUN_KOD = s.STOK_KOD"
                    : "LEFT JOIN (SELECT DISTINCT URUN_KOD FROM URUNKART WHERE URUN_KOD IS NOT NULL) k ON k.URUN_KOD = s.STOK_KOD");
        }

        /// <summary>
        /// The second view regroups _urunHam with _urunKarsi; otherwise the raw result is returned,
        /// which may be null.
        /// </summary>
        private RaporSonucu UrunGorunumu() => cmbGorunum.SelectedIndex == 1 && _urunHam != null ? KategoriSonucu(_urunHam, _urunKarsi) : _urunHam;

        /// <summary>
        /// Uses Kategori first, then Grup, then "(kategorisiz)"; DBNull values turn into an empty
        /// string and fall through to the next choice.
        /// </summary>
        private static string KategoriAnahtari(DataRow s)
        {
            var t = s.Table;
            string k = t.Columns.Contains("Kategori") ? Convert.ToString(s["Kategori"]).Trim() : "";
            if (k.Length == 0 && t.Columns.Contains("Grup")) k = Convert.ToString(s["Grup"]).Trim();
            return k.Length == 0 ? "(kategorisiz)" : k;
        }
    }
}
