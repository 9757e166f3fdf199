/*
 * Shows a report model as paged preview, saves it as PDF and sends it to a printer.
 * BaskiOnizlemeForm lays the content out into pages with RaporBaskisi.Diz, tracks the current page
 * index, computes a zoom scale and hands document, page and scale to BaskiSayfasi, which draws
 * that one page through RaporBaskisi.Ciz. A change of orientation re-lays out the whole document,
 * while a change of zoom or window size only recomputes scale and position. Printing uses one
 * PrintDocument: btnYazdir_Click sets _yazilan before Print and clears it afterwards, BeginPrint
 * turns the chosen range into indexes, and PrintPage draws from _yazilan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Guna.UI2.WinForms;

namespace ZenvaBex
{
    /// <summary>Tek bir sayfayı gösteren panel — kaydırmalı görünüm buradan oluşturulur.</summary>
    internal sealed class BaskiSayfasi : Control
    {
        /// <summary>
        /// Null until Goster is first called; while it is null, OnPaint draws nothing, not even the
        /// border.
        /// </summary>
        private RaporBaskisi.Belge _belge;
        private int _sayfa;
        /// <summary>
        /// Screen pixels per model unit; Goster sets it together with the control's size.
        /// </summary>
        private float _olcek = 1f;

        public BaskiSayfasi()
        {
            // All drawing goes through OnPaint with double buffering, and ResizeRedraw repaints
            // whenever Goster changes Size.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                   | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
        }

        internal void Goster(RaporBaskisi.Belge belge, int sayfa, float olcek)
        {
            _belge = belge;
            _sayfa = sayfa;
            _olcek = olcek;
            // Size is the paper size times the scale, rounded up: a 600-unit-wide sheet at scale
            // 0.75 gives 450 pixels, and at 0.501 gives 301.
            Size = new Size((int)Math.Ceiling(belge.Kagit.Width * olcek),
                            (int)Math.Ceiling(belge.Kagit.Height * olcek));
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_belge == null || _sayfa < 0 || _sayfa >= _belge.Sayfalar.Count) return;
            // Save and Restore limit the scale to the page content, so the border drawn afterwards
            // stays one pixel wide at every zoom.
            GraphicsState durum = e.Graphics.Save();
            e.Graphics.ScaleTransform(_olcek, _olcek);
            RaporBaskisi.Ciz(e.Graphics, _belge.Sayfalar[_sayfa]);
            e.Graphics.Restore(durum);
            using (Pen kenar = new Pen(Color.FromArgb(206, 212, 218)))
                e.Graphics.DrawRectangle(kenar, 0, 0, Width - 1, Height - 1);
        }
    }

    /// <summary>
    /// Her rapor ekranındaki "Yazdır / PDF" düğmesinin açtığı ön izleme ve baskı penceresi.
    /// Belge, <see cref="RaporBaskisi.Icerik"/> modelinden üretilir.
    /// </summary>
    public partial class BaskiOnizlemeForm : Form
    {
        /// <summary>
        /// Fixed for the form's lifetime; every layout, including the one for a different printer
        /// paper, is rebuilt from this model.
        /// </summary>
        private readonly RaporBaskisi.Icerik _icerik;
        /// <summary>
        /// Document shown on screen; disposed when Diz replaces it or when the form closes.
        /// </summary>
        private RaporBaskisi.Belge _belge;
        private int _sayfa;
        /// <summary>
        /// False while the constructor fills the combo boxes, so the SelectedIndexChanged events
        /// they raise do not run Diz early.
        /// </summary>
        private bool _hazir;

        // Yazdirma.PrintPage gecici olarak farkli bir belgeye (ayni icerigin secilen kagida gore yeniden dizilmis hali) baktirir.
        private RaporBaskisi.Belge _yazilan;
        /// <summary>
        /// Zero-based indexes into _yazilan.Sayfalar: BeginPrint sets both and PrintPage advances
        /// _siradaki.
        /// </summary>
        private int _siradaki;
        private int _sonSayfa;

        internal BaskiOnizlemeForm(RaporBaskisi.Icerik icerik)
        {
            InitializeComponent();
            Icon = IkonYardimci.Uygulama;
            _icerik = icerik;

            lblAlt.Text = icerik.Baslik + (string.IsNullOrEmpty(icerik.KisaBilgi) ? "" : " · " + icerik.KisaBilgi);
            cmbYon.Items.AddRange(new object[] { "Dikey sayfa", "Yatay sayfa" });
            // Setting SelectedIndex raises cmbYon_SelectedIndexChanged, but Diz returns at once
            // because _hazir is still false.
            cmbYon.SelectedIndex = RaporBaskisi.YatayOlmali(icerik) ? 1 : 0;
            cmbYakinlik.Items.AddRange(new object[] { "Sayfaya sığdır", "Genişliğe sığdır", "%100", "%150" });
            cmbYakinlik.SelectedIndex = 0;

            _yazdirma.DocumentName = icerik.Baslik;
            _yazdirma.BeginPrint += Yazdirma_BeginPrint;
            _yazdirma.PrintPage += Yazdirma_PrintPage;

            pnlSayfa.Resize += (s, e) => Yerlestir();
            pnlSayfa.MouseWheel += Sayfa_MouseWheel;
            sayfaGorunumu.MouseWheel += Sayfa_MouseWheel;
            // Clicking the page gives it focus so that wheel messages arrive; Sayfa_MouseWheel
            // then handles them from the panel.
            sayfaGorunumu.MouseDown += (s, e) => sayfaGorunumu.Focus();
            // Disposes both the on-screen document and the print document when the window closes.
            FormClosed += (s, e) => { _belge?.Dispose(); _yazdirma.Dispose(); };
            // From here on a combo change lays the document out again; the explicit Diz below
            // produces the first layout.
            _hazir = true;

            Diz();
            EkranaSigdir.Bagla(this);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this is already set when the
        /// constructor attaches its handlers.
        /// </summary>
        private readonly PrintDocument _yazdirma = new PrintDocument();

        /// <summary>Seçili sayfa yönüyle rapor modelini (yeniden) sayfalandırır.</summary>
        private void Diz()
        {
            if (!_hazir) return;
            Cursor = Cursors.WaitCursor;
            try
            {
                RaporBaskisi.Belge eski = _belge;
                // The new layout is built before the old one is disposed, so _belge never points
                // at a disposed document.
                _belge = RaporBaskisi.Diz(_icerik, cmbYon.SelectedIndex == 1, RaporBaskisi.A4);
                eski?.Dispose();
                // Keeps the page index valid when the new layout has fewer pages: index 4 with 3
                // new pages becomes 2.
                _sayfa = Math.Min(_sayfa, _belge.Sayfalar.Count - 1);
                SayfaGoster();
            }
            finally { Cursor = Cursors.Default; }
        }

        private void SayfaGoster()
        {
            int toplam = _belge.Sayfalar.Count;
            // Shows a one-based number: index 0 of 3 pages gives "Sayfa 1 / 3" and disables the
            // previous button.
            lblSayfa.Text = "Sayfa " + (_sayfa + 1) + " / " + toplam;
            btnOnceki.Enabled = _sayfa > 0;
            btnSonraki.Enabled = _sayfa < toplam - 1;
            Yerlestir();
            // Runs after Yerlestir so every page change starts at the top of the page.
            pnlSayfa.AutoScrollPosition = Point.Empty;
        }

        /// <summary>Sayfa boyutunu ve yerini pencere genişliğine + seçili yakınlık kipine göre ayarlar.</summary>
        private void Yerlestir()
        {
            // Skips the work before the first layout and while the panel is too narrow to give a
            // useful scale.
            if (_belge == null || pnlSayfa.ClientSize.Width < 50) return;
            float ozdekDpi;
            using (Graphics g = CreateGraphics()) ozdekDpi = g.DpiX;
            float ozdek = ozdekDpi / 72f;                  // 1 punto'luk modelin bu ekrandaki ölçeği
            SizeF kagit = _belge.Kagit;
            // Subtracting 40 leaves a 20-pixel margin on each side, matching the offset of 20 used
            // when placing the page.
            int w = pnlSayfa.ClientSize.Width - 40, h = pnlSayfa.ClientSize.Height - 40;
            float olcek;
            switch (cmbYakinlik.SelectedIndex)
            {
                // Width fit also subtracts the scrollbar width, because a page taller than the
                // panel brings up the vertical scrollbar.
                case 1: olcek = (w - SystemInformation.VerticalScrollBarWidth) / kagit.Width; break;
                case 2: olcek = ozdek; break;
                case 3: olcek = ozdek * 1.5f; break;
                // Fit to page takes the smaller ratio: with w 1020, h 614 and paper 600×840, the
                // ratios are 1.7 and 0.731, so 0.731 is used.
                default: olcek = Math.Min(w / kagit.Width, h / kagit.Height); break;
            }
            // The scale never drops below 0.2, however small the window gets.
            olcek = Math.Max(0.2f, olcek);
            sayfaGorunumu.Goster(_belge, _sayfa, olcek);
            Point kaydirma = pnlSayfa.AutoScrollPosition;
            // Centres the page, keeping it at least 20 pixels from the left; AutoScrollPosition is
            // negative when scrolled, so adding it keeps the page in place within the scrolled
            // panel.
            sayfaGorunumu.Location = new Point(Math.Max(20, (pnlSayfa.ClientSize.Width - sayfaGorunumu.Width) / 2) + kaydirma.X, 20 + kaydirma.Y);
        }

        /// <summary>fark kadar sayfa ileri (pozitif) / geri (negatif). Sınırlarda sessizce durur.</summary>
        private void SayfaDegistir(int fark)
        {
            if (_belge == null) return;
            // Clamps to the valid range, which is how Home (−_sayfa) reaches page 0 and End (page
            // count) reaches the last page.
            int yeni = Math.Max(0, Math.Min(_belge.Sayfalar.Count - 1, _sayfa + fark));
            // Already at an edge: returns so the scroll position is not reset.
            if (yeni == _sayfa) return;
            _sayfa = yeni;
            SayfaGoster();
        }

        /// <summary>
        /// Fare tekerleği: sayfa kaydırılabiliyorsa önce içerik kaydırılır; uç noktaya varılınca sayfa değişir
        /// ve görünüm sayfa başına döner. "Sayfaya sığdır" kipinde tekerlek doğrudan sayfa değiştirir.
        /// </summary>
        private void Sayfa_MouseWheel(object sender, MouseEventArgs e)
        {
            // The page's wheel message also reaches the panel (Windows forwards it to the parent,
            // Mono sends it there first), so one notch is handled once, from the panel.
            if (sender == sayfaGorunumu) return;
            // In fit-to-page mode the whole page is visible, so each notch turns the page.
            bool sigdir = cmbYakinlik.SelectedIndex == 0;
            VScrollProperties dikey = pnlSayfa.VerticalScroll;
            // Bottom is reached when the scroll offset hits Maximum − LargeChange, with one pixel
            // of tolerance; with no scrollbar the view counts as both top and bottom.
            bool altta = !dikey.Visible || -pnlSayfa.AutoScrollPosition.Y >= dikey.Maximum - dikey.LargeChange - 1;
            bool ustte = !dikey.Visible || pnlSayfa.AutoScrollPosition.Y >= 0;
            // A negative delta means the wheel turned down, which moves to the next page.
            if (e.Delta < 0 && (sigdir || altta)) SayfaDegistir(1);
            else if (e.Delta > 0 && (sigdir || ustte)) SayfaDegistir(-1);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Seçili kutunun içindeyken (ör. ayarlar) tuşlar onlara gitsin.
            if (!cmbYon.Focused && !cmbYakinlik.Focused)
            {
                switch (keyData)
                {
                    case Keys.Next: case Keys.Right: SayfaDegistir(1); return true;
                    case Keys.Prior: case Keys.Left: SayfaDegistir(-1); return true;
                    case Keys.Home: SayfaDegistir(-_sayfa); return true;
                    case Keys.End: SayfaDegistir(_belge.Sayfalar.Count); return true;
                }
            }
            // Escape closes the window even while a combo box has focus.
            if (keyData == Keys.Escape) { Close(); return true; }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        // ── Arayüz olayları ──────────────────────────────────────────────────

        private void cmbYon_SelectedIndexChanged(object sender, EventArgs e) => Diz();

        private void cmbYakinlik_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Zoom changes only rescale and reposition the page; pagination stays as it is.
            Yerlestir();
            pnlSayfa.AutoScrollPosition = Point.Empty;
        }

        private void btnOnceki_Click(object sender, EventArgs e) => SayfaDegistir(-1);

        private void btnSonraki_Click(object sender, EventArgs e) => SayfaDegistir(1);

        private void btnPdf_Click(object sender, EventArgs e)
        {
            string dosyaAdi = string.IsNullOrWhiteSpace(_icerik.DosyaAdi) ? _icerik.Baslik : _icerik.DosyaAdi;
            // Each character that a file name cannot contain becomes '_', so a title with '/' or
            // ':' still gives a usable default name.
            foreach (char gecersiz in Path.GetInvalidFileNameChars()) dosyaAdi = dosyaAdi.Replace(gecersiz, '_');

            using (SaveFileDialog kaydet = new SaveFileDialog
            {
                Title = "PDF Olarak Kaydet",
                Filter = "PDF Belgesi (*.pdf)|*.pdf",
                FileName = dosyaAdi + ".pdf",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                OverwritePrompt = true
            })
            {
                // Cancelling the dialog returns without writing anything.
                if (kaydet.ShowDialog(this) != DialogResult.OK) return;
                try
                {
                    Cursor = Cursors.WaitCursor;
                    RaporBaskisi.PdfKaydet(_belge, kaydet.FileName);
                    // The notification is sent only after PdfKaydet returns without throwing.
                    RaporBildirimi.Bildir("Raporlar · PDF Kaydet", true, null,
                        _icerik.Baslik + "\n" + _icerik.KisaBilgi + " · " + _belge.Sayfalar.Count + " sayfa\n" +
                        "Dosya: " + kaydet.FileName);
                }
                catch (IOException hata)
                {
                    // IOException is caught before the general handler and gets a hint that the
                    // file may be open in another program.
                    MessageBox.Show(this, "Dosya yazılamadı. PDF görüntüleyicide açıksa kapatıp tekrar deneyin.\n\n" + hata.Message,
                        "PDF Olarak Kaydet", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                catch (Exception hata)
                {
                    MessageBox.Show(this, "Dosya yazılamadı:\n\n" + hata.Message, "PDF Olarak Kaydet",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                finally { Cursor = Cursors.Default; }

                // Runs only after a successful save; the finally block has already restored the
                // cursor.
                if (MessageBox.Show(this, "PDF kaydedildi:\n" + kaydet.FileName + "\n\nDosya açılsın mı?", "PDF Olarak Kaydet",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    // UseShellExecute opens the file with the program the system associates with
                    // .pdf.
                    try { Process.Start(new ProcessStartInfo(kaydet.FileName) { UseShellExecute = true }); }
                    catch (Exception hata) { MessageBox.Show(this, "Dosya açılamadı (bu bilgisayarda PDF görüntüleyici olmayabilir):\n\n" + hata.Message, "PDF Olarak Kaydet", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
                }
            }
        }

        private void btnYazdir_Click(object sender, EventArgs e)
        {
            // With no printer installed, the user is pointed to PDF export instead.
            if (PrinterSettings.InstalledPrinters.Count == 0)
            {
                MessageBox.Show(this, "Bu bilgisayarda kurulu yazıcı yok.\n\nRaporu \"PDF Kaydet\" ile dosya olarak alabilirsiniz.",
                    "Yazdır", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            int toplam = _belge.Sayfalar.Count;
            try
            {
                PrinterSettings ayar = _yazdirma.PrinterSettings;
                // The allowed range comes from the on-screen page count; BeginPrint clamps it
                // again to the document actually printed.
                ayar.MinimumPage = 1; ayar.MaximumPage = toplam; ayar.FromPage = 1; ayar.ToPage = toplam;
                ayar.PrintRange = PrintRange.AllPages;

                PrintDialog diyalog = new PrintDialog
                {
                    Document = _yazdirma,
                    UseEXDialog = true,          // sistemin modern baskı diyaloğu
                    AllowSomePages = toplam > 1,
                    AllowSelection = false
                };
                using (PrintDialog d = diyalog) { if (d.ShowDialog(this) != DialogResult.OK) return; }

                bool yatay = cmbYon.SelectedIndex == 1;
                // A4 is chosen when the printer lists it; otherwise the printer's current paper
                // stays selected.
                PaperSize kagit = _yazdirma.PrinterSettings.PaperSizes.Cast<PaperSize>().FirstOrDefault(p => p.Kind == PaperKind.A4);
                if (kagit != null) _yazdirma.DefaultPageSettings.PaperSize = kagit;
                _yazdirma.DefaultPageSettings.Landscape = yatay;

                // Seçili kâğıt A4'ten 3 puntodan fazla farklıysa belge o kâğıdın boyutuna göre yeniden sayfalandırılır.
                PaperSize secili = _yazdirma.DefaultPageSettings.PaperSize;
                // PaperSize is in hundredths of an inch, and multiplying by 0.72 converts it to
                // points: 827 becomes about 595.4.
                SizeF kagitPt = new SizeF(secili.Width * 0.72f, secili.Height * 0.72f);
                // The shorter and longer sides are compared, so orientation does not matter; a gap
                // above 3 points on either side leads to a new layout for that paper.
                bool olceklendir = Math.Abs(Math.Min(kagitPt.Width, kagitPt.Height) - RaporBaskisi.A4.Width) > 3f
                                || Math.Abs(Math.Max(kagitPt.Width, kagitPt.Height) - RaporBaskisi.A4.Height) > 3f;
                _yazilan = olceklendir ? RaporBaskisi.Diz(_icerik, yatay, kagitPt) : _belge;

                try { Cursor = Cursors.WaitCursor; _yazdirma.Print(); RaporBildirimi.Bildir("Raporlar · Yazdır", true, null, _icerik.Baslik + "\n" + _icerik.KisaBilgi + "\nYazıcı: " + _yazdirma.PrinterSettings.PrinterName); }
                finally { Cursor = Cursors.Default; if (!ReferenceEquals(_yazilan, _belge)) _yazilan.Dispose(); _yazilan = null; }
            }
            catch (Exception hata)
            {
                RaporBildirimi.Bildir("Raporlar · Yazdır", false, null, _icerik.Baslik + "\n" + hata.Message);
                MessageBox.Show(this, "Yazdırılamadı:\n\n" + hata.Message, "Yazdır", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void Yazdirma_BeginPrint(object sender, PrintEventArgs e)
        {
            PrinterSettings ayar = _yazdirma.PrinterSettings;
            int toplam = _yazilan.Sayfalar.Count;
            bool aralik = ayar.PrintRange == PrintRange.SomePages;
            // A chosen range from 2 to 9 on 5 pages becomes indexes 1 to 4, and _sonSayfa is never
            // below _siradaki.
            _siradaki = aralik ? Math.Max(0, Math.Min(toplam - 1, ayar.FromPage - 1)) : 0;
            _sonSayfa = aralik ? Math.Max(_siradaki, Math.Min(toplam - 1, ayar.ToPage - 1)) : toplam - 1;
        }

        private void Yazdirma_PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            g.PageUnit = GraphicsUnit.Point;
            // Draws in points, like the model, and moves the origin back by the hard margin so
            // model coordinates are measured from the paper's corner.
            g.TranslateTransform(-e.PageSettings.HardMarginX * 0.72f, -e.PageSettings.HardMarginY * 0.72f);
            RaporBaskisi.Ciz(g, _yazilan.Sayfalar[_siradaki]);
            _siradaki++;
            // Asks for another page while the next index is still within the range set by
            // BeginPrint.
            e.HasMorePages = _siradaki <= _sonSayfa;
        }
    }
}
