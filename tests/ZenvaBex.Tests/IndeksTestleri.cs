/*
 * Tests that rerunning report index preparation on one year database finds the indexes already
 * built, and drops an older version of the same index root. Each run first removes the database
 * from a static ready set by reflection, so preparation really runs again.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace ZenvaBex.Tests
{
    /// <summary>Rapor index'leri; B02'nin yıl veritabanında (satış tabloları var, stok tabloları yok).</summary>
    public class IndeksTestleri
    {
        static string Baglanti => SqlBaglanti.BaglantiCumlesi(Arayuz.Profil(), Arayuz.SqlAdresi, 15, "MIKOM_RSP_B02_CAFE_2026");

        /// <summary>Programın yeniden açılması gibi: bu veritabanı "hazır" kümesinden çıkarılıp yeniden hazırlanır.</summary>
        static string YenidenHazirla()
        {
            // Tamam is private static state, so it is reached by reflection and locked while the
            // name is removed.
            var tamam = (HashSet<string>)typeof(RaporIndeksleri).GetField("Tamam", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (tamam) tamam.Remove("MIKOM_RSP_B02_CAFE_2026");
            // HazirlaAsync runs on the thread pool, and the call blocks until its report string is
            // ready.
            return Task.Run(() => RaporIndeksleri.HazirlaAsync(Baglanti)).GetAwaiter().GetResult();
        }

        static void Calistir(string sql)
        {
            using (var c = new SqlConnection(Baglanti))
            {
                c.Open();
                using (var k = new SqlCommand(sql, c)) k.ExecuteNonQuery();
            }
        }

        [Fact]
        public void Ikinci_acilista_kurulu_indexi_bulur_yeniden_kurmaz_eski_surumu_kaldirir()
        {
            string ilk = YenidenHazirla();
            Assert.DoesNotContain("kurulamadı", ilk);
            // The second run must report nothing, since every index from the first run is already
            // in place.
            Assert.Equal("", YenidenHazirla());

            // Aynı kökün eski sürümü (FATFIS_1) yeni sürüm kuruluyken kaldırılır.
            Calistir("CREATE NONCLUSTERED INDEX ZALNEZA_FATFIS_1 ON dbo.FATFIS (FIS_TURU)");
            Assert.Equal("ZALNEZA_FATFIS_1: eski sürüm kaldırıldı", YenidenHazirla());
        }
    }
}
