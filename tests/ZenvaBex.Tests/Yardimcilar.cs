/*
 * Test helpers that run WinForms windows on the test's own thread. Arayuz pumps the message loop
 * while it waits and reaches private fields and methods by reflection. Timers find and answer
 * modal windows and message boxes, and it sets up a per-test settings folder. RaporEkrani builds
 * on these to open the reports screen against a given database, wait until it is ready, run a
 * fetch and read its result and summary cards.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ZenvaBex.Tests
{
    /// <summary>Formları testin kendi iş parçacığında, WinForms ileti döngüsünü elle döndürerek sürer.</summary>
    internal static class Arayuz
    {
        /// <summary>
        /// The port can be changed through an environment variable; the default is used when it is
        /// unset.
        /// </summary>
        internal static string SqlAdresi => "127.0.0.1," + (Environment.GetEnvironmentVariable("ZB_SQL_PORT") ?? "14330");

        /// <summary>
        /// The profile is built fresh on every call, so callers may change it freely; the password
        /// can be overridden for tests that need a different one.
        /// </summary>
        internal static BaglantiProfili Profil(string sifre = "Minemex123") =>
            new BaglantiProfili { Ad = "Test", YakinAdres = SqlAdresi, Kullanici = "Minemex", Sifre = sifre };

        /// <summary>
        /// Installs a WinForms synchronization context on the calling thread if none is present, so
        /// awaits inside forms resume on the thread that pumps messages in Bekle.
        /// </summary>
        internal static void Hazirla()
        {
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Mono'nun WindowsFormsSynchronizationContext'i her Post'u ilk kullanıldığı iş parçacığında yaratılmış tek
            // bir denetime gönderir. xunit testleri farklı iş parçacıklarında koşturabildiğinden o denetim, testin
            // iş parçacığında değilse burada yenilenir; yoksa await'ten sonrası hiç çalışmaz.
            FieldInfo alan = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.Static | BindingFlags.NonPublic);
            // InvokeRequired is true when the stored control belongs to another thread; posts sent
            // to it would then never reach this thread's loop.
            if (alan?.GetValue(null) is Control eski && eski.InvokeRequired)
            {
                var yeni = new Control();
                // CreateControl gives the new control a handle on the current thread, which is
                // what ties later posts to this thread.
                yeni.CreateControl();
                alan.SetValue(null, yeni);
            }
        }

        /// <summary>
        /// Polls the condition, pumping messages and sleeping 5 ms between checks; after the limit,
        /// 30 seconds by default, it throws TimeoutException instead of hanging.
        /// </summary>
        internal static void Bekle(Func<bool> kosul, int ms = 30000)
        {
            var sure = Stopwatch.StartNew();
            while (!kosul())
            {
                if (sure.ElapsedMilliseconds > ms) throw new TimeoutException("Beklenen durum gelmedi.");
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Walks up the base types because a private field declared in a base class is not found
        /// through the derived type. At each level a field wins over a property of the same name.
        /// The cast must match exactly, so bool fields are read as bool.
        /// </summary>
        internal static T Alan<T>(object o, string ad)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(ad, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null) return (T)f.GetValue(o);
                PropertyInfo p = t.GetProperty(ad, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (p != null) return (T)p.GetValue(o);
            }
            throw new MissingMemberException(o.GetType().Name, ad);
        }

        /// <summary>Bu test için boş bir kullanıcı klasörü (bağlantı deposu, ayarlar) kurar.</summary>
        internal static string YeniKullaniciKlasoru()
        {
            // A new GUID under the temp path makes each folder unique, so tests never share
            // settings.
            string klasor = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zb-" + Guid.NewGuid().ToString("N"))).FullName;
            // The variable is process-wide, so it stays in effect for later tests until another
            // call replaces it.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", klasor);
            return klasor;
        }

        /// <summary>Modal bir pencere (ShowDialog, MessageBox) açılınca onun içinde yapılacak işi kurar.</summary>
        internal static void AcilincaYap(Func<Form, bool> hangisi, Action<Form> yap)
        {
            // A WinForms timer ticks on the UI thread and keeps ticking inside a modal dialog's
            // loop, which is what lets it act while ShowDialog or PerformClick is blocking.
            var zamanlayici = new System.Windows.Forms.Timer { Interval = 50 };
            zamanlayici.Tick += (s, e) =>
            {
                // Only visible forms qualify, so a window that is created but not yet shown is
                // skipped until a later tick.
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && hangisi(x));
                if (f == null) return;
                // Stopped and disposed before the action runs, so the action happens at most once
                // even if it opens another modal window.
                zamanlayici.Stop();
                zamanlayici.Dispose();
                yap(f);
            };
            zamanlayici.Start();
        }

        /// <summary>Açılan ileti kutusunun metnini kaydedip kapatır.</summary>
        internal static void IletiKutusunuKapat(Action<string> metin, DialogResult sonuc = DialogResult.OK) =>
            AcilincaYap(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                metin(Alan<string>(f, "msgbox_text"));
                // The result is set before closing, so the code that showed the box receives this
                // answer, such as No in the export test.
                f.DialogResult = sonuc;
                f.Close();
            });

        /// <summary>Pencerede yazısı verilen düğme (iç içe denetimler dahil).</summary>
        internal static Button Dugme(Control kap, string yazi)
        {
            // Depth-first search through nested controls; returns the first button whose text
            // matches exactly, or null if none does.
            foreach (Control c in kap.Controls)
            {
                if (c is Button b && b.Text == yazi) return b;
                Button ic = Dugme(c, yazi);
                if (ic != null) return ic;
            }
            return null;
        }

        /// <summary>
        /// Looks the method up by name only, so the arguments must suit the single method found
        /// under that name.
        /// </summary>
        internal static object Cagir(object o, string ad, params object[] argumanlar) =>
            o.GetType().GetMethod(ad, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, argumanlar);
    }

    /// <summary>Açılmış bir rapor ekranı: BaglantiForm'un açtığı gibi, verilen yıl veritabanıyla.</summary>
    internal sealed class RaporEkrani : IDisposable
    {
        /// <summary>
        /// The reports window that all helpers below read through reflection.
        /// </summary>
        internal readonly RaporlarForm Form;

        internal RaporEkrani(string veritabani = "MIKOM_RSP_A01_RESTORAN_2026")
        {
            Arayuz.Hazirla();
            // The connection string names the requested database, so a test can open a different
            // company year by passing another name.
            Form = new RaporlarForm(SqlBaglanti.BaglantiCumlesi(Arayuz.Profil(), Arayuz.SqlAdresi, 15, veritabani));
            // Show starts the window's loading, which runs asynchronously; the wait that follows
            // pumps messages until loading and the first report have finished.
            Form.Show();
            // Veritabanı okunur ve açılıştaki Genel Bakış getirilir.
            Arayuz.Bekle(() => Alan<string>("_baglanti") != null && !Alan<bool>("_yukleniyor") && !Alan<bool>("_calisiyor") && Alan<Button>("btnGetir").Enabled);
        }

        internal T Alan<T>(string ad) => Arayuz.Alan<T>(Form, ad);

        /// <summary>Sol menüdeki düğmeye basar.</summary>
        internal void Sec(string dugme) => Alan<Button>(dugme).PerformClick();

        /// <summary>Tarihleri girip Raporu Getir'e basar; rapor bitince sonucun tablosunu verir (boşsa null).</summary>
        internal DataTable Getir(DateTime bas, DateTime son)
        {
            Alan<DateTimePicker>("dtBitis").Value = son;
            Alan<DateTimePicker>("dtBaslangic").Value = bas;
            Arayuz.Bekle(() => !Alan<bool>("_calisiyor"));
            Alan<Button>("btnGetir").PerformClick();
            Arayuz.Bekle(() => !Alan<bool>("_calisiyor"));
            // Returns null when the window produced no result object, for example an empty range,
            // and otherwise the result's Tablo.
            return Sonuc == null ? null : Arayuz.Alan<DataTable>(Sonuc, "Tablo");
        }

        internal object Sonuc => Alan<object>("_sonuc");
        /// <summary>
        /// Gives the empty-state text only while its label is visible; null means a result was
        /// shown.
        /// </summary>
        internal string BosMesaji => Alan<Label>("lblBos").Visible ? Alan<Label>("lblBos").Text : null;

        /// <summary>Özet kartı başlığı → değeri.</summary>
        internal string Kart(string baslik)
        {
            // Summary cards are read by reflection from the result's Ozet collection; the first
            // card whose title matches wins, and a missing title gives null.
            var kartlar = (System.Collections.IEnumerable)Arayuz.Alan<object>(Sonuc, "Ozet");
            foreach (object k in kartlar)
                if (Arayuz.Alan<string>(k, "Baslik") == baslik) return Arayuz.Alan<string>(k, "Deger");
            return null;
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            // Pumps pending messages once after closing, so close and dispose work is done before
            // the next test starts.
            Application.DoEvents();
        }
    }
}
