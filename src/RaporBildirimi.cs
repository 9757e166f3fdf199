/*
 * Forwards report events to an optional, assignable callback; does nothing when it is unset and
 * swallows any exception it throws.
 */
using System;
namespace ZenvaBex
{
    internal static class RaporBildirimi
    {
        internal static Action<string, bool, string, string> Gonder;
        internal static void Bildir(string islem, bool basarili, string veritabani, string ayrinti)
        {
            try { Gonder?.Invoke(islem, basarili, veritabani, ayrinti); } catch { }
        }
    }
}
