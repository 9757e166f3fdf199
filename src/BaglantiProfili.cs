using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace ZenvaBex
{
    /// <summary>
    /// Kayıtlı bir SQL Server bağlantısı. Şifre diske yalnızca bu kullanıcının bu bilgisayarda
    /// çözebileceği biçimde (DPAPI, CurrentUser) SifreKorumali olarak yazılır.
    /// </summary>
    internal sealed class BaglantiProfili
    {
        public string Ad { get; set; } = "";
        public string YakinAdres { get; set; } = "";
        public string UzakAdres { get; set; } = "";
        public bool WindowsKimligi { get; set; }
        public string Kullanici { get; set; } = "";
        /// <summary>Şifrenin korunmuş (Base64) hâli; diske yalnızca bu yazılır.</summary>
        public string SifreKorumali { get; set; } = "";
        /// <summary>Son çalışan adres: "Yakın", "Uzak" ya da "".</summary>
        public string SonAdresTuru { get; set; } = "";
        public string SonSirket { get; set; } = "";

        /// <summary>Açık şifre; bu bilgisayarda çözülemiyorsa "" döner.</summary>
        [JsonIgnore]
        public string Sifre
        {
            get
            {
                if (string.IsNullOrEmpty(SifreKorumali)) return "";
                try
                {
                    return Encoding.UTF8.GetString(ProtectedData.Unprotect(
                        Convert.FromBase64String(SifreKorumali), null, DataProtectionScope.CurrentUser));
                }
                catch { return ""; } // başka kullanıcı ya da bilgisayardan gelen kayıt
            }
            set
            {
                SifreKorumali = string.IsNullOrEmpty(value) ? "" : Convert.ToBase64String(ProtectedData.Protect(
                    Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
            }
        }

        public override string ToString() => Ad;
    }
}
