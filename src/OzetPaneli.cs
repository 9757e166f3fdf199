/*
 * A WinForms control that draws a one-day business summary from a Veri object in a 2×2 grid. The
 * four panels are a column chart of recent days' turnover, a column chart of hourly turnover, and
 * horizontal bar rows for products and payment types. Goster stores the data and invalidates.
 * OnPaint clears the hover regions and calls Ciz, which sizes the quadrants and hands each one to
 * Blok and then Sutunlar or Satirlar. Those methods register every column or row rectangle with
 * its tooltip text in _bolgeler, which OnMouseMove searches. BaskiResmi reruns Ciz onto a bitmap
 * with GDI+ text, switched on by _baski, and then puts the screen regions back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ZenvaBex
{
    /// <summary>
    /// Günün İşletme Özeti'ni tek ekranda özetleyen tasarımlı özet panosu. Veriyi dışarıdan alır
    /// ve panele sığacak şekilde ölçeklenerek çizer: son 8 iş günü ciro trendi, saatlik ciro,
    /// en çok satan ürünler ve ödeme türleri. Grafikler Graphics ile çizilir.
    /// Her bloğun üstüne fareyi getirince tam değer gösterilir (panele kayıtlı bölgelere göre).
    /// </summary>
    internal sealed class OzetPaneli : Control
    {
        #region Palet
        static readonly Color Mavi = Color.FromArgb(41, 128, 185);
        static readonly Color AcikMavi = Color.FromArgb(174, 206, 232);
        static readonly Color Yazi = Color.FromArgb(33, 37, 41);
        static readonly Color Soluk = Color.FromArgb(108, 117, 125);
        static readonly Color Cizgi = Color.FromArgb(222, 226, 230);
        static readonly Color Kart = Color.FromArgb(248, 249, 250);
        /// <summary>
        /// Every day name, date, number grouping and decimal separator in the panel is formatted
        /// with this culture.
        /// </summary>
        static readonly CultureInfo Tr = CultureInfo.GetCultureInfo("tr-TR");
        #endregion

        /// <summary>
        /// Hover regions, rebuilt on every paint: a rectangle in drawing coordinates paired with
        /// its tooltip text; OnMouseMove uses the first one containing the cursor.
        /// </summary>
        readonly List<Tuple<RectangleF, string>> _bolgeler = new List<Tuple<RectangleF, string>>();
        readonly ToolTip _ipucu = new ToolTip();
        /// <summary>
        /// While null, OnPaint draws only the background and BaskiResmi returns null.
        /// </summary>
        Veri _veri;
        /// <summary>
        /// Text of the tooltip currently shown, or null; compared by string equality so moving
        /// within one region does nothing.
        /// </summary>
        string _gosterilen;
        /// <summary>
        /// True only while BaskiResmi is inside Ciz; it switches Yaz and Olc from TextRenderer to
        /// Graphics text calls.
        /// </summary>
        bool _baski;

        public OzetPaneli()
        {
            // ResizeRedraw matters because Ciz derives every size from ClientSize, so the whole
            // layout is recomputed on each resize.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.White;
        }

        /// <summary>UI iş parçacığından çağrılmalı; verilen veriyi panele alır ve yeniden çizer.</summary>
        internal void Goster(Veri veri)
        {
            _veri = veri;
            // Regions collected for the old data are stale, so any open tooltip is hidden; the
            // next paint rebuilds the regions.
            IpucunuGizle();
            Invalidate();
        }

        #region Fare (ipucu)
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var b = _bolgeler.FirstOrDefault(x => x.Item1.Contains(e.Location));
            var metin = b != null ? b.Item2 : null;
            if (metin == _gosterilen) return;                 // ayni ipucu yeniden gosterilip titremesin
            _gosterilen = metin;
            // Otherwise the tooltip is placed 14 px right of and 20 px below the cursor, in
            // control coordinates.
            if (metin == null) _ipucu.Hide(this);
            else _ipucu.Show(metin, this, e.X + 14, e.Y + 20);
        }

        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); IpucunuGizle(); }

        void IpucunuGizle()
        {
            _gosterilen = null;
            // Goster can be called before the window exists, so only the remembered text is reset
            // until a handle has been created.
            if (IsHandleCreated) _ipucu.Hide(this);
        }

        protected override void Dispose(bool disposing)
        {
            // The ToolTip belongs to this control alone, so it is disposed together with it.
            if (disposing) _ipucu.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Cizim
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Clearing comes before the null check, so with no data no leftover region can raise a
            // tooltip.
            _bolgeler.Clear();
            if (_veri == null) return;
            Ciz(e.Graphics, ClientSize);
        }

        /// <summary>Paneli belirtilen mantıksal boyutta bir resme çizer (yazdırma/önizleme); ekrandaki ipucu bölgeleri korunur.</summary>
        internal Bitmap BaskiResmi(Size boyut, float olcek)
        {
            // Pixel size is the logical size times the scale. For example, 800×600 at scale 2
            // gives a 1600×1200 image, while Ciz still lays out in 800×600 units through
            // ScaleTransform.
            if (_veri == null || boyut.Width < 10 || boyut.Height < 10) return null;
            var resim = new Bitmap((int)(boyut.Width * olcek), (int)(boyut.Height * olcek), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            // Ciz appends regions in print coordinates, so the screen list is copied here and
            // restored afterwards.
            var yedek = _bolgeler.ToList();                   // kayitli bolgeler ekranda ciziliyor olabilir
            try
            {
                using (var g = Graphics.FromImage(resim))
                {
                    g.Clear(Color.White);
                    g.ScaleTransform(olcek, olcek);
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    // Set inside the using block so every text call in Ciz goes through
                    // DrawString, which follows the ScaleTransform set above.
                    _baski = true;
                    Ciz(g, boyut);
                }
            }
            finally
            {
                // In finally, so the flag and the screen regions come back even if drawing throws;
                // the print regions are discarded.
                _baski = false;
                _bolgeler.Clear();
                _bolgeler.AddRange(yedek);
            }
            return resim;
        }

        void Ciz(Graphics g, Size alan)
        {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            const int bosluk = 12;
            // Two columns and two rows with 12 px gaps around and between them. Example: 800×600
            // gives (800−36)/2 = 382 wide and (600−36)/2 = 282 tall.
            int sutun = (alan.Width - bosluk * 3) / 2;
            int satir = (alan.Height - bosluk * 3) / 2;
            // In pixels, the cut-off is a client area narrower than 276 or shorter than 196; then
            // nothing is drawn but the white background.
            if (sutun < 120 || satir < 80) return;            // panel bu pencereye sigmiyorsa kutular birbirini bozmasin

            var r1 = new Rectangle(bosluk, bosluk, sutun, satir);
            var r2 = new Rectangle(bosluk * 2 + sutun, bosluk, sutun, satir);
            var r3 = new Rectangle(bosluk, bosluk * 2 + satir, sutun, satir);
            var r4 = new Rectangle(bosluk * 2 + sutun, bosluk * 2 + satir, sutun, satir);

            using (var baslik = new Font("Segoe UI Semibold", 8.0f))
            using (var kucuk = new Font("Segoe UI", 8.0f))
            using (var normal = new Font("Segoe UI", 9.0f))
            using (var kalin = new Font("Segoe UI Semibold", 9.0f))
            {
                // 1) Son 8 iş gününün cirosu
                int vurgu = _veri.Gunler.FindIndex(x => x.Item1.Date == _veri.Gun.Date);
                // vurgu is the index of the entry whose date equals Gun; −1 when there is none, so
                // no column is highlighted.
                Blok(g, r1, "SON 8 İŞ GÜNÜ · CİRO", baslik);
                // Columns follow the order of Gunler. A day whose turnover and receipt count are
                // both zero gets a distinct no-record tooltip instead of amounts.
                Sutunlar(g, Ic(r1),
                    _veri.Gunler.Select(x => x.Item1.ToString("ddd d", Tr)).ToList(),
                    _veri.Gunler.Select(x => x.Item2).ToList(),
                    _veri.Gunler.Select(x => x.Item1.ToString("dd.MM.yyyy dddd", Tr) + "\n" +
                        (x.Item3 == 0 && x.Item2 == 0 ? "Kayıt yok" : Tam(x.Item2) + " · " + x.Item3.ToString("N0", Tr) + " adisyon")).ToList(),
                    vurgu, kucuk, kalin);

                // 2) Saatlik ciro
                int ilk = Array.FindIndex(_veri.SaatCiro, x => x != 0);
                // ilk and son are the first and last hours with nonzero turnover, so the chart
                // spans only that range; ilk = −1 means all 24 are zero and the empty text is
                // drawn.
                int son = Array.FindLastIndex(_veri.SaatCiro, x => x != 0);
                Blok(g, r2, "SAATLİK CİRO · ADİSYONUN AÇILDIĞI SAAT", baslik);
                if (ilk < 0) Bos(g, Ic(r2), normal);
                else
                {
                    // Example: ilk = 9 and son = 22 give 14 columns, hours 9 through 22, including
                    // zero hours in between.
                    var saatler = Enumerable.Range(ilk, son - ilk + 1).ToList();
                    // The index is relative to the span; the sort is stable, so a tie picks the
                    // earliest hour. Example: peak at 13 with ilk 9 gives 4.
                    int enYogun = saatler.OrderByDescending(s => _veri.SaatCiro[s]).First() - ilk;
                    Sutunlar(g, Ic(r2),
                        saatler.Select(s => s.ToString("00")).ToList(),
                        saatler.Select(s => _veri.SaatCiro[s]).ToList(),
                        saatler.Select(s => s.ToString("00") + ":00 – " + s.ToString("00") + ":59 arasında açılan adisyonlar\n" +
                            Tam(_veri.SaatCiro[s]) + " · " + _veri.SaatAdisyon[s].ToString("N0", Tr) + " adisyon").ToList(),
                        enYogun, kucuk, kalin);
                }

                // 3) En çok satan ürünler
                Blok(g, r3, "EN ÇOK SATAN ÜRÜNLER", baslik);
                // Rows keep the order of Urunler; quantity is shown with up to two decimals, and
                // Satirlar draws the first row in strong blue whatever its value.
                Satirlar(g, Ic(r3),
                    _veri.Urunler.Select(u => Tuple.Create(u.Item1, u.Item2,
                        u.Item3.ToString("#,##0.##", Tr),
                        u.Item1 + "\n" + Tam(u.Item2) + " · " + u.Item3.ToString("#,##0.##", Tr) + " adet")).ToList(),
                    normal, kucuk, kalin);

                // 4) Ödeme türleri
                decimal odemeTop = _veri.Odemeler.Sum(o => o.Item2);
                Blok(g, r4, "ÖDEME TÜRLERİ", baslik);
                // Shares are taken against the payment total. For example, 250 of 1000 shows "%25"
                // in the row and one decimal in the tooltip. With a zero total the percentage is
                // left out.
                Satirlar(g, Ic(r4),
                    _veri.Odemeler.Select(o => Tuple.Create(o.Item1, o.Item2,
                        odemeTop != 0 ? "%" + (o.Item2 / odemeTop * 100).ToString("0", Tr) : "",
                        o.Item1 + "\n" + Tam(o.Item2) + (odemeTop != 0 ? " · satış ödemelerinin %" + (o.Item2 / odemeTop * 100).ToString("0.#", Tr) : ""))).ToList(),
                    normal, kucuk, kalin);
            }
        }

        /// <summary>
        /// Leaves 14 px on each side, 32 px on top for the title and 12 px at the bottom. For
        /// example, 382×282 becomes 354×238.
        /// </summary>
        static Rectangle Ic(Rectangle r) => new Rectangle(r.X + 14, r.Y + 32, r.Width - 28, r.Height - 44);
        #endregion

        #region Bloklar
        void Blok(Graphics g, Rectangle r, string baslik, Font f)
        {
            using (var yol = Yuvarlak(r, 8))
            using (var dolgu = new SolidBrush(Kart))
            using (var kalem = new Pen(Cizgi))
            {
                g.FillPath(dolgu, yol);
                g.DrawPath(kalem, yol);
            }
            // The title sits in a 16 px strip 10 px below the card's top edge and ends with an
            // ellipsis when too long.
            Yaz(g, baslik, f, new Rectangle(r.X + 14, r.Y + 10, r.Width - 28, 16), Soluk,
                TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        void Bos(Graphics g, Rectangle r, Font f)
        {
            Yaz(g, "Bu günde kayıt yok.", f, r, Soluk, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>Dikey sütun grafiği: her sütunun üstünde değeri, altında etiketi; vurgulanan sütun güçlü maviyle.</summary>
        void Sutunlar(Graphics g, Rectangle r, List<string> etiketler, List<decimal> degerler, List<string> ipuclari,
            int vurgu, Font kucuk, Font kalin)
        {
            // An empty or all-zero series gets the centred empty text instead of a chart.
            if (degerler.Count == 0 || degerler.All(x => x == 0)) { Bos(g, r, kucuk); return; }
            decimal enBuyuk = degerler.Max();
            int adet = degerler.Count;
            // Each value gets an equal slot; the bar is 62 % of it, capped at 46 px. Example: 354
            // px for 8 values gives 44.25 px slots and 27.4 px bars.
            float aralik = (float)r.Width / adet;
            float cubukGen = Math.Min(aralik * 0.62f, 46f);
            const int etiketAlani = 18;                       // alt
            const int degerAlani = 18;                        // ust
            // The 18 px strips below and above are reserved for labels and values. For example, a
            // 238 px high area leaves 202 px of bar height.
            float cubukAlani = r.Height - etiketAlani - degerAlani;
            // Values label every column only if each positive value's short text fits its slot
            // minus 4 px; otherwise only the highlighted column shows its value.
            bool degerSigiyor = degerler.All(v => v <= 0 || Olc(g, Kisa(v), kucuk) <= aralik - 4);

            using (var acikFirca = new SolidBrush(AcikMavi))
            using (var firca = new SolidBrush(Mavi))
            using (var cizgiKalem = new Pen(Cizgi))
            {
                g.DrawLine(cizgiKalem, r.Left, r.Bottom - etiketAlani, r.Right, r.Bottom - etiketAlani);
                for (int i = 0; i < adet; i++)
                {
                    float x = r.Left + aralik * i + (aralik - cubukGen) / 2f;
                    // Heights are proportional to the largest value, so a value half the maximum
                    // gets 101 of 202 px.
                    float boy = enBuyuk > 0 ? (float)(degerler[i] / enBuyuk) * cubukAlani : 0;
                    // Tiny positive values still get a 2 px bar; zero or negative values get none,
                    // because only positive heights are filled.
                    if (degerler[i] > 0 && boy < 2) boy = 2;
                    var cubuk = new RectangleF(x, r.Bottom - etiketAlani - boy, cubukGen, boy);
                    if (boy > 0)
                        using (var yol = UstYuvarlak(cubuk, 3))
                            g.FillPath(i == vurgu ? firca : acikFirca, yol);

                    var etiketAlan = new Rectangle((int)(r.Left + aralik * i), r.Bottom - etiketAlani + 3, (int)aralik, etiketAlani - 4);
                    Yaz(g, etiketler[i], kucuk, etiketAlan, i == vurgu ? Mavi : Soluk,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                    if ((degerSigiyor || i == vurgu) && degerler[i] > 0)
                    {
                        // The value box extends 20 px past the slot on each side so a wider bold
                        // value is not cut, and it sits 16 px above the bar top.
                        var degerAlan = new Rectangle((int)(r.Left + aralik * i) - 20, (int)(cubuk.Top - 16), (int)aralik + 40, 14);
                        Yaz(g, Kisa(degerler[i]), i == vurgu ? kalin : kucuk, degerAlan, i == vurgu ? Yazi : Soluk,
                            TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix);
                    }

                    // The region covers the whole slot height, so hovering the empty space above a
                    // short bar still shows its tooltip.
                    _bolgeler.Add(Tuple.Create(new RectangleF(r.Left + aralik * i, r.Top, aralik, r.Height), ipuclari[i]));
                }
            }
        }

        /// <summary>Yatay çubuk satırları: etiket (sığmazsa ...), oransal çubuk, biçimlenmiş değer ve varsa sağda ikinci değer.</summary>
        void Satirlar(Graphics g, Rectangle r, List<Tuple<string, decimal, string, string>> satirlar, Font normal, Font kucuk, Font kalin)
        {
            if (satirlar.Count == 0) { Bos(g, r, normal); return; }
            decimal enBuyuk = satirlar.Max(s => s.Item2);
            // Row height is the area height divided by the row count, kept between 16 and 34 px.
            // Example: 238 px for 5 rows gives 47, clamped to 34.
            int satirBoy = Math.Max(16, Math.Min(34, r.Height / Math.Max(satirlar.Count, 1)));
            // Labels take 38 % of the width, at most 170 px. For example, 354 px gives 134.
            int etiketGen = Math.Min(170, r.Width * 38 / 100);
            const int degerGen = 96;
            const int ikinciGen = 52;
            int cubukX = r.Left + etiketGen + 8;
            // The bar track is whatever is left after the label, value (96), second value (52) and
            // 16 px of gaps, at least 20. Example: 354 − 134 − 96 − 52 − 16 = 56.
            int cubukGen = Math.Max(20, r.Width - etiketGen - degerGen - ikinciGen - 16);

            using (var acikFirca = new SolidBrush(AcikMavi))
            using (var firca = new SolidBrush(Mavi))
            {
                for (int i = 0; i < satirlar.Count; i++)
                {
                    int y = r.Top + i * satirBoy;
                    var s = satirlar[i];
                    Yaz(g, s.Item1, normal, new Rectangle(r.Left, y, etiketGen, satirBoy), Yazi,
                        TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
                    // Lengths scale to the largest row, which fills the whole track; as in
                    // Sutunlar, small positive values get 2 px.
                    float boy = enBuyuk > 0 ? (float)(s.Item2 / enBuyuk) * cubukGen : 0;
                    if (s.Item2 > 0 && boy < 2) boy = 2;
                    if (boy > 0)
                        using (var yol = Yuvarlak(new RectangleF(cubukX, y + satirBoy / 2f - 5, boy, 10), 3))
                            g.FillPath(i == 0 ? firca : acikFirca, yol);
                    // The full amount is right-aligned in a 96 px box starting 6 px after the end
                    // of the track.
                    Yaz(g, Tam(s.Item2), kalin, new Rectangle(cubukX + cubukGen + 6, y, degerGen, satirBoy), Yazi,
                        TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                    Yaz(g, s.Item3, kucuk, new Rectangle(r.Right - ikinciGen, y, ikinciGen, satirBoy), Soluk,
                        TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.VerticalCenter);

                    // The region spans the full row width, so the label, bar and both values share
                    // one tooltip.
                    _bolgeler.Add(Tuple.Create(new RectangleF(r.Left, y, r.Width, satirBoy), s.Item4));
                }
            }
        }
        #endregion

        #region Yardimcilar
        void Yaz(Graphics g, string metin, Font f, Rectangle r, Color renk, TextFormatFlags bayrak)
        {
            // On screen, text goes through TextRenderer; the branch below maps the same flags to a
            // StringFormat.
            if (!_baski) { TextRenderer.DrawText(g, metin, f, r, renk, bayrak); return; }
            // Baskıda GDI+ ile çiziyoruz; hizalama ve kırpma bayrakları StringFormat karşılıklarına çevrilir.
            using (var bicim = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip))
            using (var firca = new SolidBrush(renk))
            {
                // Horizontal centring wins over right alignment; without either flag the text is
                // left-aligned.
                bicim.Alignment = (bayrak & TextFormatFlags.HorizontalCenter) != 0 ? StringAlignment.Center
                    : (bayrak & TextFormatFlags.Right) != 0 ? StringAlignment.Far : StringAlignment.Near;
                bicim.LineAlignment = (bayrak & TextFormatFlags.VerticalCenter) != 0 ? StringAlignment.Center : StringAlignment.Near;
                bicim.Trimming = (bayrak & TextFormatFlags.EndEllipsis) != 0 ? StringTrimming.EllipsisCharacter : StringTrimming.None;
                bicim.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
                g.DrawString(metin, f, firca, r, bicim);
            }
        }

        float Olc(Graphics g, string metin, Font f)
        {
            // Measurement uses the same engine as drawing, so the fit test in Sutunlar matches
            // what is actually rendered.
            return _baski
                ? g.MeasureString(metin, f).Width
                : TextRenderer.MeasureText(metin, f).Width;
        }

        /// <summary>
        /// Two decimals with Turkish grouping, followed by the lira sign.
        /// </summary>
        static string Tam(decimal v) => v.ToString("N2", Tr) + " ₺";

        static string Kisa(decimal v)
        {
            // Example: 1 250 000 gives "1,25 mn ₺", 1 500 gives "1,5 bin ₺", and 999.6 rounds to
            // "1000 ₺".
            if (v >= 1000000) return (v / 1000000m).ToString("0.##", Tr) + " mn ₺";
            if (v >= 1000) return (v / 1000m).ToString("0.#", Tr) + " bin ₺";
            return v.ToString("0", Tr) + " ₺";
        }

        static GraphicsPath Yuvarlak(RectangleF r, float yaricap)
        {
            // The diameter is clamped so the arcs fit. For example, radius 3 on a 4 px tall bar
            // gives a 4 px diameter instead of 6.
            float cap = Math.Min(yaricap * 2, Math.Min(r.Width, r.Height));
            var yol = new GraphicsPath();
            // A rectangle with zero width or height falls back to a plain rectangle path.
            if (cap <= 0) { yol.AddRectangle(r); return yol; }
            yol.AddArc(r.X, r.Y, cap, cap, 180, 90);
            yol.AddArc(r.Right - cap, r.Y, cap, cap, 270, 90);
            yol.AddArc(r.Right - cap, r.Bottom - cap, cap, cap, 0, 90);
            yol.AddArc(r.X, r.Bottom - cap, cap, cap, 90, 90);
            yol.CloseFigure();
            return yol;
        }

        static GraphicsPath Yuvarlak(Rectangle r, int yaricap) => Yuvarlak((RectangleF)r, yaricap);

        static GraphicsPath UstYuvarlak(RectangleF r, float yaricap)
        {
            // Same clamping as Yuvarlak, but only the top corners get arcs.
            float cap = Math.Min(yaricap * 2, Math.Min(r.Width, r.Height));
            var yol = new GraphicsPath();
            if (cap <= 0) { yol.AddRectangle(r); return yol; }
            yol.AddArc(r.X, r.Y, cap, cap, 180, 90);
            yol.AddArc(r.Right - cap, r.Y, cap, cap, 270, 90);
            yol.AddLine(r.Right, r.Bottom, r.X, r.Bottom);    // alt kenar duz (cubuk tabandan baslasin)
            yol.CloseFigure();
            return yol;
        }
        #endregion

        /// <summary>Panelin çizeceği veri: günlük ciro, saatlik ciro ve adisyon sayıları, ürünler ve ödemeler.</summary>
        internal sealed class Veri
        {
            /// <summary>
            /// Matched against Gunler by date only, so the time of day is ignored.
            /// </summary>
            public DateTime Gun;                              // secili gun (vurgu)
            /// <summary>
            /// Each entry holds a date, that day's turnover and its receipt count; the list order
            /// is the column order.
            /// </summary>
            public List<Tuple<DateTime, decimal, int>> Gunler = new List<Tuple<DateTime, decimal, int>>();
            /// <summary>
            /// Indexed by hour 0–23. SaatAdisyon is read at the same indexes, so both arrays must
            /// be at least as long as the hour span used.
            /// </summary>
            public decimal[] SaatCiro = new decimal[24];
            public int[] SaatAdisyon = new int[24];
            /// <summary>
            /// Each entry holds a product name, its turnover and the quantity sold (fractional
            /// quantities allowed).
            /// </summary>
            public List<Tuple<string, decimal, double>> Urunler = new List<Tuple<string, decimal, double>>();
            /// <summary>
            /// Each entry holds a payment type name and its amount; the shares in the chart are
            /// computed from the sum of these amounts.
            /// </summary>
            public List<Tuple<string, decimal>> Odemeler = new List<Tuple<string, decimal>>();
        }
    }
}
