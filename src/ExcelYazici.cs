/*
 * Writes a report table as a single-sheet .xlsx workbook built by hand from OpenXML strings.
 * Kaydet first builds the sheetData rows in order: the title, the info lines, one empty row, the
 * column headers, the data rows and an optional totals row. While doing so it tracks the current
 * row number and a width for each column, then adds the column widths and a frozen pane. Cell
 * style indexes come from Stil and must match the cellXfs order in the Stiller constant. Parca
 * zips every part in memory, and the file is written with a single call at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;

namespace ZenvaBex
{
    /// <summary>
    /// Rapor tablosunu bir Excel çalışma kitabı (.xlsx) olarak yazar: OpenXML parçaları bir zip içinde.
    /// Sayılar sayı, tarihler tarih olarak ve kolonun biçimiyle yazılır; toplanan kolonların altına
    /// SUM formüllü toplam satırı eklenir.
    /// </summary>
    internal static class ExcelYazici
    {
        /// <summary>RaporlarForm.Bicim ile aynı sırada; biri diğerine dönüştürülür.</summary>
        internal enum HucreBicimi
        {
            /// <summary>
            /// Stil computes cellXfs indexes from these numeric values, so reordering or
            /// renumbering them shifts every number style.
            /// </summary>
            Metin = 0,
            Tamsayi = 1,
            Para = 2,
            Miktar = 3,
            Yuzde = 4,
            Tarih = 5
        }

        /// <summary>
        /// One output column: Baslik is the header text and sets the starting width, Bicim picks
        /// the number style for numeric cells, and Toplam adds a SUM cell under the column.
        /// </summary>
        internal sealed class Kolon
        {
            public string Baslik;
            public HucreBicimi Bicim;
            public bool Toplam;
        }

        // styles.xml'deki cellXfs sırası: 0 düz, 1 başlık, 2 kolon başlığı, 3-7 Tamsayi..Tarih, 8-12 aynıları kalın (toplam satırı).
        private const int BaslikStili = 1, KolonBasligiStili = 2;
        /// <summary>
        /// Number styles start at index 3 for Tamsayi (2 + 1), and the bold copies sit five places
        /// later; e.g. Para gives 4 plain and 9 bold. Metin has no number style, so it maps to 0,
        /// or to 13, the bold general style.
        /// </summary>
        private static int Stil(HucreBicimi b, bool kalin) => b == HucreBicimi.Metin ? (kalin ? 13 : 0) : 2 + (int)b + (kalin ? 5 : 0);

        internal static void Kaydet(string dosya, string sayfaAdi, string baslik, List<string> bilgi, List<Kolon> kolonlar, List<object[]> satirlar)
        {
            var sayfa = new StringBuilder();
            int satirNo = 0;
            // Widths are in Excel character units: at least 8, or the header length plus 2. The
            // loop below only ever widens them.
            var genislik = kolonlar.Select(k => Math.Max(8, (k.Baslik ?? "").Length + 2)).ToArray();

            satirNo++;
            sayfa.Append("<row r=\"1\">").Append(MetinHucresi("A1", baslik, BaslikStili)).Append("</row>");
            foreach (string b in bilgi ?? new List<string>())
            {
                satirNo++;
                sayfa.Append("<row r=\"" + satirNo + "\">").Append(MetinHucresi("A" + satirNo, b, 0)).Append("</row>");
            }
            // Adding two leaves one empty row before the headers; e.g. with two info lines the
            // title is row 1, the info is on rows 2-3, row 4 stays empty and the headers land on
            // row 5.
            satirNo += 2;
            // basliklar is the header row number, and it sets both the frozen pane and the first
            // row of every SUM range.
            int basliklar = satirNo;
            sayfa.Append("<row r=\"" + satirNo + "\">");
            for (int i = 0; i < kolonlar.Count; i++) sayfa.Append(MetinHucresi(Hucre(i, satirNo), kolonlar[i].Baslik, KolonBasligiStili));
            sayfa.Append("</row>");

            foreach (object[] satir in satirlar)
            {
                satirNo++;
                sayfa.Append("<row r=\"" + satirNo + "\">");
                // Cells past the shorter of the row and the column list are dropped. Null or
                // DBNull values produce no cell element at all, so that column is empty in that
                // row.
                for (int i = 0; i < kolonlar.Count && i < satir.Length; i++)
                {
                    object d = satir[i];
                    string r = Hucre(i, satirNo);
                    if (d == null || d is DBNull) continue;
                    // Values are typed by their runtime type and not by the column's Bicim. A
                    // DateTime always gets the date style, and any built-in numeric type becomes a
                    // double with the column's style (style 0 in a Metin column). Everything else
                    // is written as text.
                    if (d is DateTime t)
                        sayfa.Append(SayiHucresi(r, t.ToOADate(), Stil(HucreBicimi.Tarih, false)));
                    else if (d is decimal || d is double || d is float || d is int || d is long || d is short || d is byte)
                        sayfa.Append(SayiHucresi(r, Convert.ToDouble(d, CultureInfo.InvariantCulture), Stil(kolonlar[i].Bicim, false)));
                    else
                    {
                        // Text is converted with the current culture. Its length plus 2 widens the
                        // column, but text alone never pushes a width past 60.
                        string m = Convert.ToString(d, CultureInfo.CurrentCulture);
                        genislik[i] = Math.Max(genislik[i], Math.Min(60, m.Length + 2));
                        sayfa.Append(MetinHucresi(r, m, 0));
                    }
                    // Numbers and dates get at least 14 characters so that their formatted form
                    // has room.
                    if (!(d is string)) genislik[i] = Math.Max(genislik[i], 14);
                }
                sayfa.Append("</row>");
            }

            if (kolonlar.Any(k => k.Toplam))
            {
                satirNo++;
                sayfa.Append("<row r=\"" + satirNo + "\">");
                for (int i = 0; i < kolonlar.Count; i++)
                {
                    string r = Hucre(i, satirNo);
                    if (kolonlar[i].Toplam)
                    {
                        // The stored value is computed here and written next to the formula, so a
                        // number is present in the file itself. It skips empty, text and date
                        // values and converts the rest to double.
                        double toplam = satirlar.Where(s => i < s.Length && s[i] != null && !(s[i] is DBNull) && !(s[i] is string) && !(s[i] is DateTime))
                                                .Sum(s => Convert.ToDouble(s[i], CultureInfo.InvariantCulture));
                        // The range covers the data rows only; e.g. headers on row 5 and ten data
                        // rows give rows 6-15, so the totals row is 16 and a column B total reads
                        // SUM(B6:B15).
                        string formul = "SUM(" + Hucre(i, basliklar + 1) + ":" + Hucre(i, Math.Max(basliklar + 1, satirNo - 1)) + ")";
                        sayfa.Append("<c r=\"" + r + "\" s=\"" + Stil(kolonlar[i].Bicim, true) + "\"><f>" + formul + "</f><v>" + toplam.ToString("R", CultureInfo.InvariantCulture) + "</v></c>");
                    }
                    else if (i == 0)
                        sayfa.Append(MetinHucresi(r, "Toplam", Stil(HucreBicimi.Metin, true)));
                }
                sayfa.Append("</row>");
            }

            var cols = new StringBuilder("<cols>");
            for (int i = 0; i < kolonlar.Count; i++) cols.Append("<col min=\"" + (i + 1) + "\" max=\"" + (i + 1) + "\" width=\"" + genislik[i] + "\" customWidth=\"1\"/>");
            cols.Append("</cols>");
            // The frozen pane splits below the header row, so the title, info lines and column
            // headers stay visible while scrolling, and the view starts on the first data row.
            string sheet = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\">"
                + "<sheetViews><sheetView workbookViewId=\"0\"><pane ySplit=\"" + basliklar + "\" topLeftCell=\"A" + (basliklar + 1) + "\" activePane=\"bottomLeft\" state=\"frozen\"/></sheetView></sheetViews>"
                + (kolonlar.Count > 0 ? cols.ToString() : "") + "<sheetData>" + sayfa + "</sheetData></worksheet>";

            // The sheet name drops the characters Excel forbids in sheet names, is cut to Excel's
            // 31-character limit, and falls back to Rapor when nothing is left.
            string ad = new string((sayfaAdi ?? "Rapor").Where(c => "[]:*?/\\".IndexOf(c) < 0).ToArray());
            if (ad.Length > 31) ad = ad.Substring(0, 31);
            if (ad.Length == 0) ad = "Rapor";

            // Önce belleğe yazılır; dosya Excel'de açıksa yazma IOException ile düşer.
            using (var bellek = new MemoryStream())
            {
                // leaveOpen is true so that the memory stream survives disposing the archive. The
                // archive must be disposed before ToArray, because the zip's central directory is
                // only written then.
                using (var zip = new ZipArchive(bellek, ZipArchiveMode.Create, true))
                {
                    // The content types declare the workbook, worksheet and styles parts. The
                    // relationship parts below link the package to the workbook, and the workbook
                    // to sheet1 (rId1) and to styles (rId2).
                    Parca(zip, "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                        + "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                        + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                        + "<Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>"
                        + "<Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/></Types>");
                    Parca(zip, "_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                        + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                    Parca(zip, "xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                        + "<sheets><sheet name=\"" + SecurityElement.Escape(ad) + "\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                    Parca(zip, "xl/_rels/workbook.xml.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                        + "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/>"
                        + "<Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles\" Target=\"styles.xml\"/></Relationships>");
                    Parca(zip, "xl/styles.xml", Stiller);
                    Parca(zip, "xl/worksheets/sheet1.xml", sheet);
                }
                File.WriteAllBytes(dosya, bellek.ToArray());
            }
        }

        // Biçimler: 3 = #,##0; 4 = #,##0.00; 164 miktar; 165 yüzde; 166 tarih.
        private const string Stiller = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><styleSheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\">"
            + "<numFmts count=\"3\"><numFmt numFmtId=\"164\" formatCode=\"#,##0.###\"/><numFmt numFmtId=\"165\" formatCode=\"0.0%\"/><numFmt numFmtId=\"166\" formatCode=\"dd.mm.yyyy\"/></numFmts>"
            + "<fonts count=\"3\"><font><sz val=\"10\"/><name val=\"Calibri\"/></font><font><b/><sz val=\"14\"/><name val=\"Calibri\"/></font><font><b/><sz val=\"10\"/><name val=\"Calibri\"/></font></fonts>"
            + "<fills count=\"2\"><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill></fills>"
            + "<borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders>"
            + "<cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs>"
            + "<cellXfs count=\"14\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"/><xf numFmtId=\"0\" fontId=\"1\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyFont=\"1\"/>"
            + "<xf numFmtId=\"0\" fontId=\"2\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyFont=\"1\"/>"
            + "<xf numFmtId=\"3\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\"/><xf numFmtId=\"4\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\"/>"
            + "<xf numFmtId=\"164\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\"/><xf numFmtId=\"165\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\"/>"
            + "<xf numFmtId=\"166\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\"/>"
            + "<xf numFmtId=\"3\" fontId=\"2\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\" applyFont=\"1\"/><xf numFmtId=\"4\" fontId=\"2\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\" applyFont=\"1\"/>"
            + "<xf numFmtId=\"164\" fontId=\"2\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\" applyFont=\"1\"/><xf numFmtId=\"165\" fontId=\"2\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\" applyFont=\"1\"/>"
            + "<xf numFmtId=\"166\" fontId=\"2\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyNumberFormat=\"1\" applyFont=\"1\"/><xf numFmtId=\"0\" fontId=\"2\" fillId=\"0\" borderId=\"0\" xfId=\"0\" applyFont=\"1\"/></cellXfs>"
            + "</styleSheet>";

        /// <summary>
        /// Each call adds one zip entry and writes the text as UTF-8 without a byte-order mark,
        /// matching the XML declarations. Disposing the writer closes the entry stream.
        /// </summary>
        private static void Parca(ZipArchive zip, string ad, string icerik)
        {
            using (var yazici = new StreamWriter(zip.CreateEntry(ad).Open(), new UTF8Encoding(false)))
                yazici.Write(icerik);
        }

        /// <summary>0 tabanlı kolon ve 1 tabanlı satırdan "B7" gibi hücre adı.</summary>
        private static string Hucre(int kolon, int satir)
        {
            string ad = "";
            // Bijective base 26: subtracting 1 before each step makes A..Z the digits 1..26. E.g.
            // index 26 gives k 27, which yields A and then k 1, which yields another A, so the
            // result is AA; index 25 gives Z.
            for (int k = kolon + 1; k > 0; k = (k - 1) / 26) ad = (char)('A' + (k - 1) % 26) + ad;
            return ad + satir;
        }

        /// <summary>
        /// The R format round-trips the double and always uses a dot as the decimal separator,
        /// whatever the user's culture is.
        /// </summary>
        private static string SayiHucresi(string r, double deger, int stil) =>
            "<c r=\"" + r + "\" s=\"" + stil + "\"><v>" + deger.ToString("R", CultureInfo.InvariantCulture) + "</v></c>";

        private static string MetinHucresi(string r, string metin, int stil)
        {
            // XML'de yer almayan denetim karakterleri atılır.
            string temiz = new string((metin ?? "").Where(c => c == '\t' || c == '\n' || c == '\r' || c >= ' ').ToArray());
            // Text is written inline (t=inlineStr), so no shared string table is needed. xml:space
            // preserve keeps leading and trailing spaces, and Escape turns XML special characters
            // into entities.
            return "<c r=\"" + r + "\" s=\"" + stil + "\" t=\"inlineStr\"><is><t xml:space=\"preserve\">" + SecurityElement.Escape(temiz) + "</t></is></c>";
        }
    }
}
