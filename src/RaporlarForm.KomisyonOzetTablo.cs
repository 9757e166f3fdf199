/*
 * Builds the commission-rate dialog, the runtime menu buttons and the summary cards and grid
 * layout of the reports form. btnKomisyon_Click totals Adisyon payments per payment type from
 * _karZararHam, merges them with the stored rates from KomisyonOranlari, and lets the user edit
 * the rates in a grid. It saves the result through KomisyonOranlariniKaydet and, if a profit-loss
 * result is on screen, shows it again. OzetYaz rebuilds the summary cards and then calls
 * OzetKartlariniYerlestir to size them. After data binding, dgvRapor_DataBindingComplete formats
 * each column, measures content widths into _icerikGenisligi, and KolonlariBoyutla then chooses
 * between proportional fill and fixed widths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        /// <summary>Ödeme türüne göre komisyon oranları (%), bu bilgisayarda şirket başına saklanan yerel yapılandırma.</summary>
        private void btnKomisyon_Click(object sender, EventArgs e)
        {
            // The dialog does not open while _calisiyor is set or while _baglanti is null.
            if (_calisiyor || _baglanti == null) return;
            var oranlar = KomisyonOranlari();
            // Keys compare ordinal case-insensitively, so payment types that differ only in letter
            // case add into one total.
            var tutarlar = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
            // Only rows whose Tür is "Adisyon" are summed. When _karZararHam is null, the totals
            // stay empty and the list comes only from the stored rates.
            if (_karZararHam != null)
                foreach (DataRow r in _karZararHam.Odemeler.Rows)
                    if (Convert.ToString(r["Tür"]) == "Adisyon")
                    {
                        string tur = Convert.ToString(r["Ödeme Türü"]).Trim();
                        decimal onceki;
                        // Adds each row to its type's running total. For example, rows of 100 and
                        // 50 for the same type give a total of 150.
                        tutarlar[tur] = (tutarlar.TryGetValue(tur, out onceki) ? onceki : 0m) + Ondalik(r["Tutar"]);
                    }
            // Joins the types seen in the period with the types that have a stored rate, drops
            // empty names and removes case-insensitive duplicates. It then orders by period total,
            // largest first; types with only a stored rate count as 0 and fall to the end.
            var sira = tutarlar.Keys.Concat(oranlar.Keys).Where(k => k.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderByDescending(k => tutarlar.TryGetValue(k, out var t) ? t : 0m).ToList();
            // This list is empty only when there is no period data and no stored rate, so the user
            // is told to run the report first.
            if (sira.Count == 0)
            {
                MessageBox.Show("Önce Raporu Getir'e basın; liste dönemdeki ödeme türleriyle açılır.", "Komisyon oranları", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The tr-TR culture uses a comma as the decimal separator, both for showing rates and
            // for parsing them back.
            var tr = new System.Globalization.CultureInfo("tr-TR");
            using (var f = new Form
            {
                Text = "Komisyon oranları", Icon = IkonYardimci.Uygulama, BackColor = Color.White, Font = new Font("Segoe UI", 9f),
                StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(520, 480), MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false,
                FormBorderStyle = FormBorderStyle.FixedDialog
            })
            {
                var lbl = new Label { Text = "Ödeme türlerinin komisyon oranları (%)", Font = new Font("Segoe UI Semibold", 11f), ForeColor = RenkYazi, Location = new Point(16, 12), Size = new Size(488, 22) };
                var ac = new Label
                {
                    Text = "Komisyon = o ödeme türüyle alınan satış × oran (ör. YEMEKSEPETİ 39, KREDİ KARTI 2,5). Boş ya da 0 olan türden komisyon düşülmez. " +
                           "Oranlar bu bilgisayarda " + SirketKodu + " için saklanır; veritabanına yazılmaz.",
                    ForeColor = RenkSoluk, Location = new Point(16, 38), Size = new Size(488, 50)
                };
                // EditOnEnter starts editing as soon as a rate cell is entered.
                var dgv = new DataGridView
                {
                    Location = new Point(16, 92), Size = new Size(488, 330), AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false,
                    RowHeadersVisible = false, BackgroundColor = Color.White, BorderStyle = BorderStyle.FixedSingle, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                    SelectionMode = DataGridViewSelectionMode.CellSelect, EditMode = DataGridViewEditMode.EditOnEnter
                };
                dgv.Columns.Add("Tur", "Ödeme türü");
                dgv.Columns.Add("Tutar", "Dönemdeki satış");
                dgv.Columns.Add("Oran", "Komisyon %");
                // Only the Oran column can be edited; the type and the period total are for
                // reference.
                dgv.Columns["Tur"].ReadOnly = dgv.Columns["Tutar"].ReadOnly = true;
                dgv.Columns["Tur"].FillWeight = 150f;
                dgv.Columns["Tutar"].DefaultCellStyle.Alignment = dgv.Columns["Oran"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                dgv.Columns["Tutar"].DefaultCellStyle.ForeColor = RenkSoluk;
                dgv.Columns["Oran"].DefaultCellStyle.BackColor = Color.FromArgb(255, 252, 235);
                foreach (DataGridViewColumn col in dgv.Columns) col.SortMode = DataGridViewColumnSortMode.NotSortable;
                foreach (var tur in sira)
                {
                    decimal t; decimal o;
                    // A type with no period total shows a dash. A zero or missing rate shows as an
                    // empty cell, so it reads as "no commission".
                    dgv.Rows.Add(tur, tutarlar.TryGetValue(tur, out t) ? Para(t) : "—", oranlar.TryGetValue(tur, out o) && o != 0m ? o.ToString("0.##", tr) : "");
                }
                dgv.CellValidating += (s, ev) =>
                {
                    if (ev.ColumnIndex != dgv.Columns["Oran"].Index) return;
                    // A dot is turned into a comma, so "38.4" parses as 38,4 under tr-TR.
                    string m = Convert.ToString(ev.FormattedValue).Trim().Replace('.', ',');
                    decimal v;
                    // An empty cell is accepted. Anything else must parse and lie between 0 and
                    // 100 inclusive, or the edit is cancelled and focus stays in the cell.
                    if (m.Length > 0 && (!decimal.TryParse(m, System.Globalization.NumberStyles.Number, tr, out v) || v < 0m || v > 100m))
                    {
                        ev.Cancel = true; // Sözlükte sessizce düşse komisyon sıfır sayılır; hemen uyarıp düzeltmeye bırak.
                        MessageBox.Show(f, "Oran 0 ile 100 arasında bir sayı olmalı (ör. 38,4).", "Komisyon oranları", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                };
                // DialogResult OK closes the dialog, and ShowDialog then returns OK so the rates
                // are read and saved.
                var kaydet = new Guna.UI2.WinForms.Guna2Button { Text = "Kaydet", Location = new Point(404, 434), Size = new Size(100, 32), BorderRadius = 6, FillColor = Color.FromArgb(41, 128, 185), ForeColor = Color.White, Font = new Font("Segoe UI Semibold", 9f), Cursor = Cursors.Hand, DialogResult = DialogResult.OK };
                var iptal = new Guna.UI2.WinForms.Guna2Button { Text = "Vazgeç", Location = new Point(296, 434), Size = new Size(100, 32), BorderRadius = 6, BorderThickness = 1, BorderColor = Color.FromArgb(206, 212, 218), FillColor = Color.White, ForeColor = RenkYazi, Font = new Font("Segoe UI Semibold", 9f), Cursor = Cursors.Hand, DialogResult = DialogResult.Cancel };
                f.Controls.AddRange(new Control[] { lbl, ac, dgv, kaydet, iptal });
                f.CancelButton = iptal;
                // Vazgeç or closing the window leaves the whole method, so nothing is saved and
                // the report is not shown again.
                if (f.ShowDialog(this) != DialogResult.OK) return;
                // Commits a value still being edited before the cells are read.
                dgv.EndEdit();
                // Only rates above 0 and up to 100 go into the new set. Empty and zero cells are
                // left out, as are values that fail to parse.
                var yeni = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
                foreach (DataGridViewRow r in dgv.Rows)
                {
                    string m = Convert.ToString(r.Cells["Oran"].Value).Trim().Replace('.', ',');
                    decimal v;
                    if (decimal.TryParse(m, System.Globalization.NumberStyles.Number, tr, out v) && v > 0m && v <= 100m) yeni[Convert.ToString(r.Cells["Tur"].Value)] = v;
                }
                // If saving fails, a warning is shown and the method returns before the report is
                // shown again.
                try { KomisyonOranlariniKaydet(yeni); }
                catch (Exception ex) { MessageBox.Show("Oranlar kaydedilemedi: " + ex.Message, "Komisyon oranları", MessageBoxButtons.OK, MessageBoxIcon.Warning); return; }
            }
            // Yeni oranlarla aynı dönem yeniden gösterilir.
            if (_rapor == Rapor.KarZarar && _sonuc != null && _karZararHam != null)
                SonucuGoster(KarZararGorunumu(), Rapor.KarZarar, _sonucBas, _sonucSon, _sonSure);
        }

        /// <summary>Masraf'ın altına Aylık Kâr-Zarar ve (gizli) Komisyon oranları düğmeleri eklenir (Guna düzeni çalışma anında kurulur).</summary>
        private void KarZararDugmeleriniKur()
        {
            // The new button copies the look of btnRaporMasraf. aralik is the vertical step
            // between Fire and Masraf, so the new button sits one step below Masraf.
            var sablon = btnRaporMasraf;
            int aralik = btnRaporMasraf.Top - btnRaporFire.Top;
            btnRaporKarZarar = new Guna.UI2.WinForms.Guna2Button
            {
                BackColor = sablon.BackColor, BorderRadius = sablon.BorderRadius, ButtonMode = sablon.ButtonMode, Cursor = Cursors.Hand,
                CustomBorderColor = sablon.CustomBorderColor, CustomBorderThickness = sablon.CustomBorderThickness, FillColor = sablon.FillColor,
                Font = sablon.Font, ForeColor = sablon.ForeColor, Location = new Point(sablon.Left, sablon.Top + aralik), Size = sablon.Size,
                Text = "Aylık Kâr-Zarar", TextAlign = sablon.TextAlign, TextOffset = sablon.TextOffset
            };
            // CheckedState and HoverState are sub-objects, so they are copied property by property
            // to match the template's checked and hover look.
            btnRaporKarZarar.CheckedState.CustomBorderColor = sablon.CheckedState.CustomBorderColor;
            btnRaporKarZarar.CheckedState.FillColor = sablon.CheckedState.FillColor;
            btnRaporKarZarar.CheckedState.ForeColor = sablon.CheckedState.ForeColor;
            btnRaporKarZarar.HoverState.FillColor = sablon.HoverState.FillColor;
            btnRaporKarZarar.HoverState.ForeColor = sablon.HoverState.ForeColor;
            // Uses the same click handler as the other menu buttons.
            btnRaporKarZarar.Click += MenuDugmesi_Click;
            // Every control at or below the new button's top moves down one step to make room.
            // This runs before the Add, so the new button is not shifted itself.
            foreach (Control dg in kartMenu.Controls)
                if (dg.Top >= btnRaporKarZarar.Top) dg.Top += aralik; // altındakiler bir sıra aşağı kayar
            kartMenu.Controls.Add(btnRaporKarZarar);

            // Komisyon oranları düğmesi Masraf dışında ile aynı satırda, onun soluna.
            var sablon2 = btnMasrafHaric;
            // The button is 170 wide and placed 10 pixels to the left of btnMasrafHaric on the
            // same row. It starts invisible.
            btnKomisyon = new Guna.UI2.WinForms.Guna2Button
            {
                Anchor = sablon2.Anchor, BorderColor = sablon2.BorderColor, BorderRadius = sablon2.BorderRadius, BorderThickness = sablon2.BorderThickness,
                Cursor = Cursors.Hand, FillColor = sablon2.FillColor, Font = sablon2.Font, ForeColor = sablon2.ForeColor, Size = new Size(170, sablon2.Height),
                Location = new Point(sablon2.Left - 10 - 170, sablon2.Top), Text = "Komisyon oranları…", Visible = false
            };
            btnKomisyon.HoverState.BorderColor = sablon2.HoverState.BorderColor;
            btnKomisyon.HoverState.FillColor = sablon2.HoverState.FillColor;
            btnKomisyon.DisabledState.BorderColor = sablon2.DisabledState.BorderColor;
            btnKomisyon.DisabledState.FillColor = sablon2.DisabledState.FillColor;
            btnKomisyon.DisabledState.ForeColor = sablon2.DisabledState.ForeColor;
            btnKomisyon.Click += btnKomisyon_Click;
            // Goes into the same parent as btnMasrafHaric. BringToFront draws it above any sibling
            // it overlaps.
            sablon2.Parent.Controls.Add(btnKomisyon);
            btnKomisyon.BringToFront();
            _ipucu.SetToolTip(btnKomisyon, "Platform ve banka komisyon oranları (ödeme türüne göre), bu bilgisayarda şirket başına saklanır.");
        }

        /// <summary>Özet satırı: her göstergenin kendi kartı; başlık üstte, değer altta.</summary>
        private void OzetYaz(List<OzetKarti> kartlar)
        {
            pnlOzet.SuspendLayout();
            // The controls are copied to a list first, so removing them does not change the
            // collection being looped over. Each one is disposed to free its handle.
            foreach (Control eski in pnlOzet.Controls.Cast<Control>().ToList())
            {
                pnlOzet.Controls.Remove(eski);
                eski.Dispose();
            }
            // A null list just clears the panel.
            foreach (var k in kartlar ?? new List<OzetKarti>())
            {
                var kart = new Guna.UI2.WinForms.Guna2Panel { BorderRadius = 8, BorderColor = RenkCizgi, BorderThickness = 1, FillColor = RenkKart, BackColor = Color.Transparent, Size = new Size(160, 62), Margin = new Padding(0, 0, 8, 0) };
                var etiket = new Label { AutoSize = false, BackColor = RenkKart, Font = new Font("Segoe UI Semibold", 7.75f), ForeColor = RenkSoluk, Text = k.Baslik, Location = new Point(12, 9), Size = new Size(136, 15), AutoEllipsis = true };
                var deger = new Label { AutoSize = false, BackColor = RenkKart, Font = new Font("Segoe UI Semibold", 12f), ForeColor = k.Renk ?? RenkYazi, Text = k.Deger, Location = new Point(11, 27), Size = new Size(138, 26), AutoEllipsis = true };
                kart.Controls.Add(etiket);
                kart.Controls.Add(deger);
                // The tooltip is the value alone, or the value followed by Ipucu on a new line.
                string ipIpucu = string.IsNullOrEmpty(k.Ipucu) ? k.Deger : k.Deger + "\n" + k.Ipucu;
                if (!string.IsNullOrEmpty(k.Ek))
                {
                    // The value label is narrowed to its measured text width, so the extra label
                    // starts 2 pixels after it. The "olculu" tag tells OzetKartlariniYerlestir to
                    // leave this width alone.
                    deger.Width = TextRenderer.MeasureText(k.Deger, deger.Font).Width; // ek hemen arkasına taşınsın
                    deger.Tag = "olculu";
                    var ek = new Label { AutoSize = false, BackColor = RenkKart, Font = new Font("Segoe UI", 9f), ForeColor = k.Renk ?? RenkSoluk, Text = k.Ek, Location = new Point(deger.Right + 2, 33), Size = new Size(60, 18), AutoEllipsis = true, Tag = "ek" };
                    kart.Controls.Add(ek);
                    _ipucu.SetToolTip(ek, ipIpucu);
                }
                _ipucu.SetToolTip(kart, ipIpucu);
                _ipucu.SetToolTip(etiket, ipIpucu);
                _ipucu.SetToolTip(deger, ipIpucu);
                pnlOzet.Controls.Add(kart);
            }
            pnlOzet.ResumeLayout();
            // Runs after ResumeLayout so the new cards are sized to the panel's current width.
            OzetKartlariniYerlestir();
        }

        /// <summary>Kartları satırın genişliğine eşit bölüştürür; etikete sığmayan ek için açıklama gösterilmez (ipucu yine var).</summary>
        private void OzetKartlariniYerlestir()
        {
            int adet = pnlOzet.Controls.Count;
            if (adet == 0) return;
            // Splits the panel width, minus an 8-pixel gap between cards, then clamps each card to
            // 120–220. For example, a width of 1000 with 5 cards gives (1000 − 32) / 5 = 193.
            int genislik = Math.Max(120, Math.Min(220, (pnlOzet.ClientSize.Width - 8 * (adet - 1)) / adet));
            foreach (Control kartC in pnlOzet.Controls)
            {
                kartC.Width = genislik;
                foreach (Control parca in kartC.Controls)
                {
                    // Measured value labels keep their width, extra labels get the leftover space,
                    // and every other label gets the card width minus 24.
                    if ((parca.Tag as string) == "olculu") continue;
                    if ((parca.Tag as string) == "ek")
                    {
                        // The extra label stretches to 12 pixels from the card's right edge. It is
                        // hidden when its text does not fit, but its tooltip still shows.
                        parca.Width = Math.Max(0, genislik - 12 - parca.Left);
                        parca.Visible = TextRenderer.MeasureText(parca.Text, parca.Font).Width <= parca.Width;
                    }
                    else parca.Width = genislik - 24;
                }
            }
        }

        /// <summary>Tablo görünümü: yazı tipleri, renkler ve başlık stili.</summary>
        private void TabloGorunumu()
        {
            // _kalinYazi is created here, so it is only set once this method has run.
            _kalinYazi = new Font("Segoe UI Semibold", 9.5f);
            dgvRapor.DefaultCellStyle.Font = new Font("Segoe UI", 9.5f);
            dgvRapor.DefaultCellStyle.ForeColor = RenkYazi;
            dgvRapor.DefaultCellStyle.SelectionBackColor = Color.FromArgb(207, 226, 255);
            dgvRapor.DefaultCellStyle.SelectionForeColor = RenkYazi;
            dgvRapor.DefaultCellStyle.Padding = new Padding(4, 0, 4, 0);
            dgvRapor.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(252, 252, 253);
            dgvRapor.ColumnHeadersDefaultCellStyle.BackColor = RenkKart;
            dgvRapor.ColumnHeadersDefaultCellStyle.ForeColor = RenkSoluk;
            dgvRapor.ColumnHeadersDefaultCellStyle.SelectionBackColor = RenkKart;
            dgvRapor.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 9f);
            dgvRapor.ColumnHeadersDefaultCellStyle.Padding = new Padding(4, 0, 4, 0);
            dgvRapor.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            dgvRapor.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            // The grid stays hidden until a result is shown.
            dgvRapor.Visible = false; // sonuç gelince görünür
        }

        /// <summary>
        /// Reads the column's "bicim" extended property. If it is missing or not a Bicim, the
        /// column is treated as Metin.
        /// </summary>
        private static Bicim KolonBicimi(DataColumn k)
        {
            return k.ExtendedProperties["bicim"] is Bicim b ? b : Bicim.Metin;
        }

        private void dgvRapor_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Sayı/para/tarih biçimi kolon özelliklerinden gelir.
            if (_sonuc == null) return;
            // Grid columns are matched to result columns by DataPropertyName. Grid columns with no
            // matching table column are skipped.
            foreach (DataGridViewColumn col in dgvRapor.Columns)
            {
                if (!_sonuc.Tablo.Columns.Contains(col.DataPropertyName)) continue;
                var bic = KolonBicimi(_sonuc.Tablo.Columns[col.DataPropertyName]);
                // Every format except Metin and Tarih counts as a number and is right-aligned.
                bool sayi = bic != Bicim.Metin && bic != Bicim.Tarih;
                // "P1" multiplies the stored value by 100 and adds a percent sign, so 0,125 shows
                // as 12,5 with a percent sign.
                col.DefaultCellStyle.Format = bic == Bicim.Para ? "N2" : bic == Bicim.Tamsayi ? "N0" : bic == Bicim.Miktar ? "#,##0.###" : bic == Bicim.Yuzde ? "P1" : bic == Bicim.Tarih ? "dd.MM.yyyy" : "";
                // Kolona özel biçim varsa genel biçimi ezer.
                string ozel = _sonuc.Tablo.Columns[col.DataPropertyName].ExtendedProperties["format"] as string;
                if (ozel != null) col.DefaultCellStyle.Format = ozel;
                col.DefaultCellStyle.Alignment = sayi ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
                col.HeaderCell.Style.Alignment = col.DefaultCellStyle.Alignment;
                // The Sıra column may shrink to 40 pixels; every other column stops at 50.
                col.MinimumWidth = col.DataPropertyName == "Sıra" ? 40 : 50;
                // Sorting is turned on here for every matched column and switched off below for
                // Hareket, Ekstre and Recete.
                col.SortMode = DataGridViewColumnSortMode.Automatic;
            }
            if (_rapor == Rapor.Recete)
            {
                // Kalem adı biraz içeriden başlasın.
                if (dgvRapor.Columns.Contains("Kalem")) dgvRapor.Columns["Kalem"].DefaultCellStyle.Padding = new Padding(10, 0, 4, 0);
                // Pay kolonu daha da içeriden başlasın.
                if (dgvRapor.Columns.Contains("Pay")) dgvRapor.Columns["Pay"].DefaultCellStyle.Padding = new Padding(60, 0, 4, 0);
            }
            // The order matters: KolonlariBoyutla works from the widths that
            // IcerikGenislikleriniOlc has just stored.
            IcerikGenislikleriniOlc();
            KolonlariBoyutla();
            // Bu raporlar kendi sıralarıyla kalsın: sıralama kapalı.
            if (_rapor == Rapor.Hareket || _rapor == Rapor.Ekstre || _rapor == Rapor.Recete)
                foreach (DataGridViewColumn ko in dgvRapor.Columns) ko.SortMode = DataGridViewColumnSortMode.NotSortable;
            // Leaves the freshly bound grid with no current cell and no highlighted selection.
            dgvRapor.CurrentCell = null;
            dgvRapor.ClearSelection();
        }

        /// <summary>Her kolonun içeriğine ne kadar yer istediğini ölçer (500 satırdan fazlaysa yalnız görünen hücreler ölçülür).</summary>
        private void IcerikGenislikleriniOlc()
        {
            _icerikGenisligi.Clear();
            // Above 500 rows, only the displayed cells are measured, to keep measuring cheap.
            var olcu = dgvRapor.Rows.Count > 500 ? DataGridViewAutoSizeColumnMode.DisplayedCells : DataGridViewAutoSizeColumnMode.AllCells;
            foreach (DataGridViewColumn k in dgvRapor.Columns)
                if (k.Visible) _icerikGenisligi[k] = Math.Min(240, Math.Max(k.MinimumWidth, k.GetPreferredWidth(olcu, true) + 2));
        }

        /// <summary>
        /// Sığarsa her kolonu içeriği oranında alanla paylaştırır (kısa metinler kırpılmaz).
        /// Sığmıyorsa içerik genişliğine döner, yana kaydırma çubuğu çıkar.
        /// </summary>
        private void KolonlariBoyutla()
        {
            if (_icerikGenisligi.Count == 0) return;
            // The vertical scrollbar check assumes every row has the template height.
            int toplam = _icerikGenisligi.Values.Sum();
            // Dikey kaydırma çubuğu ancak satırlar alana sığmayınca çıkar.
            bool dikeyVar = dgvRapor.ColumnHeadersHeight + dgvRapor.Rows.Count * dgvRapor.RowTemplate.Height > dgvRapor.ClientSize.Height;
            // The usable width leaves room for the scrollbar when there is one, plus 2 pixels.
            int hedef = dgvRapor.ClientSize.Width - (dikeyVar ? SystemInformation.VerticalScrollBarWidth : 0) - 2;
            // Allows 3% overflow. With a target of 800, totals up to 824 still use Fill, and the
            // FillWeights set from the content widths shrink every column in proportion.
            if (toplam <= hedef * 1.03)
            {
                foreach (var p in _icerikGenisligi) p.Key.FillWeight = p.Value;
                dgvRapor.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            }
            else
            {
                // Fixed content widths wider than the grid bring up a horizontal scrollbar instead
                // of squeezing the columns.
                dgvRapor.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
                foreach (var p in _icerikGenisligi) p.Key.Width = p.Value;
            }
        }
    }
}
