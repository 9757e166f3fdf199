using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenvaBex.Tests
{
    public class BaslangicTestleri
    {
        /// <summary>Programı mono ile ayrı süreçte, geçici bir ev klasörüyle başlatır.</summary>
        internal static Process ProgramiBaslat(string ev, params string[] argumanlar)
        {
            string exe = typeof(BaglantiForm).Assembly.Location;
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", Array.ConvertAll(argumanlar, a => "\"" + a + "\"")))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.EnvironmentVariables["HOME"] = ev;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(ev, ".config");
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(ev, ".local", "share");
            return Process.Start(psi);
        }

        [Fact]
        public void KaynagiSil_kurulu_dosyayla_ayni_olmayan_exeye_dokunmaz()
        {
            string ev = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zb-" + Guid.NewGuid().ToString("N"))).FullName;
            string baska = Path.Combine(ev, "baska.exe");
            File.WriteAllText(baska, "baska bir program");
            string kayit = Path.Combine(Path.GetDirectoryName(typeof(BaglantiForm).Assembly.Location), "kurulum_kaydi.txt");
            if (File.Exists(kayit)) File.Delete(kayit);

            using (Process p = ProgramiBaslat(ev, "--kaynagi-sil", baska, "999999"))
            {
                try
                {
                    for (int i = 0; i < 100 && !File.Exists(kayit); i++) Thread.Sleep(200);
                    Assert.True(File.Exists(kayit), "kurulum kaydı yazılmadı");
                    Assert.Contains("kurulu dosyayla aynı değil", File.ReadAllText(kayit));
                    Assert.True(File.Exists(baska));
                }
                finally { if (!p.HasExited) p.Kill(); }
            }
        }
    }
}
