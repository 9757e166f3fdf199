/*
 * Shows the startup connection screen of a WinForms reporting app. On Shown it checks the central
 * server for updates and permission, then unlocks connecting through _merkezTamam. A chosen saved
 * profile is connected to its SQL server, and that server's company databases are listed. From
 * there the user either opens reports for one company or opens a branch comparison built from
 * every profile that has credentials. _calisiyor blocks overlapping work, _bagliProfil and
 * _baglanti are set and cleared as a pair, and DugmeleriGuncelle is re-run after every state
 * change so the buttons follow the current state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Guna.UI2.WinForms;

namespace ZenvaBex
{
    /// <summary>
    /// Bağlantı ekranı — sade, yuvarlak köşeli, çerçeveli kartlarda.
    /// Önce bağlanılır, sunucudaki şirket veritabanları listelenir; kullanıcı
    /// kartlardan birini seçip raporları açar.
    /// </summary>
    public class BaglantiForm : Form
    {
        /// <summary>
        /// Shared palette used by the badge, the status text and the owner-drawn list rows.
        /// </summary>
        private static readonly Color Mavi = Color.FromArgb(41, 128, 185);
        private static readonly Color KoyuMavi = Color.FromArgb(31, 97, 141);
        private static readonly Color Yazi = Color.FromArgb(33, 37, 41);
        private static readonly Color Soluk = Color.FromArgb(108, 117, 125);
        private static readonly Color Yesil = Color.FromArgb(25, 135, 84);
        private static readonly Color Kirmizi = Color.FromArgb(220, 53, 69);
        private static readonly Color SeciliZemin = Color.FromArgb(231, 241, 255);
        private static readonly Color KartZemin = Color.FromArgb(248, 249, 250);

        /// <summary>
        /// Loaded once in the constructor; every profile change is written back through
        /// DepoyuKaydet.
        /// </summary>
        private readonly BaglantiDeposu _depo;
        /// <summary>
        /// Set together with _baglanti only after a full successful connect, and cleared together
        /// by BaglantiyiUnut and at the start of BaglanAsync; RaporlariAc needs both to be
        /// non-null.
        /// </summary>
        private BaglantiProfili _bagliProfil;
        private SqlBaglanti.Sonuc _baglanti;

        /// <summary>Merkez denetimi bitti mi? (güncelleme/izin hatası varsa false kalır)</summary>
        private bool _merkezTamam;
        /// <summary>
        /// Guard against re-entry while a connect or the branch gathering is running; the button
        /// handlers check it and DugmeleriGuncelle disables the controls while it is true.
        /// </summary>
        private bool _calisiyor;

        /// <summary>
        /// The saved profiles are filled and the last used one is selected before the form shows;
        /// the network check starts only once the window is visible.
        /// </summary>
        public BaglantiForm()
        {
            InitializeComponent();
            Icon = IkonYardimci.Uygulama;

            Version surum = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            lblSurum.Text = "v" + surum.ToString(3);

            _depo = BaglantiDeposu.Yukle();
            ProfilleriDoldur(_depo.SonProfil);
            DugmeleriGuncelle();

            // Running this on Shown rather than in the constructor lets the window and its
            // "checking" badge appear before the network call waits.
            Shown += async (_, __) => await AcilisAsync();
        }

        /// <summary>Açılışta merkez denetimi: yeni sürüm varsa indirilip kurulur.</summary>
        private async Task AcilisAsync()
        {
            RozetYaz("●  Merkez kontrol ediliyor…", RozetTuru.Bilgi);

            try
            {
                // A null result means no update is offered; exceptions from this call decide
                // between the permission-denied and the offline paths below.
                RaporMerkezi.Guncelleme guncelleme = await RaporMerkezi.KontrolAsync(null, 10);

                // Updates are skipped under a debugger, and only a version that Guncelleyici
                // reports as newer is offered.
                if (guncelleme != null && !System.Diagnostics.Debugger.IsAttached
                    && Guncelleyici.YeniSurumMu(guncelleme.Surum))
                {
                    // A true result means the process is exiting for the install, so nothing after
                    // this should run.
                    if (await GuncelleAsync(guncelleme))
                        return; // kuruluyor; süreç zaten kapandı
                }

                RozetYaz("●  Merkez: izinli", RozetTuru.Tamam);
            }
            catch (RaporMerkezi.IzinYokHatasi yok)
            {
                // The access-denied path returns before _merkezTamam is set, so the form closes
                // without ever enabling connecting.
                MessageBox.Show(this, yok.Message, "Erişim Engellendi", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                Close();
                return;
            }
            catch (Exception)
            {
                // Çevrimdışı: raporlar çalışır, denetim sonraki açılışta.
                RozetYaz("●  Çevrimdışı", RozetTuru.Uyari);
                _ipucu.SetToolTip(lblRozet,
                    "Merkez sunucuya ulaşılamadı. Raporlar çalışır; güncelleme denetimi bir sonraki açılışta yapılır.");
            }

            // Reached after both the permitted and the offline branches, so in either case Connect
            // and branch comparison become available.
            _merkezTamam = true;
            DugmeleriGuncelle();

            // Kayıtlı profil varsa ve şifre diskten okunabiliyorsa otomatik bağlan.
            if (_depo.Profiller.Count == 0)
            {
                YeniProfil(); // ilk çalıştırma: sihirbaz doğrudan açılır
            }
            else
            {
                BaglantiProfili profil = SeciliProfil;
                // Auto-connect happens only when no password prompt would be needed: Windows
                // authentication, or a password that could be read back from disk.
                if (profil != null && (profil.WindowsKimligi || profil.Sifre.Length > 0))
                    await BaglanAsync();
            }
        }

        /// <summary>Teklif eder; onaylanırsa indirip SHA256 ile birlikte kurulum için verir. True ⇒ kapanıyor.</summary>
        private async Task<bool> GuncelleAsync(RaporMerkezi.Guncelleme guncelleme)
        {
            RozetYaz("●  Yeni sürüm: v" + guncelleme.Surum, RozetTuru.Uyari);

            if (guncelleme.Zorunlu)
            {
                MessageBox.Show(this,
                    "Minemex Raporlar'ın yeni sürümü (v" + guncelleme.Surum + ") yüklenecek.",
                    "Güncelleme", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (MessageBox.Show(this,
                        "Minemex Raporlar'ın yeni sürümü (v" + guncelleme.Surum + ") var. Şimdi yüklensin mi?",
                        "Güncelleme", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return false;
            }

            try
            {
                if (await Guncelleyici.GuncelleAsync(guncelleme.IndirmeAdresi, guncelleme.Sha256, this))
                {
                    // Ends the process right away once the installer has been handed off.
                    Environment.Exit(0);
                    return true;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "Güncelleme yüklenemedi, program bu sürümle açılıyor.\n\n" + exc.Message,
                    "Güncelleme", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            return false;
        }

        /// <summary>
        /// Both return null when nothing is selected or the item is of another type, which every
        /// caller checks first.
        /// </summary>
        private BaglantiProfili SeciliProfil => lstProfil.SelectedItem as BaglantiProfili;
        private SqlBaglanti.Sirket SeciliSirket => lstSirket.SelectedItem as SqlBaglanti.Sirket;

        #region Bağlantı

        /// <summary>
        /// Connects the selected profile, lists the companies it can see, remembers which address
        /// worked and which company was used last, and reports progress in lblDurum.
        /// </summary>
        private async Task BaglanAsync()
        {
            BaglantiProfili profil = SeciliProfil;
            if (profil == null || _calisiyor || !_merkezTamam)
            {
                return;
            }

            if (!profil.WindowsKimligi && profil.Sifre.Length == 0)
            {
                MessageBox.Show(this, "Bu bağlantının şifresi bu bilgisayarda kayıtlı değil. Düzenle'den şifreyi girin.",
                    "Bağlan", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            _calisiyor = true;
            // The previous connection is dropped up front so a failed attempt cannot leave stale
            // companies usable.
            _baglanti = null;
            _bagliProfil = null;
            lstSirket.Items.Clear();
            // This label only reflects the address type stored from the last success; the real
            // type comes back in sonuc.Tur.
            DurumYaz((profil.SonAdresTuru == "Uzak" ? "Uzak" : "Yakın") + " adrese bağlanılıyor…", Soluk);
            DugmeleriGuncelle();
            Cursor = Cursors.AppStarting;

            try
            {
                SqlBaglanti.Sonuc sonuc = await SqlBaglanti.BaglanAsync(profil);
                List<SqlBaglanti.Sirket> sirketler = await SqlBaglanti.SirketleriBulAsync(sonuc.SunucuBaglantisi);

                // Assigned only after both awaits succeed, so any exception leaves both fields
                // null.
                _baglanti = sonuc;
                _bagliProfil = profil;

                // Hangi adresin çalıştığı bir dahaki çalıştırmada tahmin olmadan önce denenir.
                profil.SonAdresTuru = sonuc.Tur;
                _depo.SonProfil = profil.Ad;
                DepoyuKaydet();

                string nereden = (sonuc.Tur == "Yakın" ? "Yakın ağ" : "Uzak bağlantı") + " · " + sonuc.Adres;
                if (sirketler.Count == 0)
                {
                    DurumYaz("✓ " + nereden + "\nBu kullanıcının görebildiği şirket veritabanı yok.", Kirmizi);
                }
                else
                {
                    DurumYaz("✓ " + nereden + "\n" + sirketler.Count + " şirket · çift tıklayınca raporlar açılır", Yesil);
                }

                foreach (SqlBaglanti.Sirket s in sirketler)
                {
                    lstSirket.Items.Add(s);
                }

                // Case-insensitive match on the stored company code; for codes ["A01","B02"] and
                // SonSirket "b02" the index is 1, and a missing or null SonSirket gives -1 so the
                // first company is selected.
                int sira = sirketler.FindIndex(s => s.Kod.Equals(profil.SonSirket, StringComparison.OrdinalIgnoreCase));
                if (lstSirket.Items.Count > 0)
                {
                    lstSirket.SelectedIndex = sira >= 0 ? sira : 0;
                }

                // Merkezdeki Minemex Data istatistiği için arka planda; sessiz, hata yutulur.
                string datalar = sonuc.Adres + ": " + string.Join(", ", sirketler.Select(s => s.Kod));
                // Fire-and-forget report to the central server; the task is not awaited and any
                // failure is swallowed so it cannot affect the UI.
                _ = Task.Run(async () =>
                {
                    try { await RaporMerkezi.KontrolAsync(datalar, 10); } catch { }
                });
            }
            catch (Exception exc)
            {
                // Only the first line of the error fits in the label; the full message goes to the
                // tooltip, set after DurumYaz because DurumYaz clears it.
                DurumYaz("✕ Bağlanılamadı\n" + exc.Message.Split('\n')[0], Kirmizi);
                _ipucu.SetToolTip(lblDurum, exc.Message);
            }
            finally
            {
                // Runs on success and failure alike, so the form never stays locked.
                _calisiyor = false;
                Cursor = Cursors.Default;
                DugmeleriGuncelle();
            }
        }

        /// <summary>
        /// Opens reports for the selected company using the address that actually connected; this
        /// form hides and comes back when the report window closes.
        /// </summary>
        private void RaporlariAc()
        {
            SqlBaglanti.Sirket sirket = SeciliSirket;
            if (sirket == null || _baglanti == null || _bagliProfil == null || _calisiyor)
            {
                return;
            }

            // The chosen company is stored so the next connect preselects it.
            _bagliProfil.SonSirket = sirket.Kod;
            DepoyuKaydet();

            string baglantiCumlesi = SqlBaglanti.BaglantiCumlesi(_bagliProfil, _baglanti.Adres, 15, sirket.EnYeni);
            RaporlarForm raporlar = new RaporlarForm(baglantiCumlesi);
            raporlar.FormClosed += (_, __) => { Show(); Activate(); };
            Hide();
            raporlar.Show();
        }

        /// <summary>Kayıtlı TÜM bağlantılara girer, şirketleri toplar ve şube
        /// karşılaştırmasını açar.</summary>
        private async Task SubeleriAcAsync()
        {
            if (_calisiyor || !_merkezTamam)
            {
                return;
            }

            // Profiles without Windows authentication or a stored password are skipped silently
            // here.
            List<BaglantiProfili> profiller = _depo.Profiller
                .Where(p => p.WindowsKimligi || p.Sifre.Length > 0)
                .ToList();
            if (profiller.Count == 0)
            {
                MessageBox.Show(this, "Şifresi kayıtlı bir bağlantı yok. Önce + Yeni ile bağlantı ekleyin.",
                    "Şube Karşılaştırma", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            _calisiyor = true;
            DugmeleriGuncelle();
            btnSubeler.Text = "Bağlanıyor…";
            Cursor = Cursors.AppStarting;

            var kaynaklar = new List<SubeRaporForm.Kaynak>();
            var hatalar = new List<string>();

            try
            {
                // ToList starts every async lambda at once, so the connections run in parallel
                // before WhenAll waits for all of them.
                var gorevler = profiller.Select(async p =>
                {
                    try
                    {
                        SqlBaglanti.Sonuc s = await SqlBaglanti.BaglanAsync(p);
                        return Tuple.Create(p, s, await SqlBaglanti.SirketleriBulAsync(s.SunucuBaglantisi), (string)null);
                    }
                    catch (Exception exc)
                    {
                        // Failures are returned rather than thrown, so Task.WhenAll never faults
                        // and a non-null Item4 marks the failed profile.
                        return Tuple.Create(p, (SqlBaglanti.Sonuc)null,
                            (List<SqlBaglanti.Sirket>)null, exc.Message.Split('\n')[0]);
                    }
                }).ToList();

                foreach (Tuple<BaglantiProfili, SqlBaglanti.Sonuc, List<SqlBaglanti.Sirket>, string> sonuc in await Task.WhenAll(gorevler))
                {
                    if (sonuc.Item4 != null)
                    {
                        hatalar.Add(sonuc.Item1.Ad + ": " + sonuc.Item4);
                        continue;
                    }

                    foreach (SqlBaglanti.Sirket sirket in sonuc.Item3)
                    {
                        kaynaklar.Add(new SubeRaporForm.Kaynak
                        {
                            Ad = profiller.Count > 1 ? sonuc.Item1.Ad + " · " + sirket.Kod : sirket.Kod,
                            SunucuBaglantisi = sonuc.Item2.SunucuBaglantisi,
                            SirketKodu = sirket.Kod
                        });
                    }
                }
            }
            finally
            {
                // The state is restored before any message box, so the form is usable again
                // whatever happens below.
                _calisiyor = false;
                btnSubeler.Text = "Şube Karşılaştırma";
                Cursor = Cursors.Default;
                DugmeleriGuncelle();
            }

            // With no company found, the window is not opened and all collected errors are listed.
            if (kaynaklar.Count == 0)
            {
                MessageBox.Show(this,
                    "Hiçbir bağlantıda şirket bulunamadı." + (hatalar.Count > 0 ? "\n\n" + string.Join("\n", hatalar) : ""),
                    "Şube Karşılaştırma", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Partial success still opens the comparison, after naming the unreachable profiles.
            if (hatalar.Count > 0)
            {
                MessageBox.Show(this, "Bu bağlantılara ulaşılamadı, karşılaştırmada yoklar:\n\n" + string.Join("\n", hatalar),
                    "Şube Karşılaştırma", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            var pencere = new SubeRaporForm(kaynaklar);
            pencere.FormClosed += (_, __) => { Show(); Activate(); };
            Hide();
            pencere.Show();
        }

        private async void btnSubeler_Click(object sender, EventArgs e) => await SubeleriAcAsync();

        #endregion

        #region Profil işlemleri

        /// <summary>
        /// Rebuilds the profile list sorted by name and selects the profile named secilecek,
        /// matched case-insensitively; when nothing matches, the first item is selected.
        /// </summary>
        private void ProfilleriDoldur(string secilecek)
        {
            lstProfil.Items.Clear();
            foreach (BaglantiProfili p in _depo.Profiller.OrderBy(x => x.Ad, StringComparer.CurrentCultureIgnoreCase))
            {
                lstProfil.Items.Add(p);
            }

            int sira = -1;
            for (int i = 0; i < lstProfil.Items.Count; i++)
            {
                // A null name is treated as empty, which matches no profile, so the fallback to
                // the first item applies.
                if (((BaglantiProfili)lstProfil.Items[i]).Ad.Equals(secilecek ?? "", StringComparison.OrdinalIgnoreCase))
                {
                    sira = i;
                }
            }
            if (lstProfil.Items.Count > 0)
            {
                // Setting SelectedIndex raises lstProfil_SelectedIndexChanged, which may drop the
                // current connection.
                lstProfil.SelectedIndex = sira >= 0 ? sira : 0;
            }
        }

        /// <summary>
        /// Opens the profile dialog empty and passes the existing names to it; the new profile is
        /// saved, selected and then tried at once.
        /// </summary>
        private void YeniProfil()
        {
            using (var form = new ProfilForm(null, _depo.Profiller.Select(p => p.Ad)))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                _depo.Profiller.Add(form.Profil);
                DepoyuKaydet();
                ProfilleriDoldur(form.Profil.Ad);
            }
            // Not awaited; BaglanAsync's own guards decide whether it actually connects, for
            // example not before the central check has finished.
            _ = BaglanAsync(); // hemen dene
        }

        /// <summary>
        /// Save failures are shown to the user but not rethrown, so the in-memory changes stay in
        /// place for this session.
        /// </summary>
        private void DepoyuKaydet()
        {
            try
            {
                _depo.Kaydet();
            }
            catch (Exception exc)
            {
                MessageBox.Show(this, "Bağlantılar kaydedilemedi:\n\n" + exc.Message,
                    "Kaydet", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void btnYeni_Click(object sender, EventArgs e) => YeniProfil();

        private void btnDuzenle_Click(object sender, EventArgs e)
        {
            BaglantiProfili profil = SeciliProfil;
            if (profil == null || _calisiyor)
            {
                return;
            }

            // ProfilForm renames the profile in place, so the name is kept for the last-profile check.
            string eskiAd = profil.Ad;
            // Every other profile's name is passed, so the profile keeps its own name without
            // counting it as a duplicate.
            using (var form = new ProfilForm(profil, _depo.Profiller.Where(x => !ReferenceEquals(x, profil)).Select(x => x.Ad)))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // Keeps the remembered last profile pointing at the same profile after a rename.
                if (_depo.SonProfil == eskiAd)
                {
                    _depo.SonProfil = form.Profil.Ad;
                }
                DepoyuKaydet();
                ProfilleriDoldur(form.Profil.Ad);
            }

            // Ayarlar değişti: eski bağlantı artık geçerli değil.
            if (ReferenceEquals(_bagliProfil, profil))
            {
                BaglantiyiUnut();
            }
            // Reached only after the dialog is confirmed, so a cancelled edit does not reconnect.
            _ = BaglanAsync();
        }

        private void btnSil_Click(object sender, EventArgs e)
        {
            BaglantiProfili profil = SeciliProfil;
            if (profil == null || _calisiyor)
            {
                return;
            }

            // The default button is No, so pressing Enter does not delete.
            if (MessageBox.Show(this, "\"" + profil.Ad + "\" bağlantısı silinsin mi?\n\nVeritabanına dokunulmaz; yalnızca bu bilgisayardaki kayıt silinir.",
                    "Bağlantıyı Sil", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            _depo.Profiller.Remove(profil);
            DepoyuKaydet();

            if (ReferenceEquals(_bagliProfil, profil))
            {
                BaglantiyiUnut();
            }
            // If the deleted profile was the remembered one, its name no longer matches and the
            // first remaining profile is selected.
            ProfilleriDoldur(_depo.SonProfil);
            DugmeleriGuncelle();
        }

        /// <summary>
        /// Clears the connection pair and the company list and resets the status text; the buttons
        /// are refreshed by the caller.
        /// </summary>
        private void BaglantiyiUnut()
        {
            _baglanti = null;
            _bagliProfil = null;
            lstSirket.Items.Clear();
            DurumYaz("Henüz bağlanılmadı.", Soluk);
        }

        #endregion

        #region Olaylar ve durum

        private async void btnBaglan_Click(object sender, EventArgs e) => await BaglanAsync();
        private void btnAc_Click(object sender, EventArgs e) => RaporlariAc();
        private void btnKapat_Click(object sender, EventArgs e) => Close();
        private void lstSirket_DoubleClick(object sender, EventArgs e) => RaporlariAc();
        private void lstSirket_SelectedIndexChanged(object sender, EventArgs e) => DugmeleriGuncelle();

        private async void lstProfil_DoubleClick(object sender, EventArgs e) => await BaglanAsync();

        private void lstProfil_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking a different profile makes the listed companies meaningless, so the
            // connection is dropped; reselecting the connected profile keeps it.
            if (_bagliProfil != null && !ReferenceEquals(SeciliProfil, _bagliProfil))
            {
                BaglantiyiUnut(); // başka bağlantı seçildi — önceki şirketler artık ilgisiz
            }
            DugmeleriGuncelle();
        }

        /// <summary>
        /// Single place that maps the form state to the buttons; call it after any change to the
        /// selection, _calisiyor, _merkezTamam or _baglanti.
        /// </summary>
        private void DugmeleriGuncelle()
        {
            bool secili = SeciliProfil != null;
            btnBaglan.Enabled = secili && _merkezTamam && !_calisiyor;
            btnDuzenle.Enabled = secili && !_calisiyor;
            btnSil.Enabled = secili && !_calisiyor;
            btnYeni.Enabled = !_calisiyor;
            btnAc.Enabled = SeciliSirket != null && _baglanti != null && !_calisiyor;
            // Enabled whenever any profile exists, even without credentials; SubeleriAcAsync
            // filters and explains when none can be used.
            btnSubeler.Enabled = _merkezTamam && !_calisiyor && _depo.Profiller.Count > 0;
            btnBaglan.Text = _calisiyor ? "Bağlanıyor…" : "Bağlan";
        }

        private enum RozetTuru { Bilgi, Tamam, Uyari }

        /// <summary>Rozeti yazar, metin genişliği kadar küçülür/büyür.</summary>
        private void RozetYaz(string metin, RozetTuru tur)
        {
            lblRozet.Text = metin;
            switch (tur)
            {
                case RozetTuru.Tamam:
                    pnlRozet.FillColor = Color.FromArgb(209, 231, 221);
                    lblRozet.ForeColor = Color.FromArgb(15, 81, 50);
                    break;
                case RozetTuru.Uyari:
                    pnlRozet.FillColor = Color.FromArgb(255, 243, 205);
                    lblRozet.ForeColor = Color.FromArgb(133, 100, 4);
                    break;
                default:
                    pnlRozet.FillColor = SeciliZemin;
                    lblRozet.ForeColor = KoyuMavi;
                    break;
            }

            int genislik = Math.Min(TextRenderer.MeasureText(metin, lblRozet.Font).Width + 28, 320);
            pnlRozet.SetBounds(ClientSize.Width - 20 - genislik, pnlRozet.Top, genislik, pnlRozet.Height);
        }

        private void DurumYaz(string metin, Color renk)
        {
            lblDurum.Text = metin;
            lblDurum.ForeColor = renk;
            // Clearing the tooltip keeps an old error message from staying on a new status.
            _ipucu.SetToolTip(lblDurum, null);
        }

        #endregion

        #region Liste çizimi

        private void lstProfil_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is negative when an empty list is repainted, and there is no item to draw
            // then.
            if (e.Index < 0)
            {
                return;
            }
            var profil = (BaglantiProfili)lstProfil.Items[e.Index];
            // Blank addresses are dropped, so a profile with only a near address shows just
            // "Yakın: …" with no separator.
            string alt = string.Join("  ·  ", new[]
            {
                string.IsNullOrWhiteSpace(profil.YakinAdres) ? null : "Yakın: " + profil.YakinAdres.Trim(),
                string.IsNullOrWhiteSpace(profil.UzakAdres) ? null : "Uzak: " + profil.UzakAdres.Trim()
            }.Where(x => x != null));

            SatirCiz(e, lstProfil, profil.Ad, alt);
        }

        private void lstSirket_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
            {
                return;
            }
            var sirket = (SqlBaglanti.Sirket)lstSirket.Items[e.Index];
            SatirCiz(e, lstSirket, sirket.Kod, "Yıllar: " + sirket.Yillar);
        }

        /// <summary>
        /// Draws one 46 px card row: a background, a 3 px blue stripe inset 6 px top and bottom
        /// when selected, a title band at +5 and a subtitle band at +25, then a separator line
        /// inset 10 px.
        /// </summary>
        private void SatirCiz(DrawItemEventArgs e, ListBox liste, string ust, string alt)
        {
            bool secili = (e.State & DrawItemState.Selected) != 0;
            Rectangle d = e.Bounds;

            using (var zemin = new SolidBrush(secili ? SeciliZemin : KartZemin))
            {
                e.Graphics.FillRectangle(zemin, d);
            }
            if (secili)
            {
                using (var serit = new SolidBrush(Mavi))
                {
                    e.Graphics.FillRectangle(serit, d.X, d.Y + 6, 3, d.Height - 12);
                }
            }

            using (var fontUst = new Font("Segoe UI Semibold", 9.75f))
            using (var fontAlt = new Font("Segoe UI", 8.25f))
            {
                TextRenderer.DrawText(e.Graphics, ust, fontUst,
                    new Rectangle(d.X + 12, d.Y + 5, d.Width - 18, 20),
                    secili ? KoyuMavi : Yazi,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);

                TextRenderer.DrawText(e.Graphics, alt, fontAlt,
                    new Rectangle(d.X + 12, d.Y + 25, d.Width - 18, 16),
                    Soluk,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }

            using (var cizgi = new Pen(Color.FromArgb(233, 236, 239)))
            {
                e.Graphics.DrawLine(cizgi, d.X + 10, d.Bottom - 1, d.Right - 10, d.Bottom - 1);
            }
        }

        #endregion

        #region Tasarım

        /// <summary>
        /// Shared tooltip; lblDurum uses it for full error text and lblRozet for the offline
        /// explanation.
        /// </summary>
        private readonly ToolTip _ipucu = new ToolTip();
        private IContainer components = null;

        private Label lblBaslik;
        private Label lblAciklama;
        private Guna2Panel pnlRozet;
        private Label lblRozet;
        private Guna2Panel kartBaglanti;
        private Label lblBaglantiBaslik;
        private ListBox lstProfil;
        private Guna2Button btnYeni;
        private Guna2Button btnDuzenle;
        private Guna2Button btnSil;
        private Guna2Panel kartSirket;
        private Label lblSirketBaslik;
        private Label lblDurum;
        private ListBox lstSirket;
        private Panel pnlAlt;
        private Panel pnlAltCizgi;
        private Label lblSurum;
        private Guna2Button btnBaglan;
        private Guna2Button btnSubeler;
        private Guna2Button btnAc;
        private Guna2Button btnKapat;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the fixed 760×500 layout; the two lists are owner-drawn with ItemHeight 46 to
        /// match SatirCiz, and the badge position set here is replaced by RozetYaz on first use.
        /// </summary>
        private void InitializeComponent()
        {
            lblBaslik = new Label();
            lblAciklama = new Label();
            pnlRozet = new Guna2Panel();
            lblRozet = new Label();
            kartBaglanti = new Guna2Panel();
            lblBaglantiBaslik = new Label();
            lstProfil = new ListBox();
            btnYeni = new Guna2Button();
            btnDuzenle = new Guna2Button();
            btnSil = new Guna2Button();
            kartSirket = new Guna2Panel();
            lblSirketBaslik = new Label();
            lblDurum = new Label();
            lstSirket = new ListBox();
            pnlAlt = new Panel();
            pnlAltCizgi = new Panel();
            lblSurum = new Label();
            btnBaglan = new Guna2Button();
            btnSubeler = new Guna2Button();
            btnAc = new Guna2Button();
            btnKapat = new Guna2Button();
            pnlRozet.SuspendLayout();
            kartBaglanti.SuspendLayout();
            kartSirket.SuspendLayout();
            pnlAlt.SuspendLayout();
            SuspendLayout();

            // lblBaslik
            lblBaslik.AutoSize = true;
            lblBaslik.BackColor = Color.White;
            lblBaslik.Font = new Font("Segoe UI Semibold", 16f);
            lblBaslik.ForeColor = Color.FromArgb(33, 37, 41);
            lblBaslik.Location = new Point(17, 12);
            lblBaslik.Name = "lblBaslik";
            lblBaslik.Size = new Size(168, 30);
            lblBaslik.TabIndex = 0;
            lblBaslik.Text = "Minemex Raporlar";

            // lblAciklama
            lblAciklama.AutoSize = true;
            lblAciklama.BackColor = Color.White;
            lblAciklama.Font = new Font("Segoe UI", 9f);
            lblAciklama.ForeColor = Color.FromArgb(108, 117, 125);
            lblAciklama.Location = new Point(20, 48);
            lblAciklama.Name = "lblAciklama";
            lblAciklama.Size = new Size(420, 15);
            lblAciklama.TabIndex = 1;
            lblAciklama.Text = "Bağlantıyı seçip Bağlan'a basın, sonra raporlarını görmek istediğiniz şirketi seçin.";

            // pnlRozet
            pnlRozet.BackColor = Color.Transparent;
            pnlRozet.BorderRadius = 13;
            pnlRozet.Controls.Add(lblRozet);
            pnlRozet.FillColor = Color.FromArgb(231, 241, 255);
            pnlRozet.Location = new Point(520, 22);
            pnlRozet.Name = "pnlRozet";
            pnlRozet.Size = new Size(220, 28);
            pnlRozet.TabIndex = 2;

            // lblRozet
            lblRozet.BackColor = Color.Transparent;
            lblRozet.Dock = DockStyle.Fill;
            lblRozet.Font = new Font("Segoe UI Semibold", 8.5f);
            lblRozet.ForeColor = Color.FromArgb(31, 97, 141);
            lblRozet.Location = new Point(0, 0);
            lblRozet.Name = "lblRozet";
            lblRozet.Size = new Size(220, 28);
            lblRozet.TabIndex = 0;
            lblRozet.Text = "●  Merkez kontrol ediliyor…";
            lblRozet.TextAlign = ContentAlignment.MiddleCenter;

            // kartBaglanti
            kartBaglanti.BackColor = Color.Transparent;
            kartBaglanti.BorderColor = Color.FromArgb(222, 226, 230);
            kartBaglanti.BorderRadius = 8;
            kartBaglanti.BorderThickness = 1;
            kartBaglanti.Controls.Add(lblBaglantiBaslik);
            kartBaglanti.Controls.Add(lstProfil);
            kartBaglanti.Controls.Add(btnYeni);
            kartBaglanti.Controls.Add(btnDuzenle);
            kartBaglanti.Controls.Add(btnSil);
            kartBaglanti.FillColor = Color.FromArgb(248, 249, 250);
            kartBaglanti.Location = new Point(20, 84);
            kartBaglanti.Name = "kartBaglanti";
            kartBaglanti.Size = new Size(350, 340);
            kartBaglanti.TabIndex = 3;

            // lblBaglantiBaslik
            lblBaglantiBaslik.AutoSize = true;
            lblBaglantiBaslik.BackColor = Color.FromArgb(248, 249, 250);
            lblBaglantiBaslik.Font = new Font("Segoe UI Semibold", 8f);
            lblBaglantiBaslik.ForeColor = Color.FromArgb(108, 117, 125);
            lblBaglantiBaslik.Location = new Point(14, 12);
            lblBaglantiBaslik.Name = "lblBaglantiBaslik";
            lblBaglantiBaslik.Size = new Size(80, 13);
            lblBaglantiBaslik.TabIndex = 0;
            lblBaglantiBaslik.Text = "BAĞLANTILAR";

            // lstProfil
            lstProfil.BackColor = Color.FromArgb(248, 249, 250);
            lstProfil.BorderStyle = BorderStyle.None;
            lstProfil.DrawMode = DrawMode.OwnerDrawFixed;
            lstProfil.Font = new Font("Segoe UI", 9.75f);
            lstProfil.IntegralHeight = false;
            lstProfil.ItemHeight = 46;
            lstProfil.Location = new Point(8, 34);
            lstProfil.Name = "lstProfil";
            lstProfil.Size = new Size(334, 252);
            lstProfil.TabIndex = 1;
            lstProfil.DrawItem += lstProfil_DrawItem;
            lstProfil.SelectedIndexChanged += lstProfil_SelectedIndexChanged;
            lstProfil.DoubleClick += lstProfil_DoubleClick;

            // btnYeni
            btnYeni.BorderColor = Color.FromArgb(206, 212, 218);
            btnYeni.BorderRadius = 6;
            btnYeni.BorderThickness = 1;
            btnYeni.Cursor = Cursors.Hand;
            btnYeni.FillColor = Color.White;
            btnYeni.Font = new Font("Segoe UI Semibold", 9f);
            btnYeni.ForeColor = Color.FromArgb(41, 128, 185);
            btnYeni.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnYeni.Location = new Point(12, 296);
            btnYeni.Name = "btnYeni";
            btnYeni.Size = new Size(100, 32);
            btnYeni.TabIndex = 2;
            btnYeni.Text = "+ Yeni";
            btnYeni.Click += btnYeni_Click;

            // btnDuzenle
            btnDuzenle.BorderColor = Color.FromArgb(206, 212, 218);
            btnDuzenle.BorderRadius = 6;
            btnDuzenle.BorderThickness = 1;
            btnDuzenle.Cursor = Cursors.Hand;
            btnDuzenle.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            btnDuzenle.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            btnDuzenle.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnDuzenle.FillColor = Color.White;
            btnDuzenle.Font = new Font("Segoe UI Semibold", 9f);
            btnDuzenle.ForeColor = Color.FromArgb(73, 80, 87);
            btnDuzenle.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnDuzenle.Location = new Point(120, 296);
            btnDuzenle.Name = "btnDuzenle";
            btnDuzenle.Size = new Size(100, 32);
            btnDuzenle.TabIndex = 3;
            btnDuzenle.Text = "Düzenle";
            btnDuzenle.Click += btnDuzenle_Click;

            // btnSil
            btnSil.BorderColor = Color.FromArgb(220, 53, 69);
            btnSil.BorderRadius = 6;
            btnSil.BorderThickness = 1;
            btnSil.Cursor = Cursors.Hand;
            btnSil.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            btnSil.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            btnSil.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnSil.FillColor = Color.White;
            btnSil.Font = new Font("Segoe UI Semibold", 9f);
            btnSil.ForeColor = Color.FromArgb(220, 53, 69);
            btnSil.HoverState.FillColor = Color.FromArgb(253, 237, 239);
            btnSil.Location = new Point(238, 296);
            btnSil.Name = "btnSil";
            btnSil.Size = new Size(100, 32);
            btnSil.TabIndex = 4;
            btnSil.Text = "Sil";
            btnSil.Click += btnSil_Click;

            // kartSirket
            kartSirket.BackColor = Color.Transparent;
            kartSirket.BorderColor = Color.FromArgb(222, 226, 230);
            kartSirket.BorderRadius = 8;
            kartSirket.BorderThickness = 1;
            kartSirket.Controls.Add(lblSirketBaslik);
            kartSirket.Controls.Add(lblDurum);
            kartSirket.Controls.Add(lstSirket);
            kartSirket.FillColor = Color.FromArgb(248, 249, 250);
            kartSirket.Location = new Point(390, 84);
            kartSirket.Name = "kartSirket";
            kartSirket.Size = new Size(350, 340);
            kartSirket.TabIndex = 4;

            // lblSirketBaslik
            lblSirketBaslik.AutoSize = true;
            lblSirketBaslik.BackColor = Color.FromArgb(248, 249, 250);
            lblSirketBaslik.Font = new Font("Segoe UI Semibold", 8f);
            lblSirketBaslik.ForeColor = Color.FromArgb(108, 117, 125);
            lblSirketBaslik.Location = new Point(14, 12);
            lblSirketBaslik.Name = "lblSirketBaslik";
            lblSirketBaslik.Size = new Size(62, 13);
            lblSirketBaslik.TabIndex = 0;
            lblSirketBaslik.Text = "ŞİRKETLER";

            // lblDurum
            lblDurum.BackColor = Color.FromArgb(248, 249, 250);
            lblDurum.Font = new Font("Segoe UI", 9f);
            lblDurum.ForeColor = Color.FromArgb(108, 117, 125);
            lblDurum.Location = new Point(14, 32);
            lblDurum.Name = "lblDurum";
            lblDurum.Size = new Size(322, 34);
            lblDurum.TabIndex = 1;
            lblDurum.Text = "Henüz bağlanılmadı.";

            // lstSirket
            lstSirket.BackColor = Color.FromArgb(248, 249, 250);
            lstSirket.BorderStyle = BorderStyle.None;
            lstSirket.DrawMode = DrawMode.OwnerDrawFixed;
            lstSirket.Font = new Font("Segoe UI", 9.75f);
            lstSirket.IntegralHeight = false;
            lstSirket.ItemHeight = 46;
            lstSirket.Location = new Point(8, 72);
            lstSirket.Name = "lstSirket";
            lstSirket.Size = new Size(334, 258);
            lstSirket.TabIndex = 2;
            lstSirket.DrawItem += lstSirket_DrawItem;
            lstSirket.SelectedIndexChanged += lstSirket_SelectedIndexChanged;
            lstSirket.DoubleClick += lstSirket_DoubleClick;

            // pnlAlt
            pnlAlt.BackColor = Color.FromArgb(248, 249, 250);
            pnlAlt.Controls.Add(pnlAltCizgi);
            pnlAlt.Controls.Add(lblSurum);
            pnlAlt.Controls.Add(btnBaglan);
            pnlAlt.Controls.Add(btnSubeler);
            pnlAlt.Controls.Add(btnAc);
            pnlAlt.Controls.Add(btnKapat);
            pnlAlt.Dock = DockStyle.Bottom;
            pnlAlt.Location = new Point(0, 440);
            pnlAlt.Name = "pnlAlt";
            pnlAlt.Size = new Size(760, 60);
            pnlAlt.TabIndex = 5;

            // pnlAltCizgi
            pnlAltCizgi.BackColor = Color.FromArgb(222, 226, 230);
            pnlAltCizgi.Dock = DockStyle.Top;
            pnlAltCizgi.Location = new Point(0, 0);
            pnlAltCizgi.Name = "pnlAltCizgi";
            pnlAltCizgi.Size = new Size(760, 1);
            pnlAltCizgi.TabIndex = 0;

            // lblSurum
            lblSurum.AutoSize = true;
            lblSurum.Font = new Font("Segoe UI", 8.25f);
            lblSurum.ForeColor = Color.FromArgb(173, 181, 189);
            lblSurum.Location = new Point(20, 23);
            lblSurum.Name = "lblSurum";
            lblSurum.Size = new Size(40, 13);
            lblSurum.TabIndex = 1;
            lblSurum.Text = "v1.0.0";

            // btnBaglan
            btnBaglan.BorderRadius = 6;
            btnBaglan.Cursor = Cursors.Hand;
            btnBaglan.DisabledState.FillColor = Color.FromArgb(233, 236, 239);
            btnBaglan.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnBaglan.FillColor = Color.FromArgb(41, 128, 185);
            btnBaglan.Font = new Font("Segoe UI Semibold", 9.75f);
            btnBaglan.ForeColor = Color.White;
            btnBaglan.HoverState.FillColor = Color.FromArgb(31, 97, 141);
            btnBaglan.Location = new Point(146, 12);
            btnBaglan.Name = "btnBaglan";
            btnBaglan.Size = new Size(130, 36);
            btnBaglan.TabIndex = 2;
            btnBaglan.Text = "Bağlan";
            btnBaglan.Click += btnBaglan_Click;

            // btnSubeler
            btnSubeler.BorderColor = Color.FromArgb(206, 212, 218);
            btnSubeler.BorderRadius = 6;
            btnSubeler.BorderThickness = 1;
            btnSubeler.Cursor = Cursors.Hand;
            btnSubeler.DisabledState.BorderColor = Color.FromArgb(233, 236, 239);
            btnSubeler.DisabledState.FillColor = Color.FromArgb(248, 249, 250);
            btnSubeler.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnSubeler.FillColor = Color.White;
            btnSubeler.Font = new Font("Segoe UI Semibold", 9.75f);
            btnSubeler.ForeColor = Color.FromArgb(41, 128, 185);
            btnSubeler.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnSubeler.Location = new Point(290, 12);
            btnSubeler.Name = "btnSubeler";
            btnSubeler.Size = new Size(152, 36);
            btnSubeler.TabIndex = 5;
            btnSubeler.Text = "Şube Karşılaştırma";
            btnSubeler.Click += btnSubeler_Click;

            // btnAc
            btnAc.BorderRadius = 6;
            btnAc.Cursor = Cursors.Hand;
            btnAc.DisabledState.FillColor = Color.FromArgb(233, 236, 239);
            btnAc.DisabledState.ForeColor = Color.FromArgb(173, 181, 189);
            btnAc.FillColor = Color.FromArgb(41, 128, 185);
            btnAc.Font = new Font("Segoe UI Semibold", 9.75f);
            btnAc.ForeColor = Color.White;
            btnAc.HoverState.FillColor = Color.FromArgb(31, 97, 141);
            btnAc.Location = new Point(456, 12);
            btnAc.Name = "btnAc";
            btnAc.Size = new Size(150, 36);
            btnAc.TabIndex = 3;
            btnAc.Text = "Raporları Aç";
            btnAc.Click += btnAc_Click;

            // btnKapat
            btnKapat.BorderColor = Color.FromArgb(206, 212, 218);
            btnKapat.BorderRadius = 6;
            btnKapat.BorderThickness = 1;
            btnKapat.Cursor = Cursors.Hand;
            btnKapat.FillColor = Color.White;
            btnKapat.Font = new Font("Segoe UI Semibold", 9.75f);
            btnKapat.ForeColor = Color.FromArgb(73, 80, 87);
            btnKapat.HoverState.FillColor = Color.FromArgb(241, 245, 249);
            btnKapat.Location = new Point(620, 12);
            btnKapat.Name = "btnKapat";
            btnKapat.Size = new Size(120, 36);
            btnKapat.TabIndex = 4;
            btnKapat.Text = "Kapat";
            btnKapat.Click += btnKapat_Click;

            // BaglantiForm
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(760, 500);
            Controls.Add(kartSirket);
            Controls.Add(kartBaglanti);
            Controls.Add(pnlRozet);
            Controls.Add(lblAciklama);
            Controls.Add(lblBaslik);
            Controls.Add(pnlAlt);
            Font = new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "BaglantiForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Minemex Raporlar";
            pnlRozet.ResumeLayout(false);
            kartBaglanti.ResumeLayout(false);
            kartBaglanti.PerformLayout();
            kartSirket.ResumeLayout(false);
            kartSirket.PerformLayout();
            pnlAlt.ResumeLayout(false);
            pnlAlt.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
