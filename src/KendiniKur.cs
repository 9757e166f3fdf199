/*
 * Installs the running executable per-user without elevation and hands control to the installed
 * copy. Calistir decides whether this instance keeps running or starts the copy under
 * LocalAppData: it launches an installed copy whose version is the same or newer, offers to update
 * an older one, and on first install asks through a dialog, copies the files and writes Desktop
 * and Start menu shortcuts. Baslat passes the user settings path and this process's id to the new
 * instance as command-line flags, and AyarlariAl and KaynagiSil read those flags back in the
 * launched copy. A DWORD under HKCU remembers a declined install so the question is not asked
 * again.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace ZenvaBex
{
    // "Kendini kur": Program kurulu konumun dışından açılırsa, kendini kullanıcının
    // LocalAppData\Programs\Minemex\<klasorAdi> klasörüne (yönetici izni
    // istemeden) kopyalar; masaüstü ve Başlat menüsüne kısayol atar; asıl
    // program bu kurulu konumdan açılır. Kurulu sürüm daha eskiyse, kullanıcı
    // onaylarsa güncellenir. Ayar dosyası varsa kurulan programa devredilir.
    internal static partial class KendiniKur
    {
        /// <summary>
        /// Opened under HKCU, so no admin rights are needed; each install folder gets its own value
        /// named klasorAdi + "_Sorma".
        /// </summary>
        private const string KayitAnahtari = @"Software\Minemex\Kurulum";
        private const string AyarArgumani = "--kurulum-ayar";
        /// <summary>
        /// This flag must be followed by two arguments, the file path and then the id of the
        /// process to wait for.
        /// </summary>
        private const string SilArgumani = "--kaynagi-sil";

        /// <summary>
        /// For example, klasorAdi "Araclar" gives %LocalAppData%\Programs\Minemex\Araclar, a
        /// per-user location that needs no elevation to write.
        /// </summary>
        internal static string KurulumKlasoru(string klasorAdi) =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                         "Programs", "Minemex", klasorAdi);

        /// <summary>
        /// True dönerse bu örnek başlatılmıyor demektir: kurulu (ya da yeni kurulan)
        /// kopya başlatıldı. False dönerse program bu konumdan açılır.
        /// </summary>
        internal static bool Calistir(string klasorAdi, string exeAdi, string programAdi)
        {
            if (Debugger.IsAttached) return false;   // Visual Studio'dan F5 → kurulum yok

            string bu = Application.ExecutablePath;
            string klasor = KurulumKlasoru(klasorAdi);
            string hedef = Path.Combine(klasor, exeAdi);

            // Both paths are normalized and compared case-insensitively, as Windows paths are, so
            // a differently cased or relative path still counts as the installed copy.
            if (string.Equals(Path.GetFullPath(bu), Path.GetFullPath(hedef), StringComparison.OrdinalIgnoreCase))
                return false;                        // zaten kurulu konumdan açıldı

            try
            {
                if (File.Exists(hedef))
                {
                    // Kurulum çoktan yapılmış; kopyaladığımız şey yeniyse kendini güncelle.
                    var kurulu = Surum(hedef);
                    var biz = Assembly.GetExecutingAssembly().GetName().Version;
                    // When the installed version cannot be read, kurulu is null and control falls
                    // through to the update prompt. For example, running 1.2 with 1.3 installed
                    // just starts 1.3.
                    if (kurulu != null && biz <= kurulu)     // aynı/düşük sürüm: kopyalama
                    {
                        // Deletion of this file is requested only when the versions are equal; a
                        // strictly older running copy is left on disk.
                        Baslat(hedef, null, biz == kurulu ? bu : null);
                        return true;
                    }
                    if (MessageBox.Show(programAdi + " bu bilgisayarda kurulu (v" + kurulu + ").\n\n" +
                        "Açtığınız dosya daha yeni (v" + biz + "). Kurulu program bu sürümle güncellensin mi?",
                        programAdi, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        return false;                // kullanıcı güncellemek istemedi, bu konumdan açılır
                    // Kopyala renames the installed exe aside first, so this works even while the
                    // installed copy is running.
                    Kopyala(bu, hedef);
                    // After the copy the two files match in size and version, which is the check
                    // KaynagiSil requires before deleting.
                    Baslat(hedef, null, bu);         // yeniyi aç, bunu (aynı sürüm) sil
                    return true;
                }

                // İlk kurulum — önce kullanıcıya soralım.
                if (Sorulmasin(klasorAdi)) return false;
                using (var soru = new KurulumSorusu(programAdi, klasor))
                {
                    if (soru.ShowDialog() != DialogResult.OK)
                    {
                        // The checkbox is stored only when the user declines; accepting never
                        // writes it.
                        if (soru.BirDahaSorma) SorulmasinYaz(klasorAdi);
                        return false;
                    }
                }

                Directory.CreateDirectory(klasor);
                Kopyala(bu, hedef);
                // Saving to an existing .lnk path overwrites it, so repeat installs replace the
                // shortcut.
                KisayolYaz(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), programAdi + ".lnk"), hedef, programAdi);
                // SpecialFolder.Programs is the current user's Start menu Programs folder, so this
                // needs no elevation either.
                string menu = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "Minemex");
                Directory.CreateDirectory(menu);
                KisayolYaz(Path.Combine(menu, programAdi + ".lnk"), hedef, programAdi);
                // Only the first install forwards the settings file; the update path above passes
                // null here.
                Baslat(hedef, AyarDosyasi(), bu);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure during copying, shortcut writing or launching ends here, and false
                // lets the caller continue from the current location.
                MessageBox.Show("Kurulum yapılamadı; program bu konumdan açılıyor.\n\n" + ex.Message,
                    programAdi, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Bizi başlatan örnek kendi kullanıcı ayar dosyasını verdiyse, bu kopyanın
        /// henüz ayar dosyası yoksa onu buraya kopyalar.
        /// </summary>
        internal static void AyarlariAl()
        {
            try
            {
                string[] args = Environment.GetCommandLineArgs();
                int i = Array.IndexOf(args, AyarArgumani);
                // Returns unless the flag is followed by a value that names an existing file.
                if (i < 0 || i + 1 >= args.Length || !File.Exists(args[i + 1])) return;

                // The per-user config path depends on the executable's location, so the installed
                // copy looks in a different place than the copy that launched it.
                string hedef = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
                // Existing settings are never overwritten by the forwarded file.
                if (File.Exists(hedef)) return;          // bu kopyanın kendi ayarları var
                Directory.CreateDirectory(Path.GetDirectoryName(hedef));
                File.Copy(args[i + 1], hedef);
            }
            catch { /* ayarlar okunamadıysa varsayılanlarla açılsın yine de! */ }
        }

        /// <summary>
        /// Bizi başlatan süreç açıldığı exe/config çiftini silmemizi istediyse
        /// (--kaynagi-sil); o süreç çıkana kadar bekler ve sonra siler. Kurulu
        /// dosyayla (boyut + sürüm) aynı olduğu doğrulanmadan dokunulmaz.
        /// </summary>
        internal static void KaynagiSil()
        {
            string[] args = Environment.GetCommandLineArgs();
            int i = Array.IndexOf(args, SilArgumani);
            // For example, with args [exe, --kaynagi-sil, "C:\x.exe", 1234] i is 1 and i + 2 is 3,
            // which is inside the 4-element array; a missing or non-numeric pid stops here.
            if (i < 0 || i + 2 >= args.Length || !int.TryParse(args[i + 2], out int pid)) return;
            string kaynak = args[i + 1];
            string ben = Application.ExecutablePath;
            // The work runs on a background thread so startup is not blocked and the thread does
            // not keep the process alive on exit.
            new System.Threading.Thread(() =>
            {
                try
                {
                    if (!kaynak.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || !File.Exists(kaynak))
                    {
                        SilmeKaydi(ben, kaynak, "dosya yok ya da .exe değil"); return;
                    }
                    // A source path that resolves to this very executable is never deleted.
                    if (string.Equals(Path.GetFullPath(kaynak), Path.GetFullPath(ben), StringComparison.OrdinalIgnoreCase)) return;
                    // The source must match the running exe in both byte length and assembly
                    // version; otherwise it is logged and left alone.
                    if (new FileInfo(kaynak).Length != new FileInfo(ben).Length ||
                        !Equals(Surum(kaynak), Surum(ben)))
                    {
                        SilmeKaydi(ben, kaynak, "kurulu dosyayla aynı değil (boyut/sürüm farklı), dokunulmadı");
                        return;
                    }
                    // Waits at most 15 seconds for the launching process; GetProcessById throws
                    // ArgumentException when that id is no longer running.
                    try { using (var p = Process.GetProcessById(pid)) p.WaitForExit(15000); }
                    catch (ArgumentException) { /* süreç zaten yok */ }
                    // Dosya geç bırakılabilir — birkaç kez deneyelim
                    string son = null;
                    // Up to 10 attempts one second apart, about 10 more seconds, cover a file
                    // handle released late.
                    for (int k = 0; k < 10; k++)
                    {
                        try
                        {
                            File.Delete(kaynak);
                            // The companion .config is removed only after the exe itself was
                            // deleted.
                            if (File.Exists(kaynak + ".config")) File.Delete(kaynak + ".config");
                            SilmeKaydi(ben, kaynak, "silindi");
                            return;
                        }
                        catch (IOException ex) { son = ex.Message; System.Threading.Thread.Sleep(1000); }
                        catch (UnauthorizedAccessException ex) { son = ex.Message; System.Threading.Thread.Sleep(1000); }
                    }
                    SilmeKaydi(ben, kaynak, "silinemedi: " + son);
                }
                catch (Exception ex) { SilmeKaydi(ben, kaynak, "silinemedi: " + ex.Message); }
            }) { IsBackground = true }.Start();
        }

        // Silinebilince uygulama çoktan kapanmış olur, geriye dönük takip için günlüğe düşer.
        private static void SilmeKaydi(string ben, string kaynak, string sonuc)
        {
            try
            {
                // The log is appended as UTF-8 next to the running exe, one timestamped line per
                // outcome.
                File.AppendAllText(Path.Combine(Path.GetDirectoryName(ben), "kurulum_kaydi.txt"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + kaynak + " → " + sonuc + Environment.NewLine,
                    Encoding.UTF8);
            }
            catch { /* günlük şart değil */ }
        }

        /// <summary>
        /// Returns null when no settings exist yet, so Baslat leaves out the settings flag.
        /// </summary>
        private static string AyarDosyasi()
        {
            try
            {
                string p = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
                return File.Exists(p) ? p : null;
            }
            catch { return null; }
        }

        /// <summary>
        /// Reads the assembly version from the file's metadata; any failure, such as a non-.NET
        /// file, yields null.
        /// </summary>
        private static Version Surum(string exe)
        {
            try { return AssemblyName.GetAssemblyName(exe).Version; }
            catch { return null; }
        }

        // Açık (kilitli) dosyanın üzerine yazılamaz; mevcut dosya önce bir kenara
        // (.eski) taşınır, sonra yenisi kopyalanır.
        private static void Kopyala(string kaynak, string hedef)
        {
            if (File.Exists(hedef))
            {
                string eski = hedef + ".eski";
                // Only one backup is kept; the old one is deleted first because File.Move fails
                // when the destination exists.
                if (File.Exists(eski)) File.Delete(eski);
                File.Move(hedef, eski);
            }
            // Copy without overwrite succeeds here because the target name was freed by the move
            // above.
            File.Copy(kaynak, hedef);
            if (File.Exists(kaynak + ".config"))
                File.Copy(kaynak + ".config", hedef + ".config", overwrite: true);   // yanındaki .config de kopyalanır
        }

        /// <summary>
        /// UseShellExecute lets the shell start the exe with its own folder as working directory.
        /// </summary>
        private static void Baslat(string exe, string ayarDosyasi, string silinecek = null)
        {
            var psi = new ProcessStartInfo(exe)
            {
                WorkingDirectory = Path.GetDirectoryName(exe),
                UseShellExecute = true
            };
            var argumanlar = new StringBuilder();
            // Paths are quoted so spaces survive.
            if (ayarDosyasi != null) argumanlar.Append(AyarArgumani + " \"" + ayarDosyasi + "\" ");
            if (silinecek != null) argumanlar.Append(SilArgumani + " \"" + silinecek + "\" " + Process.GetCurrentProcess().Id);
            psi.Arguments = argumanlar.ToString().Trim();
            Process.Start(psi);
        }

        /// <summary>
        /// Only a DWORD equal to 1 counts; a missing key, a missing value, another type or any
        /// error gives false.
        /// </summary>
        private static bool Sorulmasin(string klasorAdi)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(KayitAnahtari))
                    return rk?.GetValue(klasorAdi + "_Sorma") is int v && v == 1;
            }
            catch { return false; }
        }

        private static void SorulmasinYaz(string klasorAdi)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(KayitAnahtari))
                    rk.SetValue(klasorAdi + "_Sorma", 1, RegistryValueKind.DWord);
            }
            catch { }
        }

        // Windows'un kendi API'siyle .lnk (WshShell'e COM sarmalamadan).
        private static void KisayolYaz(string lnk, string hedef, string aciklama)
        {
            // Creating the coclass through COM and casting it to IShellLinkW gives access to the
            // native shell link object.
            IShellLinkW link = (IShellLinkW)new ShellLink();
            link.SetPath(hedef);
            link.SetWorkingDirectory(Path.GetDirectoryName(hedef));
            link.SetDescription(aciklama);
            link.SetIconLocation(hedef, 0);
            ((System.Runtime.InteropServices.ComTypes.IPersistFile)link).Save(lnk, true);
            // Releases the COM reference as soon as the shortcut is saved.
            Marshal.ReleaseComObject(link);
        }

        /// <summary>
        /// Modal install question: Kur returns OK, while "Kurmadan Çalıştır", Esc or closing the
        /// window return Cancel.
        /// </summary>
        private sealed class KurulumSorusu : Form
        {
            private readonly CheckBox _sorma;
            /// <summary>
            /// Read after ShowDialog returns, while the form is still inside the caller's using
            /// block.
            /// </summary>
            internal bool BirDahaSorma => _sorma.Checked;

            internal KurulumSorusu(string programAdi, string klasor)
            {
                Text = programAdi;
                Icon = IkonYardimci.Uygulama;
                FormBorderStyle = FormBorderStyle.FixedDialog;
                MaximizeBox = MinimizeBox = false;
                StartPosition = FormStartPosition.CenterScreen;
                BackColor = Color.White;
                Font = new Font("Segoe UI", 9F);
                ClientSize = new Size(500, 272);

                var baslik = new Label
                {
                    Text = programAdi + " bu bilgisayara kurulsun mu?",
                    Font = new Font("Segoe UI Semibold", 13F),
                    ForeColor = Color.FromArgb(33, 37, 41), Location = new Point(20, 16), AutoSize = true
                };
                var aciklama = new Label
                {
                    Text = "• Program şu klasöre kopyalanır:\n    " + klasor +
                           "\n• Masaüstüne ve Başlat menüsüne kısayol eklenir." +
                           "\n• Güncellemeler bu konuma kendiliğinden kurulur." +
                           "\n\nKurulumdan sonra açtığınız bu dosya kendiliğinden silinir.",
                    ForeColor = Color.FromArgb(73, 80, 87), Location = new Point(22, 54), Size = new Size(460, 112)
                };
                _sorma = new CheckBox
                {
                    Text = "Kurmadan çalıştırınca bir daha sorma",
                    ForeColor = Color.FromArgb(108, 117, 125), Location = new Point(22, 172), AutoSize = true
                };

                // Bottom button bar; the 1-pixel panel docked at its top draws a separator line.
                var alt = new Panel { Dock = DockStyle.Bottom, Height = 64, BackColor = Color.FromArgb(248, 249, 250) };
                alt.Controls.Add(new Panel { Dock = DockStyle.Top, Height = 1, BackColor = Color.FromArgb(222, 226, 230) });
                var kurBtn = new Guna.UI2.WinForms.Guna2Button
                {
                    Font = new Font("Segoe UI Semibold", 9.75F), Text = "Kur", BorderRadius = 6,
                    FillColor = Color.FromArgb(41, 128, 185), ForeColor = Color.White,
                    Cursor = Cursors.Hand, Location = new Point(196, 14), Size = new Size(130, 36),
                    DialogResult = DialogResult.OK
                };
                kurBtn.HoverState.FillColor = Color.FromArgb(31, 97, 141);
                var iptalBtn = new Guna.UI2.WinForms.Guna2Button
                {
                    Font = new Font("Segoe UI Semibold", 9.75F), Text = "Kurmadan Çalıştır", BorderRadius = 6,
                    BorderThickness = 1, BorderColor = Color.FromArgb(206, 212, 218),
                    FillColor = Color.White, ForeColor = Color.FromArgb(73, 80, 87),
                    Cursor = Cursors.Hand, Location = new Point(336, 14), Size = new Size(144, 36),
                    DialogResult = DialogResult.Cancel
                };
                iptalBtn.HoverState.FillColor = Color.FromArgb(241, 245, 249);
                alt.Controls.Add(kurBtn); alt.Controls.Add(iptalBtn);

                Controls.Add(baslik); Controls.Add(aciklama); Controls.Add(_sorma); Controls.Add(alt);
                // Enter triggers Kur and Esc triggers the cancel button.
                AcceptButton = kurBtn; CancelButton = iptalBtn;
            }
        }

        // --- Yardımcı COM arayüzleri (Windows Kabuk bağlantısı) ---
        [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
        private class ShellLink { }

        /// <summary>
        /// COM calls go by vtable slot, so every method must stay declared in native order even
        /// though only a few are called here.
        /// </summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("000214F9-0000-0000-C000-000000000046")]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, IntPtr pfd, int fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
            void Resolve(IntPtr hwnd, int fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }
    }
}
