// Stand-in for SQL Server: the TDS 7.4 side that Mono's System.Data.SqlClient talks to.
// PRELOGIN (no encryption), LOGIN7 with SQL logins, SQL batches, RPC sp_executesql,
// result sets, row counts, errors and attention.
using System.Buffers.Binary;
using System.Globalization;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlSunucu;

/// <summary>
/// Serves one client connection in the TDS format. Calis reads whole messages, which MesajOku
/// rebuilds from packets, and picks a handler by message type. Each reply is built in a Yazici
/// buffer and sent by Gonder, which cuts it into response packets of the negotiated size. Giris
/// checks the login, stores the database in the session and sets _paketBoyu. Later batches and
/// sp_executesql calls go through Yurut to Motor; SonucYaz encodes the results as column metadata
/// and rows, while Okuyucu turns RPC parameters into literal text for Motor.
/// </summary>
internal sealed class TdsBaglantisi
{
    const byte SqlBatch = 1, Rpc = 3, Yanit = 4, Dikkat = 6, Login7 = 16, PreLogin = 18;
    static readonly byte[] Harmanlama = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly NetworkStream _ag;
    readonly Motor _motor;
    readonly Ayarlar _ayarlar;
    readonly Oturum _oturum = new();
    int _paketBoyu = 4096;

    public TdsBaglantisi(NetworkStream ag, Motor motor, Ayarlar ayarlar) { _ag = ag; _motor = motor; _ayarlar = ayarlar; }

    public void Calis()
    {
        while (true)
        {
            var (tur, veri) = MesajOku();
            if (veri == null) return;
            switch (tur)
            {
                case PreLogin: Gonder(PreLoginYaniti()); break;
                case Login7: if (!Giris(veri)) return; break;
                case SqlBatch: Gonder(Toplu(veri)); break;
                case Rpc: Gonder(RpcCalistir(veri)); break;
                case Dikkat: { var y = new Yazici(); y.Bitti(0xFD, 0x20, 0); Gonder(y); break; }
                default: return;
            }
        }
    }

    (byte, byte[]) MesajOku()
    {
        var ms = new MemoryStream();
        byte tur = 0;
        var baslik = new byte[8];
        while (true)
        {
            if (!TamOku(baslik)) return (0, null);
            tur = baslik[0];
            int boy = BinaryPrimitives.ReadUInt16BigEndian(baslik.AsSpan(2));
            var govde = new byte[boy - 8];
            if (!TamOku(govde)) return (0, null);
            ms.Write(govde);
            if ((baslik[1] & 0x01) != 0) return (tur, ms.ToArray());
        }
    }

    bool TamOku(byte[] b)
    {
        int n = 0;
        while (n < b.Length) { int k = _ag.Read(b, n, b.Length - n); if (k <= 0) return false; n += k; }
        return true;
    }

