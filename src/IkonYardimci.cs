using System.Drawing;

namespace ZenvaBex
{
    /// <summary>Programın pencere simgesi. Özgün çizim elde olmadığından boş bir yer tutucu simgedir.</summary>
    internal static class IkonYardimci
    {
        private static Icon _uygulama;

        internal static Icon Uygulama
        {
            get
            {
                if (_uygulama == null)
                    using (var resim = new Bitmap(32, 32))
                        _uygulama = Icon.FromHandle(resim.GetHicon());
                return _uygulama;
            }
        }
    }
}
