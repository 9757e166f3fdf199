// Stand-in for SQL Server: listens on 127.0.0.1 (port from --port, default 1433), checks SQL
// logins against its own user and password, and serves the sample company databases that it
// loads from a T-SQL data file (default ornek_veri.sql beside it).
using System.Net;
using System.Net.Sockets;
using SqlSunucu;

var ayarlar = Ayarlar.Oku(args);
var motor = new Motor();
motor.Yukle(ayarlar.VeriDosyasi);
var dinleyici = new TcpListener(IPAddress.Loopback, ayarlar.Port);
dinleyici.Start();
Console.WriteLine("SQL Server yerine geçen sunucu 127.0.0.1," + ayarlar.Port + " üzerinde; kullanıcı " + ayarlar.Kullanici + ", veri " + ayarlar.VeriDosyasi);
while (true)
{
    var istemci = dinleyici.AcceptTcpClient();
    istemci.NoDelay = true;
    _ = Task.Run(() =>
    {
        using (istemci)
            try { new TdsBaglantisi(istemci.GetStream(), motor, ayarlar).Calis(); }
            catch (IOException) { }
            catch (Exception e) { Console.Error.WriteLine("[bağlantı] " + e); }
    });
}

internal sealed class Ayarlar
{
    public int Port = 1433;
    public string Kullanici = "Minemex";
    public string Sifre = "Minemex123";
    public string VeriDosyasi = Path.Combine(AppContext.BaseDirectory, "ornek_veri.sql");

    /// <summary>--port, --kullanici, --sifre, --veri argümanları; yoksa yanındaki sunucu.ayar (anahtar=değer) dosyası.</summary>
    public static Ayarlar Oku(string[] args)
    {
        var a = new Ayarlar();
        var degerler = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        string dosya = Path.Combine(AppContext.BaseDirectory, "sunucu.ayar");
        if (File.Exists(dosya))
            foreach (var satir in File.ReadAllLines(dosya))
                if (satir.Contains('=') && !satir.TrimStart().StartsWith("#")) degerler[satir[..satir.IndexOf('=')].Trim()] = satir[(satir.IndexOf('=') + 1)..].Trim();
        for (int i = 0; i + 1 < args.Length; i += 2) degerler[args[i].TrimStart('-')] = args[i + 1];
        if (degerler.TryGetValue("port", out var p)) a.Port = int.Parse(p);
        if (degerler.TryGetValue("kullanici", out var k)) a.Kullanici = k;
        if (degerler.TryGetValue("sifre", out var s)) a.Sifre = s;
        if (degerler.TryGetValue("veri", out var v)) a.VeriDosyasi = Path.GetFullPath(v);
        return a;
    }
}