    void Gonder(Yazici y)
    {
        byte[] veri = y.Dizi();
        int parca = _paketBoyu - 8, no = 1;
        for (int i = 0; i == 0 || i < veri.Length; i += parca)
        {
            int n = Math.Min(parca, veri.Length - i);
            var paket = new byte[n + 8];
            paket[0] = Yanit;
            paket[1] = (byte)(i + n >= veri.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(paket.AsSpan(2), (ushort)(n + 8));
            paket[6] = (byte)no++;
            Array.Copy(veri, i, paket, 8, n);
            _ag.Write(paket);
            if (n == 0) break;
        }
    }

    static Yazici PreLoginYaniti()
    {
        // VERSION, ENCRYPTION (2 = desteklenmez), INSTOPT, THREADID, MARS seçenekleri ve değerleri.
        var degerler = new List<byte[]> { new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        var y = new Yazici();
        int yer = degerler.Count * 5 + 1;
        for (int i = 0; i < degerler.Count; i++)
        {
            y.Bayt((byte)i); y.U16Be((ushort)yer); y.U16Be((ushort)degerler[i].Length);
            yer += degerler[i].Length;
        }
        y.Bayt(0xFF);
        foreach (var d in degerler) y.Baytlar(d);
        return y;
    }

    static string Ucs2(byte[] v, int bas, int karakter) => Encoding.Unicode.GetString(v, bas, karakter * 2);

    bool Giris(byte[] v)
    {
        int Ofset(int yer) => BinaryPrimitives.ReadUInt16LittleEndian(v.AsSpan(yer));
        string Alan(int yer) => Ucs2(v, Ofset(yer), Ofset(yer + 2));
        _paketBoyu = Math.Clamp((int)BinaryPrimitives.ReadUInt32LittleEndian(v.AsSpan(8)), 512, 32767);
        string kullanici = Alan(40);
        var sifreBaytlari = new byte[Ofset(46) * 2];
        for (int i = 0; i < sifreBaytlari.Length; i++)
        {
            byte b = (byte)(v[Ofset(44) + i] ^ 0xA5);
            sifreBaytlari[i] = (byte)((b << 4) | (b >> 4));
        }
        string sifre = Encoding.Unicode.GetString(sifreBaytlari);
        string db = Alan(68);
        bool uzanti = (v[27] & 0x10) != 0;

        var y = new Yazici();
        // Only the one user named in Ayarlar is accepted: the name is compared without case and
        // the password exactly. SQL Server instead checks the name against its own logins.
        if (!string.Equals(kullanici, _ayarlar.Kullanici, StringComparison.OrdinalIgnoreCase) || sifre != _ayarlar.Sifre)
        {
            y.Hata(18456, 14, 1, "Login failed for user '" + kullanici + "'.");
            y.Bitti(0xFD, 0x02, 0);
            Gonder(y);
            return false;
        }
        if (db.Length == 0) db = "master";
        if (!_motor.VeritabaniVar(db))
        {
            y.Hata(4060, 11, 1, "Cannot open database \"" + db + "\" requested by the login. The login failed.");
            y.Hata(18456, 14, 1, "Login failed for user '" + kullanici + "'.");
            y.Bitti(0xFD, 0x02, 0);
            Gonder(y);
            return false;
        }
        _oturum.Veritabani = db;

        y.OrtamDegisimi(1, db, "master");
        y.Bayt(0xE3); y.U16(8); y.Bayt(7); y.Bayt(5); y.Baytlar(Harmanlama); y.Bayt(0);
        y.Bilgi(5701, "Changed database context to '" + db + "'.");
        // LOGINACK: arayüz 1, TDS 7.4, program adı ve sürümü.
        string ad = "Microsoft SQL Server";
        y.Bayt(0xAD); y.U16((ushort)(1 + 4 + 1 + ad.Length * 2 + 4));
        y.Bayt(1); y.Baytlar(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        y.BMetin(ad); y.Baytlar(new byte[] { 16, 0, 0x03, 0xE8 });
        y.OrtamDegisimi(4, _paketBoyu.ToString(CultureInfo.InvariantCulture), "4096");
        if (uzanti) y.Bayt(0xAE).Bayt(0xFF);
        y.Bitti(0xFD, 0, 0);
        Gonder(y);
        return true;
    }

    static int TumBasliklariAtla(byte[] v) => v.Length >= 4 ? (int)BinaryPrimitives.ReadUInt32LittleEndian(v) : 0;

    Yazici Toplu(byte[] v)
    {
        int bas = TumBasliklariAtla(v);
        string sql = Encoding.Unicode.GetString(v, bas, v.Length - bas);
        var y = new Yazici();
        Yurut(y, sql, null, false);
        return y;
    }

    /// <summary>Sonuçları (ya da hatayı) yazar; sonunda DONE ya da (RPC içinde) DONEINPROC.</summary>
    void Yurut(Yazici y, string sql, Dictionary<string, string> parametreler, bool rpc)
    {
        byte bitis = rpc ? (byte)0xFF : (byte)0xFD;
        try
        {
            var sonuclar = _motor.Calistir(_oturum, sql, parametreler);
            if (sonuclar.Count == 0) { y.Bitti(bitis, 0, 0); return; }
            for (int i = 0; i < sonuclar.Count; i++)
            {
                var s = sonuclar[i];
                ushort devam = (ushort)(i < sonuclar.Count - 1 ? 0x01 : 0x00);
                if (s.Kolonlar != null)
                {
                    SonucYaz(y, s);
                    y.Bitti(bitis, (ushort)(devam | 0x10), s.Satirlar.Count);
                }
                else y.Bitti(bitis, (ushort)(devam | (s.Etkilenen.HasValue ? 0x10 : 0)), s.Etkilenen ?? 0);
            }
        }
        catch (TSqlHatasi h)
        {
            y.Hata(h.Numara, h.Sinif, 1, h.Message);
            y.Bitti(bitis, 0x02, 0);
        }
        catch (Exception h)
        {
            Console.Error.WriteLine("[hata] " + h);
            // Any exception other than TSqlHatasi is reported as error 50000, class 16, with the
            // exception text, not with the number SQL Server would give for that failure.
            y.Hata(50000, 16, 1, h.Message);
            y.Bitti(bitis, 0x02, 0);
        }
    }

    enum KolonTuru { Metin, Int4, Int8, Ondalik, Kayan, Tarih, Bit }

    static void SonucYaz(Yazici y, Sonuc s)
    {
        int n = s.Kolonlar.Count;
        var turler = new KolonTuru[n];
        var olcek = new byte[n];
        for (int i = 0; i < n; i++)
        {
            string tip = s.Kolonlar[i].Tip.ToUpperInvariant();
            var ornek = s.Satirlar.Select(r => r[i]).FirstOrDefault(x => x != null);
            turler[i] = tip switch
            {
                "INTEGER" or "SMALLINT" or "TINYINT" or "UTINYINT" or "USMALLINT" => KolonTuru.Int4,
                "BIGINT" or "HUGEINT" or "UBIGINT" or "UINTEGER" or "UHUGEINT" =>
                    s.Satirlar.All(r => r[i] == null || (Tamsayi(r[i]) >= int.MinValue && Tamsayi(r[i]) <= int.MaxValue)) ? KolonTuru.Int4 : KolonTuru.Int8,
                "DOUBLE" or "FLOAT" => KolonTuru.Kayan,
                "BOOLEAN" => KolonTuru.Bit,
                "TIMESTAMP" or "DATE" or "TIMESTAMP WITH TIME ZONE" or "TIMESTAMP_NS" or "TIMESTAMP_MS" or "TIMESTAMP_S" => KolonTuru.Tarih,
                _ when tip.StartsWith("DECIMAL") => KolonTuru.Ondalik,
                _ => KolonTuru.Metin
            };
            if (turler[i] == KolonTuru.Ondalik)
            {
                var m = System.Text.RegularExpressions.Regex.Match(tip, @"DECIMAL\((\d+),\s*(\d+)\)");
                olcek[i] = m.Success ? byte.Parse(m.Groups[2].Value) : (byte)s.Satirlar.Where(r => r[i] != null).Select(r => (int)((decimal)r[i]).Scale).DefaultIfEmpty(0).Max();
            }
        }

        y.Bayt(0x81); y.U16((ushort)n);
        for (int i = 0; i < n; i++)
        {
            y.U32(0); y.U16(0x0009);
            switch (turler[i])
            {
                case KolonTuru.Int4: y.Bayt(0x26).Bayt(4); break;
                case KolonTuru.Int8: y.Bayt(0x26).Bayt(8); break;
                case KolonTuru.Kayan: y.Bayt(0x6D).Bayt(8); break;
                case KolonTuru.Bit: y.Bayt(0x68).Bayt(1); break;
                case KolonTuru.Tarih: y.Bayt(0x6F).Bayt(8); break;
                case KolonTuru.Ondalik: y.Bayt(0x6A).Bayt(17).Bayt(38).Bayt(olcek[i]); break;
                default: y.Bayt(0xE7); y.U16(8000); y.Baytlar(Harmanlama); break;
            }
            // Adsız ifade kolonları (DuckDB ifadenin metnini verir) SQL Server'daki gibi adsız gider.
            y.BMetin(s.Kolonlar[i].Ad.Length > 128 ? "" : s.Kolonlar[i].Ad);
        }
        foreach (var r in s.Satirlar)
        {
            y.Bayt(0xD1);
            for (int i = 0; i < n; i++)
            {
                object d = r[i];
                if (d == null)
                {
                    if (turler[i] == KolonTuru.Metin) y.U16(0xFFFF); else y.Bayt(0);
                    continue;
                }
                switch (turler[i])
                {
                    case KolonTuru.Int4: y.Bayt(4); y.U32((uint)(int)Tamsayi(d)); break;
                    case KolonTuru.Int8: y.Bayt(8); y.U64((ulong)(long)Tamsayi(d)); break;
                    case KolonTuru.Kayan: y.Bayt(8); y.U64((ulong)BitConverter.DoubleToInt64Bits(Convert.ToDouble(d, CultureInfo.InvariantCulture))); break;
                    case KolonTuru.Bit: y.Bayt(1); y.Bayt((byte)(Convert.ToBoolean(d) ? 1 : 0)); break;
                    case KolonTuru.Tarih:
                    {
                        DateTime t = d is DateOnly g ? g.ToDateTime(TimeOnly.MinValue) : d is DateTimeOffset o ? o.DateTime : Convert.ToDateTime(d, CultureInfo.InvariantCulture);
                        y.Bayt(8);
                        y.U32((uint)(int)(t.Date - new DateTime(1900, 1, 1)).TotalDays);
                        y.U32((uint)Math.Round(t.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0)));
                        break;
                    }
                    case KolonTuru.Ondalik:
                    {
                        decimal m = Convert.ToDecimal(d, CultureInfo.InvariantCulture);
                        BigInteger tam = new BigInteger(Math.Abs(Math.Round(m, olcek[i])) * (decimal)Math.Pow(10, olcek[i]));
                        var baytlar = new byte[16];
                        tam.TryWriteBytes(baytlar, out _, isUnsigned: true);
                        y.Bayt(17); y.Bayt((byte)(m < 0 ? 0 : 1)); y.Baytlar(baytlar);
                        break;
                    }
                    default:
                    {
                        string metin = d is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(d, CultureInfo.InvariantCulture);
                        // Text values are cut to 4000 characters and declared as nvarchar with an
                        // 8000-byte limit. SQL Server sends longer values whole.
                        if (metin.Length > 4000) metin = metin[..4000];
                        y.U16((ushort)(metin.Length * 2)); y.Baytlar(Encoding.Unicode.GetBytes(metin));
                        break;
                    }
                }
            }
        }
    }

    static BigInteger Tamsayi(object d) => d is BigInteger b ? b : d is UInt128 u ? (BigInteger)u : d is Int128 i ? (BigInteger)i : new BigInteger(Convert.ToDecimal(d, CultureInfo.InvariantCulture));

    /// <summary>RPC: yalnızca sp_executesql (kimlik 10 ya da adıyla) çalıştırılır.</summary>
    Yazici RpcCalistir(byte[] v)
    {
        var o = new Okuyucu(v, TumBasliklariAtla(v));
        var y = new Yazici();
        ushort adBoyu = o.U16();
        string yordam = adBoyu == 0xFFFF ? (o.U16() == 10 ? "sp_executesql" : "?") : o.Ucs2(adBoyu);
        o.U16();
        var degerler = new List<(string Ad, string Deger)>();
        while (!o.Bitti)
        {
            string ad = o.Ucs2(o.Bayt());
            o.Bayt();
            degerler.Add((ad, o.Deger()));
        }
        // SQL Server runs any stored procedure that exists; here every name but sp_executesql gets
        // error 2812.
        if (!yordam.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || degerler.Count == 0)
        {
            y.Hata(2812, 16, 62, "Could not find stored procedure '" + yordam + "'.");
            y.Bitti(0xFE, 0x02, 0);
            return y;
        }
        // The second argument, the parameter declarations, is skipped, whereas SQL Server types
        // the parameters by it. The values reach Motor as literals keyed by name.
        string sql = Okuyucu.MetinDegeri(degerler[0].Deger);
        var parametreler = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var (ad, deger) in degerler.Skip(2)) parametreler[ad] = deger;
        Yurut(y, sql, parametreler, true);
        y.Bayt(0x79); y.U32(0);
        y.Bitti(0xFE, 0, 0);
        return y;
    }
}

/// <summary>Belirteç akışı yazıcısı (küçük uçlu).</summary>
internal sealed class Yazici
{
    readonly MemoryStream _ms = new();
    public Yazici Bayt(byte b) { _ms.WriteByte(b); return this; }
    public void Baytlar(byte[] b) => _ms.Write(b);
    public void U16(ushort v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, v); _ms.Write(s); }
    public void U16Be(ushort v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16BigEndian(s, v); _ms.Write(s); }
    public void U32(uint v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteUInt32LittleEndian(s, v); _ms.Write(s); }
    public void U64(ulong v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteUInt64LittleEndian(s, v); _ms.Write(s); }
    public void BMetin(string s) { Bayt((byte)s.Length); Baytlar(Encoding.Unicode.GetBytes(s)); }
    public void UsMetin(string s) { U16((ushort)s.Length); Baytlar(Encoding.Unicode.GetBytes(s)); }
    public byte[] Dizi() => _ms.ToArray();

