/*
 * Checks printing, PDF and Excel output. Small report contents are built straight from a
 * DataGridView to test page splitting and orientation, and the full report screen is driven
 * through its preview, print and Excel buttons. Dialogs that open while a button is handled are
 * answered by handlers registered beforehand. The saved PDF and xlsx files are then read back with
 * pdfinfo and as zipped XML.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace ZenvaBex.Tests
{
    /// <summary>Yazdırma ön izlemesi, PDF ve Excel çıktısı.</summary>
    public class CiktiTestleri
    {
        /// <summary>
        /// The report range for Getir: 1 to 4 March, which gives three data days in the Excel test
        /// below.
        /// </summary>
        static readonly DateTime Bas = new DateTime(2026, 3, 1), Son = new DateTime(2026, 3, 4);

        /// <summary>Verilen satır sayısında, bir metin ve bir toplanan para kolonlu ızgaradan içerik.</summary>
        static RaporBaskisi.Icerik Icerik(int satir, int kolon = 2)
        {
            // The grid has an Ad column plus kolon−1 columns shown as "N2" and aligned right, with
            // every amount 1.5. The predicate marks the Tutar columns as totalled, so 150 rows
            // give 150 × 1.5 = 225, seen as "225.00". The grid sits on a form while it is read,
            // and the form is disposed afterwards.
            var izgara = new DataGridView { AllowUserToAddRows = false };
            var form = new Form();
            form.Controls.Add(izgara);
            izgara.Columns.Add("Ad", "Ad");
            for (int k = 1; k < kolon; k++)
            {
                izgara.Columns.Add("Tutar" + k, "Tutar " + k);
                izgara.Columns[k].DefaultCellStyle.Format = "N2";
                izgara.Columns[k].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
            for (int i = 0; i < satir; i++)
                izgara.Rows.Add(new object[] { "Satır " + i }.Concat(Enumerable.Range(1, kolon - 1).Select(_ => (object)1.5m)).ToArray());
            var icerik = new RaporBaskisi.Icerik
            {
                Baslik = "Deneme", KisaBilgi = "kısa", Bilgi = new List<string> { "bilgi" },
                Kartlar = new List<RaporBaskisi.Kart> { new RaporBaskisi.Kart { Baslik = "TOPLAM", Deger = "1", Renk = Color.Red } },
                Tablo = RaporBaskisi.IzgaradanOku(izgara, null, k => k.Name.StartsWith("Tutar"))
            };
            form.Dispose();
            return icerik;
        }

        [Fact]
        public void Diz_uzun_tabloyu_sayfalara_boler_toplam_satiri_son_sayfada()
        {
            var icerik = Icerik(150);
            Assert.Equal("225.00", icerik.Tablo.Toplamlar[1]);
            using (var dikey = RaporBaskisi.Diz(icerik, false, RaporBaskisi.A4))
            using (var yatay = RaporBaskisi.Diz(icerik, true, RaporBaskisi.A4))
            {
                Assert.True(dikey.Sayfalar.Count >= 3);
                // Landscape pages are shorter, so fewer rows fit on each and the same 150 rows
                // need more pages.
                Assert.True(yatay.Sayfalar.Count > dikey.Sayfalar.Count);
                // With Son as an exclusive end, the page ranges adding up to 150 means no row is
                // lost or repeated across pages.
                Assert.Equal(150, dikey.Sayfalar.Sum(s => s.Son - s.Ilk));
                // Only one page carries the totals row, and its No equals Count−1, so page numbers
                // start at 0 and the totals go on the last page.
                Assert.Equal(new[] { dikey.Sayfalar.Count - 1 }, dikey.Sayfalar.Where(s => s.Toplam).Select(s => s.No));
                Assert.True(yatay.Kagit.Width > yatay.Kagit.Height);
            }
        }

        [Fact]
        public void YatayOlmali_yalniz_dikeye_sigmayan_tabloda()
        {
            Assert.False(RaporBaskisi.YatayOlmali(Icerik(5, 3)));
            // Three columns fit on a portrait page; fourteen don't, so landscape is chosen.
            Assert.True(RaporBaskisi.YatayOlmali(Icerik(5, 14)));
        }

        [Fact]
        public void Yazdir_on_izleme_sayfalar_yon_pdf_ve_yazicisiz_uyari()
        {
            string pdf = Path.Combine(Path.GetTempPath(), "zb-" + Guid.NewGuid().ToString("N") + ".pdf");
            int sayfa = 0; string sayfaYazisi = null, yaziciMesaji = null;
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporIptal");
                e.Getir(Bas, Son);
                // The preview opens modally from the button click, so all checks happen inside
                // this handler while it is open, before the click returns.
                Arayuz.AcilincaYap(f => f is BaskiOnizlemeForm, f =>
                {
                    var yon = Arayuz.Alan<ComboBox>(f, "cmbYon");
                    Assert.Equal(1, yon.SelectedIndex);       // 12 kolonlu tablo dikeye sığmaz
                    yon.SelectedIndex = 0;
                    var belge = Arayuz.Alan<RaporBaskisi.Belge>(f, "_belge");
                    Assert.True(belge.Kagit.Height > belge.Kagit.Width);
                    sayfa = belge.Sayfalar.Count;
                    sayfaYazisi = Arayuz.Alan<Label>(f, "lblSayfa").Text;
                    // Saved after switching to portrait, so the PDF should have the same page
                    // count as the preview shows now.
                    RaporBaskisi.PdfKaydet(belge, pdf);
                    // With no printer installed, the print button shows a message box instead of
                    // printing; its text is captured for the check below.
                    Arayuz.IletiKutusunuKapat(m => yaziciMesaji = m);
                    Arayuz.Alan<Button>(f, "btnYazdir").PerformClick();
                    f.Close();
                });
                e.Alan<Button>("btnYazdir").PerformClick();
            }
            Assert.Equal("Sayfa 1 / " + sayfa, sayfaYazisi);
            Assert.StartsWith("Bu bilgisayarda kurulu yazıcı yok.", yaziciMesaji);
            // PDF'i poppler okur ve ön izlemedeki kadar sayfa sayar.
            var bilgi = Process.Start(new ProcessStartInfo("pdfinfo", "\"" + pdf + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            string cikti = bilgi.StandardOutput.ReadToEnd();
            bilgi.WaitForExit();
            // pdfinfo pads the "Pages:" label with spaces, and the check includes that padding.
            Assert.Contains("Pages:           " + sayfa, cikti);

            // Sayfaya gelen tekerlek iletisi (bir çentik aşağı) sayfaya sığdır kipinde bir sayfa ilerletir.
            using (var onizleme = new BaskiOnizlemeForm(Icerik(150)))
            {
                onizleme.Show();
                var sayfaGorunumu = Arayuz.Alan<Control>(onizleme, "sayfaGorunumu");
                // 0x20A is WM_MOUSEWHEEL. The wheel delta sits in the high word of wParam, so −120
                // shifted left by 16 is one notch down.
                Arayuz.Cagir(sayfaGorunumu, "WndProc", Message.Create(sayfaGorunumu.Handle, 0x20A, new IntPtr(-120 << 16), IntPtr.Zero));
                Assert.StartsWith("Sayfa 2 / ", Arayuz.Alan<Label>(onizleme, "lblSayfa").Text);
            }
        }

        [Fact]
        public void Excele_aktar_xlsx_baslik_bilgi_kolonlar_ve_hucreler()
        {
            Arayuz.YeniKullaniciKlasoru();
            string dosya = null;
            using (var e = new RaporEkrani())
            {
                e.Sec("btnRaporCiro");
                e.Getir(Bas, Son);
                // The expected path is the form's own RaporDosyaAdi in the Personal folder. An old
                // file is deleted first so that its presence later proves the export ran.
                dosya = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), (string)Arayuz.Cagir(e.Form, "RaporDosyaAdi") + ".xlsx");
                if (File.Exists(dosya)) File.Delete(dosya);
                // Kaydetme penceresinde önerilen adla Kaydet'e basılır; ardından "açılsın mı?" sorusuna Hayır.
                Arayuz.AcilincaYap(f => f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm", f =>
                {
                    Arayuz.IletiKutusunuKapat(_ => { }, DialogResult.No);
                    Arayuz.Dugme(f, "Save").PerformClick();
                });
                // The save dialog is recognised by its type name; the handler queues No for the
                // "open it?" question before pressing Save.
                e.Alan<Button>("btnExcel").PerformClick();
            }
            Assert.True(File.Exists(dosya));
            using (var zip = ZipFile.OpenRead(dosya))
            {
                XNamespace n = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
                XDocument sayfa = XDocument.Load(zip.GetEntry("xl/worksheets/sheet1.xml").Open());
                // Cells are keyed by their reference, such as "A1", so rows and columns can be
                // looked up directly.
                var hucreler = sayfa.Descendants(n + "c").ToDictionary(c => (string)c.Attribute("r"));
                string Metin(string r) => string.Concat(hucreler[r].Descendants(n + "t").Select(t => t.Value));
                Assert.Equal("Günlük Ciro", Metin("A1"));
                Assert.StartsWith("Veritabanı", Metin("A2"));
                // The header row is found by searching column A for "Tarih", because the title and
                // info lines above it can vary in number.
                int baslik = int.Parse(hucreler.Keys.First(r => r.StartsWith("A") && Metin(r) == "Tarih").Substring(1));
                Assert.Equal("Ciro", Metin("E" + baslik));
                // Tarih sayı olarak (OADate) tarih biçimiyle, ciro sayı olarak.
                Assert.Equal(new DateTime(2026, 3, 2).ToOADate().ToString(System.Globalization.CultureInfo.InvariantCulture), hucreler["A" + (baslik + 1)].Element(n + "v").Value);
                // The day shown as the first data row (2 March) must have 370 in column E.
                Assert.Equal("370", hucreler["E" + (baslik + 1)].Element(n + "v").Value);
                // Toplam satırı SUM formülüyle.
                Assert.Equal("SUM(E" + (baslik + 1) + ":E" + (baslik + 3) + ")", hucreler["E" + (baslik + 4)].Element(n + "f").Value);
                // Three data rows follow the header, so the SUM formula checked above covers
                // baslik+1 to baslik+3 and sits in baslik+4.
                XDocument stiller = XDocument.Load(zip.GetEntry("xl/styles.xml").Open());
                var xfler = stiller.Descendants(n + "cellXfs").Single().Elements(n + "xf").ToList();
                // Each cell's style index points into cellXfs. Format 166 lies in the custom range
                // that starts at 164, which the date cells use, while built-in format 4 is
                // "#,##0.00".
                Assert.Equal("166", (string)xfler[int.Parse((string)hucreler["A" + (baslik + 1)].Attribute("s"))].Attribute("numFmtId"));
                Assert.Equal("4", (string)xfler[int.Parse((string)hucreler["E" + (baslik + 1)].Attribute("s"))].Attribute("numFmtId"));
            }
        }
    }
}
