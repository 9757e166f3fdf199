/*
 * Runs the data-quality check report on a POS database and supplies the helpers for comparing
 * periods. KontrolRaporuAsync registers each check through the local Kontrol function and records
 * findings through Kaydet. It stores both lists in _kontrolHam and _kontrolTanimlari and clears
 * _kontrolSecimi, so KontrolGorunumu can rebuild either the findings list or the per-check summary
 * from these fields without querying again. For comparisons, KarsilastirmaKolonlari says which
 * reports support one, and the combo handler reruns the report. KarsilastirmaVerisiAsync works out
 * the earlier period and finds the first database with adisyon data for it, and KolonToplami and
 * DegisimMetni turn the two tables into totals and change text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Guna.UI2.WinForms;
using Timer = System.Windows.Forms.Timer;

namespace ZenvaBex
{
    /// <summary>
    /// Rapor merkezi: paraşüt (fiş) tarafındaki ciro, ürün, kanal ve personel raporlarının salt-okunur özeti.
    /// </summary>
    public partial class RaporlarForm : Form
    {
        /// <summary>
        /// Çekilen tabloyu tüm kontroller üzerinde arar: gün sonu, açık adisyon, ödeme farkı, eksi stok,
        /// reçetesiz ürün, alışsız hammadde, kartsız/silinmiş/sıfır miktarlı reçete satırı, birim farkı, ad tekilliği.
        /// Raporların aksine kapatılmamış gün ve açık adisyonlar HARİÇ TUTULMAZ; zaten bu kontrolün konusu onlar.
        /// </summary>
        private async Task<RaporSonucu> KontrolRaporuAsync(SqlConnection conn, DateTime bas, DateTime son)
        {
            // Findings from every check go into one list; each finding names its check by Ad, and
            // the views group and count on that name.
            var bulgular = new List<Bulgu>();
            // Registration order in this list is the tie-breaker when findings are sorted, so the
            // order of the Kontrol calls below is the display order within a severity.
            var tanimlar = new List<KontrolTanimi>();

            // Registers a definition and returns it so findings can be recorded against it; a
            // false yapildi marks the check as not runnable here, and the summary shows it as not
            // done instead of "Sorun yok".
            KontrolTanimi Kontrol(string ad, string onem, string oneri, bool yapildi)
            {
                var tanim = new KontrolTanimi { Ad = ad, Onem = onem, Oneri = oneri, Yapildi = yapildi };
                tanimlar.Add(tanim);
                return tanim;
            }

            // Copies severity and name from the definition into the finding; a null tutar leaves
            // the amount cell empty and is left out of the summary total.
            void Kaydet(KontrolTanimi tanim, string kayit, string ayrinti, decimal? tutar = null)
            {
                bulgular.Add(new Bulgu
                {
                    Onem = tanim.Onem,
                    Kontrol = tanim.Ad,
                    Kayit = kayit,
                    Ayrinti = ayrinti,
                    Tutar = tutar
                });
            }

            bool uretimRecetesi;
            // Checks whether dbo.STOKRECETE exists; only then is the production-recipe part
            // appended to the recipe problem query further down.
            using (var cmd = new SqlCommand(
                "SELECT CASE WHEN OBJECT_ID('dbo.STOKRECETE') IS NOT NULL THEN 1 ELSE 0 END", conn))
                uretimRecetesi = Convert.ToInt32(await cmd.ExecuteScalarAsync()) == 1;

            // The three sales checks are registered even when _satisVar is false, so the summary
            // still lists them as not done.
            var acikEski = Kontrol("Gün sonu yapılmış günde açık adisyon", OnemHata,
                "POS'ta adisyonu kapatın ya da silin; ciro ve ödeme raporları tutmaz.", _satisVar);
            var acikBugun = Kontrol("Bugünkü iş gününde açık adisyon", OnemBilgi,
                "Gün sonundan önce kapatılmalı.", _satisVar);
            var gunSonu = Kontrol("Gün sonu yapılmamış gün", OnemUyari,
                "POS'ta o günün gün sonunu yapın.", _satisVar);
            if (_satisVar)
            {
                // An open adisyon on a day whose gün sonu is done (GunKapali = 1) is an error;
                // otherwise it falls under today's informational check.
                foreach (DataRow s in (await OkuAsync(conn, AcikAdisyonSorgusu)).Rows)
                {
                    // Status text: "A" reads as open, an empty value as "durumu boş", and any
                    // other value is shown as it is.
                    string durum = Convert.ToString(s["KAPANDI"]);
                    string ayrinti = Convert.ToDateTime(s["IL_TARIH"]).ToString("dd.MM.yyyy")
                        + " · " + (durum == "A" ? "açık" : durum.Length == 0 ? "durumu boş" : "durum " + durum)
                        + (Convert.ToString(s["SATIS"]).Length > 0 ? " · " + s["SATIS"] : "")
                        + (Convert.ToString(s["ACAN"]).Length > 0 ? " · açan " + s["ACAN"] : "")
                        + (Convert.ToString(s["SAAT"]).Length > 0 ? " · " + s["SAAT"] : "");
                    Kaydet(Convert.ToInt32(s["GunKapali"]) == 1 ? acikEski : acikBugun,
                        "Adisyon " + s["FIS_NO"], ayrinti, Ondalik(s["NET"]));
                }
                // Each row of the gün sonu query becomes one finding labelled by its date.
                foreach (DataRow s in (await OkuAsync(conn, GunSonuSorgusu)).Rows)
                    Kaydet(gunSonu, Convert.ToDateTime(s["TARIH"]).ToString("dd.MM.yyyy"),
                        "Gün no " + s["ID"] + " · gün sonu yapılmamış");
            }

            var odemeFarki = Kontrol("Ödemesi tutmayan kapalı adisyon", OnemUyari,
                "POS'ta adisyonun ödemesini kontrol edin; ciro ile ödeme raporları bu fark kadar tutmaz.", _satisVar);
            // Only closed adisyons in the selected period whose payment does not match are
            // returned by OdemeFarkiSorgusu.
            if (_satisVar)
                foreach (DataRow s in (await OkuAsync(conn, OdemeFarkiSorgusu,
                    Tarih("@bas", bas), Tarih("@son", son))).Rows)
                {
                    decimal net = Ondalik(s["NET"]), odeme = Ondalik(s["ODEME"]);
                    int adet = Convert.ToInt32(s["ADET"]);
                    string fisNo = Convert.ToString(s["FIS_NO"]);
                    // A receipt number of "0" or empty cannot be found in the POS, so the record
                    // ID is shown instead; for example an empty number with ID 57 gives "Adisyon
                    // (fiş no boş, kayıt 57)".
                    string kayit = "Adisyon " + (fisNo == "0" || fisNo.Length == 0
                        ? "(fiş no " + (fisNo.Length == 0 ? "boş" : "0") + ", kayıt " + s["ID"] + ")" : fisNo);
                    string ayrinti = Convert.ToDateTime(s["IL_TARIH"]).ToString("dd.MM.yyyy")
                        + (Convert.ToString(s["SUBE"]).Length > 0 ? " · şube " + s["SUBE"] : "")
                        + " · tutar " + Para(net) + " · "
                        + (adet == 0 ? "ödeme yok" : "ödeme " + Para(odeme) + (odeme > net ? " (fazla)" : " (eksik)"))
                        + (Convert.ToString(s["SATIS"]).Length > 0 ? " · " + s["SATIS"] : "")
                        + (Convert.ToString(s["ACAN"]).Length > 0 ? " · açan " + s["ACAN"] : "");
                    // The amount is net minus payment, so it is positive when underpaid and
                    // negative when overpaid: net 100 and payment 80 give 20 with "(eksik)".
                    Kaydet(odemeFarki, kayit, ayrinti, net - odeme);
                }

            var eksi = Kontrol("Eksi stok", OnemHata,
                "Eksik alış / üretim fişi ya da hatalı reçete; stok değeri ve maliyet bundan etkilenir.", _stokVar);
            if (_stokVar)
                foreach (DataRow s in (await OkuAsync(conn, EksiStokSorgusu, Tarih("@son", son))).Rows)
                    Kaydet(eksi, Convert.ToString(s["AD"]).Trim() + "  (" + s["STOK_KOD"] + ")",
                        (Convert.ToString(s["DEPO"]).Length > 0 ? s["DEPO"] + ": " : "")
                        + Math.Round(Sayi(s["KALAN"]), 3).ToString("#,##0.###") + " " + Convert.ToString(s["BIRIM"]).Trim());

            var recetesiz = Kontrol("Reçetesiz satılan ürün", OnemUyari,
                "POS'ta ürün kartına reçete tanımlayın; maliyet ve stok düşümü yapılamıyor.", _satisVar && _receteVar);
            var alissiz = Kontrol("Alışı olmayan hammadde", OnemUyari,
                "Alış faturası girin; maliyette 0 sayılıyor.", _receteVar);
            var kartsiz = Kontrol("Reçetede stok kartı olmayan kod", OnemHata,
                "Reçeteden satırı silin ya da stok kartını açın.", _receteVar);
            var silinmis = Kontrol("Reçetede silinmiş stok kartı", OnemUyari,
                "Reçetedeki kalemi güncel stok kartıyla değiştirin.", _receteVar);
            var sifir = Kontrol("Reçetede miktarı sıfır satır", OnemUyari,
                "Reçetede miktarı girin ya da satırı silin.", _receteVar);
            var birimFarki = Kontrol("Reçete birimi stok kartından farklı", OnemUyari,
                "Reçetedeki miktar stok kartının ana birimiyle yazılmalı; POS da maliyet ve stok düşümünü ana birimle yapıyor.", _receteVar);

            if (_receteVar)
            {
                // One MaliyetHesabi load is shared by every recipe check; ustYolu turns a parent
                // code into its tree path, and kodEtiketi labels a code with its recipe header
                // summary.
                MaliyetHesabi hesap = await MaliyetHesabi.YukleAsync(conn);
                Func<KeyValuePair<string, int>, bool> alisSuzgeci = k => !hesap.AlisiVar(k.Key);
                Func<string, string> ustYolu = ust => AgacYolu(hesap, AgacYollari(hesap), ust);
                Func<string, string> kodEtiketi = kod => hesap.ReceteBaslikOzeti(ustYolu, kod);
                // When no product uses a recipe at all, the recipeless check is turned into "not
                // done" with a reason instead of flagging every sold product.
                if (!hesap.ReceteliUrunler.Any())
                {
                    recetesiz.Yapildi = false;
                    recetesiz.Neden = "Reçete kullanılmıyor";
                }
                if (_satisVar && recetesiz.Yapildi)
                {
                    // The {F_DURUM} placeholder becomes the real column when _fDurumVar is set,
                    // and a typed NULL otherwise, so the same query text runs on databases without
                    // that column.
                    DataTable satilan = await OkuAsync(conn, SatilanUrunSorgusuSablonu.Replace(
                        "{F_DURUM}", _fDurumVar ? "h.F_DURUM" : "CAST(NULL AS int)"), Tarih("@bas", bas), Tarih("@son", son));
                    // Sold products are walked by revenue, largest first, so the costliest
                    // recipeless items lead the list; products that have a recipe are skipped.
                    foreach (DataRow s in satilan.Rows.Cast<DataRow>().OrderByDescending(s => Ondalik(s["TUTAR"])))
                    {
                        string kod = Convert.ToString(s["STOK_KOD"]).Trim();
                        if (hesap.UrunReceteliMi(kod)) continue;
                        Kaydet(recetesiz, Convert.ToString(s["AD"]).Trim() + "  (" + kod + ")",
                            Math.Round(Sayi(s["MIKTAR"]), 3).ToString("#,##0.###") + " satıldı"
                            + (hesap.Urunler.ContainsKey(kod) ? "" : " · ürün kartı yok (platform ürünü)"),
                            Ondalik(s["TUTAR"]));
                    }
                }
                // For each raw material that no product uses with a recorded purchase, lists how
                // many products use it, most used first.
                foreach (var k in hesap.KullananUrunSayilari().Where(alisSuzgeci)
                        .OrderByDescending(k => k.Value))
                    Kaydet(alissiz, kodEtiketi(k.Key), k.Value + " ürünün reçetesinde");

                // Maps each trimmed stock code, case-insensitively, to whether any of its cards is
                // not deleted; a code with one deleted and one live card counts as active.
                var kartlar = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                using (var cmd = new SqlCommand(
                    "SELECT STOK_KOD, MAX(CASE WHEN DELETED IS NULL THEN 1 ELSE 0 END) "
                    + "FROM STOKKART WHERE STOK_KOD IS NOT NULL GROUP BY STOK_KOD", conn))
                using (var dr = await cmd.ExecuteReaderAsync())
                    while (await dr.ReadAsync())
                        kartlar[dr.GetValue(0).ToString().Trim()] = Convert.ToInt32(dr.GetValue(1)) == 1;

                // {URETIM} is filled with the production extension only when STOKRECETE exists;
                // otherwise it is removed.
                DataTable sorunlar = await OkuAsync(conn,
                    ReceteSorunSorgusuSablonu.Replace("{URETIM}", uretimRecetesi ? ReceteSorunUretimEki : ""));
                // One recipe row can yield several findings: missing or deleted card (never both),
                // zero quantity, and unit mismatch are tested independently.
                foreach (DataRow s in sorunlar.Rows)
                {
                    string yer = Convert.ToString(s["Yer"]);
                    string ust = Convert.ToString(s["Ust"]).Trim();
                    string kod = Convert.ToString(s["Kod"]).Trim();
                    string nerede = yer + ": " + ustYolu(ust);
                    bool aktif;
                    // A code with no card at all is labelled by the raw code, since there is no
                    // card to describe it.
                    if (!kartlar.TryGetValue(kod, out aktif)) Kaydet(kartsiz, kod, nerede);
                    else if (!aktif) Kaydet(silinmis, kodEtiketi(kod), nerede);
                    if (Sayi(s["Miktar"]) == 0) Kaydet(sifir, kodEtiketi(kod), nerede);
                    string birim = Convert.ToString(s["Birim"]).Trim();
                    MaliyetHesabi.Stok kart;
                    // Units are compared only when both the recipe unit and the card's unit are
                    // non-empty and the code is in hesap.Stoklar; the match ignores case, so "kg"
                    // and "KG" pass while "gr" and "kg" are reported.
                    if (birim.Length > 0 && hesap.Stoklar.TryGetValue(kod, out kart)
                        && kart.Birim.Length > 0
                        && !string.Equals(birim, kart.Birim, StringComparison.CurrentCultureIgnoreCase))
                        Kaydet(birimFarki, kodEtiketi(kod), nerede + " · reçetede "
                            + Math.Round(Sayi(s["Miktar"]), 4) + " " + birim + ", stok kartı " + kart.Birim);
                }
            }

            var adlar = Kontrol("Aynı kullanıcının farklı yazılışı", OnemBilgi,
                "POS'ta kullanıcı adını düzeltin; raporlar bunları tek kişi sayıyor.", _satisVar);
            if (_satisVar)
            {
                // Turkish casing is needed so "ali" and "ALİ" map to the same key "ALİ"; invariant
                // upper-casing would give "ALI" and split them.
                var tr = new CultureInfo("tr-TR");
                // Uzunluk is half the UZUNLUK value and is later compared with the trimmed name
                // length; blank names are dropped before grouping.
                var yazilislar = (await OkuAsync(conn, KullaniciAdiSorgusu, Tarih("@bas", bas), Tarih("@son", son))).Rows.Cast<DataRow>()
                    .Select(s => new
                    {
                        Ad = Convert.ToString(s["KAYDEDEN"]),
                        Uzunluk = Convert.ToInt32(s["UZUNLUK"]) / 2,
                        Satir = Convert.ToInt32(s["SATIR"])
                    })
                    .Where(y => y.Ad.Trim().Length > 0)
                    .GroupBy(y => y.Ad.Trim().ToUpper(tr));
                // Only names with more than one spelling are reported, in key order, with each
                // spelling listed by descending row count.
                foreach (var g in yazilislar.Where(g => g.Count() > 1).OrderBy(g => g.Key))
                    Kaydet(adlar, g.Key, string.Join(", ", g.OrderByDescending(y => y.Satir)
                        .Select(y => {
                            // Pads the trimmed name with '·' up to Uzunluk so trailing spaces
                            // become visible: "Ayşe" with Uzunluk 6 is shown as "Ayşe··".
                            string goster = y.Ad.TrimEnd() + new string('·', Math.Max(0, y.Uzunluk - y.Ad.TrimEnd().Length));
                            return "\"" + goster + "\" " + y.Satir.ToString("N0") + " satır";
                        })) + "  (· = sondaki boşluk)");
            }

            // Caching the lists here lets KontrolGorunumu switch views later without rerunning the
            // queries; the selection is cleared so the list view starts with all findings.
            _kontrolHam = bulgular;
            _kontrolTanimlari = tanimlar;
            _kontrolSecimi = null;
            return KontrolGorunumu();
        }

        /// <summary>Önem önceliği: hata = 0, uyarı = 1, bilgi = 2.</summary>
        private static int OnemSirasi(string onem)
        {
            // Any value other than the error or warning constants, including an unknown one, sorts
            // as informational.
            return onem == OnemHata ? 0 : onem == OnemUyari ? 1 : 2;
        }

        /// <summary>
        /// Önbellekteki bulgulardan, görünüm seçimine göre bulgu listesini ya da kontrol özetini kurar;
        /// sorgu yeniden çalışmaz. Özet kutuları her iki görünümde de eklenir.
        /// </summary>
        private RaporSonucu KontrolGorunumu()
        {
            var tablo = new DataTable();
            RaporSonucu sonuc;
            // Index 1 shows the flat findings list; any other index shows the per-check summary.
            if (cmbGorunum.SelectedIndex == 1)
            {
                tablo.Columns.Add("Önem", typeof(string));
                tablo.Columns.Add("Kontrol", typeof(string));
                tablo.Columns.Add("Kayıt", typeof(string));
                tablo.Columns.Add("Ayrıntı", typeof(string));
                tablo.Columns.Add("Tutar", typeof(decimal));
                Bicimle(tablo, "Tutar", Bicim.Para, true);
                // Findings are sorted by severity, then by the check's registration order in
                // KontrolRaporuAsync.
                foreach (var b in _kontrolHam.OrderBy(b => OnemSirasi(b.Onem)).ThenBy(b => _kontrolTanimlari.FindIndex(k => k.Ad == b.Kontrol)))
                    tablo.Rows.Add(b.Onem, b.Kontrol, b.Kayit, b.Ayrinti, b.Tutar.HasValue ? (object)b.Tutar.Value : DBNull.Value);
                // The Tutar column is dropped when no finding carries an amount.
                if (_kontrolHam.All(b => !b.Tutar.HasValue)) tablo.Columns.Remove("Tutar");
                sonuc = new RaporSonucu
                {
                    Tablo = tablo,
                    AltBaslik = _kontrolSecimi == null ? "Tüm bulgular" : "Bulgular: " + _kontrolSecimi
                };
            }
            else
            {
                tablo.Columns.Add("Önem", typeof(string));
                tablo.Columns.Add("Kontrol", typeof(string));
                tablo.Columns.Add("Bulgu", typeof(int));
                tablo.Columns.Add("Tutar", typeof(decimal));
                tablo.Columns.Add("Durum", typeof(string));
                tablo.Columns.Add("Ne yapılmalı", typeof(string));
                Bicimle(tablo, "Bulgu", Bicim.Tamsayi);
                Bicimle(tablo, "Tutar", Bicim.Para);
                // Summary order: checks that were run come first, then checks with findings before
                // clean ones, then severity.
                foreach (var k in _kontrolTanimlari.OrderBy(k => k.Yapildi ? 0 : 1)
                    .ThenBy(k => _kontrolHam.Any(b => b.Kontrol == k.Ad) ? 0 : 1)
                    .ThenBy(k => OnemSirasi(k.Onem)))
                {
                    var bulgular = _kontrolHam.Where(b => b.Kontrol == k.Ad).ToList();
                    // A check's total exists only when at least one finding has an amount;
                    // findings without an amount add zero, and when none has one the cell stays
                    // DBNull.
                    decimal? tutar = bulgular.Any(b => b.Tutar.HasValue)
                        ? (decimal?)bulgular.Sum(b => b.Tutar ?? 0) : null;
                    tablo.Rows.Add(k.Onem, k.Ad, bulgular.Count, tutar ?? (object)DBNull.Value,
                        k.Yapildi ? (bulgular.Count == 0 ? "Sorun yok" : bulgular.Count + " bulgu") : (k.Neden ?? "Bu veritabanında yapılamadı"),
                        bulgular.Count == 0 ? "" : k.Oneri);
                }
                sonuc = new RaporSonucu { Tablo = tablo, AltBaslik = "Özet" };
            }
            // The severity counts cover all cached findings, whichever view is shown.
            int hata = _kontrolHam.Count(b => b.Onem == OnemHata);
            int uyari = _kontrolHam.Count(b => b.Onem == OnemUyari);
            int bilgi = _kontrolHam.Count(b => b.Onem == OnemBilgi);
            // Counts checks that were run and produced nothing; the card shows this over the
            // number of checks run, for example 7 clean out of 9 run gives "7 / 9".
            int sorunsuz = _kontrolTanimlari.Count(k => k.Yapildi && !_kontrolHam.Any(b => b.Kontrol == k.Ad));
            sonuc.Ozet.Add(new OzetKarti("HATA", hata.ToString("N0"),
                "Raporları bozan kayıtlar: kapanmamış adisyon, eksi stok, kartı olmayan reçete kalemi", hata > 0 ? RenkKirmizi : (Color?)null));
            sonuc.Ozet.Add(new OzetKarti("UYARI", uyari.ToString("N0"),
                "Eksik tanım: reçete, alış faturası, gün sonu", uyari > 0 ? RenkTuruncu : (Color?)null));
            sonuc.Ozet.Add(new OzetKarti("BİLGİ", bilgi.ToString("N0")));
            sonuc.Ozet.Add(new OzetKarti("SORUNSUZ KONTROL", sorunsuz + " / "
                + _kontrolTanimlari.Count(k => k.Yapildi),
                "Hiç bulgu çıkmayan kontroller"
                + (_kontrolTanimlari.Any(k => !k.Yapildi) ? " (bazıları bu veritabanında yapılamadı)" : "")));
            return sonuc;
        }

        /// <summary>Karşılaştırma mantığı rapora özel: karşılaştırma yapılmayan rapor null döner.</summary>
        private static Tuple<string, string> KarsilastirmaKolonlari(Rapor r)
        {
            // Item1 is the key column used to match rows and is null for Ciro; Item2 is the value
            // column being compared.
            switch (r)
            {
                case Rapor.Ciro: return Tuple.Create((string)null, "Ciro");
                case Rapor.Urun: return Tuple.Create("Kod", "Tutar");
                case Rapor.Kanal: return Tuple.Create("Kanal", "Ciro");
                case Rapor.Personel: return Tuple.Create("Kullanıcı", "Tutar");
                default: return null;
            }
        }

        /// <summary>Karşılaştırma türü seçilir seçilmez karşılaştırma da anında yenilenir.</summary>
        private void cmbKarsilastir_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reruns only when no run is in progress, a result already exists and the current
            // report supports comparison.
            if (!_calisiyor && _sonuc != null && KarsilastirmaKolonlari(_rapor) != null)
                RaporuGetirAsync();
        }

        /// <summary>
        /// Karşılaştırma dönemi: geçen yılın aynı tarihleri ya da seçili dönemden hemen önceki, aynı gün sayısındaki dönem.
        /// Veri önce seçili, sonra diğer POS veritabanlarında aranır.
        /// </summary>
        private async Task<Karsilastirma> KarsilastirmaVerisiAsync(Rapor rapor, DateTime bas, DateTime son, bool gecenYil)
        {
            var k = new Karsilastirma { GecenYil = gecenYil };
            if (gecenYil)
            {
                // AddYears keeps the calendar dates; 29 February becomes 28 February.
                k.Bas = bas.AddYears(-1);
                k.Son = son.AddYears(-1);
            }
            else
            {
                // The previous period ends the day before bas and has the same length: bas 10
                // March and son 16 March give gun 7, so the range is 3 to 9 March.
                int gun = (son - bas).Days + 1;
                k.Son = bas.AddDays(-1);
                k.Bas = k.Son.AddDays(-(gun - 1));
            }

            // Geçen yıl aynı tarihte başka bir veritabanında olabilir: seçilen önce kendisinde, sonra tüm
            // POS veritabanlarında aranır.
            var adaylar = new List<string> { _dbAdi };
            // The other databases are taken in combo order, without the current one (compared
            // case-insensitively), so the current database is always tried first.
            adaylar.AddRange(cmbVeritabani.Items.OfType<DbOgesi>().Select(o => o.Ad)
                .Where(a => !a.Equals(_dbAdi, StringComparison.OrdinalIgnoreCase)));
            foreach (string db in adaylar)
            {
                try
                {
                    // Each candidate reuses the base connection string with only the catalog
                    // changed.
                    var csb = new SqlConnectionStringBuilder(_ilkBaglanti) { InitialCatalog = db };
                    using (var conn = new SqlConnection(csb.ConnectionString))
                    {
                        await conn.OpenAsync();
                        // Databases without both FATFIS and FATHAR are skipped before any period
                        // query runs.
                        using (var cmd = new SqlCommand("SELECT CASE WHEN OBJECT_ID('dbo.FATFIS') IS NOT NULL "
                            + "AND OBJECT_ID('dbo.FATHAR') IS NOT NULL THEN 1 ELSE 0 END", conn))
                            if (Convert.ToInt32(await cmd.ExecuteScalarAsync()) != 1) continue;
                        // Dönem adisyon tarihine (IL_TARIH) göre aranır; son gün tamamen dahildir.
                        using (var cmd = new SqlCommand("SELECT CASE WHEN EXISTS (SELECT 1 FROM FATFIS "
                            + "WHERE FIS_TURU = 'Adisyon' AND DELETED IS NULL AND IL_TARIH >= @bas AND IL_TARIH < DATEADD(dd, 1, @son)) "
                            + "THEN 1 ELSE 0 END", conn))
                        {
                            // Allows up to 120 seconds for the existence query on large tables.
                            cmd.CommandTimeout = 120;
                            cmd.Parameters.Add(Tarih("@bas", k.Bas));
                            cmd.Parameters.Add(Tarih("@son", k.Son));
                            // A database with no undeleted adisyon in the period is skipped, and
                            // the next candidate is tried.
                            if (Convert.ToInt32(await cmd.ExecuteScalarAsync()) != 1) continue;
                        }
                        RaporSonucu sonuc;
                        switch (rapor)
                        {
                            case Rapor.Ciro: sonuc = await CiroRaporuAsync(conn, k.Bas, k.Son); break;
                            case Rapor.Kanal: sonuc = await KanalRaporuAsync(conn, k.Bas, k.Son); break;
                            case Rapor.Personel: sonuc = await PersonelRaporuAsync(conn, k.Bas, k.Son); break;
                            // The product report's table is taken from _urunHam after
                            // UrunRaporuAsync runs, not from its return value.
                            default: await UrunRaporuAsync(conn, k.Bas, k.Son); sonuc = _urunHam; break;
                        }
                        k.Tablo = sonuc.Tablo;
                        k.DbAdi = db;
                        // The first database with data wins, and DbAdi records which one it was.
                        return k;
                    }
                }
                catch { }
            }
            // When no database has data, the result keeps its dates and flag but has no Tablo or
            // DbAdi.
            return k;
        }
        /// <summary>Tablodaki kolonun toplamı; tablo ya da kolon yoksa 0.</summary>
        private static decimal KolonToplami(DataTable t, string kolon)
        {
            // Sums the column through Ondalik row by row; a null table or a missing column gives
            // 0.
            return t != null && t.Columns.Contains(kolon)
                ? t.Rows.Cast<DataRow>().Sum(r => Ondalik(r[kolon])) : 0;
        }

        /// <summary>Karşılaştırma satırındaki değişim yüzdesi; taban sıfırsa oran kurulmaz.</summary>
        private static string DegisimMetni(decimal simdi, decimal once)
        {
            // With a zero base no ratio is formed: "—" when both are zero, "yeni" when only the
            // current value is non-zero.
            if (once == 0) return simdi == 0 ? "—" : "yeni";
            // Change is relative to the earlier value: 120 against 100 gives 0.2, shown as "▲ "
            // plus a one-decimal percentage in the current culture; 80 against 100 gives "▼ " with
            // the same magnitude.
            return (simdi >= once ? "▲ " : "▼ ") + Math.Abs((double)((simdi - once) / once)).ToString("P1");
        }

    }
}
