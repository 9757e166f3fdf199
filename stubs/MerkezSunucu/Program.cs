// Stand-in for the central server (permission and update check) that RaporMerkezi asks. It
// listens on 127.0.0.1 (port from --port, default 5080) and answers every check with a refusal;
// it grants nothing and offers no update.
using System.Net;
using System.Text;

int port = args.Length >= 2 && args[0] == "--port" ? int.Parse(args[1]) : 5080;
var dinleyici = new HttpListener();
dinleyici.Prefixes.Add("http://127.0.0.1:" + port + "/");
dinleyici.Start();
Console.WriteLine("Merkez yerine geçen sunucu 127.0.0.1:" + port + " üzerinde; her denetimi reddeder.");
while (true)
{
    var baglam = dinleyici.GetContext();
    using (var okuyucu = new StreamReader(baglam.Request.InputStream, Encoding.UTF8))
        Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + baglam.Request.HttpMethod + " " + baglam.Request.Url.AbsolutePath + " " + okuyucu.ReadToEnd());
    byte[] cevap = Encoding.UTF8.GetBytes("{\"Izin\":false,\"Mesaj\":\"Bu bilgisayarın raporlara erişim izni yok. Yetkili satıcınızla görüşün.\"}");
    baglam.Response.StatusCode = 403;
    baglam.Response.ContentType = "application/json; charset=utf-8";
    baglam.Response.OutputStream.Write(cevap);
    baglam.Response.Close();
}