    public void Bitti(byte belirtec, ushort durum, long sayi) { Bayt(belirtec); U16(durum); U16(0xC1); U64((ulong)sayi); }

    public void OrtamDegisimi(byte tur, string yeni, string eski)
    {
        Bayt(0xE3); U16((ushort)(1 + 1 + yeni.Length * 2 + 1 + eski.Length * 2));
        Bayt(tur); BMetin(yeni); BMetin(eski);
    }

    void Mesaj(byte belirtec, int numara, byte sinif, byte durum, string metin)
    {
        const string sunucu = "SQLSUNUCU";
        Bayt(belirtec);
        U16((ushort)(4 + 1 + 1 + 2 + metin.Length * 2 + 1 + sunucu.Length * 2 + 1 + 4));
        U32((uint)numara); Bayt(durum); Bayt(sinif);
        UsMetin(metin); BMetin(sunucu); BMetin(""); U32(1);
    }

    public void Hata(int numara, byte sinif, byte durum, string metin) => Mesaj(0xAA, numara, sinif, durum, metin);
    public void Bilgi(int numara, string metin) => Mesaj(0xAB, numara, 0, 1, metin);
}

/// <summary>RPC parametrelerini okur; her değeri DuckDB değişmezi olarak verir.</summary>
internal sealed class Okuyucu
{
    readonly byte[] _v;
    int _i;
    public Okuyucu(byte[] v, int bas) { _v = v; _i = bas; }
    public bool Bitti => _i >= _v.Length;
    public byte Bayt() => _v[_i++];
    public ushort U16() { var x = BinaryPrimitives.ReadUInt16LittleEndian(_v.AsSpan(_i)); _i += 2; return x; }
    uint U32() { var x = BinaryPrimitives.ReadUInt32LittleEndian(_v.AsSpan(_i)); _i += 4; return x; }
    byte[] Al(int n) { var b = _v.AsSpan(_i, n).ToArray(); _i += n; return b; }
    public string Ucs2(int karakter) => Encoding.Unicode.GetString(Al(karakter * 2));

