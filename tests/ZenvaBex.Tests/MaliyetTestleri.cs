/*
 * Loads cost data once through a database connection, then checks the stock price of the in-memory
 * calculator under each pricing method, with tax included or excluded, and within a set period. It
 * also checks the product cost when one ingredient has no price. Settings changed on one
 * MaliyetHesabi carry over between assertions, so the order of the steps inside each test matters.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Xunit;

namespace ZenvaBex.Tests
{
    /// <summary>
    /// MaliyetHesabi'nin fiyat yöntemleri, örnek veride köftenin (H01) alışlarıyla:
    /// 20.02 10 kg × 200 (KDV dahil 220), 03.03 5 kg × 220 (KDV dahil 242).
    /// </summary>
    public class MaliyetTestleri
    {
        /// <summary>
        /// Task.Run keeps the async load off the caller's synchronization context, so blocking on
        /// GetResult cannot deadlock. The connection is closed on return, so every later price call
        /// works only from data loaded here.
        /// </summary>
        static MaliyetHesabi Yukle()
        {
            using (var c = new SqlConnection(SqlBaglanti.BaglantiCumlesi(Arayuz.Profil(), Arayuz.SqlAdresi, 15, "MIKOM_RSP_A01_RESTORAN_2026")))
            {
                c.Open();
                return Task.Run(() => MaliyetHesabi.YukleAsync(c)).GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void Ortalama_son_ve_donem_fiyatlari_kdv_dahil_ve_haric()
        {
            MaliyetHesabi h = Yukle();
            DateTime gun = new DateTime(2026, 3, 4);

            h.FiyatYontemi = MaliyetHesabi.Yontem.Ortalama;
            // (2000 + 1100) / 15 kg.
            Assert.Equal(206.6667m, Math.Round(h.StokFiyati("H01", gun).Deger, 4));
            // Before the second purchase only the one at 200 exists, so the average is simply 200.
            Assert.Equal(200m, h.StokFiyati("H01", new DateTime(2026, 3, 2)).Deger);

            h.FiyatYontemi = MaliyetHesabi.Yontem.Son;
            Assert.Equal(220m, h.StokFiyati("H01", gun).Deger);
            h.KdvDahil = true;
            // KdvDahil stays true for the rest of this test, which is why the period price and the
            // bread price below are tax-inclusive.
            Assert.Equal(242m, h.StokFiyati("H01", gun).Deger);

            h.FiyatYontemi = MaliyetHesabi.Yontem.Donem;
            h.DonemAyarla(new DateTime(2026, 3, 1), gun);
            // The period price comes only from purchases inside the set period, here the single
            // one at 242. That holds even for a day before that purchase, so the query day does
            // not narrow the period.
            Assert.Equal(242m, h.StokFiyati("H01", new DateTime(2026, 3, 2)).Deger);
            // Dönemde alışı olmayan ekmekte dönem sonuna kadarki ortalama, işaretiyle.
            MaliyetHesabi.Fiyat ekmek = h.StokFiyati("H02", gun);
            Assert.Equal(5.5m, ekmek.Deger);
            Assert.True(ekmek.DonemdeYok);

            // Yarı mamul reçeteden: 0,25 kg un × 16,50.
            Assert.Equal(MaliyetHesabi.Kaynak.Recete, h.StokFiyati("Y01", gun).Kaynak);
            Assert.Equal(4.125m, h.StokFiyati("Y01", gun).Deger);
        }

        [Fact]
        public void Alisi_olmayan_kalem_fiyatsiz_sayilir_ve_urun_maliyetinde_eksik_gorunur()
        {
            MaliyetHesabi h = Yukle();
            h.FiyatYontemi = MaliyetHesabi.Yontem.Son;
            MaliyetHesabi.Fiyat peynir = h.StokFiyati("H05", new DateTime(2026, 3, 3));
            Assert.Equal(MaliyetHesabi.Kaynak.Yok, peynir.Kaynak);
            Assert.Equal(0m, peynir.Deger);
            // A missing price reads as zero, so the pizza cost of 3.75 sums only the priced items
            // and H05 is reported in Eksik.
            MaliyetHesabi.Sonuc pizza = h.UrunMaliyeti("U03", new DateTime(2026, 3, 3));
            Assert.Equal(new[] { "H05" }, pizza.Eksik);
            Assert.Equal(3.75m, pizza.Maliyet);
            // Sayımdan fiyat: çayın alışı yok, sayım fişi var.
            Assert.Equal(MaliyetHesabi.Kaynak.Sayim, h.StokFiyati("H06", new DateTime(2026, 3, 3)).Kaynak);
        }
    }
}
