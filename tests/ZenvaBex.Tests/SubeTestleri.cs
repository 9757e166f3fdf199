/*
 * Drives the branch comparison window through its real controls and checks the figures it shows
 * for a fixed four-day range. Each test opens a form, fills the date pickers and presses fetch,
 * then reads the resulting table through reflection, using Arayuz helpers that pump the WinForms
 * message loop. The combo box index chooses the table: 0 is the branch summary, 1 is daily
 * turnover, 2 is products, 3 is payment types and 4 is sales channels. Every test closes its form
 * in finally because the next AcikForm call expects exactly one open comparison window.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenvaBex.Tests
{
    /// <summary>Şube karşılaştırması; örnek veride A01'in iki şubesi (Merkez, Sahil) ve tek şubeli B02.</summary>
    public class SubeTestleri
    {
        /// <summary>
        /// Both tests and helpers use this one range, so every expected amount below belongs to
        /// these four days.
        /// </summary>
        static readonly DateTime Bas = new DateTime(2026, 3, 1), Son = new DateTime(2026, 3, 4);

        /// <summary>
        /// Single throws when there is no comparison window or more than one, so a window left open
        /// by another test fails this lookup.
        /// </summary>
        static SubeRaporForm AcikForm() => Application.OpenForms.OfType<SubeRaporForm>().Single();

        /// <summary>İki şirketle açılmış, 01–04.03.2026'yı getirmiş form.</summary>
        static SubeRaporForm Getirilmis()
        {
            // Prepares the synchronization context before any form is created; otherwise awaited
            // continuations inside the form may never run on this thread.
            Arayuz.Hazirla();
            string sunucu = SqlBaglanti.BaglantiCumlesi(Arayuz.Profil(), Arayuz.SqlAdresi, 15);
            // Both sources use the same server connection and differ only in company code, so
            // names from two companies are prefixed, such as "A01 · Merkez", while B02 appears
            // bare.
            var form = new SubeRaporForm(new[]
            {
                new SubeRaporForm.Kaynak { Ad = "A01", SunucuBaglantisi = sunucu, SirketKodu = "A01" },
                new SubeRaporForm.Kaynak { Ad = "B02", SunucuBaglantisi = sunucu, SirketKodu = "B02" }
            });
            form.Show();
            Getir(form);
            return form;
        }

        /// <summary>
        /// Clicks fetch only after any running load has finished, then blocks, pumping messages,
        /// until the fetch clears _calisiyor, so callers read finished data.
        /// </summary>
        static void Getir(SubeRaporForm form)
        {
            Arayuz.Bekle(() => !Arayuz.Alan<bool>(form, "_calisiyor"));
            Arayuz.Alan<DateTimePicker>(form, "dtBaslangic").Value = Bas;
            Arayuz.Alan<DateTimePicker>(form, "dtBitis").Value = Son;
            Arayuz.Alan<Button>(form, "btnGetir").PerformClick();
            Arayuz.Bekle(() => !Arayuz.Alan<bool>(form, "_calisiyor"));
        }

        /// <summary>
        /// Changing the selected view rebuilds _tablo, so the table is read after the index is set
        /// and reflects that view only.
        /// </summary>
        static DataTable Gorunum(SubeRaporForm form, int sira)
        {
            Arayuz.Alan<ComboBox>(form, "cmbGorunum").SelectedIndex = sira;
            return Arayuz.Alan<DataTable>(form, "_tablo");
        }

        /// <summary>
        /// Single also checks uniqueness: a missing row or a duplicated key fails the test.
        /// Convert.ToString lets non-string cells be compared by text.
        /// </summary>
        static DataRow Satir(DataTable t, string kolon, string deger) => t.Rows.Cast<DataRow>().Single(r => Convert.ToString(r[kolon]) == deger);

        [Fact]
        public void Rapor_ekranindan_acilir_tek_sirketin_subeleri_karsilastirilir()
        {
            using (var e = new RaporEkrani())
            {
                // With only one company open, the branch names come without a company prefix:
                // "Merkez" and "Sahil".
                e.Alan<Button>("btnSubeler").PerformClick();
                SubeRaporForm form = AcikForm();
                try
                {
                    Getir(form);
                    DataTable t = Gorunum(form, 0);
                    Assert.Equal(new[] { "Merkez", "Sahil" }, t.Rows.Cast<DataRow>().Select(r => (string)r["Şube"]));
                    Assert.Equal(520m, Satir(t, "Şube", "Merkez")["Ciro"]);
                }
                finally { form.Close(); }
            }
        }

        [Fact]
        public void Baglanti_ekranindan_tum_profillerle_acilir_ulasilamayan_bildirilir()
        {
            Arayuz.Hazirla();
            // A fresh settings folder makes the connection store start empty, so it holds only the
            // two profiles added here.
            Arayuz.YeniKullaniciKlasoru();
            var depo = BaglantiDeposu.Yukle();
            depo.Profiller.Add(Arayuz.Profil());
            // This profile points at a port where the test expects no server, so it must be
            // reported and left out of the sources.
            depo.Profiller.Add(new BaglantiProfili { Ad = "Kapalı", YakinAdres = "127.0.0.1,1", Kullanici = "Minemex", Sifre = "x" });
            depo.Kaydet();
            using (var baglanti = new BaglantiForm())
            {
                baglanti.Show();
                Button subeler = Arayuz.Alan<Button>(baglanti, "btnSubeler");
                // The button becomes usable only after the window has finished its own startup
                // work, so clicking earlier could do nothing.
                Arayuz.Bekle(() => subeler.Enabled);
                string mesaj = null;
                // The closer is armed before the click because the notice is modal; its timer
                // fires inside the modal loop, records the text and closes it.
                Arayuz.IletiKutusunuKapat(m => mesaj = m);
                subeler.PerformClick();
                Arayuz.Bekle(() => Application.OpenForms.OfType<SubeRaporForm>().Any());
                SubeRaporForm form = AcikForm();
                try
                {
                    Assert.StartsWith("Bu bağlantılara ulaşılamadı, karşılaştırmada yoklar:\n\nKapalı: ", mesaj);
                    // Only the reachable profile's two companies are listed, named as profile name
                    // plus company code.
                    Assert.Equal(new[] { "Test · A01", "Test · B02" }, Arayuz.Alan<CheckedListBox>(form, "clbKaynak").Items.Cast<SubeRaporForm.Kaynak>().Select(k => k.Ad));
                }
                finally { form.Close(); baglanti.Close(); }
            }
        }

        [Fact]
        public void Sube_ozeti_adisyon_ciro_kisi_ikram_iptal()
        {
            SubeRaporForm form = Getirilmis();
            try
            {
                DataTable t = Gorunum(form, 0);
                DataRow merkez = Satir(t, "Şube", "A01 · Merkez");
                // Merkez has four bills, 520 turnover, six guests and 80 cancelled. The cancelled
                // amount is kept apart from turnover.
                Assert.Equal(4, merkez["Adisyon"]); Assert.Equal(520m, merkez["Ciro"]); Assert.Equal(6, merkez["Kişi"]); Assert.Equal(80m, merkez["İptal Tutarı"]);
                DataRow sahil = Satir(t, "Şube", "A01 · Sahil");
                Assert.Equal(300m, sahil["Ciro"]); Assert.Equal(1, sahil["İkram"]);
                Assert.Equal(120m, Satir(t, "Şube", "B02")["Ciro"]);
            }
            finally { form.Close(); }
        }

        [Fact]
        public void Gun_gun_ciro_subeler_kolonda()
        {
            SubeRaporForm form = Getirilmis();
            try
            {
                DataTable t = Gorunum(form, 1);
                // Picks the one row for the third day of the range; Single fails if the date is
                // missing or repeated.
                DataRow gun = t.Rows.Cast<DataRow>().Single(r => (DateTime)r["Tarih"] == new DateTime(2026, 3, 3));
                // The total is the sum across branch columns: 90 + 300 + 75 = 465.
                Assert.Equal(90m, gun["A01 · Merkez"]); Assert.Equal(300m, gun["A01 · Sahil"]); Assert.Equal(75m, gun["B02"]); Assert.Equal(465m, gun["Toplam"]);
            }
            finally { form.Close(); }

            // Aynı adlı iki şube: ikincisi numaralı kolona, kendi tutarıyla (ürünlerde de).
            SubeAciklamasi("02", "Merkez");
            // Declared outside the try so the finally block can close it if one was opened, and
            // restore the branch name even when an assertion fails.
            SubeRaporForm ayniAdli = null;
            try
            {
                ayniAdli = Getirilmis();
                DataRow gun = Gorunum(ayniAdli, 1).Rows.Cast<DataRow>().Single(r => (DateTime)r["Tarih"] == new DateTime(2026, 3, 3));
                // Once branch 02 is renamed to Merkez, it gets the column "A01 · Merkez (2)" and
                // keeps its own 300, so the two branches are not merged.
                Assert.Equal(90m, gun["A01 · Merkez"]); Assert.Equal(300m, gun["A01 · Merkez (2)"]);
                Assert.Equal(300m, Satir(Gorunum(ayniAdli, 2), "Ürün", "Pizza")["A01 · Merkez (2)"]);
            }
            finally { ayniAdli?.Close(); SubeAciklamasi("02", "Sahil"); }
        }

        static void SubeAciklamasi(string kod, string aciklama)
        {
            // Writes straight to the company database to rename a branch; callers must restore the
            // old description afterwards, because the other tests expect Merkez and Sahil.
            using (var conn = new SqlConnection(SqlBaglanti.BaglantiCumlesi(Arayuz.Profil(), Arayuz.SqlAdresi, 15, "MIKOM_RSP_A01")))
            using (var cmd = new SqlCommand("UPDATE AA_SUBELER SET ACIKLAMA = @aciklama WHERE KOD = @kod", conn))
            {
                cmd.Parameters.AddWithValue("@aciklama", aciklama);
                cmd.Parameters.AddWithValue("@kod", kod);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void Urunler_sube_sube()
        {
            SubeRaporForm form = Getirilmis();
            try
            {
                DataTable t = Gorunum(form, 2);
                Assert.Equal(300m, Satir(t, "Ürün", "Pizza")["A01 · Sahil"]);
                DataRow latte = Satir(t, "Ürün", "Latte");
                Assert.Equal(2d, latte["Miktar"]); Assert.Equal(90m, latte["B02"]);
            }
            finally { form.Close(); }
        }

        [Fact]
        public void Odeme_turleri_sube_sube()
        {
            SubeRaporForm form = Getirilmis();
            try
            {
                DataRow kart = Satir(Gorunum(form, 3), "Ödeme Türü", "Kredi Kartı");
                // A01 · Merkez's card share follows from the rest: 465 − 290 − 75 = 100.
                Assert.Equal(465m, kart["Toplam"]); Assert.Equal(290m, kart["A01 · Sahil"]); Assert.Equal(75m, kart["B02"]);
            }
            finally { form.Close(); }
        }

        [Fact]
        public void Satis_kanallari_sirket_kodu_salon_sayilir()
        {
            SubeRaporForm form = Getirilmis();
            try
            {
                DataRow salon = Satir(Gorunum(form, 4), "Kanal", "Salon");
                // The test expects B02's whole 120 turnover under Salon. The other branches supply
                // 730 − 120 = 610 of the total.
                Assert.Equal(730m, salon["Toplam"]); Assert.Equal(120m, salon["B02"]);
            }
            finally { form.Close(); }
        }

        [Fact]
        public void Excel_ve_yazdir_karsilastirma_tablosunu_verir()
        {
            // A fresh settings folder keeps stored preferences from other tests out of this
            // export.
            Arayuz.YeniKullaniciKlasoru();
            SubeRaporForm form = Getirilmis();
            try
            {
                // Selects the summary view so that the printout and the export both carry its
                // title and figures.
                Gorunum(form, 0);
                string baslik = null;
                // The print preview opens modally, so the action that reads its subtitle label and
                // closes it is armed before the click.
                Arayuz.AcilincaYap(f => f is BaskiOnizlemeForm, f =>
                {
                    baslik = Arayuz.Alan<Label>(f, "lblAlt").Text;
                    f.Close();
                });
                Arayuz.Alan<Button>(form, "btnYazdir").PerformClick();
                Assert.StartsWith("Şube Karşılaştırma · Şube özeti", baslik);

                // The expected path is built from the form's own DosyaAdi method and the personal
                // folder; any old file is deleted so what is read later comes from this click.
                string dosya = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), (string)Arayuz.Cagir(form, "DosyaAdi") + ".xlsx");
                if (File.Exists(dosya)) File.Delete(dosya);
                // Finds the save dialog by its internal type name and presses Save. A message box
                // that may follow is answered No.
                Arayuz.AcilincaYap(f => f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm", f =>
                {
                    Arayuz.IletiKutusunuKapat(_ => { }, DialogResult.No);
                    Arayuz.Dugme(f, "Save").PerformClick();
                });
                Arayuz.Alan<Button>(form, "btnExcel").PerformClick();
                // An .xlsx file is a zip package, so the first worksheet's XML is read directly
                // and searched for the title, the branch name and the numeric cell 520.
                using (var zip = ZipFile.OpenRead(dosya))
                using (var okuyucu = new StreamReader(zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
                {
                    string sayfa = okuyucu.ReadToEnd();
                    Assert.Contains("Şube Karşılaştırma · Şube özeti", sayfa);
                    Assert.Contains("A01 · Merkez", sayfa);
                    Assert.Contains("<v>520</v>", sayfa);
                }
            }
            finally { form.Close(); }
        }
    }
}
