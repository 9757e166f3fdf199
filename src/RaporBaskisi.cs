/*
 * Lays a report out as fixed-size pages and renders them for preview, printing and PDF.
 * IzgaradanOku turns a grid into a Tablo of formatted texts and totals, and YatayOlmali picks the
 * orientation. Diz measures the columns and splits the rows into Sayfa objects that share one
 * Belge, and Ciz draws any single page from that shared state. PdfKaydet runs Ciz on a bitmap for
 * each page and packs the images into a PDF. Diz and Ciz must agree on the heading and card
 * layout, and the Belge must be disposed to release its picture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZenvaBex
{
    /// <summary>
    /// Raporun baskı modeli: içerik sayfalara dizilir, her sayfa ön izlemede, yazıcıda ve PDF'te
    /// aynı Ciz ile çizilir. Model birimi puntodur (1/72 inç); (0,0) kâğıdın sol üst köşesidir.
    /// </summary>
    internal static class RaporBaskisi
    {
        /// <summary>A4 kâğıt, punto.</summary>
        internal static readonly SizeF A4 = new SizeF(595.28f, 841.89f);

        /// <summary>
        /// All values are in points: a 32 pt margin, 14 pt data rows, an 18 pt header row, 42 pt
        /// cards and a 20 pt band kept free for the footer.
        /// </summary>
        private const float Kenar = 32f, SatirYuksekligi = 14f, BaslikYuksekligi = 18f, KartYuksekligi = 42f, AltBilgi = 20f;
        private const float YaziBoyu = 7.5f;
        private static readonly Color Cizgi = Color.FromArgb(222, 226, 230), Soluk = Color.FromArgb(108, 117, 125), Yazi = Color.FromArgb(33, 37, 41);

        internal sealed class Kart
        {
            public string Baslik;
            public string Deger;
            public Color? Renk;
        }

        /// <summary>Izgaranın ekranda görünen hâli: başlıklar, biçimlenmiş hücreler ve toplam satırı.</summary>
        internal sealed class Tablo
        {
            public List<string> Basliklar = new List<string>();
            /// <summary>
            /// Saga holds one flag per column in Basliklar, true for right-aligned text. SatirCiz
            /// indexes it in step with the column widths.
            /// </summary>
            public List<bool> Saga = new List<bool>();
            public List<Hucre[]> Satirlar = new List<Hucre[]>();
            /// <summary>Toplamı alınan kolonlarda biçimlenmiş toplam, diğerlerinde null; toplanan kolon yoksa null.</summary>
            public string[] Toplamlar;
        }

        internal sealed class Hucre
        {
            public string Metin;
            public Color? Renk;
            public bool Kalin;
        }

        /// <summary>Bir raporun basılacak içeriği.</summary>
        internal sealed class Icerik
        {
            public string Baslik;
            public string KisaBilgi;
            public List<string> Bilgi = new List<string>();
            public List<Kart> Kartlar = new List<Kart>();
            public string DosyaAdi;
            public Tablo Tablo;
            /// <summary>Tablo yerine basılan çizim (Genel Bakış paneli): mantıksal boyut ve ölçekle resim verir.</summary>
            public Func<Size, float, Bitmap> Grafik;
        }

        /// <summary>Dizilmiş belgenin bir sayfası.</summary>
        internal sealed class Sayfa
        {
            /// <summary>
            /// Each page points back to its Belge for the paper size, widths and content. No is its
            /// 0-based index, and PdfKaydet derives the page's object numbers from it.
            /// </summary>
            internal Belge Belge;
            internal int No;
            internal int Ilk, Son;             // tablonun bu sayfadaki satırları [Ilk, Son)
            internal bool Toplam;             // toplam satırı bu sayfada
            /// <summary>
            /// The Y position where the table header starts: below the title, info and cards on
            /// page 0, and below the short title on later pages.
            /// </summary>
            internal float TabloUstu;
        }

        /// <summary>
        /// Produced by Diz, it holds the paper size after orientation, the pages and the scaled
        /// column widths. When there is no table it also holds the picture and its area; Dispose
        /// releases only that picture.
        /// </summary>
        internal sealed class Belge : IDisposable
        {
            public SizeF Kagit;
            public List<Sayfa> Sayfalar = new List<Sayfa>();
            internal Icerik Icerik;
            internal float[] Genislikler;
            internal Bitmap Resim;
            internal RectangleF ResimAlani;

            public void Dispose()
            {
                Resim?.Dispose();
                Resim = null;
            }
        }

        /// <summary>
        /// With a Pixel font unit the size is taken in the Graphics world units, so 7.5 means 7.5
        /// model points and grows with the scale transform set in PdfKaydet.
        /// </summary>
        private static Font YaziTipi(float boy, FontStyle stil = FontStyle.Regular) => new Font("Segoe UI", boy, stil, GraphicsUnit.Pixel);

        /// <summary>Tablo dikey A4'ün yazı alanına sığmıyorsa yatay sayfa.</summary>
        internal static bool YatayOlmali(Icerik icerik)
        {
            if (icerik.Tablo == null) return false;
            // E.g. natural widths adding up to 600 pt exceed the portrait text width of 595.28 -
            // 64 = 531.28 pt, so a landscape page is chosen.
            return DogalGenislikler(icerik.Tablo).Sum() > A4.Width - 2 * Kenar;
        }

        /// <summary>Her kolonun başlığına ve en uzun hücresine göre puntodaki genişliği.</summary>
        private static float[] DogalGenislikler(Tablo t)
        {
            var g = new float[t.Basliklar.Count];
            using (var bmp = new Bitmap(1, 1))
            using (Graphics gr = Graphics.FromImage(bmp))
            using (Font yazi = YaziTipi(YaziBoyu))
            using (Font kalin = YaziTipi(YaziBoyu, FontStyle.Bold))
            {
                for (int i = 0; i < g.Length; i++)
                {
                    float w = gr.MeasureString(t.Basliklar[i], kalin).Width;
                    // Each row is measured with the font it will be drawn in. Every row must have
                    // at least as many cells as there are headers.
                    foreach (Hucre[] s in t.Satirlar) w = Math.Max(w, gr.MeasureString(s[i].Metin ?? "", s[i].Kalin ? kalin : yazi).Width);
                    if (t.Toplamlar?[i] != null) w = Math.Max(w, gr.MeasureString(t.Toplamlar[i], kalin).Width);
                    // Text is capped at 220 pt so that one long cell cannot take the whole page.
                    // The 8 pt added covers the 3 pt inset SatirCiz leaves on each side.
                    g[i] = Math.Min(w, 220f) + 8f;
                }
            }
            return g;
        }

        /// <summary>İçeriği verilen kâğıda (punto) ve yöne göre sayfalara dizer.</summary>
        internal static Belge Diz(Icerik icerik, bool yatay, SizeF kagit)
        {
            // The long and short sides are reassigned from yatay, so the paper may be passed in
            // either orientation.
            float en = yatay ? Math.Max(kagit.Width, kagit.Height) : Math.Min(kagit.Width, kagit.Height);
            float boy = yatay ? Math.Min(kagit.Width, kagit.Height) : Math.Max(kagit.Width, kagit.Height);
            var belge = new Belge { Kagit = new SizeF(en, boy), Icerik = icerik };
            // alt is the lowest Y the body may reach, leaving the margin and the footer band free;
            // on portrait A4 it is 841.89 - 32 - 20 = 789.89.
            float alanEn = en - 2 * Kenar, alt = boy - Kenar - AltBilgi;

            // İlk sayfada başlık, bilgi satırları ve kartlar; diğerlerinde yalnızca kısa başlık.
            float ilkUst = Kenar + 24f + (icerik.Bilgi?.Count ?? 0) * 11f + 6f;
            // Ceiling division of the cards by cards per row; e.g. portrait A4 fits 4 columns, so
            // five cards take (5 + 3) / 4 = 2 rows and add 2 * 48 + 6 = 102 pt. Ciz must draw with
            // the same offsets.
            int kartSatiri = ((icerik.Kartlar?.Count ?? 0) + KartSutunu(alanEn) - 1) / KartSutunu(alanEn);
            ilkUst += kartSatiri * (KartYuksekligi + 6f) + (kartSatiri > 0 ? 6f : 0f);
            float digerUst = Kenar + 16f;

            if (icerik.Tablo == null)
            {
                belge.ResimAlani = new RectangleF(Kenar, ilkUst, alanEn, Math.Max(10f, alt - ilkUst));
                if (icerik.Grafik != null)
                    belge.Resim = icerik.Grafik(Size.Truncate(belge.ResimAlani.Size), 3f);
                belge.Sayfalar.Add(new Sayfa { Belge = belge, TabloUstu = ilkUst });
                return belge;
            }

            Tablo t = icerik.Tablo;
            float[] g = DogalGenislikler(t);
            float toplamEn = g.Sum();
            // Sığmayan tablo orantılı daraltılır, sığan tablo yazı alanına yayılır.
            float oran = toplamEn > 0 ? alanEn / toplamEn : 1f;
            belge.Genislikler = g.Select(x => x * oran).ToArray();

            int satir = 0;
            float ust = ilkUst;
            bool toplamVar = t.Toplamlar != null;
            // Toplam satırı son sayfaya sığmazsa yalnızca onu taşıyan bir sayfa daha eklenir.
            do
            {
                // The number of rows that fit under the header; e.g. portrait A4 page 0 starting
                // at 186 fits (789.89 - 186 - 18) / 14 = 41 rows, and later pages starting at 48
                // fit 51. At least one row is taken so that every pass moves forward.
                int sigan = Math.Max(1, (int)((alt - ust - BaslikYuksekligi) / SatirYuksekligi));
                var s = new Sayfa { Belge = belge, Ilk = satir, Son = Math.Min(t.Satirlar.Count, satir + sigan), TabloUstu = ust };
                belge.Sayfalar.Add(s);
                satir = s.Son;
                // The totals row goes on a page only after the last data row, and only if that
                // page has a free row slot. A full last page makes the loop add one more page with
                // no data rows (Ilk = Son), just for the totals.
                s.Toplam = toplamVar && satir >= t.Satirlar.Count && s.Son - s.Ilk < sigan;
                ust = digerUst;
            }
            while (satir < t.Satirlar.Count || (toplamVar && !belge.Sayfalar[belge.Sayfalar.Count - 1].Toplam));
            // Numbers are set in list order after the loop, and both Ciz's page 0 check and
            // PdfKaydet's object numbering rely on them.
            for (int i = 0; i < belge.Sayfalar.Count; i++) belge.Sayfalar[i].No = i;
            return belge;
        }

        /// <summary>
        /// One card column per 130 pt of text width and never fewer than one, so the divisions in
        /// Diz and Ciz never divide by zero.
        /// </summary>
        private static int KartSutunu(float alanEn) => Math.Max(1, (int)(alanEn / 130f));

        /// <summary>Bir sayfayı model koordinatlarında (punto, kâğıt köşesi 0,0) çizer.</summary>
        internal static void Ciz(Graphics g, Sayfa sayfa)
        {
            Belge b = sayfa.Belge;
            Icerik ic = b.Icerik;
            float en = b.Kagit.Width, alanEn = en - 2 * Kenar;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            var sag = new StringFormat(StringFormatFlags.NoWrap) { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
            var sol = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
            using (Font baslik = YaziTipi(14f, FontStyle.Bold))
            using (Font yazi = YaziTipi(YaziBoyu))
            using (Font kalin = YaziTipi(YaziBoyu, FontStyle.Bold))
            using (Font kucuk = YaziTipi(7f))
            using (Font kartDeger = YaziTipi(11f, FontStyle.Bold))
            using (var yaziFirca = new SolidBrush(Yazi))
            using (var solukFirca = new SolidBrush(Soluk))
            using (var cizgi = new Pen(Cizgi, 0.5f))
            {
                // Only page 0 draws the full title, the info lines and the cards, stepping by the
                // same 24, 11 and 6 pt that Diz reserved in ilkUst.
                if (sayfa.No == 0)
                {
                    g.DrawString(ic.Baslik ?? "", baslik, yaziFirca, new RectangleF(Kenar, Kenar, alanEn, 22f), sol);
                    float y = Kenar + 24f;
                    foreach (string bilgi in ic.Bilgi ?? new List<string>())
                    {
                        g.DrawString(bilgi, kucuk, solukFirca, new RectangleF(Kenar, y, alanEn, 11f), sol);
                        y += 11f;
                    }
                    y += 6f;
                    int sutun = KartSutunu(alanEn);
                    // Cards share the width minus 6 pt gaps; e.g. four columns on 531.28 pt are
                    // (531.28 - 18) / 4 = 128.32 pt each. Card i goes in column i % sutun and row
                    // i / sutun.
                    float kartEn = (alanEn - (sutun - 1) * 6f) / sutun;
                    for (int i = 0; i < (ic.Kartlar?.Count ?? 0); i++)
                    {
                        Kart k = ic.Kartlar[i];
                        var r = new RectangleF(Kenar + (i % sutun) * (kartEn + 6f), y + (i / sutun) * (KartYuksekligi + 6f), kartEn, KartYuksekligi);
                        g.DrawRectangle(cizgi, r.X, r.Y, r.Width, r.Height);
                        g.DrawString(k.Baslik ?? "", kucuk, solukFirca, new RectangleF(r.X + 6f, r.Y + 4f, r.Width - 12f, 12f), sol);
                        using (var renk = new SolidBrush(k.Renk ?? Yazi))
                            g.DrawString(k.Deger ?? "", kartDeger, renk, new RectangleF(r.X + 6f, r.Y + 18f, r.Width - 12f, 20f), sol);
                    }
                }
                else
                    g.DrawString(ic.Baslik ?? "", kalin, yaziFirca, new RectangleF(Kenar, Kenar, alanEn, 12f), sol);

                if (b.Resim != null)
                    g.DrawImage(b.Resim, b.ResimAlani);

                Tablo t = ic.Tablo;
                if (t != null)
                {
                    float y = sayfa.TabloUstu;
                    using (var baslikZemin = new SolidBrush(Color.FromArgb(241, 243, 245)))
                        g.FillRectangle(baslikZemin, Kenar, y, alanEn, BaslikYuksekligi);
                    SatirCiz(g, b, t.Basliklar.ToArray(), y, BaslikYuksekligi, kalin, yaziFirca, t.Saga, sag, sol, null);
                    y += BaslikYuksekligi;
                    for (int i = sayfa.Ilk; i < sayfa.Son; i++)
                    {
                        Hucre[] h = t.Satirlar[i];
                        SatirCiz(g, b, h.Select(x => x.Metin).ToArray(), y, SatirYuksekligi, yazi, yaziFirca, t.Saga, sag, sol, h, kalin);
                        g.DrawLine(cizgi, Kenar, y + SatirYuksekligi, Kenar + alanEn, y + SatirYuksekligi);
                        y += SatirYuksekligi;
                    }
                    if (sayfa.Toplam && t.Toplamlar != null)
                    {
                        var metin = (string[])t.Toplamlar.Clone();
                        g.DrawLine(Pens.Gray, Kenar, y, Kenar + alanEn, y);
                        // "Toplam" yazısı baştaki toplamsız kolonların hepsine yayılır, dar ilk kolonda kırpılmaz.
                        int bos = metin.TakeWhile(m => m == null).Count();
                        if (bos > 0)
                            g.DrawString("Toplam", kalin, yaziFirca, new RectangleF(Kenar + 3f, y, b.Genislikler.Take(bos).Sum() - 6f, SatirYuksekligi), sol);
                        SatirCiz(g, b, metin, y, SatirYuksekligi, kalin, yaziFirca, t.Saga, sag, sol, null);
                    }
                }

                // The footer sits 6 pt into the reserved band: a rule, then the short info in the
                // left three quarters and the page number right-aligned over the full width, e.g.
                // Sayfa 2 / 5.
                float altY = b.Kagit.Height - Kenar - AltBilgi + 6f;
                g.DrawLine(cizgi, Kenar, altY, Kenar + alanEn, altY);
                g.DrawString(ic.KisaBilgi ?? "", kucuk, solukFirca, new RectangleF(Kenar, altY + 2f, alanEn * 0.75f, 12f), sol);
                g.DrawString("Sayfa " + (sayfa.No + 1) + " / " + b.Sayfalar.Count, kucuk, solukFirca, new RectangleF(Kenar, altY + 2f, alanEn, 12f), sag);
            }
        }

        private static void SatirCiz(Graphics g, Belge b, string[] metinler, float y, float yukseklik, Font yazi, Brush firca,
            List<bool> saga, StringFormat sag, StringFormat sol, Hucre[] hucreler, Font kalin = null)
        {
            // Columns are laid out left to right from the margin using the widths from Diz, so
            // metinler must not be longer than Genislikler or saga. Text is inset 3 pt on each
            // side, with a width of at least 1 pt.
            float x = Kenar;
            for (int i = 0; i < metinler.Length; i++)
            {
                float w = b.Genislikler[i];
                var r = new RectangleF(x + 3f, y, Math.Max(1f, w - 6f), yukseklik);
                Hucre h = hucreler?[i];
                // Bold is used only for cells flagged Kalin when a bold font was passed. Header
                // and totals rows get their font through yazi.
                Font f = h != null && h.Kalin && kalin != null ? kalin : yazi;
                if (h?.Renk != null) using (var renk = new SolidBrush(h.Renk.Value)) g.DrawString(metinler[i] ?? "", f, renk, r, saga[i] ? sag : sol);
                else g.DrawString(metinler[i] ?? "", f, firca, r, saga[i] ? sag : sol);
                x += w;
            }
        }

        /// <summary>
        /// Izgarayı ekranda göründüğü gibi okur: görünen kolonlar sırasıyla, hücreler ızgaranın
        /// CellFormatting olayından geçirilip biçimlenerek. toplanan(kolon) true olan kolonların
        /// ham değerleri toplanıp toplam satırına yazılır.
        /// </summary>
        internal static Tablo IzgaradanOku(DataGridView izgara, DataGridViewCellFormattingEventHandler bicimle, Func<DataGridViewColumn, bool> toplanan)
        {
            var t = new Tablo();
            // Only visible columns are read, in on-screen order, so hidden columns do not print.
            List<DataGridViewColumn> kolonlar = izgara.Columns.Cast<DataGridViewColumn>().Where(k => k.Visible).OrderBy(k => k.DisplayIndex).ToList();
            var toplamlar = new decimal?[kolonlar.Count];
            foreach (DataGridViewColumn k in kolonlar)
            {
                t.Basliklar.Add(k.HeaderText);
                DataGridViewContentAlignment hiza = k.DefaultCellStyle.Alignment;
                t.Saga.Add(hiza == DataGridViewContentAlignment.MiddleRight || hiza == DataGridViewContentAlignment.TopRight || hiza == DataGridViewContentAlignment.BottomRight);
            }
            foreach (DataGridViewRow satir in izgara.Rows)
            {
                if (satir.IsNewRow || !satir.Visible) continue;
                var hucreler = new Hucre[kolonlar.Count];
                for (int i = 0; i < kolonlar.Count; i++)
                {
                    DataGridViewColumn k = kolonlar[i];
                    object deger = satir.Cells[k.Index].Value;
                    // The handler gets a copy of the column's default style, so its changes affect
                    // only this cell. A row's or a cell's own style is not read.
                    var stil = new DataGridViewCellStyle(k.DefaultCellStyle);
                    var e = new DataGridViewCellFormattingEventArgs(k.Index, satir.Index, deger, typeof(string), stil);
                    // The handler is called directly rather than through the grid's event, and it
                    // may replace e.Value and the style. It may be null, but toplanan must not be.
                    bicimle?.Invoke(izgara, e);
                    hucreler[i] = new Hucre
                    {
                        Metin = Bicimli(e.Value, e.CellStyle.Format),
                        Renk = e.CellStyle.ForeColor.IsEmpty ? (Color?)null : e.CellStyle.ForeColor,
                        Kalin = e.CellStyle.Font != null && e.CellStyle.Font.Bold
                    };
                    // Totals add the raw values and not the formatted text. Null, DBNull and
                    // string values are skipped, and the rest is converted to decimal.
                    if (toplanan(k) && deger != null && !(deger is DBNull) && !(deger is string))
                        toplamlar[i] = (toplamlar[i] ?? 0m) + Convert.ToDecimal(deger);
                }
                t.Satirlar.Add(hucreler);
            }
            if (kolonlar.Any(toplanan))
                t.Toplamlar = kolonlar.Select((k, i) => toplanan(k) ? Bicimli(toplamlar[i] ?? 0m, k.DefaultCellStyle.Format) : null).ToArray();
            return t;
        }

        private static string Bicimli(object deger, string bicim)
        {
            // A format string applies only to IFormattable values; e.g. 1234.5m with N2 under
            // tr-TR gives 1.234,50. A string the handler already formatted is returned as it is.
            if (deger == null || deger is DBNull) return "";
            if (deger is IFormattable f && !string.IsNullOrEmpty(bicim)) return f.ToString(bicim, CultureInfo.CurrentCulture);
            return Convert.ToString(deger, CultureInfo.CurrentCulture);
        }

        /// <summary>Belgeyi PDF olarak yazar; her sayfa Ciz ile 150 dpi'lık bir resme çizilip gömülür.</summary>
        internal static void PdfKaydet(Belge belge, string dosya)
        {
            const float dpi = 150f;
            var nesneler = new List<byte[]>();   // 1: katalog, 2: sayfalar, sonra sayfa başına sayfa, içerik, resim
            var ms = new MemoryStream();
            var kimlikler = new List<int>();
            int sayfaSayisi = belge.Sayfalar.Count;
            // Page i is object 3 + 3i, its content stream is 4 + 3i and its image is 5 + 3i; e.g.
            // the second page uses 6, 7 and 8. The objects are written in list order, which keeps
            // this numbering valid.
            for (int i = 0; i < sayfaSayisi; i++) kimlikler.Add(3 + i * 3);
            Func<string, byte[]> ascii = Encoding.ASCII.GetBytes;
            var inv = CultureInfo.InvariantCulture;
            nesneler.Add(ascii("<< /Type /Catalog /Pages 2 0 R >>"));
            nesneler.Add(ascii("<< /Type /Pages /Kids [" + string.Join(" ", kimlikler.Select(k => k + " 0 R")) + "] /Count " + sayfaSayisi + " >>"));
            string en = belge.Kagit.Width.ToString("0.##", inv), boy = belge.Kagit.Height.ToString("0.##", inv);
            foreach (Sayfa s in belge.Sayfalar)
            {
                int no = 3 + s.No * 3;
                byte[] jpeg;
                // The paper size is converted to pixels at 150 dpi; portrait A4 gives
                // ceiling(595.28 * 150 / 72) = 1241 by ceiling(841.89 * 150 / 72) = 1754 pixels.
                using (var resim = new Bitmap((int)Math.Ceiling(belge.Kagit.Width * dpi / 72f), (int)Math.Ceiling(belge.Kagit.Height * dpi / 72f), PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(resim))
                    {
                        g.Clear(Color.White);
                        g.SmoothingMode = SmoothingMode.AntiAlias;
                        g.ScaleTransform(dpi / 72f, dpi / 72f);
                        Ciz(g, s);
                    }
                    using (var m = new MemoryStream()) { resim.Save(m, ImageFormat.Jpeg); jpeg = m.ToArray(); }
                    // The content stream scales the unit-square image to the whole page and paints
                    // it. Its length in characters equals its length in bytes because it is ASCII.
                    string akis = "q " + en + " 0 0 " + boy + " 0 0 cm /Sayfa Do Q";
                    nesneler.Add(ascii("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + en + " " + boy + "] /Resources << /XObject << /Sayfa " + (no + 2) + " 0 R >> >> /Contents " + (no + 1) + " 0 R >>"));
                    nesneler.Add(ascii("<< /Length " + akis.Length + " >>\nstream\n" + akis + "\nendstream"));
                    nesneler.Add(ascii("<< /Type /XObject /Subtype /Image /Width " + resim.Width + " /Height " + resim.Height +
                        " /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length " + jpeg.Length + " >>\nstream\n")
                        .Concat(jpeg).Concat(ascii("\nendstream")).ToArray());
                }
            }

            Action<string> yaz = x => { byte[] y = ascii(x); ms.Write(y, 0, y.Length); };
            yaz("%PDF-1.4\n");
            var yerler = new List<long>();
            for (int i = 0; i < nesneler.Count; i++)
            {
                yerler.Add(ms.Position);
                yaz((i + 1) + " 0 obj\n");
                ms.Write(nesneler[i], 0, nesneler[i].Length);
                yaz("\nendobj\n");
            }
            long xref = ms.Position;
            // Entry 0 is the required free entry. Every entry is exactly 20 bytes (a 10-digit
            // offset, a 5-digit generation and a type letter), as the xref table format requires.
            yaz("xref\n0 " + (nesneler.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long y in yerler) yaz(y.ToString("0000000000") + " 00000 n \n");
            // Size counts the free entry too, and startxref gives the offset where the xref table
            // begins.
            yaz("trailer\n<< /Size " + (nesneler.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            File.WriteAllBytes(dosya, ms.ToArray());
        }
    }
}