    static string Metin(string s) => "'" + s.Replace("'", "''") + "'";
    public static string MetinDegeri(string literal) => literal.StartsWith("'") ? literal[1..^1].Replace("''", "'") : literal;

    /// <summary>TYPE_INFO ve değeri okur.</summary>
    public string Deger()
    {
        byte tip = Bayt();
        switch (tip)
        {
            case 0x26: // INTN
            {
                Bayt(); int n = Bayt();
                if (n == 0) return "CAST(NULL AS BIGINT)";
                var b = Al(n);
                long x = n switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
                return x.ToString(CultureInfo.InvariantCulture);
            }
            case 0x68: { Bayt(); int n = Bayt(); return n == 0 ? "CAST(NULL AS BOOLEAN)" : (Al(n)[0] != 0 ? "TRUE" : "FALSE"); }
            case 0x6D:
            {
                Bayt(); int n = Bayt();
                if (n == 0) return "CAST(NULL AS DOUBLE)";
                var b = Al(n);
                double d = n == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                return "CAST(" + d.ToString("R", CultureInfo.InvariantCulture) + " AS DOUBLE)";
            }
            case 0x6F:
            {
                Bayt(); int n = Bayt();
                if (n == 0) return "CAST(NULL AS TIMESTAMP)";
                var b = Al(n);
                DateTime t = n == 4
                    ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                    : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * (TimeSpan.TicksPerSecond / 300.0)));
                return "TIMESTAMP '" + t.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            }
            case 0x28:
            {
                int n = Bayt();
                if (n == 0) return "CAST(NULL AS TIMESTAMP)";
                var b = Al(3);
                return "TIMESTAMP '" + new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
            }
            case 0x6A: case 0x6C:
            {
                Bayt(); int hassasiyet = Bayt(), olcek = Bayt(); int n = Bayt();
                if (n == 0) return "CAST(NULL AS DECIMAL(" + hassasiyet + "," + olcek + "))";
                bool arti = Bayt() == 1;
                var b = Al(n - 1);
                var tam = new BigInteger(b, isUnsigned: true);
                string s = tam.ToString(CultureInfo.InvariantCulture).PadLeft(olcek + 1, '0');
                if (olcek > 0) s = s[..^olcek] + "." + s[^olcek..];
                return "CAST(" + (arti ? "" : "-") + s + " AS DECIMAL(" + Math.Max(hassasiyet, 1) + "," + olcek + "))";
            }
            case 0xE7: case 0xA7: case 0xEF: case 0xAF:
            {
                ushort azami = U16(); Al(5);
                bool unicode = tip == 0xE7 || tip == 0xEF;
                byte[] b;
                if (azami == 0xFFFF)
                {
                    ulong toplam = BinaryPrimitives.ReadUInt64LittleEndian(_v.AsSpan(_i)); _i += 8;
                    if (toplam == ulong.MaxValue) return "CAST(NULL AS VARCHAR)";
                    var ms = new MemoryStream();
                    for (uint parca; (parca = U32()) != 0;) ms.Write(Al((int)parca));
                    b = ms.ToArray();
                }
                else
                {
                    ushort n = U16();
                    if (n == 0xFFFF) return "CAST(NULL AS VARCHAR)";
                    b = Al(n);
                }
                return Metin(unicode ? Encoding.Unicode.GetString(b) : Encoding.Latin1.GetString(b));
            }
        }
        // Parameter types outside the cases above, such as uniqueidentifier or varbinary, fail
        // here with 8016, while SQL Server accepts them.
        throw new TSqlHatasi(8016, "The incoming RPC protocol stream is incorrect: type 0x" + tip.ToString("X2") + " is not supported.");
    }
}
