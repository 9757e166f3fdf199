using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZenvaBex
{
    /// <summary>
    /// Merkezin sunduğu sürümü indirir, SHA-256 ile doğrular ve başlatır. İndirilen exe kurulu
    /// konumun dışından açıldığından KendiniKur onu kurulu kopyanın üzerine kurar.
    /// </summary>
    internal static class Guncelleyici
    {
        /// <summary>Sunulan sürüm çalışan sürümden yeniyse true.</summary>
        internal static bool YeniSurumMu(string surum)
        {
            return Version.TryParse(surum, out Version v) && v > Assembly.GetExecutingAssembly().GetName().Version;
        }

        /// <summary>İndirir, doğrular ve başlatır; true ⇒ bu süreç kurulum için kapanmalı.
        /// Özet tutmazsa dosya silinir ve hata fırlatılır.</summary>
        internal static async Task<bool> GuncelleAsync(string adres, string sha256, IWin32Window sahip)
        {
            Uri uri = new Uri(adres);
            string ad = Path.GetFileName(uri.LocalPath);
            if (!ad.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)) ad = "MinemexRaporlar.exe";
            string klasor = Path.Combine(Path.GetTempPath(), "MinemexGuncelleme");
            Directory.CreateDirectory(klasor);
            string dosya = Path.Combine(klasor, ad);

            if (sahip is Control c) c.Cursor = Cursors.WaitCursor;
            try
            {
                byte[] veri;
                using (var http = new HttpClient { Timeout = TimeSpan.FromMinutes(5) })
                    veri = await http.GetByteArrayAsync(uri);

                string ozet;
                using (var sha = SHA256.Create())
                    ozet = BitConverter.ToString(sha.ComputeHash(veri)).Replace("-", "");
                if (!string.Equals(ozet, (sha256 ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
                    throw new InvalidDataException("İndirilen dosya doğrulanamadı (SHA-256 tutmuyor).");

                File.WriteAllBytes(dosya, veri);
            }
            finally
            {
                if (sahip is Control d) d.Cursor = Cursors.Default;
            }

            Process.Start(new ProcessStartInfo(dosya) { WorkingDirectory = klasor, UseShellExecute = true });
            return true;
        }
    }
}
