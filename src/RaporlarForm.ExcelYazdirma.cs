/*
 * Exports the currently shown report result to an .xlsx file or sends it to a print preview. Both
 * buttons do nothing until a result exists. Two shared helpers build the header lines and a base
 * file name from the result's dates, the database name and the current filter, view and comparison
 * controls. The Excel path writes one column entry per table column and takes rows from the
 * table's DefaultView. The print path builds a RaporBaskisi.Icerik holding either a chart callback
 * or a grid snapshot.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        /// <summary>
        /// Builds the descriptive lines placed above exported or printed reports. The first two
        /// lines are always present and the rest depend on _rapor and the control states. olusturma
        /// adds a creation timestamp: Excel passes true, printing passes false.
        /// </summary>
        private List<string> RaporBilgisi(bool olusturma)
        {
            var satirlar = new List<string>
            {
                "Veritabanı: " + _dbAdi + (_sube != null ? "   ·   Şube: " + SubeAdi + " (" + _sube + ")" : ""),
                "Tarih: " + _sonucBas.ToString("dd.MM.yyyy") + " – " + _sonucSon.ToString("dd.MM.yyyy")
                    + (string.IsNullOrEmpty(_sonuc.AltBaslik) ? "" : "   ·   " + _sonuc.AltBaslik)
                    + (olusturma ? "   ·   Oluşturma: " + DateTime.Now.ToString("dd.MM.yyyy HH:mm") : "")
            };

            // The search text is trimmed, so whitespace-only text adds no filter line. The Panel
            // report never lists a filter.
            string ara = txtAra.Text.Trim();
            if (_rapor != Rapor.Panel && !string.IsNullOrEmpty(ara))
                satirlar.Add("Filtre: \"" + ara + "\" (yalnızca eşleşen satırlar)");

            // SelectedIndex >= 0 accepts index 0 here, whereas the comparison and type lines below
            // require an index above 0.
            if ((_rapor == Rapor.Musteri || _rapor == Rapor.Maliyet || _rapor == Rapor.Kontrol
                 || _rapor == Rapor.Masraf || _rapor == Rapor.Urun || _rapor == Rapor.Odeme)
                && cmbGorunum.SelectedIndex >= 0)
                satirlar.Add("Görünüm: " + cmbGorunum.SelectedItem?.ToString());

            if (_rapor == Rapor.Maliyet || _rapor == Rapor.Recete)
                satirlar.Add("Fiyat: " + SeciliFiyatAdi + " (POS'taki alışlar). Satış tutarları da " + KdvEtiketi(SeciliKdvDahil) + "; yarı mamuller üretim reçetesinden.");

            // Only reports whose KarsilastirmaKolonlari is non-null can show a comparison line.
            // Index 0 of cmbKarsilastir adds nothing.
            if (KarsilastirmaKolonlari(_rapor) != null && cmbKarsilastir.SelectedIndex > 0)
                satirlar.Add("Karşılaştırma: " + cmbKarsilastir.SelectedItem?.ToString() + " (Önceki … ve Değişim kolonları; yalnızca bu dönemde kaydı olan satırlar)");

            // Maliyet and Recete already received the longer price line above, so these three
            // reports get the short form.
            if (_rapor == Rapor.Fire || _rapor == Rapor.Stok || _rapor == Rapor.Masraf)
                satirlar.Add("Fiyat: " + SeciliFiyatAdi + " (POS'taki alışlar).");

            // The excluded codes are sorted so the header text is the same on every run.
            if (_rapor == Rapor.Masraf && MasrafHaricKodlari().Count > 0)
                satirlar.Add("Net kâra katılmayan masraf kodları: " + string.Join(", ", MasrafHaricKodlari().OrderBy(k => k)));

            if (_rapor == Rapor.Iptal && cmbTur.SelectedIndex > 0)
                satirlar.Add("Tür: " + cmbTur.SelectedItem?.ToString() + " (yalnızca bu türdeki satırlar)");

            return satirlar;
        }

        /// <summary>
        /// Takes its dates from the stored result fields rather than the pickers, so the name
        /// matches the exported data. Stok and Panel use only the start date, giving "name db
        /// yyyy-MM-dd". Other reports add "_yyyy-MM-dd" for the end date.
        /// </summary>
        private string RaporDosyaAdi()
        {
            string ad = _sonucRaporAdi + " " + _dbAdi + " " + _sonucBas.ToString("yyyy-MM-dd")
                + (_rapor == Rapor.Stok || _rapor == Rapor.Panel ? "" : "_" + _sonucSon.ToString("yyyy-MM-dd"));
            // Each character that is invalid in a file name is replaced with '_'. This covers the
            // report or database names as well as the dates.
            foreach (char c in Path.GetInvalidFileNameChars())
                ad = ad.Replace(c, '_');
            return ad;
        }

        /// <summary>Tablo kolonunun Excel karşılığı: başlık, biçim ve toplam işareti kolonun ek özelliklerinden.</summary>
        private static ExcelYazici.Kolon ExcelKolonu(DataColumn c) => new ExcelYazici.Kolon
        {
            Baslik = c.ColumnName,
            Bicim = (ExcelYazici.HucreBicimi)KolonBicimi(c),
            Toplam = c.ExtendedProperties["toplam"] is bool toplam && toplam
        };

        private void btnExcel_Click(object sender, EventArgs e)
        {
            if (_sonuc == null)
                return;

            using (var dlg = new SaveFileDialog
            {
                Title = "Excel'e Aktar",
                Filter = "Excel Çalışma Kitabı (*.xlsx)|*.xlsx",
                FileName = RaporDosyaAdi() + ".xlsx",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                OverwritePrompt = true
            })
            {
                // Cancelling the dialog returns before any data is gathered.
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                // Built once with a timestamp, so the file and the notification carry identical
                // header lines.
                List<string> bilgi = RaporBilgisi(true);
                try
                {
                    List<ExcelYazici.Kolon> kolonlar = _sonuc.Tablo.Columns.Cast<DataColumn>().Select(c => ExcelKolonu(c)).ToList();
                    // Each row's ItemArray is in table column order, so it lines up with kolonlar.
                    // Rows are enumerated through DefaultView.
                    List<object[]> satirlar = _sonuc.Tablo.DefaultView.Cast<DataRowView>().Select(r => r.Row.ItemArray).ToList();
                    ExcelYazici.Kaydet(dlg.FileName, _sonucRaporAdi, _sonucRaporAdi, bilgi, kolonlar, satirlar);
                    // Sent only after a successful save. The row count is the number of rows
                    // actually written.
                    RaporBildirimi.Bildir("Raporlar · Excel'e Aktar", true, _dbAdi,
                        _sonucRaporAdi + string.Format(" ({0} satır)\n", satirlar.Count) + string.Join("\n", bilgi) + "\nDosya: " + dlg.FileName);
                }
                catch (IOException ex)
                {
                    // IOException is caught before the general handler so a locked file gets the
                    // "close it in Excel" hint. The return skips the open prompt.
                    MessageBox.Show("Dosya yazılamadı. Excel'de açıksa kapatıp tekrar deneyin.\n\n" + ex.Message, "Excel'e Aktar", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Dosya yazılamadı:\n\n" + ex.Message, "Excel'e Aktar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                if (MessageBox.Show("Rapor kaydedildi:\n" + dlg.FileName + "\n\nDosya açılsın mı?", "Excel'e Aktar", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                    try
                    {
                        // UseShellExecute makes the OS open the .xlsx with its associated
                        // application.
                        Process.Start(new ProcessStartInfo(dlg.FileName) { UseShellExecute = true });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Dosya açılamadı (bu bilgisayarda Excel yüklü olmayabilir):\n\n" + ex.Message, "Excel'e Aktar", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// Uses RaporBilgisi(false), so the printed header has no creation timestamp.
        /// </summary>
        private void btnYazdir_Click(object sender, EventArgs e)
        {
            if (_sonuc == null)
                return;

            // KisaBilgi shows the end date only when it falls on a different day from the start.
            // The branch name appears only when _sube is set. A card's Ek text is appended after
            // two spaces when it is non-null.
            var icerik = new RaporBaskisi.Icerik
            {
                Baslik = _sonucRaporAdi,
                Bilgi = RaporBilgisi(false),
                KisaBilgi = _dbAdi + (_sube != null ? " · " + SubeAdi : "") + " · " + _sonucBas.ToString("dd.MM.yyyy")
                    + (_sonucSon.Date != _sonucBas.Date ? " – " + _sonucSon.ToString("dd.MM.yyyy") : ""),
                Kartlar = _sonuc.Ozet.Select(k => new RaporBaskisi.Kart
                {
                    Baslik = k.Baslik,
                    Deger = k.Ek == null ? k.Deger : k.Deger + "  " + k.Ek,
                    Renk = k.Renk
                }).ToList(),
                DosyaAdi = RaporDosyaAdi()
            };

            // Panel has no table, so the preview gets the summary panel's render method as a
            // callback instead of a grid snapshot.
            if (_rapor == Rapor.Panel)
                icerik.Grafik = new Func<Size, float, Bitmap>(ozetPaneli.BaskiResmi);
            else
                icerik.Tablo = RaporBaskisi.IzgaradanOku(dgvRapor, dgvRapor_CellFormatting, ToplamKolonuMu);

            // Shown modally; the preview form is disposed when it closes.
            using (var onizleme = new BaskiOnizlemeForm(icerik))
            {
                onizleme.ShowDialog(this);
            }
        }

        /// <summary>
        /// Disposes the designer's components container before the base form releases its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
