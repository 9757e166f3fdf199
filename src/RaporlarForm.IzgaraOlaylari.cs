/*
 * Styles, paints, drills into and filters the report grid, and clears it when there is no result.
 * Everything keys off the current report kind in _rapor and the bound result in _sonuc.
 * CellFormatting and CellPainting pick colours and fonts from the grid column's DataPropertyName
 * and from other cells of the same row. A double-click on a summary row saves a single back point
 * in _geri, then opens a detail view or another report; btnGeri_Click restores that snapshot
 * without recomputing. The search box and type combo rebuild the DataView RowFilter of
 * _sonuc.Tablo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        /// <summary>
        /// Runs for every visible cell on each repaint, so it only adjusts e.CellStyle and never
        /// changes data. Branches form one else-if chain, so at most one report block applies to a
        /// cell. Header cells (row -1) and an unbound grid are skipped.
        /// </summary>
        private void dgvRapor_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || _sonuc == null) return;
            // Matching is on DataPropertyName, the DataTable column name, not on the header text.
            string kolon = dgvRapor.Columns[e.ColumnIndex].DataPropertyName;

            // Checked before any report branch, so a "Değişim" cell of any report with a change
            // beyond ±0.0005 gets only this styling. The format turns 0.1234 into "+12.3%" and
            // -0.05 into "-5.0%". Smaller changes fall through to the report blocks below.
            if (kolon == "Değişim" && e.Value is double degisim && Math.Abs(degisim) > 0.0005)
            {
                e.CellStyle.ForeColor = degisim > 0 ? Color.FromArgb(25, 135, 84) : RenkKirmizi;
                e.CellStyle.Format = "+0.0%;-0.0%";
            }
            else if (_rapor == Rapor.Fire)
            {
                if ((kolon == "Kayıp" || kolon == "Kayıp Tutarı" || kolon == "Kayıp Oranı") && e.Value != null && e.Value != DBNull.Value)
                {
                    double kayip = Convert.ToDouble(e.Value);
                    if (kayip > 0.0005)
                    {
                        e.CellStyle.ForeColor = RenkKirmizi;
                        // Only the amount column is also made bold; the quantity and rate columns
                        // only change colour.
                        if (kolon == "Kayıp Tutarı") e.CellStyle.Font = _kalinYazi;
                    }
                    else if (kayip < -0.0005)
                    {
                        e.CellStyle.ForeColor = Color.FromArgb(25, 135, 84);
                    }
                }
                else if (kolon == "Sayım Farkı" && e.Value is double sayimFarki && sayimFarki < -0.0005)
                {
                    e.CellStyle.ForeColor = RenkKirmizi;
                }
            }
            else if (_rapor == Rapor.KarZarar)
            {
                // Rows are looked up through DataBoundItem, so the right DataRow is found even
                // after the DefaultView has been sorted or filtered.
                DataRow satir = (dgvRapor.Rows[e.RowIndex].DataBoundItem as DataRowView)?.Row;
                // The result table may carry "kalin" and "soluk" HashSet<DataRow> sets in
                // ExtendedProperties; a missing or differently typed property simply yields false.
                bool kalin = satir != null && _sonuc.Tablo.ExtendedProperties["kalin"] is HashSet<DataRow> kalinlar && kalinlar.Contains(satir);
                bool soluk = satir != null && _sonuc.Tablo.ExtendedProperties["soluk"] is HashSet<DataRow> soluklar && soluklar.Contains(satir);
                if (kalin)
                {
                    e.CellStyle.Font = _kalinYazi;
                    e.CellStyle.BackColor = RenkKart;
                }
                // The "Bölüm" column always gets the faded bold style, which wins over the
                // faded-row colour and the profit colouring that follow.
                if (kolon == "Bölüm")
                {
                    e.CellStyle.ForeColor = RenkSoluk;
                    e.CellStyle.Font = _kalinYazi;
                }
                else if (soluk)
                {
                    e.CellStyle.ForeColor = Color.FromArgb(173, 181, 189);
                }
                else if (kolon == "Kâr" && e.Value is decimal kar)
                {
                    if (kar < 0m) e.CellStyle.ForeColor = RenkKirmizi;
                    else if (satir != null && Convert.ToString(satir["Kalem"]) == "NET KÂR") e.CellStyle.ForeColor = Color.FromArgb(25, 135, 84);
                }
            }
            else if (_rapor == Rapor.Masraf)
            {
                // A row whose "Net Kâra" cell reads "Katılmıyor" is greyed in every column, and
                // that cell itself turns orange. This takes precedence over the net profit and
                // total styling below.
                if (dgvRapor.Columns.Contains("Net Kâra") && Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["Net Kâra"].Value) == "Katılmıyor")
                {
                    e.CellStyle.ForeColor = kolon == "Net Kâra" ? RenkTuruncu : Color.FromArgb(173, 181, 189);
                }
                else if (kolon == "Net Kâr" && e.Value is decimal netKar)
                {
                    e.CellStyle.ForeColor = netKar < 0m ? RenkKirmizi : Color.FromArgb(25, 135, 84);
                    e.CellStyle.Font = _kalinYazi;
                }
                else if (kolon == "Toplam" || kolon == "Masraf")
                {
                    e.CellStyle.Font = _kalinYazi;
                }
            }
            else if (_rapor == Rapor.Stok)
            {
                // Status is read from the row's "Durum" cell, so every column of a row sees the
                // same status. "Hareket yok" greys the whole row, while the two warning statuses
                // colour only "Kalan" and "Durum".
                string durum = Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["Durum"].Value);
                if (durum == "Eksi stok" && (kolon == "Kalan" || kolon == "Durum")) e.CellStyle.ForeColor = RenkKirmizi;
                else if (durum == "Asgari altında" && (kolon == "Kalan" || kolon == "Durum")) e.CellStyle.ForeColor = RenkTuruncu;
                else if (durum == "Hareket yok") e.CellStyle.ForeColor = Color.FromArgb(173, 181, 189);
                if (kolon == "Kalan") e.CellStyle.Font = _kalinYazi;
            }
            else if (_rapor == Rapor.Hareket)
            {
                // The carry-over ("Devir") row is set apart with bold text and the card background
                // in every column.
                if (Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["Hareket"].Value) == "Devir")
                {
                    e.CellStyle.Font = _kalinYazi;
                    e.CellStyle.BackColor = RenkKart;
                }
                if (kolon == "Bakiye")
                {
                    e.CellStyle.Font = _kalinYazi;
                    // Only a negative stock balance is marked red; the balance column is bold in
                    // every row.
                    if (e.Value is double stokBakiye && stokBakiye < 0) e.CellStyle.ForeColor = RenkKirmizi;
                }
            }
            else if (_rapor == Rapor.Ciro && (kolon == "İptal" || kolon == "İptal Tutarı"))
            {
                // Any non-zero cancel count or amount turns red; zero keeps the default colour.
                if (e.Value != null && e.Value != DBNull.Value && Convert.ToDecimal(e.Value) != 0m) e.CellStyle.ForeColor = RenkKirmizi;
            }
            else if (_rapor == Rapor.Saat && _sonuc.IsiMaks > 0 && _sonuc.Tablo.Columns.Contains(kolon)
                     && _sonuc.Tablo.Columns[kolon].ExtendedProperties["isi"] is bool isi && isi
                     && e.Value != null && e.Value != DBNull.Value)
            {
                // The ratio is clamped to 0–1 and blends linearly from white to 41,128,185. For
                // example, 50 with IsiMaks 200 gives 0.25 and yields RGB (201, 223, 237).
                double oran = Math.Max(0, Math.Min(1, Convert.ToDouble(e.Value) / _sonuc.IsiMaks));
                Color acik = Color.White;
                Color koyu = Color.FromArgb(41, 128, 185);
                e.CellStyle.BackColor = Color.FromArgb(
                    (int)(acik.R + (koyu.R - acik.R) * oran),
                    (int)(acik.G + (koyu.G - acik.G) * oran),
                    (int)(acik.B + (koyu.B - acik.B) * oran));
                // Above 0.55 the background is dark enough that white text is used instead of
                // RenkYazi.
                e.CellStyle.ForeColor = oran > 0.55 ? Color.White : RenkYazi;
                // Selection colours copy the heat colours, so a selected cell keeps its heat shade
                // instead of the grid's selection colour.
                e.CellStyle.SelectionBackColor = e.CellStyle.BackColor;
                e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor;
            }
            else if (_rapor == Rapor.Ekstre)
            {
                if (Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["İşlem"].Value) == "Devir")
                {
                    e.CellStyle.Font = _kalinYazi;
                    e.CellStyle.BackColor = RenkKart;
                }
                if (kolon == "Bakiye")
                {
                    e.CellStyle.Font = _kalinYazi;
                    // On a statement, a balance above 0.005 is shown red; zero and credit balances
                    // stay default.
                    if (e.Value is decimal ekstreBakiye && ekstreBakiye > 0.005m) e.CellStyle.ForeColor = RenkKirmizi;
                }
            }
            else if (_rapor == Rapor.Musteri && kolon == "Bakiye" && e.Value is double musteriBakiye && musteriBakiye > 0.005)
            {
                e.CellStyle.ForeColor = RenkKirmizi;
                e.CellStyle.Font = _kalinYazi;
            }
            else if (_rapor == Rapor.Iptal && kolon == "Tür")
            {
                string tur = Convert.ToString(e.Value);
                // Convert.ToString turns null into an empty string, so StartsWith is safe here.
                // Cancelled and deleted tickets are red, anything beginning with "İkram" is
                // orange, and the rest is faded.
                e.CellStyle.ForeColor = tur == "İptal" || tur == "Silinen adisyon" ? RenkKirmizi : tur.StartsWith("İkram") ? RenkTuruncu : RenkSoluk;
                e.CellStyle.Font = _kalinYazi;
            }
            else if (_rapor == Rapor.Odeme && kolon == "Tür" && Convert.ToString(e.Value) == "Tahsilat")
            {
                e.CellStyle.ForeColor = RenkSoluk;
            }
            else if (_rapor == Rapor.Maliyet)
            {
                if (kolon == "Not")
                {
                    string notMetni = Convert.ToString(e.Value);
                    // A note starting with "Alışı yok" is red, exactly "Reçetesiz" is orange, and
                    // any other non-empty note is faded. An empty note keeps the default colour.
                    if (notMetni.StartsWith("Alışı yok")) e.CellStyle.ForeColor = RenkKirmizi;
                    else if (notMetni == "Reçetesiz") e.CellStyle.ForeColor = RenkTuruncu;
                    else if (notMetni.Length > 0) e.CellStyle.ForeColor = RenkSoluk;
                }
                else if (kolon == "Fark" && e.Value is double maliyetFarki && Math.Abs(maliyetFarki) >= 0.01)
                {
                    e.CellStyle.ForeColor = RenkTuruncu;
                }
                else if (kolon == "Brüt Kâr" && e.Value is decimal brutKar && brutKar < 0m)
                {
                    e.CellStyle.ForeColor = RenkKirmizi;
                }
                else if (kolon == "Maliyet Oranı" || kolon == "Birim Maliyet")
                {
                    e.CellStyle.Font = _kalinYazi;
                }
            }
            else if (_rapor == Rapor.Kontrol)
            {
                if (kolon == "Önem")
                {
                    string onem = Convert.ToString(e.Value);
                    // OnemHata maps to red, OnemUyari to orange, and any other severity text to
                    // faded.
                    e.CellStyle.ForeColor = onem == OnemHata ? RenkKirmizi : onem == OnemUyari ? RenkTuruncu : RenkSoluk;
                    e.CellStyle.Font = _kalinYazi;
                }
                else if (kolon == "Durum")
                {
                    string kontrolDurumu = Convert.ToString(e.Value);
                    // "Sorun yok" gets 25,135,84; statuses ending in "bulgu" stay default colour
                    // but bold; everything else is faded.
                    if (kontrolDurumu == "Sorun yok") e.CellStyle.ForeColor = Color.FromArgb(25, 135, 84);
                    else if (kontrolDurumu.EndsWith("bulgu")) e.CellStyle.Font = _kalinYazi;
                    else e.CellStyle.ForeColor = RenkSoluk;
                }
                // When a check has zero findings, every column except "Durum" and "Önem" is
                // greyed. Those two columns keep the colours set just above.
                if (dgvRapor.Columns.Contains("Bulgu") && kolon != "Durum" && kolon != "Önem"
                    && Convert.ToInt32(dgvRapor.Rows[e.RowIndex].Cells["Bulgu"].Value) == 0)
                {
                    e.CellStyle.ForeColor = Color.FromArgb(173, 181, 189);
                }
            }
            else if (_rapor == Rapor.Recete)
            {
                DataGridViewRow receteSatiri = dgvRapor.Rows[e.RowIndex];
                // "Kat" is the nesting level of a recipe line; level 1 is the top level.
                int kat = Convert.ToInt32(receteSatiri.Cells["Kat"].Value);
                bool recetedenGelen = Convert.ToString(receteSatiri.Cells["Fiyat Kaynağı"].Value) == "Reçeteden";
                // A top-level line priced from its own recipe gets the dark band, deeper
                // recipe-priced lines get the light band, and other top-level lines are only bold.
                // Selection colours are set explicitly so the bands stay readable when selected.
                if (recetedenGelen && kat == 1)
                {
                    e.CellStyle.BackColor = ReceteKoyu;
                    e.CellStyle.ForeColor = Color.White;
                    e.CellStyle.SelectionBackColor = Color.FromArgb(23, 73, 107);
                    e.CellStyle.SelectionForeColor = Color.White;
                    e.CellStyle.Font = _kalinYazi;
                }
                else if (recetedenGelen)
                {
                    e.CellStyle.BackColor = ReceteAcik;
                    e.CellStyle.ForeColor = ReceteKoyu;
                    e.CellStyle.SelectionBackColor = Color.FromArgb(197, 221, 250);
                    e.CellStyle.SelectionForeColor = ReceteKoyu;
                    e.CellStyle.Font = _kalinYazi;
                }
                else if (kat == 1)
                {
                    e.CellStyle.Font = _kalinYazi;
                }
                // Source text is coloured only on lines not priced from a recipe, so recipe lines
                // keep their band colours. "ALIŞ YOK" is red and bold, a fallback price source is
                // orange, and normal sources are faded.
                if (kolon == "Fiyat Kaynağı" && !recetedenGelen)
                {
                    string kaynak = Convert.ToString(e.Value);
                    if (kaynak == "ALIŞ YOK")
                    {
                        e.CellStyle.ForeColor = RenkKirmizi;
                        e.CellStyle.Font = _kalinYazi;
                    }
                    else if (kaynak.Contains("(sonraki alış)") || kaynak.Contains("(dönemde alış yok)"))
                    {
                        e.CellStyle.ForeColor = RenkTuruncu;
                    }
                    else
                    {
                        e.CellStyle.ForeColor = RenkSoluk;
                    }
                }
            }
        }

        /// <summary>
        /// Draws extra graphics only for the "Kalem" and "Pay" cells of the recipe report; every
        /// other cell is left to the grid's own painting.
        /// </summary>
        private void dgvRapor_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (_rapor != Rapor.Recete || e.RowIndex < 0 || e.ColumnIndex < 0 || _sonuc == null) return;
            string kolon = dgvRapor.Columns[e.ColumnIndex].DataPropertyName;
            if (kolon != "Kalem" && kolon != "Pay") return;
            DataGridViewRow satir = dgvRapor.Rows[e.RowIndex];
            int kat = Convert.ToInt32(satir.Cells["Kat"].Value);
            // Top-level recipe-priced lines keep plain painting on their dark band.
            if (kat == 1 && Convert.ToString(satir.Cells["Fiyat Kaynağı"].Value) == "Reçeteden") return;

            // The cell is painted normally first, then overlaid. Setting e.Handled at the end
            // stops the grid from painting over the overlay.
            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
            Graphics g = e.Graphics;
            if (kolon == "Kalem")
            {
                Color serit;
                // Levels 1 and below share ReceteKoyu, and every level from 4 down shares the
                // palest shade.
                if (kat <= 1) serit = ReceteKoyu;
                else if (kat == 2) serit = Color.FromArgb(55, 138, 221);
                else if (kat == 3) serit = Color.FromArgb(181, 212, 244);
                else serit = Color.FromArgb(214, 230, 247);
                using (SolidBrush firca = new SolidBrush(serit))
                {
                    // A 4-pixel strip on the left edge marks the level. It is one pixel short so
                    // the row's bottom grid line stays visible.
                    g.FillRectangle(firca, e.CellBounds.Left, e.CellBounds.Top, 4, e.CellBounds.Height - 1);
                }
            }
            else if (e.Value is double pay)
            {
                // The share bar sits left of the formatted text: its right edge is the cell's
                // right edge minus right padding, text width and a 4-pixel gap.
                int yaziGenisligi = TextRenderer.MeasureText(Convert.ToString(e.FormattedValue), e.CellStyle.Font).Width;
                int sag = e.CellBounds.Right - e.CellStyle.Padding.Right - yaziGenisligi - 4;
                Rectangle cubuk = new Rectangle(sag - PayCubukGenisligi, e.CellBounds.Top + (e.CellBounds.Height - 8) / 2, PayCubukGenisligi, 8);
                // Any positive share fills at least 1 pixel, and shares above 1 fill the whole
                // bar. For example, a share of 0.5 fills half of PayCubukGenisligi.
                int dolu = pay <= 0 ? 0 : Math.Max(1, (int)Math.Round(Math.Min(1, pay) * PayCubukGenisligi));
                using (SolidBrush zemin = new SolidBrush(Color.FromArgb(233, 236, 239)))
                {
                    g.FillRectangle(zemin, cubuk);
                }
                using (SolidBrush dolgu = new SolidBrush(Color.FromArgb(55, 138, 221)))
                {
                    g.FillRectangle(dolgu, cubuk.Left, cubuk.Top, dolu, cubuk.Height);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Snapshots everything needed to come back to the current report: result, dates, search
        /// text, view, depot, scroll position and selected row. _geri holds one snapshot, so each
        /// drill-down replaces the previous one. It must run before the report or view changes,
        /// because it reads the current state. Callers make btnGeri visible themselves.
        /// </summary>
        private void GeriNoktasiKaydet(int seciliSatir)
        {
            _geri = new GeriNoktasi
            {
                Rapor = _rapor,
                Sonuc = _sonuc,
                Bas = _sonucBas,
                Son = _sonucSon,
                DtBas = dtBaslangic.Value,
                DtSon = dtBitis.Value,
                Sure = _sonSure,
                Arama = txtAra.Text,
                Gorunum = cmbGorunum.SelectedIndex,
                Depo = cmbDepo.SelectedIndex,
                IlkSatir = Math.Max(0, dgvRapor.FirstDisplayedScrollingRowIndex),
                SeciliSatir = seciliSatir
            };
            // Any source report other than customers, costs or checks gets the stock status
            // caption.
            btnGeri.Text = _rapor == Rapor.Musteri ? "‹ Müşterilere dön"
                : _rapor == Rapor.Maliyet ? "‹ Maliyet listesine dön"
                : _rapor == Rapor.Kontrol ? "‹ Kontrol özetine dön"
                : "‹ Stok Durumuna dön";
        }

        private void GeriNoktasiniUnut()
        {
            _geri = null;
            btnGeri.Visible = false;
        }

        /// <summary>
        /// Reapplies a saved back point without recomputing the report. Nothing happens while a
        /// report is running.
        /// </summary>
        private void btnGeri_Click(object sender, EventArgs e)
        {
            GeriNoktasi geri = _geri;
            if (geri == null || _calisiyor) return;
            // The snapshot is kept in a local variable and _geri is cleared first, so the button
            // hides and the same back point cannot be used twice.
            GeriNoktasiniUnut();
            RaporSec(geri.Rapor, false);
            dtBaslangic.Value = geri.DtBas;
            dtBitis.Value = geri.DtSon;
            if (geri.Depo >= 0 && geri.Depo < cmbDepo.Items.Count) cmbDepo.SelectedIndex = geri.Depo;
            // _gorunumYaziliyor is raised while the view combo is written from code and reset in
            // finally, even if a handler throws.
            _gorunumYaziliyor = true;
            try
            {
                if (geri.Gorunum >= 0 && geri.Gorunum < cmbGorunum.Items.Count) cmbGorunum.SelectedIndex = geri.Gorunum;
            }
            finally
            {
                _gorunumYaziliyor = false;
            }
            // The saved result is shown directly. The search text is written only afterwards,
            // because its TextChanged runs FiltreyiUygula against the result now in _sonuc.
            SonucuGoster(geri.Sonuc, geri.Rapor, geri.Bas, geri.Son, geri.Sure);
            txtAra.Text = geri.Arama;
            try
            {
                if (dgvRapor.Rows.Count > 0)
                {
                    // The saved scroll row is clamped to the rows present, and the old selection
                    // is restored only when that index still exists.
                    dgvRapor.FirstDisplayedScrollingRowIndex = Math.Min(geri.IlkSatir, dgvRapor.Rows.Count - 1);
                    if (geri.SeciliSatir >= 0 && geri.SeciliSatir < dgvRapor.Rows.Count)
                    {
                        dgvRapor.ClearSelection();
                        dgvRapor.Rows[geri.SeciliSatir].Selected = true;
                    }
                }
            }
            catch
            {
            }
            // If the selected price type differs from the one the cost data holds, the view is
            // rebuilt with MaliyetGorunumu and the search is reapplied. Scroll and selection are
            // not restored in that case.
            if (geri.Rapor == Rapor.Maliyet && _maliyetHam != null && _maliyetHam.Fiyat != SeciliFiyatAdi)
            {
                SonucuGoster(MaliyetGorunumu(), Rapor.Maliyet, geri.Bas, geri.Son, geri.Sure);
                txtAra.Text = geri.Arama;
            }
        }

        /// <summary>
        /// The first branch that matches the current report decides the drill-down. Header
        /// double-clicks and clicks while a report is running are ignored.
        /// </summary>
        private void dgvRapor_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || _calisiyor) return;

            // Only the check summary (view 0) drills down. Rows with zero findings do nothing and
            // save no back point.
            if (_rapor == Rapor.Kontrol && _kontrolHam != null && cmbGorunum.SelectedIndex == 0 && dgvRapor.Columns.Contains("Bulgu"))
            {
                if (Convert.ToInt32(dgvRapor.Rows[e.RowIndex].Cells["Bulgu"].Value) == 0) return;
                GeriNoktasiKaydet(e.RowIndex);
                // _kontrolSecimi is what FiltreyiUygula uses to keep only the chosen check's rows
                // in view 1.
                _kontrolSecimi = Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["Kontrol"].Value);
                _gorunumYaziliyor = true;
                try
                {
                    cmbGorunum.SelectedIndex = 1;
                }
                finally
                {
                    _gorunumYaziliyor = false;
                }
                SonucuGoster(KontrolGorunumu(), Rapor.Kontrol, _sonucBas, _sonucSon, _sonSure);
                btnGeri.Visible = true;
            }
            else if (_rapor == Rapor.Maliyet && _maliyetHam != null && dgvRapor.Columns.Contains("Kod") && UretimGorunumu)
            {
                string stokKodu = Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["Kod"].Value);
                if (!_maliyetHam.Hesap.UretimReceteliMi(stokKodu)) return;
                MaliyetHesabi.Stok stok;
                _maliyetHam.Hesap.Stoklar.TryGetValue(stokKodu, out stok);
                _receteUrunu = new ReceteUrunu
                {
                    Kod = stokKodu,
                    Ad = stok?.Ad ?? stokKodu,
                    YariMamul = true
                };
                GeriNoktasiKaydet(e.RowIndex);
                btnGeri.Visible = true;
                RaporSec(Rapor.Recete, true);
            }
            else if (_rapor == Rapor.Maliyet && _maliyetHam != null && dgvRapor.Columns.Contains("Kod"))
            {
                string urunKodu = Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["Kod"].Value);
                // A product without a recipe shows a message and saves no back point.
                if (!_maliyetHam.Hesap.UrunReceteliMi(urunKodu))
                {
                    MessageBox.Show("Bu ürünün reçetesi yok; maliyeti hesaplanamıyor.\nReçete POS'ta ürün kartından tanımlanır.",
                        "Reçete Maliyeti", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
                MaliyetUrunu satilan = _maliyetHam.Urunler.FirstOrDefault(u => string.Equals(u.Kod, urunKodu, StringComparison.OrdinalIgnoreCase));
                MaliyetHesabi.Urun urun;
                _maliyetHam.Hesap.Urunler.TryGetValue(urunKodu, out urun);
                // Average prices are net revenue divided by quantity, left null when quantity is
                // not above 1e-07. For example, NetHaric 250 over 10 units gives 25.
                bool miktarVar = satilan != null && satilan.Miktar > 1e-07;
                _receteUrunu = new ReceteUrunu
                {
                    Kod = urunKodu,
                    Ad = urun?.Ad ?? satilan?.Ad ?? urunKodu,
                    OrtFiyatHaric = miktarVar ? satilan.NetHaric / (decimal)satilan.Miktar : (decimal?)null,
                    OrtFiyatDahil = miktarVar ? satilan.NetDahil / (decimal)satilan.Miktar : (decimal?)null
                };
                GeriNoktasiKaydet(e.RowIndex);
                btnGeri.Visible = true;
                RaporSec(Rapor.Recete, true);
            }
            else if (_rapor == Rapor.Musteri)
            {
                string musteriKodu = Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["Kod"].Value);
                MusteriOgesi musteri = cmbMusteri.Items.OfType<MusteriOgesi>().FirstOrDefault(m => m.Kod == musteriKodu);
                // A customer code missing from cmbMusteri does nothing, not even a back point.
                if (musteri == null) return;
                GeriNoktasiKaydet(e.RowIndex);
                cmbMusteri.SelectedItem = musteri;
                RaporSec(Rapor.Ekstre, true);
                btnGeri.Visible = true;
            }
            else if (_rapor == Rapor.Stok)
            {
                GeriNoktasiKaydet(e.RowIndex);
                btnGeri.Visible = true;
                string kod = Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["Kod"].Value);
                StokOgesi oge = cmbStok.Items.OfType<StokOgesi>().FirstOrDefault(s => s.Kod == kod);
                // A stock code not yet in cmbStok is added from the row's own cells, so the
                // movement report can select it.
                if (oge == null)
                {
                    oge = new StokOgesi
                    {
                        Kod = kod,
                        Ad = Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["Stok"].Value),
                        Birim = Convert.ToString(dgvRapor.Rows[e.RowIndex].Cells["Birim"].Value)
                    };
                    cmbStok.Items.Add(oge);
                }
                cmbStok.SelectedItem = oge;
                RaporSec(Rapor.Hareket, true);
            }
        }

        private void txtAra_TextChanged(object sender, EventArgs e) => FiltreyiUygula();

        private void cmbTur_SelectedIndexChanged(object sender, EventArgs e) => FiltreyiUygula();

        /// <summary>
        /// Builds one RowFilter for the current result from report-specific conditions plus the
        /// search text, joined with AND. With no conditions the filter is empty and every row
        /// shows.
        /// </summary>
        private void FiltreyiUygula()
        {
            if (_sonuc == null) return;
            List<string> kosullar = new List<string>();
            if (_rapor == Rapor.Kontrol && cmbGorunum.SelectedIndex == 1 && _kontrolSecimi != null && _sonuc.Tablo.Columns.Contains("Kontrol"))
                kosullar.Add("[Kontrol] = '" + _kontrolSecimi.Replace("'", "''") + "'");
            // Index 0 of cmbTur is left unfiltered; other entries match types that start with the
            // chosen text.
            if (_rapor == Rapor.Iptal && cmbTur.SelectedIndex > 0 && _sonuc.Tablo.Columns.Contains("Tür"))
                kosullar.Add("[Tür] LIKE '" + LikeKacis(cmbTur.SelectedItem.ToString()) + "%'");
            if (_rapor == Rapor.Musteri)
            {
                // View 0 keeps customers with orders and view 1 keeps those with a balance above
                // 0.005; other views add nothing.
                if (cmbGorunum.SelectedIndex == 0 && _sonuc.Tablo.Columns.Contains("Sipariş")) kosullar.Add("[Sipariş] > 0");
                else if (cmbGorunum.SelectedIndex == 1 && _sonuc.Tablo.Columns.Contains("Bakiye")) kosullar.Add("[Bakiye] > 0.005");
            }
            string aranan = txtAra.Text.Trim();
            if (aranan.Length > 0)
            {
                string kacisli = LikeKacis(aranan);
                List<string> metinKosullari = new List<string>();
                // The search text is matched anywhere in any string column, and those matches are
                // ORed together in one parenthesised group. Closing brackets in column names are
                // escaped with a backslash, as DataColumn expressions expect.
                foreach (DataColumn kolon in _sonuc.Tablo.Columns)
                {
                    if (kolon.DataType == typeof(string))
                        metinKosullari.Add("[" + kolon.ColumnName.Replace("]", "\\]") + "] LIKE '%" + kacisli + "%'");
                }
                if (metinKosullari.Count > 0) kosullar.Add("(" + string.Join(" OR ", metinKosullari) + ")");
            }
            try
            {
                // If the assembled expression is rejected, the filter is cleared and all rows are
                // shown instead.
                _sonuc.Tablo.DefaultView.RowFilter = string.Join(" AND ", kosullar);
            }
            catch
            {
                _sonuc.Tablo.DefaultView.RowFilter = "";
            }
            BilgiYaz(null);
        }

        /// <summary>
        /// Escapes text for a quoted LIKE pattern: wildcard and bracket characters are wrapped in
        /// brackets and single quotes are doubled. For example, "50% O'Brien" becomes "50[%]
        /// O''Brien".
        /// </summary>
        private static string LikeKacis(string metin)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in metin)
            {
                if (c == '*' || c == '%' || c == '[' || c == ']') sb.Append('[').Append(c).Append(']');
                else if (c == '\'') sb.Append("''");
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Drops the current result, the cached content widths and the grid binding, and disables
        /// export and print. It then shows the message in place of the grid.
        /// </summary>
        private void SonucuTemizle(string mesaj)
        {
            _sonuc = null;
            _icerikGenisligi.Clear();
            dgvRapor.DataSource = null;
            OzetYaz(null);
            lblBilgi.Text = "";
            btnExcel.Enabled = btnYazdir.Enabled = false;
            BosDurum(mesaj);
        }

        /// <summary>
        /// Hides the grid and summary panel and brings the message label to the front so it is the
        /// only thing visible.
        /// </summary>
        private void BosDurum(string mesaj)
        {
            dgvRapor.Visible = false;
            ozetPaneli.Visible = false;
            lblBos.Text = mesaj;
            lblBos.Visible = true;
            lblBos.BringToFront();
        }
    }
}
