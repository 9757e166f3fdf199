/*
 * Checks how the app reacts to the central permission service and how it applies updates. One test
 * starts a local server process on port 5080 and expects the connection form to show the refusal
 * text and dispose itself. Another expects a plain connection error, not the permission-denied
 * type, when no server can be reached. A third serves a real executable from a loopback HTTP
 * listener and checks that a mismatched SHA-256 digest is rejected while a matching one is saved.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace ZenvaBex.Tests
{
    /// <summary>Merkez denetimi (RaporMerkezi) ve güncelleme (Guncelleyici).</summary>
    public class MerkezTestleri
    {
        /// <summary>
        /// Climbs five directories from the test assembly's folder to reach the repository root,
        /// which holds the server's build output.
        /// </summary>
        static string DepoKoku => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(MerkezTestleri).Assembly.Location), "..", "..", "..", "..", ".."));

        [Fact]
        public void Merkez_reddedince_mesaj_Erisim_Engellendi_ile_gosterilir_ve_program_kapanir()
        {
            Arayuz.Hazirla();
            Arayuz.YeniKullaniciKlasoru();
            var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(DepoKoku, "stubs", "MerkezSunucu", "bin", "Debug", "net10.0", "MerkezSunucu.dll") + "\" --port 5080")
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process merkez = Process.Start(psi))
            {
                try
                {
                    // Reading the first output line blocks until the server reports that it is
                    // listening, so the form does not try to connect before the port is open.
                    Assert.Contains("üzerinde", merkez.StandardOutput.ReadLine());
                    string mesaj = null;
                    Arayuz.IletiKutusunuKapat(m => mesaj = m);
                    var form = new BaglantiForm();
                    form.Show();
                    // The refusal is expected to dispose the form, and the captured message text
                    // is checked only after that happens.
                    Arayuz.Bekle(() => form.IsDisposed);
                    Assert.Equal("Bu bilgisayarın raporlara erişim izni yok. Yetkili satıcınızla görüşün.", mesaj);
                }
                finally { merkez.Kill(); }
            }
        }

        [Fact]
        public void Merkeze_ulasilamazsa_izin_hatasi_degil_baglanti_hatasi_doner()
        {
            // A null address cannot reach any server, so some exception must come out, and it must
            // not be the permission-denied type.
            var hata = Assert.ThrowsAny<Exception>(() => RaporMerkezi.KontrolAsync(null, 10).GetAwaiter().GetResult());
            Assert.IsNotType<RaporMerkezi.IzinYokHatasi>(hata);
        }

        /// <summary>127.0.0.1'de tek bir dosyayı sunan dinleyici.</summary>
        static string DosyaSun(byte[] icerik, out HttpListener dinleyici)
        {
            // Binding to port 0 lets the system pick a free port. The TCP listener is stopped
            // right away so that HttpListener can take the same port.
            var bos = new TcpListener(IPAddress.Loopback, 0);
            bos.Start();
            int port = ((IPEndPoint)bos.LocalEndpoint).Port;
            bos.Stop();
            string adres = "http://127.0.0.1:" + port + "/";
            var d = new HttpListener();
            d.Prefixes.Add(adres);
            d.Start();
            dinleyici = d;
            Task.Run(() =>
            {
                while (d.IsListening)
                {
                    HttpListenerContext c;
                    // GetContext throws once Stop is called, and that ends the serving task.
                    try { c = d.GetContext(); } catch { return; }
                    c.Response.OutputStream.Write(icerik, 0, icerik.Length);
                    c.Response.Close();
                }
            });
            // The listener answers every path under its prefix with the same bytes, so the file
            // name only shapes the URL.
            return adres + "MinemexRaporlar.exe";
        }

        [Fact]
        public void Guncelleme_indirilir_ozeti_tutmayan_reddedilir_tutan_kurulum_icin_baslatilir()
        {
            Assert.True(Guncelleyici.YeniSurumMu("99.0.0"));
            Assert.False(Guncelleyici.YeniSurumMu("1.0.0"));

            // Hemen kapanan gerçek bir .NET programı (mono'nun al.exe'si) yeni sürüm yerine sunulur.
            byte[] exe = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "al.exe"));
            string ozet;
            // Produces lowercase hex SHA-256 with the dashes that BitConverter inserts removed,
            // giving 64 characters.
            using (var sha = SHA256.Create()) ozet = BitConverter.ToString(sha.ComputeHash(exe)).Replace("-", "").ToLowerInvariant();
            string indirilen = Path.Combine(Path.GetTempPath(), "MinemexGuncelleme", "MinemexRaporlar.exe");
            // Deleting any leftover download lets the check after the rejected attempt prove that
            // a mismatched digest leaves no file behind.
            if (File.Exists(indirilen)) File.Delete(indirilen);

            string adres = DosyaSun(exe, out HttpListener dinleyici);
            try
            {
                Assert.Throws<InvalidDataException>(() => Guncelleyici.GuncelleAsync(adres, new string('0', 64), null).GetAwaiter().GetResult());
                Assert.False(File.Exists(indirilen));
                Assert.True(Guncelleyici.GuncelleAsync(adres, ozet, null).GetAwaiter().GetResult());
                Assert.Equal(exe, File.ReadAllBytes(indirilen));
            }
            finally { dinleyici.Stop(); }
        }
    }
}
