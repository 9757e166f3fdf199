/*
 * Drives the connection and profile forms the way a user would and checks what they show and what
 * ends up in the profile store. SqlBaglanti is also checked against the running test server. Each
 * UI test first calls Arayuz.Hazirla and, where profiles matter, YeniKullaniciKlasoru, so it
 * starts from an empty store. Handlers for dialogs are registered before the action that opens
 * them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZenvaBex.Tests
{
    /// <summary>Bağlantı ekranı ve profiller; SQL Server yerine geçen sunucu (stubs/SqlSunucu) çalışır durumda.</summary>
    public class BaglantiTestleri
    {
        /// <summary>
        /// Short form of Arayuz.Alan: fetches a member of the given object by name, so the tests
        /// can reach controls the forms don't expose.
        /// </summary>
        static T A<T>(object o, string ad) => Arayuz.Alan<T>(o, ad);

        /// <summary>
        /// Sets only the name, near address and password boxes; the other fields keep what the form
        /// put in them.
        /// </summary>
        static void ProfilDoldur(Form f, string ad, string yakin, string sifre)
        {
            A<TextBox>(f, "txtAd").Text = ad;
            A<TextBox>(f, "txtYakin").Text = yakin;
            A<TextBox>(f, "txtSifre").Text = sifre;
        }

        [Fact]
        public void Ilk_calistirmada_sihirbaz_acilir_kaydedilen_profil_listede_ve_baglanir()
        {
            Arayuz.Hazirla();
            Arayuz.YeniKullaniciKlasoru();
            // Must be registered before the form is shown, because with an empty store the profile
            // wizard opens as soon as BaglantiForm appears, and this handler fills and saves it.
            Arayuz.AcilincaYap(f => f is ProfilForm, f =>
            {
                ProfilDoldur(f, "Yerel", Arayuz.SqlAdresi, "Minemex123");
                A<Button>(f, "btnKaydet").PerformClick();
            });
            using (var form = new BaglantiForm())
            {
                form.Show();
                ListBox sirketler = A<ListBox>(form, "lstSirket");
                // The company list fills only after connecting finishes, so the test polls instead
                // of reading it right after Show.
                Arayuz.Bekle(() => sirketler.Items.Count > 0);
                Assert.Equal(new[] { "Yerel" }, A<ListBox>(form, "lstProfil").Items.Cast<BaglantiProfili>().Select(p => p.Ad));
                Assert.Equal(new[] { "A01", "B02" }, sirketler.Items.Cast<SqlBaglanti.Sirket>().Select(s => s.Kod));
                Assert.Equal("Yerel", BaglantiDeposu.Yukle().Profiller.Single().Ad);
                Assert.Equal("●  Çevrimdışı", A<Label>(form, "lblRozet").Text);
                form.Close();
            }
        }

        [Fact]
        public void Ayni_ad_ve_bos_alan_reddedilir_duzenlemede_bos_sifre_kayitliyi_korur()
        {
            Arayuz.Hazirla();
            Arayuz.YeniKullaniciKlasoru();
            // The second argument holds the names already in use. "merkez" clashing with "Merkez"
            // shows that the duplicate check ignores case.
            using (var yeni = new ProfilForm(null, new[] { "Merkez" }))
            {
                yeni.Show();
                ProfilDoldur(yeni, "merkez", "10.0.0.1", "x");
                A<Button>(yeni, "btnKaydet").PerformClick();
                Assert.Equal("Bu adla başka bir bağlantı var.", A<Label>(yeni, "lblSonuc").Text);
                // With no near and no far address the save is refused and Profil stays null, so
                // nothing is returned to the caller.
                ProfilDoldur(yeni, "Şube", "", "x");
                A<Button>(yeni, "btnKaydet").PerformClick();
                Assert.Equal("En az bir adres girin (yakın ya da uzak).", A<Label>(yeni, "lblSonuc").Text);
                Assert.Null(yeni.Profil);
            }

            var mevcut = new BaglantiProfili { Ad = "Merkez", YakinAdres = "10.0.0.1", UzakAdres = "", Kullanici = "sa", Sifre = "gizli", SonAdresTuru = "Uzak" };
            // When an existing profile is edited, the password box starts empty. Saving with it
            // still empty keeps the stored password, and the same object comes back, changed in
            // place.
            using (var duzenle = new ProfilForm(mevcut, new string[0]))
            {
                duzenle.Show();
                Assert.Equal("", A<TextBox>(duzenle, "txtSifre").Text);
                ProfilDoldur(duzenle, "Merkez 2", "10.0.0.2", "");
                A<Button>(duzenle, "btnKaydet").PerformClick();
                Assert.Same(mevcut, duzenle.Profil);
            }
            Assert.Equal("Merkez 2", mevcut.Ad);
            Assert.Equal("gizli", mevcut.Sifre);
            // The last address type is cleared by the edit, so the next connection doesn't reuse
            // it.
            Assert.Equal("", mevcut.SonAdresTuru);
        }

        [Fact]
        public void Yeniden_acilista_profiller_son_profil_ve_son_sirket_gelir_ve_kendiliginden_baglanir()
        {
            Arayuz.Hazirla();
            Arayuz.YeniKullaniciKlasoru();
            var depo = BaglantiDeposu.Yukle();
            // "Ana" points at port 1 and sits first in the list, so auto-connect succeeding shows
            // the saved last profile was chosen, not the first one.
            var uzak = Arayuz.Profil(); uzak.Ad = "Şube"; uzak.SonSirket = "B02";
            depo.Profiller.Add(new BaglantiProfili { Ad = "Ana", YakinAdres = "127.0.0.1,1", Kullanici = "x", Sifre = "y" });
            depo.Profiller.Add(uzak);
            // Lowercase on purpose: the saved last-profile name is matched against "Şube" without
            // case.
            depo.SonProfil = "şube";
            depo.Kaydet();

            using (var form = new BaglantiForm())
            {
                form.Show();
                ListBox sirketler = A<ListBox>(form, "lstSirket");
                Arayuz.Bekle(() => sirketler.SelectedItem != null);
                Assert.Equal("Şube", ((BaglantiProfili)A<ListBox>(form, "lstProfil").SelectedItem).Ad);
                Assert.Equal("B02", ((SqlBaglanti.Sirket)sirketler.SelectedItem).Kod);
                // Raporları Aç seçili şirketin en yeni yıl veritabanını açar.
                sirketler.SelectedIndex = 0;
                A<Button>(form, "btnAc").PerformClick();
                // Opening the reports hides the connection form, and closing them brings it back,
                // as the Visible checks below show.
                RaporlarForm raporlar = Application.OpenForms.OfType<RaporlarForm>().Single();
                Arayuz.Bekle(() => A<string>(raporlar, "_dbAdi") != null);
                Assert.Equal("MIKOM_RSP_A01_RESTORAN_2026", A<string>(raporlar, "_dbAdi"));
                Assert.False(form.Visible);
                raporlar.Close();
                Assert.True(form.Visible);
                form.Close();
            }
            // Bağlanılan adres türü profile yazılır.
            Assert.Equal("Yakın", BaglantiDeposu.Yukle().Profiller.Single(p => p.Ad == "Şube").SonAdresTuru);
        }

        [Fact]
        public void Sil_profili_depodan_kaldirir()
        {
            Arayuz.Hazirla();
            Arayuz.YeniKullaniciKlasoru();
            var depo = BaglantiDeposu.Yukle();
            depo.Profiller.Add(new BaglantiProfili { Ad = "Eski", YakinAdres = "127.0.0.1,1", Kullanici = "x" });
            depo.Kaydet();
            using (var form = new BaglantiForm())
            {
                form.Show();
                Arayuz.Bekle(() => A<Button>(form, "btnSil").Enabled);
                // The confirmation handler is set up before the click, and its Yes answer lets the
                // delete go ahead.
                Arayuz.IletiKutusunuKapat(m => Assert.Contains("yalnızca bu bilgisayardaki kayıt silinir", m), DialogResult.Yes);
                A<Button>(form, "btnSil").PerformClick();
                Assert.Empty(A<ListBox>(form, "lstProfil").Items);
                form.Close();
            }
            Assert.Empty(BaglantiDeposu.Yukle().Profiller);
        }

        [Fact]
        public void Sifre_yalniz_bu_kullanicida_cozulur_baska_yerden_gelen_kayit_bos_sifreyle_yuklenir()
        {
            var p = new BaglantiProfili { Sifre = "Gizli1" };
            Assert.NotEqual("Gizli1", p.SifreKorumali);
            Assert.Equal("Gizli1", p.Sifre);
            // Twenty bytes that were never protected for this user stand for a record copied from
            // another machine. Reading Sifre gives an empty string instead of throwing.
            var tasinan = new BaglantiProfili { SifreKorumali = Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20 }) };
            Assert.Equal("", tasinan.Sifre);
        }

        [Fact]
        public void Dene_dugmesi_baglantiyi_dener_ve_sonucu_yazar()
        {
            Arayuz.Hazirla();
            using (var f = new ProfilForm(null, new string[0]))
            {
                f.Show();
                ProfilDoldur(f, "Deneme", Arayuz.SqlAdresi, "Minemex123");
                // Port 1 on loopback is expected to refuse, so one Dene press must report both a
                // success for the near address and a failure for the far one.
                A<TextBox>(f, "txtUzak").Text = "127.0.0.1,1";
                Button dene = A<Button>(f, "btnDene");
                dene.PerformClick();
                Arayuz.Bekle(() => dene.Enabled);
                string sonuc = A<Label>(f, "lblSonuc").Text;
                Assert.StartsWith("✓ Yakın: bağlandı", sonuc);
                Assert.Contains("✕ Uzak: sunucuya ulaşılamadı", sonuc);
                f.Close();
            }
        }
    }

    /// <summary>SqlBaglanti, çalışan SQL Server yerine geçen sunucuya karşı.</summary>
    public class SqlBaglantiTestleri
    {
        [Fact]
        public void Dogru_sifreyle_baglanir_sirketler_yila_gore_gruplanir()
        {
            // Arayuz.Profil points at the test server, and Tur "Yakın" shows the near address was
            // the one used.
            SqlBaglanti.Sonuc s = SqlBaglanti.BaglanAsync(Arayuz.Profil()).GetAwaiter().GetResult();
            Assert.Equal("Yakın", s.Tur);
            var sirketler = SqlBaglanti.SirketleriBulAsync(s.SunucuBaglantisi).GetAwaiter().GetResult();
            Assert.Equal(new[] { "A01", "B02" }, sirketler.Select(x => x.Kod));
            Assert.Equal("MIKOM_RSP_A01_RESTORAN_2026", sirketler[0].EnYeni);
            // EnYeni is the newest year's database, and Yillar lists the years newest first,
            // joined by ", ".
            Assert.Equal("2026, 2025", sirketler[0].Yillar);
        }

        [Fact]
        public void Yanlis_sifre_kimlik_hatasi_verir_ve_diger_adreste_denenmez()
        {
            var p = Arayuz.Profil("yanlis");
            p.UzakAdres = "127.0.0.1,1";
            var hata = Assert.Throws<InvalidOperationException>(() => SqlBaglanti.BaglanAsync(p).GetAwaiter().GetResult());
            // The message names only the near address: a rejected login ends the attempt, so the
            // unreachable far address is never tried.
            Assert.Equal("Yakın (" + Arayuz.SqlAdresi + "): kullanıcı adı ya da şifre hatalı", hata.Message);
        }
    }
}
