/*
 * Shared helpers and nested data types for the report form: colour and day-name tables, a customer
 * query parameter set, date and ratio helpers, lookups that turn stock codes into readable names,
 * and plain holder classes for report results and raw data. Check results are built in two steps:
 * KontrolEkle registers a check in a list and returns it, then BulguEkle stamps each finding with
 * that check's name and severity. AgacYollari builds a map from semi-finished product codes to
 * their path in the product tree and keeps it in one field, reusing it only while the same
 * MaliyetHesabi instance is passed in.
 */
using Guna.UI2.WinForms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        // Renkler
        private static readonly Color RenkKart   = Color.FromArgb(248, 249, 250);
        private static readonly Color RenkCizgi  = Color.FromArgb(222, 226, 230);
        private static readonly Color RenkYazi   = Color.FromArgb(33, 37, 41);
        private static readonly Color RenkSoluk  = Color.FromArgb(108, 117, 125);
        private static readonly Color RenkKirmizi = Color.FromArgb(192, 57, 43);
        private static readonly Color RenkTuruncu = Color.FromArgb(214, 118, 20);

        // ==================== SAAT ÇİZELGESİ YARDIMCILARI ====================
        private static readonly string[] GunKisa   = { "Pzt", "Sal", "Çar", "Per", "Cum", "Cmt", "Paz" };
        private static readonly string[] GunUzun   = { "Pazartesi", "Salı", "Çarşamba", "Perşembe", "Cuma", "Cumartesi", "Pazar" };
        private static readonly Color ReceteKoyu = Color.FromArgb(31, 97, 141);
        private static readonly Color ReceteAcik = Color.FromArgb(231, 241, 255);
        /// <summary>
        /// Scans the rows one by one and matches on the date part only, so a row whose Tarih holds
        /// a time of day still matches; returns null when no row has that day.
        /// </summary>
        private static DataRow GunSatiri(DateTime d, DataTable gunler) => gunler.Rows.Cast<DataRow>().FirstOrDefault(s => Convert.ToDateTime(s["Tarih"]).Date == d.Date);
        /// <summary>
        /// A negative hour means no hour; for example 7 gives "07:00" and -1 gives "(saat yok)".
        /// </summary>
        internal static string Saat(int h) => h < 0 ? "(saat yok)" : h.ToString("00") + ":00";

        private static System.Data.SqlClient.SqlParameter[] MusteriParametreleri(MusteriOgesi musteri, DateTime bas, DateTime son) => new System.Data.SqlClient.SqlParameter[]
            {
                Metin("@kod", musteri.Kod), Metin("@tur", "Müşteri"), Tarih("@bas", bas), Tarih("@son", son),
            };

        /// <summary>Kontrol tanımını oluşturur ve tanımlar listesine ekler.</summary>
        private static KontrolTanimi KontrolEkle(string ad, string onem, string oneri, bool yapilabilir, List<KontrolTanimi> tanimlar)
        {
            // Yapildi takes the caller's flag here, which overrides the class default of true.
            var k = new KontrolTanimi { Ad = ad, Onem = onem, Oneri = oneri, Yapildi = yapilabilir };
            tanimlar.Add(k); return k;
        }
        /// <summary>
        /// Severity and check name are copied from the check definition, so a finding keeps the
        /// values it had when it was added; tutar is optional and stays null when omitted.
        /// </summary>
        private static void BulguEkle(KontrolTanimi k, string kayit, string ayrinti, List<Bulgu> bulgular, decimal? tutar = null) =>
            bulgular.Add(new Bulgu { Kontrol = k.Ad, Onem = k.Onem, Kayit = kayit, Ayrinti = ayrinti, Tutar = tutar });
        /// <summary>Bir masraf kaleminin "Masraf faturası" kaydı olup olmadığı.</summary>
        internal static bool FaturaMi(DataRow r) => Convert.ToString(r["Kaynak"]) == "Masraf faturası";
        /// <summary>Periyot analizlerinin ay sınırları takvimin ayıdır.</summary>
        internal static DateTime AyBasi(DateTime d) => new DateTime(d.Year, d.Month, 1);
        /// <summary>Oran = a / b; payda sıfırsa null döner.</summary>
        internal static double? Oran(decimal a, decimal b) => b == 0m ? (double?)null : (double)(a / b);
        /// <summary>Yarı mamullerin ürün ağacındaki yolu ("Ürün › Yarı mamul"); aynı hesap için bir kez kurulur.</summary>
        private Tuple<MaliyetHesabi, Dictionary<string, string>> _agacYollari;
        /// <summary>
        /// The cache is checked by reference, so a new MaliyetHesabi instance always triggers a
        /// rebuild even if its content is equal. Products are walked in case-insensitive
        /// alphabetical order and a code keeps its first path, so a semi-finished item used by
        /// several products is shown under the alphabetically first one. The tree is read as of
        /// today's date.
        /// </summary>
        private Dictionary<string, string> AgacYollari(MaliyetHesabi hesap)
        {
            if (_agacYollari != null && ReferenceEquals(_agacYollari.Item1, hesap)) return _agacYollari.Item2;
            var yollar = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string urun in hesap.ReceteliUrunler.OrderBy(k => k, StringComparer.OrdinalIgnoreCase))
            {
                // The path starts with the product's own name at index 0, so a row's Seviye is
                // also the number of entries above it.
                var yol = new List<string> { KodAdi(hesap, urun) };
                foreach (MaliyetHesabi.AgacSatiri s in hesap.UrunAgaci(urun, DateTime.Today))
                {
                    // Seviye 1 ürünün kendi satırlarıdır; yol o satırın üstlerine kısaltılıp satır eklenir.
                    yol.RemoveRange(s.Seviye, yol.Count - s.Seviye);
                    yol.Add(s.Ad);
                    // Only codes with a production recipe get an entry.
                    if (hesap.UretimReceteliMi(s.Kod) && !yollar.ContainsKey(s.Kod)) yollar[s.Kod] = string.Join(" › ", yol);
                }
            }
            _agacYollari = Tuple.Create(hesap, yollar);
            return yollar;
        }
        /// <summary>Reçete sahibinin okunur yolu: ürünse adı, yarı mamulse onu kullanan üründen yolu; ardından kodu.</summary>
        private static string AgacYolu(MaliyetHesabi hesap, Dictionary<string, string> yollar, string ust)
        {
            string yol;
            // Codes missing from the map, such as the top product itself, fall back to their plain
            // name; the result looks like "Name  (code)".
            if (!yollar.TryGetValue(ust, out yol)) yol = KodAdi(hesap, ust);
            return yol + "  (" + ust + ")";
        }
        /// <summary>
        /// Product names are tried first, then stock names, and the raw code is returned when
        /// neither list has it.
        /// </summary>
        private static string KodAdi(MaliyetHesabi hesap, string kod) =>
            hesap.Urunler.TryGetValue(kod, out MaliyetHesabi.Urun u) ? u.Ad : hesap.Stoklar.TryGetValue(kod, out MaliyetHesabi.Stok s) ? s.Ad : kod;
        /// <summary>Sütunun toplamı alınan bir sütun olup olmadığı.</summary>
        private bool ToplamKolonuMu(DataGridViewColumn k) =>
            _sonuc.Tablo.Columns.Contains(k.DataPropertyName)
            && _sonuc.Tablo.Columns[k.DataPropertyName].ExtendedProperties["toplam"] is bool tb && tb;

        private sealed class DbOgesi
        {
            public string Ad;
            /// <summary>
            /// The prefix is stripped case-insensitively for display only; Ad itself keeps the full
            /// name.
            /// </summary>
            public override string ToString() => Ad.StartsWith(VeritabaniOnEki, StringComparison.OrdinalIgnoreCase)
                ? Ad.Substring(VeritabaniOnEki.Length) : Ad;
        }
        private sealed class MusteriOgesi
        {
            public string Kod; public string Ad; public string Telefon;
            /// <summary>
            /// A blank or whitespace name shows only the code; otherwise the name is followed by
            /// the code in brackets.
            /// </summary>
            public override string ToString() => string.IsNullOrWhiteSpace(Ad) ? Kod : Ad + "  (" + Kod + ")";
        }
        private sealed class StokOgesi
        {
            public string Kod; public string Ad; public string Birim;
            public override string ToString() => Ad + "  (" + Kod + ")";
        }
        private sealed class OzetKarti
        {
            public string Baslik;
            public string Deger;
            public string Ipucu;
            public string Ek;
            public Color? Renk;

            public OzetKarti(string baslik, string deger, string ipucu = null, Color? renk = null)
            {
                Baslik = baslik; Deger = deger; Ipucu = ipucu; Renk = renk;
            }
        }
        /// <summary>
        /// Holds one report's output: the data table, the summary cards shown with it, and a
        /// subtitle.
        /// </summary>
        private sealed class RaporSonucu
        {
            public DataTable Tablo;
            public List<OzetKarti> Ozet = new List<OzetKarti>();
            public string AltBaslik;
            public double IsiMaks;
        }
        private sealed class SubeOgesi
        {
            public string Kod;
            public string Ad;
            public override string ToString() => string.IsNullOrEmpty(Ad) ? Kod : Ad;
        }

        private sealed class MaliyetUrunu
        {
            public string Kod; public string Ad; public string Kategori;
            public double Miktar; public double IkramZayiMiktar;
            public decimal NetHaric;
            public decimal NetDahil;
            public decimal Net;
            public decimal Maliyet; public decimal IkramZayiMaliyet;
            public bool ReceteVar;
            /// <summary>
            /// Case-insensitive, so codes differing only in letter case count once.
            /// </summary>
            public HashSet<string> Eksik = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
        }
        private sealed class MaliyetHam
        {
            public MaliyetHesabi Hesap; public DataTable Satislar; public DateTime Son;
            public string Fiyat; public bool KdvDahil;
            public List<MaliyetUrunu> Urunler;
        }

        private sealed class ReceteUrunu
        {
            public string Kod; public string Ad;
            public decimal? OrtFiyatHaric; public decimal? OrtFiyatDahil; public bool YariMamul;
        }

        private sealed class Bulgu
        {
            public string Kontrol;
            public string Onem;
            public string Kayit;
            public string Ayrinti;
            public decimal? Tutar;
        }
        private sealed class KontrolTanimi
        {
            public string Ad;
            public string Onem;
            public string Oneri;
            public string Neden;
            public bool Yapildi = true;
        }
        private sealed class Karsilastirma
        {
            public DateTime Bas, Son; public bool GecenYil; public string DbAdi;
            public DataTable Tablo;
            /// <summary>
            /// The heading depends only on GecenYil; Donem renders the range as "dd.MM.yyyy –
            /// dd.MM.yyyy" using both bounds as given.
            /// </summary>
            public string Baslik => GecenYil ? "GEÇEN YILA GÖRE" : "ÖNCEKİ DÖNEME GÖRE";
            public string Donem  => Bas.ToString("dd.MM.yyyy") + " – " + Son.ToString("dd.MM.yyyy");
        }
        private sealed class MasrafHam
        {
            public System.Data.DataTable Kayitlar;
            /// <summary>
            /// Keyed by string and holding pairs of strings; the meaning of each pair comes from
            /// the code that fills it.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, System.Tuple<string, string>> Kartlar;
            public MaliyetHesabi Hesap; public System.Data.DataTable Satislar;
            public string OdemeHatasi;
        }

        private sealed class KarZararHam
        {
            public MasrafHam Masraf;
            public System.Data.DataTable Odemeler;
            public decimal Indirim;
            /// <summary>
            /// Created empty with case-insensitive keys, so lookups ignore letter case.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, string> Kategoriler =
                new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Groups a report, its result, two date ranges, the elapsed time, the search text and four
        /// grid and view indices into one object.
        /// </summary>
        private sealed class GeriNoktasi
        {
            public Rapor Rapor; public RaporSonucu Sonuc; public DateTime Bas, Son, DtBas, DtSon;
            public TimeSpan Sure; public string Arama;
            public int Gorunum, Depo, IlkSatir, SeciliSatir;
        }
    }
}
