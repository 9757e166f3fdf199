/*
 * Starts a copy of the built program as its own mono process with a temporary home folder. It
 * checks that the exe runs alone and that the --kaynagi-sil step leaves alone a file that is not
 * the installed program. The assembly attribute turns off parallel runs for every test class,
 * since they share forms, settings folders and the test server.
 */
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
        /// <summary>Verilen exe'yi mono ile ayrı süreçte, geçici bir ev klasörüyle başlatır.</summary>
        internal static Process ProgramiBaslat(string exe, string ev, params string[] argumanlar)
        {
            // Each argument is wrapped in quotes so that paths with spaces reach the program
            // whole.
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", Array.ConvertAll(argumanlar, a => "\"" + a + "\"")))
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // Pointing HOME and both XDG folders into the temporary folder keeps the program's
            // settings and data away from the real user's.
            psi.EnvironmentVariables["HOME"] = ev;
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(ev, ".config");
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(ev, ".local", "share");
            return Process.Start(psi);
        }

        [Fact]
        public void Tek_basina_kopyalanan_exe_acilir_ve_KaynagiSil_kurulu_dosyayla_ayni_olmayan_exeye_dokunmaz()
        {
            string ev = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "zb-" + Guid.NewGuid().ToString("N"))).FullName;
            string baska = Path.Combine(ev, "baska.exe");
            File.WriteAllText(baska, "baska bir program");
            // Kurulum ve güncelleme yalnızca exe ile .config'i taşır: kütüphaneleri exe'nin içinde olmalı.
            string exe = Path.Combine(Directory.CreateDirectory(Path.Combine(ev, "kurulu")).FullName, "MinemexRaporlar.exe");
            // Only the exe and its .config are copied, so the program must start without any
            // library files beside it.
            File.Copy(typeof(BaglantiForm).Assembly.Location, exe);
            File.Copy(typeof(BaglantiForm).Assembly.Location + ".config", exe + ".config");
            string kayit = Path.Combine(Path.GetDirectoryName(exe), "kurulum_kaydi.txt");

            // baska.exe is a text file under another name, passed as the source to delete; 999999
            // is passed through unchanged as the next argument.
            using (Process p = ProgramiBaslat(exe, ev, "--kaynagi-sil", baska, "999999"))
            {
                try
                {
                    // Polls every 200 ms, at most 100 times (about 20 seconds), for the install
                    // log to appear.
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
