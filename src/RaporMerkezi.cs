using System;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenvaBex
{
    /// <summary>
    /// Merkez sunucu denetimi: programın bu bilgisayarda kullanılma izni ve sunulan yeni sürüm.
    /// Adres Properties.Settings.MerkezAdresi'ndedir.
    /// </summary>
    internal static class RaporMerkezi
    {
        /// <summary>Merkezin sunduğu sürüm.</summary>
        internal sealed class Guncelleme
        {
            public string Surum;
            public bool Zorunlu;
            public string IndirmeAdresi;
            public string Sha256;
        }

        /// <summary>Merkez bu bilgisayara izin vermedi; mesajı merkezin cevabıdır.</summary>
        internal sealed class IzinYokHatasi : Exception
        {
            public IzinYokHatasi(string mesaj) : base(mesaj) { }
        }

        /// <summary>
        /// Merkeze sorar. İzin yoksa IzinYokHatasi, ulaşılamazsa başka bir hata fırlatır;
        /// izin varsa sunulan sürümü ya da null döndürür.
        /// </summary>
        /// <param name="datalar">Bağlanılan sunucu ve şirket kodları ("SRV: A01, B02"); açılışta null.</param>
        /// <param name="saniye">Zaman aşımı.</param>
        internal static async Task<Guncelleme> KontrolAsync(string datalar, int saniye)
        {
            var istek = new JObject
            {
                ["Surum"] = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                ["Bilgisayar"] = Environment.MachineName,
                ["Kullanici"] = Environment.UserName,
                ["Datalar"] = datalar
            };
            string metin;
            using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(saniye) })
            using (var cevap = await http.PostAsync(new Uri(new Uri(Properties.Settings.Default.MerkezAdresi), "kontrol"),
                       new StringContent(istek.ToString(Formatting.None), Encoding.UTF8, "application/json")))
            {
                metin = await cevap.Content.ReadAsStringAsync();
                if (!cevap.IsSuccessStatusCode && cevap.StatusCode != System.Net.HttpStatusCode.Forbidden)
                    throw new HttpRequestException("Merkez " + (int)cevap.StatusCode + " döndü.");
            }

            JObject j = JObject.Parse(metin);
            if (j.Value<bool?>("Izin") != true)
                throw new IzinYokHatasi(j.Value<string>("Mesaj") ?? "Bu bilgisayarın raporlara erişim izni yok.");
            if (string.IsNullOrEmpty(j.Value<string>("Surum"))) return null;
            return new Guncelleme
            {
                Surum = j.Value<string>("Surum"),
                Zorunlu = j.Value<bool?>("Zorunlu") ?? false,
                IndirmeAdresi = j.Value<string>("IndirmeAdresi"),
                Sha256 = j.Value<string>("Sha256")
            };
        }
    }
}
