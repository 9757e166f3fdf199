using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace ZenvaBex
{
    /// <summary>
    /// Bu bilgisayardaki bağlantı profilleri; kullanıcının uygulama verisinde bir JSON dosyasında durur.
    /// </summary>
    internal sealed class BaglantiDeposu
    {
        internal static string Dosya => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Minemex", "Raporlar", "baglantilar.json");

        public List<BaglantiProfili> Profiller { get; set; } = new List<BaglantiProfili>();
        /// <summary>En son bağlanılan profilin adı.</summary>
        public string SonProfil { get; set; } = "";

        /// <summary>Kayıtlı profilleri okur; dosya yoksa ya da okunamıyorsa boş depo döner.</summary>
        internal static BaglantiDeposu Yukle()
        {
            try
            {
                if (File.Exists(Dosya))
                {
                    var depo = JsonConvert.DeserializeObject<BaglantiDeposu>(File.ReadAllText(Dosya, Encoding.UTF8));
                    if (depo != null)
                    {
                        depo.Profiller.RemoveAll(p => p == null || string.IsNullOrEmpty(p.Ad));
                        return depo;
                    }
                }
            }
            catch { }
            return new BaglantiDeposu();
        }

        internal void Kaydet()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Dosya));
            File.WriteAllText(Dosya, JsonConvert.SerializeObject(this, Formatting.Indented), Encoding.UTF8);
        }
    }
}
