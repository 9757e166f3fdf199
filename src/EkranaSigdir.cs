/*
 * Hooks a form's Load event so that, before it is first shown, its size is capped to the working
 * area of the screen it opens on and its position is moved to keep the whole window inside that
 * area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenvaBex
{
    /// <summary>Büyük pencereleri açıldıkları ekranın çalışma alanına sığdırır.</summary>
    internal static class EkranaSigdir
    {
        internal static void Bagla(Form form)
        {
            form.Load += (s, e) => Sigdir(form);
        }

        private static void Sigdir(Form form)
        {
            // A location of (0,0) is treated as unset, and the screen under the mouse pointer is
            // used instead.
            Rectangle alan = Screen.FromPoint(form.Location.IsEmpty ? Cursor.Position : form.Location).WorkingArea;
            // En küçük boyut ekrandan büyükse ekrana iner; yoksa pencere büyütülemezdi.
            form.MinimumSize = new Size(Math.Min(form.MinimumSize.Width, alan.Width), Math.Min(form.MinimumSize.Height, alan.Height));
            int en = Math.Min(form.Width, alan.Width), boy = Math.Min(form.Height, alan.Height);
            // Clamps so that the right edge stays inside the area; e.g. Left 1200 with a width of
            // 400 on a 1366-wide area gives x 966.
            int x = Math.Max(alan.Left, Math.Min(form.Left, alan.Right - en));
            int y = Math.Max(alan.Top, Math.Min(form.Top, alan.Bottom - boy));
            if (form.StartPosition == FormStartPosition.CenterScreen)
            {
                x = alan.Left + (alan.Width - en) / 2;
                y = alan.Top + (alan.Height - boy) / 2;
            }
            form.Bounds = new Rectangle(x, y, en, boy);
        }
    }
}
