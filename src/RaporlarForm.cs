/*
 * Holds the fixed T-SQL behind each report of this form, along with the fields that keep the
 * active connection, the latest raw results, busy flags and the on-screen controls. Every dated
 * query takes whole days: it keeps rows from @bas up to, but not including, DATEADD(dd, 1, @son).
 * Most queries also treat a NULL @sube or @depo as "all branches" or "all warehouses". Text with
 * brace tokens such as {FATFIS}, {F_DURUM} or {KAP} is a template, not valid SQL, so those tokens
 * must be replaced before it is sent. Several sales templates share one line classification:
 * status 2 is cancelled, 7 is waste, 8 or a closed zero-total check is complimentary, and anything
 * else counts as sold.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Guna.UI2.WinForms;
using Newtonsoft.Json.Linq;

namespace ZenvaBex
{
    public partial class RaporlarForm : Form
    {
        #region SQL

        private const string VeritabaniOnEki = "MIKOM_RSP_";

        /// <summary>
        /// Readonly, so it can only be set in a constructor or initializer. _baglanti below stays
        /// writable, which lets the query target change while this first connection string is kept.
        /// </summary>
        private readonly string _ilkBaglanti;           // programın kullandığı iş bağlantısı
        private string _baglanti;                        // ÇALIŞAN sorguların bağlantısı (raporun gittiği veritabanı)
        private string _dbAdi;                           // o bağlantının tam adı

        /// <summary>
        /// Each defaults to false until set, so any check on them before they are filled treats the
        /// table as absent.
        /// </summary>
        private bool _satisVar, _stokVar, _receteVar, _masrafVar;   // bu veritabanında tablo var mı
        private bool _fnMasharVar, _ftrharSubeVar;

        // Son üretilen rapor.
        private RaporSonucu _sonuc;
        /// <summary>
        /// Kept beside _sonuc so the name and the date range always describe the same result. If
        /// one changes without the others, they no longer match.
        /// </summary>
        private string _sonucRaporAdi;
        private DateTime _sonucBas, _sonucSon;

        /// <summary>
        /// Both flags default to false. As plain bools they give no protection across threads; they
        /// only help code that runs on the UI thread.
        /// </summary>
        private bool _calisiyor;
        private bool _yukleniyor;
        /// <summary>
        /// A Font holds a GDI+ resource, so once it is no longer needed it has to be disposed by
        /// whoever created it.
        /// </summary>
        private Font _kalinYazi;                         // toplam satırı için

        /// <summary>
        /// A Task field lets later code check or await the background work. _indeksSonucu is an
        /// ordinary string that sits beside it with no synchronization of its own.
        /// </summary>
        private Task _indeksGorevi;              // arka plan indeksi
        private string _indeksSonucu;

        private string _sube;
        private bool _subeYukleniyor;

        private int _bitisSolu;                 // bitiş tarihinin sol kenarı
        private int _bilgiSolu;
        /// <summary>
        /// Defaults to TimeSpan.Zero until a run has been timed.
        /// </summary>
        private TimeSpan _sonSure;              // rapor ne kadar sürdü

        // Özet panelinin verisi.
        private OzetPaneli.Veri _panelVeri;

        private const string PanelAcikSorgusu = @"
            SELECT COUNT(*), SUM(ISNULL(f.NET_TUTAR, 0))
            FROM   FATFIS f
            WHERE  f.DELETED IS NULL AND f.FIS_TURU = 'Adisyon' AND ISNULL(f.KAPANDI, '') <> 'K'
              AND  f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @bas)
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)";

        private const string PanelUrunSorgusuSablonu = @"
            SELECT TOP 5 MAX(h.ACIKLAMA) AS Ad, SUM(ISNULL(h.DOVIZ_TUTARI, 0)) AS Tutar,
                   SUM(ISNULL(h.ADET, 0) * ISNULL(NULLIF(h.BIRIM_ADET, 0), 1)) AS Miktar   -- porsiyon (bkz. ürün sorgusu)
            FROM   FATHAR h
            JOIN   {FATFIS} f ON f.FIS_NO = h.FIS_NO AND f.IL_ID = h.IL_ID AND f.FIS_TURU = h.FIS_TURU AND f.DELETED IS NULL {KAP}
            WHERE  h.DELETED IS NULL AND h.ADET <> 0 AND h.FIS_TURU = 'Adisyon'
              AND  h.IL_TARIH >= @bas AND h.IL_TARIH < DATEADD(dd, 1, @bas)
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
              AND  ISNULL({F_DURUM}, 0) NOT IN (2, 7, 8)
              AND  CASE WHEN f.NET_TUTAR = 0 AND f.KAPANDI = 'K' THEN 1 ELSE 0 END = 0
            GROUP  BY h.STOK_KOD
            ORDER  BY SUM(ISNULL(h.DOVIZ_TUTARI, 0)) DESC";

        // ---------------- Ciro ----------------
        private const string CiroSorgusu = @"
            SELECT DATEADD(dd, DATEDIFF(dd, 0, f.IL_TARIH), 0) AS [Tarih],
                   MAX(f.IL_ID) AS [Gün No],
                   SUM(CASE WHEN f.DELETED IS NULL THEN 1 ELSE 0 END) AS [Adisyon],
                   SUM(CASE WHEN f.DELETED IS NULL THEN ISNULL(f.KISI_SAYISI, 0) ELSE 0 END) AS [Kişi],
                   SUM(CASE WHEN f.DELETED IS NULL THEN ISNULL(f.NET_TUTAR, 0) ELSE 0 END) AS [Ciro],
                   SUM(CASE WHEN f.DELETED IS NULL THEN ISNULL(f.TOPLAM_INDIRIM, 0) ELSE 0 END) AS [İndirim],
                   SUM(CASE WHEN f.DELETED IS NULL AND f.IKR_OR >= 100 THEN 1 ELSE 0 END) AS [İkram],
                   SUM(CASE WHEN f.DELETED IS NOT NULL THEN 1 ELSE 0 END) AS [İptal],
                   SUM(CASE WHEN f.DELETED IS NOT NULL THEN ISNULL(f.NET_TUTAR, 0) ELSE 0 END) AS [İptal Tutarı]
            FROM   FATFIS f
            WHERE  f.FIS_TURU = 'Adisyon' AND f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
            GROUP  BY DATEADD(dd, DATEDIFF(dd, 0, f.IL_TARIH), 0)
            ORDER  BY 1";
        // ---------------- Ödeme ----------------
        private const string OdemeSorgusu = @"
            SELECT o.FIS_TURU AS [Tür],
                   CASE WHEN o.ODEME_TURU IS NULL OR o.ODEME_TURU LIKE 'PARA %'
                        THEN ISNULL(o.HESAP_TURU, N'(boş)') ELSE o.ODEME_TURU END AS [Ödeme Türü],
                   MAX(o.HESAP_TURU) AS [Hesap Türü],
                   SUM(CASE WHEN o.ODEME_TURU LIKE 'PARA %' THEN 0 ELSE 1 END) AS [İşlem],
                   SUM(ISNULL(o.GER_TUTAR, 0)) AS [Tutar]
            FROM   FATODEME o
            WHERE  o.DELETED IS NULL AND o.FIS_TURU IN ('Adisyon', 'Tahsilat')
              AND  o.IL_TARIH >= @bas AND o.IL_TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR o.SUBE_KODU = @sube)
            GROUP  BY o.FIS_TURU,
                   CASE WHEN o.ODEME_TURU IS NULL OR o.ODEME_TURU LIKE 'PARA %'
                        THEN ISNULL(o.HESAP_TURU, N'(boş)') ELSE o.ODEME_TURU END
            ORDER  BY CASE WHEN o.FIS_TURU = 'Adisyon' THEN 0 ELSE 1 END, SUM(ISNULL(o.GER_TUTAR, 0)) DESC";

        /// <summary>
        /// Repeats the payment-type CASE of OdemeSorgusu word for word, adding the day, so daily
        /// rows carry the same type names as the period totals. If either CASE is edited alone, the
        /// names stop matching.
        /// </summary>
        private const string OdemeGunSorgusu = @"
            SELECT DATEADD(dd, DATEDIFF(dd, 0, o.IL_TARIH), 0) AS Gun,
                   o.FIS_TURU AS Tur,
                   CASE WHEN o.ODEME_TURU IS NULL OR o.ODEME_TURU LIKE 'PARA %'
                        THEN ISNULL(o.HESAP_TURU, N'(boş)') ELSE o.ODEME_TURU END AS OdemeTuru,
                   SUM(ISNULL(o.GER_TUTAR, 0)) AS Tutar
            FROM   FATODEME o
            WHERE  o.DELETED IS NULL AND o.FIS_TURU IN ('Adisyon', 'Tahsilat')
              AND  o.IL_TARIH >= @bas AND o.IL_TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR o.SUBE_KODU = @sube)
            GROUP  BY DATEADD(dd, DATEDIFF(dd, 0, o.IL_TARIH), 0), o.FIS_TURU,
                   CASE WHEN o.ODEME_TURU IS NULL OR o.ODEME_TURU LIKE 'PARA %'
                        THEN ISNULL(o.HESAP_TURU, N'(boş)') ELSE o.ODEME_TURU END";

        // Ana sorgunun HAM sonucu.
        private RaporSonucu _odemeHam;
        private DataTable _odemeGunHam;
        #endregion

        #region Ürünlere göre satış

        /// <summary>
        /// Template for the per-product report. {F_DURUM}, {FATFIS}, {KAP}, {GRUP}, {KATEGORI} and
        /// {KART} must all be replaced, and {KART} sits right after the CTE alias, so it can add
        /// joins. The CASE order decides ties. A line with status 2 on a closed zero-total check
        /// becomes 'I', not 'K', because the first matching WHEN wins. COUNT(DISTINCT …) ignores
        /// the NULL that the CASE gives for non-sales, so Adisyon counts only checks that have sold
        /// lines. The second sort key totals ADET across all statuses.
        /// </summary>
        private const string UrunSorgusuSablonu = @"
            WITH Satir AS (
                SELECT h.FIS_NO, h.STOK_KOD, h.ACIKLAMA, h.F_GRUP,
                       ISNULL(h.ADET, 0) * ISNULL(NULLIF(h.BIRIM_ADET, 0), 1) AS ADET, ISNULL(h.DOVIZ_TUTARI, 0) AS TUTAR,
                       CASE WHEN {F_DURUM} = 2 THEN 'I'
                            WHEN {F_DURUM} = 7 THEN 'Z'
                            WHEN {F_DURUM} = 8 OR (f.NET_TUTAR = 0 AND f.KAPANDI = 'K') THEN 'K'
                            ELSE 'S' END AS Durum
                FROM   FATHAR h
                JOIN   {FATFIS} f ON f.FIS_NO = h.FIS_NO AND f.IL_ID = h.IL_ID AND f.FIS_TURU = h.FIS_TURU AND f.DELETED IS NULL {KAP}
                WHERE  h.DELETED IS NULL AND h.ADET <> 0 AND h.FIS_TURU = 'Adisyon'
                  AND  h.IL_TARIH >= @bas AND h.IL_TARIH < DATEADD(dd, 1, @son)
                  AND  (@sube IS NULL OR f.SUBE_KODU = @sube))
            SELECT s.STOK_KOD AS [Kod],
                   MAX(s.ACIKLAMA) AS [Ürün],
                   {GRUP} AS [Grup],
                   {KATEGORI} AS [Kategori],
                   SUM(CASE WHEN s.Durum = 'S' THEN s.ADET ELSE 0 END) AS [Miktar],
                   SUM(CASE WHEN s.Durum = 'S' THEN s.TUTAR ELSE 0 END) AS [Tutar],
                   COUNT(DISTINCT CASE WHEN s.Durum = 'S' THEN s.FIS_NO END) AS [Adisyon],
                   SUM(CASE WHEN s.Durum = 'K' THEN s.ADET ELSE 0 END) AS [İkram Miktar],
                   SUM(CASE WHEN s.Durum = 'K' THEN s.TUTAR ELSE 0 END) AS [İkram Tutarı],
                   SUM(CASE WHEN s.Durum = 'I' THEN s.ADET ELSE 0 END) AS [İptal Miktar],
                   SUM(CASE WHEN s.Durum = 'I' THEN s.TUTAR ELSE 0 END) AS [İptal Tutarı],
                   SUM(CASE WHEN s.Durum = 'Z' THEN s.ADET ELSE 0 END) AS [Zayi Miktar],
                   SUM(CASE WHEN s.Durum = 'Z' THEN s.TUTAR ELSE 0 END) AS [Zayi Tutarı]
            FROM   Satir s {KART}
            GROUP  BY s.STOK_KOD
            ORDER  BY SUM(CASE WHEN s.Durum = 'S' THEN s.TUTAR ELSE 0 END) DESC, SUM(s.ADET) DESC";

        private RaporSonucu _urunHam;
        #endregion

        #region Satış Kanalı
        /// <summary>
        /// Returns one row of period totals. If there are no checks, both SUMs are NULL rather than
        /// 0.
        /// </summary>
        private const string IndirimSorgusu = @"
            SELECT SUM(ISNULL(f.TOPLAM_INDIRIM, 0)), SUM(ISNULL(f.NET_TUTAR, 0))
            FROM   FATFIS f
            WHERE  f.DELETED IS NULL AND f.FIS_TURU = 'Adisyon'
              AND  f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)";

        /// <summary>
        /// A SATIS_TURU that is NULL, empty or only spaces is grouped as '(belirtilmemiş)'. Gün
        /// counts the distinct calendar days on which the channel had checks. Its İkram is wider
        /// than the one in CiroSorgusu: a check counts if IKR_OR is at least 100 or if it is closed
        /// with a zero total.
        /// </summary>
        private const string KanalSorgusu = @"
            SELECT ISNULL(NULLIF(LTRIM(RTRIM(f.SATIS_TURU)), ''), N'(belirtilmemiş)') AS [Kanal],
                   COUNT(*) AS [Adisyon],
                   SUM(ISNULL(f.NET_TUTAR, 0)) AS [Ciro],
                   SUM(ISNULL(f.TOPLAM_INDIRIM, 0)) AS [İndirim],
                   SUM(CASE WHEN f.IKR_OR >= 100 OR (f.NET_TUTAR = 0 AND f.KAPANDI = 'K') THEN 1 ELSE 0 END) AS [İkram],
                   COUNT(DISTINCT DATEADD(dd, DATEDIFF(dd, 0, f.IL_TARIH), 0)) AS [Gün]
            FROM   FATFIS f
            WHERE  f.DELETED IS NULL AND f.FIS_TURU = 'Adisyon'
              AND  f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
            GROUP  BY ISNULL(NULLIF(LTRIM(RTRIM(f.SATIS_TURU)), ''), N'(belirtilmemiş)')
            ORDER  BY SUM(ISNULL(f.NET_TUTAR, 0)) DESC";
        #endregion

        #region Personel

        /// <summary>
        /// The two halves joined by UNION ALL line up by position and must keep the same column
        /// count and order. The first half credits sold lines to Giren: the line's KAYDEDEN, else
        /// the check's KAYDEDEN, else '(belirtilmemiş)'. The second half credits cancelled and
        /// complimentary lines to Yapan, which puts DUZELTEN first. One name can therefore appear
        /// twice, once from each half, with zeros in the other half's columns, so a person's totals
        /// come from adding those rows. {SIPARIS} values up to 1 go to IlkTur, and 2 or more go to
        /// EkTur.
        /// </summary>
        private const string PersonelSorgusuSablonu = @"
            WITH Satir AS (
                SELECT COALESCE(NULLIF(LTRIM(RTRIM(h.KAYDEDEN)), ''), NULLIF(LTRIM(RTRIM(f.KAYDEDEN)), ''), N'(belirtilmemiş)') AS Giren,
                       COALESCE(NULLIF(LTRIM(RTRIM(h.DUZELTEN)), ''), NULLIF(LTRIM(RTRIM(h.KAYDEDEN)), ''), NULLIF(LTRIM(RTRIM(f.KAYDEDEN)), ''), N'(belirtilmemiş)') AS Yapan,
                       h.FIS_NO, {SIPARIS} AS Tur, ISNULL(h.DOVIZ_TUTARI, 0) AS TUTAR,
                       CASE WHEN {F_DURUM} = 2 THEN 'I'
                            WHEN {F_DURUM} = 7 THEN 'Z'
                            WHEN {F_DURUM} = 8 OR (f.NET_TUTAR = 0 AND f.KAPANDI = 'K') THEN 'K'
                            ELSE 'S' END AS Durum
                FROM   FATHAR h
                JOIN   {FATFIS} f ON f.FIS_NO = h.FIS_NO AND f.IL_ID = h.IL_ID AND f.FIS_TURU = h.FIS_TURU AND f.DELETED IS NULL {KAP}
                WHERE  h.DELETED IS NULL AND h.ADET <> 0 AND h.FIS_TURU = 'Adisyon'
                  AND  h.IL_TARIH >= @bas AND h.IL_TARIH < DATEADD(dd, 1, @son)
                  AND  (@sube IS NULL OR f.SUBE_KODU = @sube))
            SELECT Giren AS Kisi,
                   COUNT(DISTINCT CASE WHEN Durum = 'S' THEN FIS_NO END) AS Adisyon,
                   SUM(CASE WHEN Durum = 'S' THEN 1 ELSE 0 END) AS Satir,
                   SUM(CASE WHEN Durum = 'S' THEN TUTAR ELSE 0 END) AS Tutar,
                   SUM(CASE WHEN Durum = 'S' AND Tur <= 1 THEN 1 ELSE 0 END) AS IlkTur,
                   SUM(CASE WHEN Durum = 'S' AND Tur >= 2 THEN 1 ELSE 0 END) AS EkTur,
                   SUM(CASE WHEN Durum = 'S' AND Tur >= 2 THEN TUTAR ELSE 0 END) AS EkTutar,
                   0 AS IptalAdet, 0.0 AS IptalTutar, 0 AS IkramAdet, 0.0 AS IkramTutar
            FROM   Satir GROUP BY Giren
            UNION ALL
            SELECT Yapan, 0, 0, 0.0, 0, 0, 0.0,
                   SUM(CASE WHEN Durum = 'I' THEN 1 ELSE 0 END), SUM(CASE WHEN Durum = 'I' THEN TUTAR ELSE 0 END),
                   SUM(CASE WHEN Durum = 'K' THEN 1 ELSE 0 END), SUM(CASE WHEN Durum = 'K' THEN TUTAR ELSE 0 END)
            FROM   Satir WHERE Durum IN ('I', 'K') GROUP BY Yapan";
        #endregion

        #region İptal / İkram

        /// <summary>
        /// Lists cancelled, waste and complimentary lines together with whole deleted checks. Both
        /// halves must keep the same twelve columns, which is why the deleted half fills Miktar and
        /// Personel with NULL. Saat uses DUZ_SAATI when it is not blank and falls back to KAY_SAATI
        /// otherwise. The ELSE label 'İkram (adisyon)' can only come from the closed zero-total
        /// case, because WHERE admits nothing else. ORDER BY 1, 2, 4 sorts by date, time, then Fiş
        /// No as text, so '10' sorts before '9'.
        /// </summary>
        private const string IptalSorgusuSablonu = @"
            SELECT f.IL_TARIH AS [Tarih],
                   COALESCE(NULLIF(LTRIM(RTRIM(h.DUZ_SAATI)), ''), h.KAY_SAATI) AS [Saat],
                   CASE WHEN {F_DURUM} = 2 THEN N'İptal'
                        WHEN {F_DURUM} = 7 THEN N'Zayi'
                        WHEN {F_DURUM} = 8 THEN N'İkram'
                        ELSE N'İkram (adisyon)' END AS [Tür],
                   CAST(h.FIS_NO AS nvarchar(30)) AS [Fiş No],
                   CAST(f.MASA AS nvarchar(30)) AS [Masa],
                   f.SATIS_TURU AS [Kanal],
                   h.ACIKLAMA AS [Ürün],
                   h.ADET * ISNULL(NULLIF(h.BIRIM_ADET, 0), 1) AS [Miktar],   -- porsiyon (bkz. ürün sorgusu)
                   h.DOVIZ_TUTARI AS [Tutar],
                   h.KAYDEDEN AS [Giren],
                   h.DUZELTEN AS [İşlemi Yapan],
                   {PERSONEL} AS [Personel]
            FROM   FATHAR h
            JOIN   {FATFIS} f ON f.FIS_NO = h.FIS_NO AND f.IL_ID = h.IL_ID AND f.FIS_TURU = h.FIS_TURU AND f.DELETED IS NULL {KAP}
            {PERSONEL_JOIN}
            WHERE  h.DELETED IS NULL AND h.ADET <> 0 AND h.FIS_TURU = 'Adisyon'
              AND  h.IL_TARIH >= @bas AND h.IL_TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
              AND  ({F_DURUM} IN (2, 7, 8) OR (f.NET_TUTAR = 0 AND f.KAPANDI = 'K'))
            UNION ALL
            SELECT f.IL_TARIH, f.SIL_SAATI, N'Silinen adisyon',
                   CAST(f.FIS_NO AS nvarchar(30)), CAST(f.MASA AS nvarchar(30)), f.SATIS_TURU,
                   N'(adisyonun tamamı)', NULL, f.NET_TUTAR, f.KAYDEDEN, f.SILEN, NULL
            FROM   FATFIS f
            WHERE  f.DELETED IS NOT NULL AND f.FIS_TURU = 'Adisyon'
              AND  f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
            ORDER  BY 1, 2, 4";
        #endregion

        #region Saat

        /// <summary>
        /// Reads the hour from the text BASLAMA_SAATI after trimming leading spaces. '14:05' gives
        /// 14, and '7:45' gives 7. Any other shape, including NULL or an empty value, gives -1. The
        /// pattern checks only the form of the text, so '25:00' would give 25. The same CASE
        /// appears in the GROUP BY, and both copies must stay identical.
        /// </summary>
        private const string SaatSorgusu = @"
            SELECT DATEADD(dd, DATEDIFF(dd, 0, f.IL_TARIH), 0) AS Gun,
                   CASE WHEN LTRIM(f.BASLAMA_SAATI) LIKE '[0-2][0-9]:%' THEN CAST(LEFT(LTRIM(f.BASLAMA_SAATI), 2) AS int)
                        WHEN LTRIM(f.BASLAMA_SAATI) LIKE '[0-9]:%' THEN CAST(LEFT(LTRIM(f.BASLAMA_SAATI), 1) AS int)
                        ELSE -1 END AS Saat,
                   COUNT(*) AS Adisyon,
                   SUM(ISNULL(f.NET_TUTAR, 0)) AS Ciro
            FROM   FATFIS f
            WHERE  f.DELETED IS NULL AND f.FIS_TURU = 'Adisyon'
              AND  f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
            GROUP  BY DATEADD(dd, DATEDIFF(dd, 0, f.IL_TARIH), 0),
                   CASE WHEN LTRIM(f.BASLAMA_SAATI) LIKE '[0-2][0-9]:%' THEN CAST(LEFT(LTRIM(f.BASLAMA_SAATI), 2) AS int)
                        WHEN LTRIM(f.BASLAMA_SAATI) LIKE '[0-9]:%' THEN CAST(LEFT(LTRIM(f.BASLAMA_SAATI), 1) AS int)
                        ELSE -1 END";

        private DataTable _saatHam;
        #endregion

        #region Görünüm (Satış Belgeleri)

        /// <summary>
        /// Defaults to false. Because _gorunumRaporu is declared with '?', it can also hold no
        /// value.
        /// </summary>
        private bool _gorunumYaziliyor;
        private Rapor? _gorunumRaporu;
        #endregion

        #region Müşteri

        private const string MusteriSorgusuSablonu = @"
            WITH Siparis AS (
                SELECT f.CARI_KOD AS Kod, COUNT(*) AS Adet, SUM(ISNULL(f.NET_TUTAR, 0)) AS Tutar, MAX(f.SATIS_TURU) AS Kanal
                FROM   FATFIS f
                WHERE  f.DELETED IS NULL AND f.FIS_TURU = 'Adisyon' AND ISNULL(f.CARI_KOD, '') <> ''
                  AND  f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @son)
                  AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
                GROUP  BY f.CARI_KOD),
            SonSiparis AS (
                SELECT f.CARI_KOD AS Kod, MIN(f.IL_TARIH) AS Ilk, MAX(f.IL_TARIH) AS Son, COUNT(*) AS Toplam
                FROM   FATFIS f
                WHERE  f.DELETED IS NULL AND f.FIS_TURU = 'Adisyon' AND ISNULL(f.CARI_KOD, '') <> ''
                  AND  f.IL_TARIH < DATEADD(dd, 1, @son)
                  AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
                GROUP  BY f.CARI_KOD)
            {BAKIYE_CTE}
            SELECT m.KOD AS [Kod],
                   LTRIM(RTRIM(ISNULL(m.ADI, '') + ' ' + ISNULL(m.SOYADI, ''))) AS [Müşteri],
                   COALESCE(NULLIF(LTRIM(RTRIM(m.CEP_TEL)), ''), NULLIF(LTRIM(RTRIM(m.TEL_1)), ''), m.TEL_2) AS [Telefon]{BAKIYE_KOLON},
                   ISNULL(s.Adet, 0) AS [Sipariş],
                   ISNULL(s.Tutar, 0) AS [Tutar],
                   s.Kanal AS [Kanal],
                   ss.Toplam AS [Tüm Siparişler],
                   ss.Ilk AS [İlk Sipariş],
                   ss.Son AS [Son Sipariş]
            FROM   MUSTERI m
            LEFT   JOIN Siparis s ON s.Kod = m.KOD
            LEFT   JOIN SonSiparis ss ON ss.Kod = m.KOD
            {BAKIYE_JOIN}
            WHERE  s.Kod IS NOT NULL {BAKIYE_KOSUL}
            ORDER  BY ISNULL(s.Tutar, 0) DESC, ss.Son DESC";
        #endregion

        #region Stok hareket

        private const string StokSorgusu = @"
            SELECT k.STOK_KOD AS [Kod], MAX(k.ACIKLAMA) AS [Stok], MAX(k.ANA_BIRIM) AS [Birim],
                   ISNULL(SUM(CASE WHEN h.TARIH < @bas
                                   THEN (CASE h.S_TIPI WHEN 1 THEN 1.0 WHEN 2 THEN -1.0 ELSE 0 END) * ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1) END), 0) AS [Devir],
                   ISNULL(SUM(CASE WHEN h.TARIH >= @bas AND h.S_TIPI = 1 THEN ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1) END), 0) AS [Giriş],
                   ISNULL(SUM(CASE WHEN h.TARIH >= @bas AND h.S_TIPI = 2 THEN ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1) END), 0) AS [Çıkış],
                   MAX(ISNULL(k.ASGARI_STK, 0)) AS [Asgari],
                   COUNT(h.ID) AS [HareketSayisi]
            FROM   STOKKART k
            LEFT   JOIN STOKHAR h
                   ON h.STOK_KOD = k.STOK_KOD AND h.DELETED IS NULL AND h.ADET <> 0
                  AND h.TARIH < DATEADD(dd, 1, @son) AND (@depo IS NULL OR h.AMBAR_KOD = @depo)
            WHERE  k.STOK_KOD IS NOT NULL AND (k.DELETED IS NULL OR h.ID IS NOT NULL)
            GROUP  BY k.STOK_KOD
            ORDER  BY CASE WHEN COUNT(h.ID) = 0 THEN 1 ELSE 0 END, MAX(k.ACIKLAMA)   -- hareketsizler en altta
            ";

        private const string HareketDevirSorgusu = @"
            SELECT ISNULL(SUM((CASE h.S_TIPI WHEN 1 THEN 1.0 WHEN 2 THEN -1.0 ELSE 0 END) * ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1)), 0)
            FROM   STOKHAR h
            WHERE  h.STOK_KOD = @stok AND h.DELETED IS NULL AND h.ADET <> 0 AND h.TARIH < @bas
              AND  (@depo IS NULL OR h.AMBAR_KOD = @depo)";

        /// <summary>
        /// Non-check movements come back one row per movement. Check movements are collapsed into
        /// one row per day and warehouse, with Satir holding how many rows were merged and Sira
        /// holding their highest ID. ORDER BY 1, 8 sorts by date, then Sira. The collapsed rows
        /// carry a midnight date, so on a given day they sort ahead of movements stored with a
        /// clock time. FisNo is NULL on collapsed rows.
        /// </summary>
        private const string HareketSorgusu = @"
            SELECT h.TARIH AS Tarih, h.FIS_TURU AS Hareket, CAST(h.FIS_NO AS nvarchar(30)) AS FisNo, h.AMBAR_KOD AS Depo,
                   CASE WHEN h.S_TIPI = 1 THEN ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1) ELSE 0 END AS Giris,
                   CASE WHEN h.S_TIPI = 2 THEN ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1) ELSE 0 END AS Cikis,
                   1 AS Satir, h.ID AS Sira
            FROM   STOKHAR h
            WHERE  h.STOK_KOD = @stok AND h.DELETED IS NULL AND h.ADET <> 0
              AND  h.TARIH >= @bas AND h.TARIH < DATEADD(dd, 1, @son)
              AND  (@depo IS NULL OR h.AMBAR_KOD = @depo)
              AND  ISNULL(h.FIS_TURU, '') <> 'Adisyon'
            UNION ALL
            SELECT DATEADD(dd, DATEDIFF(dd, 0, h.TARIH), 0), 'Adisyon', NULL, h.AMBAR_KOD,
                   SUM(CASE WHEN h.S_TIPI = 1 THEN ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1) ELSE 0 END),
                   SUM(CASE WHEN h.S_TIPI = 2 THEN ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1) ELSE 0 END),
                   COUNT(*), MAX(h.ID)
            FROM   STOKHAR h
            WHERE  h.STOK_KOD = @stok AND h.DELETED IS NULL AND h.ADET <> 0
              AND  h.TARIH >= @bas AND h.TARIH < DATEADD(dd, 1, @son)
              AND  (@depo IS NULL OR h.AMBAR_KOD = @depo)
              AND  h.FIS_TURU = 'Adisyon'
            GROUP  BY DATEADD(dd, DATEDIFF(dd, 0, h.TARIH), 0), h.AMBAR_KOD
            ORDER  BY 1, 8";
        #endregion

        #region Maliyet

        /// <summary>
        /// Template that splits each sold line into amounts without VAT (NET) and with VAT (BRUT).
        /// A NULL KDV_SEKLI is treated as 'Dahil'. For a VAT-inclusive line of 118 at 18%, NET is
        /// 118 / 1.18 = 100 and BRUT is 118. For an exclusive line of 100, NET is 100 and BRUT is
        /// 118. Cancelled ('I') lines are dropped. Grouping by code, day and Durum keeps sold,
        /// complimentary and waste rows apart.
        /// </summary>
        private const string MaliyetSatisSorgusuSablonu = @"
            WITH Satir AS (
                SELECT h.STOK_KOD, h.ACIKLAMA,
                       DATEADD(dd, DATEDIFF(dd, 0, h.IL_TARIH), 0) AS Gun,
                       ISNULL(h.ADET, 0) * ISNULL(NULLIF(h.BIRIM_ADET, 0), 1) AS MIKTAR,
                       CASE WHEN ISNULL(h.KDV_SEKLI, N'Dahil') <> N'Hariç'
                            THEN ISNULL(h.DOVIZ_TUTARI, 0) / (1 + ISNULL(h.KDV_ORANI, 0) / 100.0)
                            ELSE ISNULL(h.DOVIZ_TUTARI, 0) END AS NET,
                       CASE WHEN ISNULL(h.KDV_SEKLI, N'Dahil') <> N'Hariç'
                            THEN ISNULL(h.DOVIZ_TUTARI, 0)
                            ELSE ISNULL(h.DOVIZ_TUTARI, 0) * (1 + ISNULL(h.KDV_ORANI, 0) / 100.0) END AS BRUT,
                       CASE WHEN {F_DURUM} = 2 THEN 'I'
                            WHEN {F_DURUM} = 7 THEN 'Z'
                            WHEN {F_DURUM} = 8 OR (f.NET_TUTAR = 0 AND f.KAPANDI = 'K') THEN 'K'
                            ELSE 'S' END AS Durum
                FROM   FATHAR h
                JOIN   {FATFIS} f ON f.FIS_NO = h.FIS_NO AND f.IL_ID = h.IL_ID AND f.FIS_TURU = h.FIS_TURU AND f.DELETED IS NULL {KAP}
                WHERE  h.DELETED IS NULL AND h.ADET <> 0 AND h.FIS_TURU = 'Adisyon' AND h.STOK_KOD IS NOT NULL
                  AND  h.IL_TARIH >= @bas AND h.IL_TARIH < DATEADD(dd, 1, @son)
                  AND  (@sube IS NULL OR f.SUBE_KODU = @sube))
            SELECT STOK_KOD AS Kod, MAX(ACIKLAMA) AS Ad, Gun, Durum, SUM(MIKTAR) AS Miktar, SUM(NET) AS Net, SUM(BRUT) AS Brut
            FROM   Satir
            WHERE  Durum <> 'I'
            GROUP  BY STOK_KOD, Gun, Durum";

        private MaliyetHam _maliyetHam;
        #endregion

        #region Reçete

        private ReceteUrunu _receteUrunu;
        private const int GorunumYariMamul = 3;
        private const int GorunumMamul = 4;
        private MaliyetHesabi _receteHesap;
        private DateTime _receteSon;
        #endregion

        #region Kontrol merkezi

        /// <summary>
        /// The three severity labels just below are plain strings, so any comparison with them
        /// depends on the exact text, including the dotted Turkish letter in 'Uyarı'.
        /// </summary>
        private List<Bulgu> _kontrolHam;
        private List<KontrolTanimi> _kontrolTanimlari;
        private string _kontrolSecimi;

        private const string OnemHata = "Hata";
        private const string OnemUyari = "Uyarı";
        private const string OnemBilgi = "Bilgi";

        /// <summary>
        /// Lists every check that is not closed, with no date limit, filtered only by branch.
        /// GunKapali is 1 when the matching BSR row, where BSR.ID equals IL_ID, has STATU '1'. The
        /// cast to nvarchar lets a numeric or text STATU compare the same way. When no BSR row
        /// exists, the LEFT JOIN leaves STATU NULL, so the value is 0.
        /// </summary>
        private const string AcikAdisyonSorgusu = @"
            SELECT f.FIS_NO, f.IL_TARIH, ISNULL(f.KAPANDI, '') AS KAPANDI, ISNULL(f.NET_TUTAR, 0) AS NET,
                   ISNULL(f.SATIS_TURU, '') AS SATIS, LTRIM(RTRIM(ISNULL(f.KAYDEDEN, ''))) AS ACAN, ISNULL(f.BASLAMA_SAATI, '') AS SAAT,
                   CASE WHEN CAST(b.STATU AS nvarchar(10)) = N'1' THEN 1 ELSE 0 END AS GunKapali
            FROM   FATFIS f
            LEFT   JOIN BSR b ON b.ID = f.IL_ID
            WHERE  f.DELETED IS NULL AND f.FIS_TURU = 'Adisyon' AND ISNULL(f.KAPANDI, '') <> 'K'
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
            ORDER  BY f.IL_TARIH, f.FIS_NO";

        /// <summary>
        /// Finds closed checks whose total differs from the sum of their payments by more than
        /// 0.005, so sub-cent rounding is not reported. The aggregate in OUTER APPLY always returns
        /// one row. For a check with no payments, SUM is NULL, which becomes ODEME 0, and COUNT is
        /// 0. A closed check of 50 with no payments therefore appears with ODEME 0 and ADET 0.
        /// </summary>
        private const string OdemeFarkiSorgusu = @"
            SELECT f.ID, f.FIS_NO, f.IL_TARIH, LTRIM(RTRIM(ISNULL(f.SUBE_KODU, ''))) AS SUBE, ISNULL(f.NET_TUTAR, 0) AS NET,
                   ISNULL(o.ODEME, 0) AS ODEME, ISNULL(o.ADET, 0) AS ADET, ISNULL(f.SATIS_TURU, '') AS SATIS,
                   LTRIM(RTRIM(ISNULL(f.KAYDEDEN, ''))) AS ACAN
            FROM   FATFIS f
            OUTER  APPLY (SELECT SUM(ISNULL(x.GER_TUTAR, 0)) AS ODEME, COUNT(*) AS ADET FROM FATODEME x
                          WHERE  x.DETID = f.ID AND x.DELETED IS NULL AND x.FIS_TURU = 'Adisyon') o
            WHERE  f.DELETED IS NULL AND f.FIS_TURU = 'Adisyon' AND f.KAPANDI = 'K'
              AND  f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
              AND  ABS(ISNULL(f.NET_TUTAR, 0) - ISNULL(o.ODEME, 0)) > 0.005
            ORDER  BY f.IL_TARIH, f.FIS_NO";

        // ---------------- Gün sonu kapama kontrolü ----------------
        private const string GunSonuSorgusu = @"
            SELECT ID, TARIH FROM BSR
            WHERE  ID < (SELECT MAX(ID) FROM BSR) AND ISNULL(CAST(STATU AS nvarchar(10)), N'') <> N'1'
            ORDER  BY ID";

        private const string EksiStokSorgusu = @"
            SELECT h.STOK_KOD, ISNULL(h.AMBAR_KOD, '') AS DEPO,
                   SUM((CASE h.S_TIPI WHEN 1 THEN 1.0 WHEN 2 THEN -1.0 ELSE 0 END) * ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1)) AS KALAN,
                   MAX(k.ACIKLAMA) AS AD, MAX(k.ANA_BIRIM) AS BIRIM
            FROM   STOKHAR h
            LEFT   JOIN (SELECT STOK_KOD, MAX(ACIKLAMA) AS ACIKLAMA, MAX(ANA_BIRIM) AS ANA_BIRIM FROM STOKKART GROUP BY STOK_KOD) k ON k.STOK_KOD = h.STOK_KOD
            WHERE  h.DELETED IS NULL AND h.ADET <> 0 AND h.TARIH < DATEADD(dd, 1, @son)
            GROUP  BY h.STOK_KOD, h.AMBAR_KOD
            HAVING SUM((CASE h.S_TIPI WHEN 1 THEN 1.0 WHEN 2 THEN -1.0 ELSE 0 END) * ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1)) < -0.0005
            ORDER  BY 3";
        #endregion

        #region Satılan ürünler

        /// <summary>
        /// Template for sold lines, leaving out statuses 2, 7 and 8 as well as closed zero-total
        /// checks. ISNULL(f.NET_TUTAR, 1) means a NULL total is not treated as zero, so those
        /// checks stay in. MIKTAR sums the raw ADET here, without BIRIM_ADET scaling.
        /// </summary>
        private const string SatilanUrunSorgusuSablonu = @"
            SELECT h.STOK_KOD, MAX(h.ACIKLAMA) AS AD, SUM(ISNULL(h.ADET, 0)) AS MIKTAR, SUM(ISNULL(h.DOVIZ_TUTARI, 0)) AS TUTAR
            FROM   FATHAR h
            JOIN   {FATFIS} f ON f.FIS_NO = h.FIS_NO AND f.IL_ID = h.IL_ID AND f.FIS_TURU = h.FIS_TURU AND f.DELETED IS NULL {KAP}
            WHERE  h.DELETED IS NULL AND h.ADET <> 0 AND h.FIS_TURU = 'Adisyon' AND h.STOK_KOD IS NOT NULL
              AND  ISNULL({F_DURUM}, 0) NOT IN (2, 7, 8) AND NOT (ISNULL(f.NET_TUTAR, 1) = 0 AND ISNULL(f.KAPANDI, '') = 'K')
              AND  h.IL_TARIH >= @bas AND h.IL_TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR f.SUBE_KODU = @sube)
            GROUP  BY h.STOK_KOD";

        /// <summary>
        /// {URETIM} is either ReceteSorunUretimEki or nothing. Both sources give the same five
        /// columns in the same order, and Birim is cast to nvarchar(30) in each so the UNION types
        /// agree.
        /// </summary>
        private const string ReceteSorunSorgusuSablonu = @"
            SELECT N'Ürün reçetesi' AS Yer, d.URUN_KOD AS Ust, x.STOK_KOD AS Kod, x.MIKTAR AS Miktar, CAST(x.BIRIM AS nvarchar(30)) AS Birim
            FROM   URUNSTOKDETAY d JOIN URUNSTOKHAR x ON x.DETID = d.ID
            WHERE  x.STOK_KOD IS NOT NULL
            {URETIM}";

        private const string ReceteSorunUretimEki = @"
            UNION ALL
            SELECT N'Üretim reçetesi', r.STOK_SIRA, r.STOK_KOD, r.STOK_MIKTARI, CAST(r.STOK_BIRIM AS nvarchar(30))
            FROM   STOKRECETE r
            WHERE  r.STOK_KOD IS NOT NULL AND r.STOK_SIRA IS NOT NULL";

        /// <summary>
        /// SQL Server ignores trailing spaces when comparing and grouping strings, so 'ali' and
        /// 'ali ' would merge. Grouping by DATALENGTH as well keeps them apart: as nvarchar these
        /// are 6 and 8 bytes. The other queries trim these names with LTRIM and RTRIM.
        /// </summary>
        private const string KullaniciAdiSorgusu = @"
            SELECT KAYDEDEN, DATALENGTH(KAYDEDEN) AS UZUNLUK, COUNT(*) AS SATIR FROM (
                SELECT h.KAYDEDEN FROM FATHAR h
                WHERE  h.DELETED IS NULL AND h.FIS_TURU = 'Adisyon' AND h.KAYDEDEN IS NOT NULL AND h.IL_TARIH >= @bas AND h.IL_TARIH < DATEADD(dd, 1, @son)
                UNION ALL
                SELECT f.KAYDEDEN FROM FATFIS f
                WHERE  f.DELETED IS NULL AND f.FIS_TURU = 'Adisyon' AND f.KAYDEDEN IS NOT NULL AND f.IL_TARIH >= @bas AND f.IL_TARIH < DATEADD(dd, 1, @son)) x
            GROUP  BY KAYDEDEN, DATALENGTH(KAYDEDEN)";

        private Karsilastirma _urunKarsi;
        #endregion

        #region Fire

        /// <summary>
        /// Ilk and IlkSayim use all history, not only the selected range. A count (Sayım) row is
        /// marked as an opening count when the item has no non-count movement in that warehouse,
        /// when its first such movement is on or after the count, or when the count falls on the
        /// warehouse's first count date. Opening counts are kept out of SayimFarki and Sayim and
        /// are only tallied in Acilis. SayimFarki is signed: count-in adds, count-out subtracts.
        /// Sayim counts distinct documents by FIS_NO plus '|' plus the warehouse. Teorik adds check
        /// and Üretim outflows, and Fire adds Fire and Za outflows.
        /// </summary>
        private const string FireSorgusu = @"
            WITH Ilk AS (
                SELECT STOK_KOD, ISNULL(AMBAR_KOD, '') AS DEPO, MIN(TARIH) AS T
                FROM   STOKHAR
                WHERE  DELETED IS NULL AND ADET <> 0 AND ISNULL(FIS_TURU, '') NOT LIKE N'%Sayım%'
                GROUP  BY STOK_KOD, ISNULL(AMBAR_KOD, '')),
            IlkSayim AS (
                SELECT ISNULL(AMBAR_KOD, '') AS DEPO, MIN(TARIH) AS T
                FROM   STOKHAR
                WHERE  DELETED IS NULL AND ADET <> 0 AND ISNULL(FIS_TURU, '') LIKE N'%Sayım%'
                GROUP  BY ISNULL(AMBAR_KOD, '')),
            H AS (
                SELECT h.STOK_KOD, h.FIS_NO, ISNULL(h.AMBAR_KOD, '') AS DEPO, h.S_TIPI, ISNULL(h.FIS_TURU, '') AS FIS_TURU,
                       ISNULL(h.ADET, 0) * ISNULL(h.BIRIM_ADET, 1) AS Q,
                       CASE WHEN ISNULL(h.FIS_TURU, '') LIKE N'%Sayım%' AND (i.T IS NULL OR i.T >= h.TARIH OR s.T = h.TARIH) THEN 1 ELSE 0 END AS Acilis
                FROM   STOKHAR h
                LEFT   JOIN Ilk i ON i.STOK_KOD = h.STOK_KOD AND i.DEPO = ISNULL(h.AMBAR_KOD, '')
                LEFT   JOIN IlkSayim s ON s.DEPO = ISNULL(h.AMBAR_KOD, '')
                WHERE  h.DELETED IS NULL AND h.ADET <> 0 AND h.STOK_KOD IS NOT NULL
                  AND  h.TARIH >= @bas AND h.TARIH < DATEADD(dd, 1, @son)
                  AND  (@depo IS NULL OR h.AMBAR_KOD = @depo))
            SELECT STOK_KOD AS Kod,
                   SUM(CASE WHEN S_TIPI = 2 AND (FIS_TURU = 'Adisyon' OR FIS_TURU LIKE N'Üretim%') THEN Q ELSE 0 END) AS Teorik,
                   SUM(CASE WHEN S_TIPI = 2 AND (FIS_TURU LIKE N'Fire%' OR FIS_TURU LIKE N'Za%') THEN Q ELSE 0 END) AS Fire,
                   SUM(CASE WHEN FIS_TURU LIKE N'%Sayım%' AND Acilis = 0 THEN (CASE S_TIPI WHEN 1 THEN Q WHEN 2 THEN -Q ELSE 0 END) ELSE 0 END) AS SayimFarki,
                   COUNT(DISTINCT CASE WHEN FIS_TURU LIKE N'%Sayım%' AND Acilis = 0 THEN CAST(FIS_NO AS nvarchar(30)) + N'|' + DEPO END) AS Sayim,
                   SUM(CASE WHEN FIS_TURU LIKE N'%Sayım%' AND Acilis = 1 THEN 1 ELSE 0 END) AS Acilis
            FROM   H
            GROUP  BY STOK_KOD";
        #endregion

        #region Masraf

        private const string MasrafFaturaSorgusu = @"
            SELECT N'Masraf faturası' AS Kaynak, h.TARIH AS Tarih, LTRIM(RTRIM(ISNULL(h.STOK_KOD, ''))) AS Kod,
                   LTRIM(RTRIM(ISNULL(h.ACIKLAMA, ''))) AS Aciklama, CAST(h.FIS_NO AS nvarchar(30)) AS Belge,
                   ISNULL(d.UNVANI, '') AS Cari, ISNULL(h.KDV_H_TUTAR, 0) AS Tutar,
                   ISNULL(NULLIF(h.KDV_DAH_TUT, 0), ISNULL(h.KDV_H_TUTAR, 0)) AS TutarKdvli
            FROM   FTRHAR h
            OUTER  APPLY (SELECT TOP 1 x.UNVANI FROM FTRDET x WHERE x.FIS_NO = h.FIS_NO AND x.FIS_TURU = h.FIS_TURU AND x.DELETED IS NULL) d
            WHERE  h.DELETED IS NULL AND h.FIS_TURU = N'Masraf Faturası'
              AND  h.TARIH >= @bas AND h.TARIH < DATEADD(dd, 1, @son)
              {SUBE}";

        /// <summary>
        /// Reads from the table-valued function dbo.FN_MASHAR. Tutar and TutarKdvli are the same
        /// value. The eight column names and their order match MasrafFaturaSorgusu, so rows from
        /// both can be combined into one shape.
        /// </summary>
        private const string MasrafOdemeSorgusu = @"
            SELECT ISNULL(OD_YER, N'Ödeme') AS Kaynak, TARIH AS Tarih, LTRIM(RTRIM(ISNULL(KODUM, ''))) AS Kod,
                   N'' AS Aciklama, N'' AS Belge, N'' AS Cari, ISNULL(TUTAR, 0) AS Tutar, ISNULL(TUTAR, 0) AS TutarKdvli
            FROM   dbo.FN_MASHAR()
            WHERE  DELETED IS NULL AND TARIH >= @bas AND TARIH < DATEADD(dd, 1, @son)
              AND  (@sube IS NULL OR SUBE_KODU = @sube)";

        private MasrafHam _masrafHam;
        #endregion

        #region Kâr / Zarar

        private KarZararHam _karZararHam;
        /// <summary>
        /// These two buttons are declared here rather than with the other controls below. Like
        /// them, they stay null until assigned.
        /// </summary>
        private Guna2Button btnRaporKarZarar;
        private Guna2Button btnKomisyon;
        private const int PayCubukGenisligi = 48;
        #endregion

        #region Geri

        private GeriNoktasi _geri;
        #endregion

        #region Denetimler

        /// <summary>
        /// None of these control fields has an initializer, so each is null until it is created.
        /// Using a member of one before that throws a NullReferenceException.
        /// </summary>
        private Label lblBaslik;
        private Label lblAciklama;
        private Guna2Panel pnlRozet;
        private Label lblRozet;
        private Guna2Panel kartMenu;
        private Label lblMenuSatis;
        private Guna2Button btnRaporPanel;
        private Guna2Button btnRaporCiro;
        private Guna2Button btnRaporOdeme;
        private Guna2Button btnRaporUrun;
        private Guna2Button btnRaporKanal;
        private Guna2Button btnRaporPersonel;
        private Guna2Button btnRaporIptal;
        private Guna2Button btnRaporSaat;
        private Guna2Button btnRaporMusteri;
        private Label lblMenuStok;
        private Guna2Button btnRaporStok;
        private Guna2Button btnRaporMaliyet;
        private Guna2Button btnRaporKontrol;
        private Guna2Button btnRaporFire;
        private Guna2Button btnRaporMasraf;
        private Panel pnlMenuCizgi;
        private Label lblMenuVeritabani;
        private Guna2ComboBox cmbVeritabani;
        private Label lblRaporBaslik;
        private Label lblRaporAciklama;
        private Guna2Panel kartFiltre;
        private Label lblBaslangic;
        private Guna2DateTimePicker dtBaslangic;
        private Label lblBitis;
        private Guna2DateTimePicker dtBitis;
        private Label lblDepo;
        private Guna2ComboBox cmbDepo;
        private Label lblTur;
        private Guna2ComboBox cmbTur;
        private Label lblFiyat;
        private Guna2ComboBox cmbFiyat;
        private Label lblKarsilastir;
        private Guna2ComboBox cmbKarsilastir;
        private Label lblGorunum;
        private Guna2ComboBox cmbGorunum;
        private Label lblStok;
        private Guna2ComboBox cmbStok;
        private Label lblMusteri;
        private Guna2ComboBox cmbMusteri;
        private Guna2Button btnGetir;
        private FlowLayoutPanel pnlOzet;
        private Guna2TextBox txtAra;
        private Label lblBilgi;
        private Guna2Button btnExcel;
        private Guna2Button btnYazdir;
        private Guna2Button btnGeri;
        private Guna2Button btnSubeler;
        private Guna2ComboBox cmbSube;
        private Guna2Button btnMasrafHaric;
        private Guna2Panel kartTablo;
        private Label lblBos;
        private DataGridView dgvRapor;
        private OzetPaneli ozetPaneli;
        #endregion
    }
}
