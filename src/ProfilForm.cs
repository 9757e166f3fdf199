/*
 * Edits one connection profile: a name, a near and a far server address, and either Windows
 * sign-in or a SQL user and password. The constructor fills the boxes from a given profile, or
 * from defaults for a new one. KutulardanProfil turns the boxes into a profile, which both buttons
 * use. Kaydet checks it with Eksik and then either writes it back into the given object or hands
 * it out as Profil, closing with OK. Dene opens a test connection to each filled address and lists
 * the outcome per address in lblSonuc, without saving anything.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace ZenvaBex
{
    /// <summary>
    /// Bir BAĞLANTI PROFİLİNİN düzenleme ekranı — Yeni / Düzenle ikisi de bu form.
    /// Verilen bir Profil nesnesi düzenlenir, verilmemişse yeni bir tane oluşturulur ve geri döner.
    /// </summary>
    public partial class ProfilForm : Form
    {
        private readonly BaglantiProfili _mevcut;          // null → yeni profil
        private readonly HashSet<string> _digerAdlar;      // aynı isimle ikinci profili engelle

        /// <summary>Kaydet'e basıldıktan sonra sahibin okuyacağı sonuç.</summary>
        internal BaglantiProfili Profil { get; private set; }

        /// <param name="mevcut">Düzenlenecek profil; null ise yeni bağlantı.</param>
        /// <param name="digerAdlar">Zaten kullanılan profil adları (düzenlenen hariç).</param>
        internal ProfilForm(BaglantiProfili mevcut, IEnumerable<string> digerAdlar)
        {
            InitializeComponent();
            Icon = IkonYardimci.Uygulama;
            _mevcut = mevcut;
            // Name matching ignores case under the current culture, so "merkez" is rejected when
            // "Merkez" exists.
            _digerAdlar = new HashSet<string>(digerAdlar, StringComparer.CurrentCultureIgnoreCase);

            if (mevcut != null)
            {
                lblBaslik.Text = "Bağlantıyı Düzenle";
                txtAd.Text = mevcut.Ad;
                txtYakin.Text = mevcut.YakinAdres;
                txtUzak.Text = mevcut.UzakAdres;
                chkWindows.Checked = mevcut.WindowsKimligi;
                txtKullanici.Text = mevcut.Kullanici;
                // A stored password is never shown; the label marks it as saved, and leaving the
                // box empty keeps it (see KutulardanProfil).
                if (mevcut.Sifre.Length > 0)
                {
                    lblSifre.Text = "SQL ŞİFRE · KAYITLI";
                    txtSifre.PlaceholderText = "";
                }
            }
            else
                txtKullanici.Text = "Minemex";
            // Called by hand because assigning false to an unchecked box raises no CheckedChanged,
            // so the boxes would not get their starting state otherwise.
            chkWindows_CheckedChanged(null, EventArgs.Empty);
        }

        private void chkWindows_CheckedChanged(object sender, EventArgs e)
        {
            // Disabled boxes keep their text, so KutulardanProfil still copies user and password
            // even under Windows sign-in.
            txtKullanici.Enabled = txtSifre.Enabled = !chkWindows.Checked;
        }

        /// <summary>Kutulardaki değerlerden bir profil kurar; şifre boşsa mevcut şifre korunur.</summary>
        private BaglantiProfili KutulardanProfil()
        {
            var p = new BaglantiProfili
            {
                Ad = txtAd.Text.Trim(),
                YakinAdres = txtYakin.Text.Trim(),
                UzakAdres = txtUzak.Text.Trim(),
                WindowsKimligi = chkWindows.Checked,
                Kullanici = txtKullanici.Text.Trim(),
                Sifre = txtSifre.Text.Length > 0 ? txtSifre.Text : (_mevcut?.Sifre ?? ""),
            };
            return p;
        }

        /// <summary>Kaydetmeye engel bir eksik varsa metnini, yoksa null döndürür.</summary>
        private string Eksik(BaglantiProfili p)
        {
            if (p.Ad.Length == 0) return "Bağlantıya bir ad verin.";
            // The name checked here is already trimmed, so " Merkez " counts as a duplicate of
            // "Merkez".
            if (_digerAdlar.Contains(p.Ad)) return "Bu adla başka bir bağlantı var.";
            if (p.YakinAdres.Length == 0 && p.UzakAdres.Length == 0)
                return "En az bir adres girin (yakın ya da uzak).";
            // User and password are only required for SQL sign-in.
            if (!p.WindowsKimligi && p.Kullanici.Length == 0) return "SQL kullanıcı adını girin.";
            if (!p.WindowsKimligi && p.Sifre.Length == 0) return "SQL şifresini girin.";
            return null;
        }

        private void btnKaydet_Click(object sender, EventArgs e)
        {
            BaglantiProfili p = KutulardanProfil();
            string hata = Eksik(p);
            if (hata != null)
            {
                SonucYaz(hata, Color.FromArgb(220, 53, 69));
                return;
            }

            if (_mevcut != null)
            {
                // Both sides are trimmed strings, so whitespace-only edits do not count as a
                // change.
                bool adresDegisti = _mevcut.YakinAdres != p.YakinAdres || _mevcut.UzakAdres != p.UzakAdres;
                _mevcut.Ad = p.Ad;
                _mevcut.YakinAdres = p.YakinAdres;
                _mevcut.UzakAdres = p.UzakAdres;
                _mevcut.WindowsKimligi = p.WindowsKimligi;
                _mevcut.Kullanici = p.Kullanici;
                _mevcut.SifreKorumali = p.SifreKorumali;
                if (adresDegisti) _mevcut.SonAdresTuru = "";   // adresler değişince "son çalışan" bozuldu
                // The caller's object is changed in place, and Profil returns that same instance.
                Profil = _mevcut;
            }
            else
                Profil = p;
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>Formdaki ad/adres/kimlik bilgileriyle bağlantıyı dener — kaydetmeden.</summary>
        private async void btnDene_Click(object sender, EventArgs e)
        {
            var p = KutulardanProfil();
            if (p.YakinAdres.Length == 0 && p.UzakAdres.Length == 0)
            {
                SonucYaz("En az bir adres girin (yakın ya da uzak).", Color.FromArgb(220, 53, 69));
                return;
            }
            // Both buttons stay off during the awaits, so neither a second test nor a save can
            // start mid-test.
            btnKaydet.Enabled = btnDene.Enabled = false;
            SonucYaz("Deneniyor…", Color.FromArgb(108, 117, 125));
            var satirlar = new List<string>();
            bool hepsi = true;
            try
            {
                // Near is tried first with a 4-second timeout, then far with 12; each connection
                // targets the master database.
                foreach (var (ad, adres, saniye) in new[] { ("Yakın", p.YakinAdres, 4),
                                                            ("Uzak", p.UzakAdres, 12) })
                {
                    // Empty addresses are skipped, so with only one address filled, hepsi depends
                    // on that one alone.
                    if (adres.Length == 0) continue;
                    var sure = Stopwatch.StartNew();
                    try
                    {
                        using (var conn = new SqlConnection(SqlBaglanti.BaglantiCumlesi(p, adres, saniye, "master")))
                        {
                            await conn.OpenAsync();
                        }
                        satirlar.Add($"✓ {ad}: bağlandı ({sure.Elapsed.TotalSeconds:0.0} sn)");
                    }
                    catch (System.Data.SqlClient.SqlException ex)
                    {
                        hepsi = false;
                        satirlar.Add($"✕ {ad}: {SqlBaglanti.KisaHata(ex)}");
                    }
                    catch (Exception ex)
                    {
                        hepsi = false;
                        satirlar.Add($"✕ {ad}: {ex.Message}");
                    }
                    // Each result is shown in neutral gray as soon as it arrives, before the next
                    // address is tried.
                    SonucYaz(string.Join("\n", satirlar), Color.FromArgb(108, 117, 125));
                }
            }
            finally
            {
                btnKaydet.Enabled = btnDene.Enabled = true;
            }
            // Green only if every attempted address connected; otherwise amber. Example: near
            // fails and far succeeds, giving amber.
            SonucYaz(string.Join("\n", satirlar), hepsi ? Color.FromArgb(25, 135, 84) : Color.FromArgb(133, 100, 4));
        }

        private void SonucYaz(string metin, Color renk)
        {
            lblSonuc.Text = metin;
            lblSonuc.ForeColor = renk;
        }
    }
}
