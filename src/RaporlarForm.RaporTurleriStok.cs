/*
 * Builds the stock report for a date range and an optional warehouse. It reads opening balance,
 * inflow and outflow per item, derives the remaining quantity and a status for each row, and then
 * values positive remainders with the cost model's unit price at the end date. Finally it
 * assembles summary cards from the counters gathered in both passes over the rows.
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
        /// <summary>
        /// Format tags handed to KolonEkle and Bicimle so each column is displayed as text,
        /// integer, money, quantity, percent or date.
        /// </summary>
        internal enum Bicim
        {
            Metin = 0,
            Tamsayi = 1,
            Para = 2,
            Miktar = 3,
            Yuzde = 4,
            Tarih = 5
        }

        private enum Rapor
        {
            Ciro = 0,
            Odeme = 1,
            Urun = 2,
            Stok = 3,
            Hareket = 4,
            Kanal = 5,
            Iptal = 6,
            Saat = 7,
            Musteri = 8,
            Ekstre = 9,
            Personel = 10,
            Maliyet = 11,
            Recete = 12,
            Kontrol = 13,
            Fire = 14,
            Masraf = 15,
            Panel = 16,
            KarZarar = 17
        }

        /// <summary>
        /// A null depo means every warehouse; it also switches the subtitle text to match.
        /// </summary>
        private async Task<RaporSonucu> StokRaporuAsync(SqlConnection conn, DateTime bas, DateTime son, string depo)
        {
            var tablo = await OkuAsync(conn, StokSorgusu,
                Tarih("@bas", bas), Tarih("@son", son), Metin("@depo", depo));

            // Kalan is placed right after Çıkış, so the columns read opening, in, out, remaining.
            KolonEkle(tablo, "Kalan", typeof(double), tablo.Columns["Çıkış"].Ordinal + 1, Bicim.Miktar);
            var durum = KolonEkle(tablo, "Durum", typeof(string), tablo.Columns.Count, Bicim.Metin);

            int eksi = 0, asgariAlti = 0, hareketli = 0; bool asgariVar = false;
            foreach (DataRow r in tablo.Rows)
            {
                // Each component is rounded to three decimals before the subtraction. For example,
                // opening 10, in 2.5 and out 13 give a remainder of -0.5.
                double devir = Math.Round(Sayi(r["Devir"]), 3), giris = Math.Round(Sayi(r["Giriş"]), 3),
                       cikis = Math.Round(Sayi(r["Çıkış"]), 3);
                double kalan = Math.Round(devir + giris - cikis, 3);
                double asgari = Sayi(r["Asgari"]);
                // A remainder that rounds to within half a thousandth of zero is forced to exactly
                // zero, so it is not reported as negative.
                if (Math.Abs(kalan) < 0.0005) kalan = 0; // kayan noktanın kalıntısı
                r["Devir"] = devir; r["Giriş"] = giris; r["Çıkış"] = cikis; r["Kalan"] = kalan;
                if (asgari > 0) asgariVar = true;
                if (Convert.ToInt32(r["HareketSayisi"]) > 0) hareketli++;
                // Status precedence is negative stock first, then below minimum (only when a
                // positive minimum is set), then no movement, otherwise blank.
                if (kalan < 0) { r["Durum"] = "Eksi stok"; eksi++; }
                else if (asgari > 0 && kalan < asgari) { r["Durum"] = "Asgari altında"; asgariAlti++; }
                else if (Convert.ToInt32(r["HareketSayisi"]) == 0) r["Durum"] = "Hareket yok";
                else r["Durum"] = "";
            }
            // HareketSayisi only feeds the counters and is dropped after them. Asgari is dropped
            // when no item has a positive minimum.
            tablo.Columns.Remove("HareketSayisi");
            if (!asgariVar) tablo.Columns.Remove("Asgari");

            // Stokun değeri: kalan miktar × seçili yöntemin bitiş tarihindeki birim fiyatı.
            var m = await MaliyetHesabi.YukleAsync(conn);
            // The period and the pricing method must both be set on the cost model before
            // StokFiyati is called.
            m.DonemAyarla(bas, son);
            FiyatAyarla(m);
            var birimFiyat = KolonEkle(tablo, "Birim Fiyat", typeof(decimal), tablo.Columns["Kalan"].Ordinal + 1, Bicim.Para);
            var deger = KolonEkle(tablo, "Değer", typeof(decimal), birimFiyat.Ordinal + 1, Bicim.Para, true);
            decimal stokDegeri = 0; int degerli = 0, fiyatsiz = 0;
            foreach (DataRow r in tablo.Rows)
            {
                // Zero or negative remainders get no price, so negative stock never lowers the
                // total value.
                if (!(r["Kalan"] is double kal) || kal <= 0) continue;
                var f = m.StokFiyati(Convert.ToString(r["Kod"]), son);
                // Items with no price source or a non-positive price stay blank and are counted as
                // unpriced.
                if (f.Kaynak == MaliyetHesabi.Kaynak.Yok || f.Deger <= 0) { fiyatsiz++; continue; }
                // For example, a remainder of 2.5 at a unit price of 12.40 gives a value of 31.00,
                // added to the total.
                decimal tutar = Math.Round((decimal)kal * f.Deger, 2);
                r[birimFiyat] = Math.Round(f.Deger, 2); r[deger] = tutar;
                stokDegeri += tutar; degerli++;
            }

            Bicimle(tablo, "Devir", Bicim.Miktar); Bicimle(tablo, "Giriş", Bicim.Miktar);
            Bicimle(tablo, "Çıkış", Bicim.Miktar); Bicimle(tablo, "Asgari", Bicim.Miktar);
            var rp = new RaporSonucu
            {
                Tablo = tablo,
                AltBaslik = (depo == null ? "Tüm depolar" : "Depo: " + depo) + " · " + FiyatAdi(m)
            };
            // The card text names the pricing method in Turkish-culture lowercase and reports how
            // many items were valued and how many were left out.
            rp.Ozet.Add(new OzetKarti("STOK DEĞERİ", Para(stokDegeri),
                "Kalan × " + FiyatAdi(m).ToLower(new CultureInfo("tr-TR")) + " fiyatı (bitiş tarihine kadar). "
                    + degerli + " kalem değerlendi"
                    + (fiyatsiz > 0 ? "; elinde olup alışı olmayan " + fiyatsiz + " kalem değere katılmadı." : ".")
                    + " Eksi kalan değere katılmaz."));
            rp.Ozet.Add(new OzetKarti("STOK KALEMİ", tablo.Rows.Count.ToString("N0")));
            rp.Ozet.Add(new OzetKarti("HAREKETLİ", hareketli.ToString("N0"), "Bitiş tarihine kadar en az bir hareketi olan"));
            // The card turns red only when at least one item went negative. The minimum card below
            // turns orange the same way.
            rp.Ozet.Add(new OzetKarti("EKSİYE DÜŞEN", eksi.ToString("N0"), "Kalanı sıfırın altında: eksik giriş ya da hatalı reçete",
                eksi > 0 ? (Color?)RenkKirmizi : null));
            if (asgariVar)
                rp.Ozet.Add(new OzetKarti("ASGARİ ALTINDA", asgariAlti.ToString("N0"), "Stok kartındaki asgari miktarın altında",
                    asgariAlti > 0 ? (Color?)RenkTuruncu : null));
            return rp;
        }
    }
}
