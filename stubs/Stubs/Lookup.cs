// Stands in for the two tax-code lookup sites, masothue.com (token, Ajax search, result page) and
// companyinfo.example (company-info API), answering from data/lookup/records.tsv. It listens as an HTTP proxy
// and answers CONNECT for those two hosts with TLS under a certificate of its own test CA, made on first start
// and kept under ~/.local/share/stubs-lookup (ca.pem there is for `cert-sync --user`).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BcCert = Org.BouncyCastle.X509.X509Certificate;

namespace Stubs
{
    public static class Lookup
    {
        public const int DefaultPort = 44381;
        /// <summary>Set by tests: the proxy refuses tunnels to masothue.com (503), as if the site were down.</summary>
        public static bool MasothueDown;
        static readonly string Dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "stubs-lookup");
        public static string CaPemPath => Path.Combine(Dir, "ca.pem");
        static string[][] records;
        static X509Certificate2 cert;
        static readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();

        public static void Start(int port)
        {
            records = File.ReadLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "lookup", "records.tsv"))
                .Skip(1).Select(l => l.Split('\t')).ToArray();
            cert = LoadCertificate();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Serve(TcpClient client)
        {
            using (client)
                try
                {
                    Stream s = client.GetStream();
                    string[] head = ReadHead(s);
                    string[] line = head[0].Split(' ');
                    string host = line[1].Split(':')[0];
                    if (line[0] != "CONNECT" || host != "masothue.com" && host != "companyinfo.example" || host == "masothue.com" && MasothueDown)
                    {
                        Reply(s, 503, "text/plain", "no tunnel to " + line[1]);
                        return;
                    }
                    byte[] ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                    s.Write(ok, 0, ok.Length);
                    var ssl = new SslStream(s);
                    ssl.AuthenticateAsServer(cert, false, SslProtocols.Tls12, false);
                    head = ReadHead(ssl);
                    line = head[0].Split(' ');
                    string Header(string name) => head.Skip(1).Where(h => h.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase)).Select(h => h.Substring(name.Length + 1).Trim()).FirstOrDefault();
                    if (Header("Expect") == "100-continue")
                    {
                        byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                        ssl.Write(cont, 0, cont.Length);
                    }
                    // The request body is read only by its Content-Length, so a body sent with
                    // chunked Transfer-Encoding is left unread and the form is taken as empty,
                    // whereas an HTTP/1.1 server must accept chunked request bodies.
                    byte[] body = new byte[int.Parse(Header("Content-Length") ?? "0")];
                    for (int n = 0, r; n < body.Length; n += r)
                        if ((r = ssl.Read(body, n, body.Length - n)) == 0) throw new EndOfStreamException();
                    string[] target = line[1].Split(new[] { '?' }, 2);
                    var query = HttpUtility.ParseQueryString(target.Length > 1 ? target[1] : "");
                    if (host == "companyinfo.example")
                        CompanyInfo(ssl, line[0], target[0]);
                    else
                        Masothue(ssl, line[0] + " " + target[0], query, HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));
                    // Each tunnel carries a single request and is closed after its answer, which
                    // every reply announces with Connection: close; an HTTP/1.1 server otherwise
                    // keeps a connection open for further requests.
                    ssl.Close();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("lookup: " + e.Message);
                }
        }

        static string[] Find(string code) => records.FirstOrDefault(r => r[1] == code?.Trim());

        static void Masothue(Stream s, string route, System.Collections.Specialized.NameValueCollection query, System.Collections.Specialized.NameValueCollection form)
        {
            if (route == "POST /Ajax/Token/")
            {
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = true;
                Reply(s, 200, "application/json", JsonConvert.SerializeObject(new { success = 1, token }));
            }
            else if (route == "POST /Ajax/Search/" || route == "GET /Search/")
            {
                var q = route[0] == 'P' ? form : query;
                string[] r = Find(q["q"]);
                if (q["token"] == null || !tokens.ContainsKey(q["token"]))
                    Reply(s, 403, "application/json", JsonConvert.SerializeObject(new { success = 0, error = "Token không hợp lệ" }));
                else if (route[0] == 'P')
                    Reply(s, 200, "application/json", JsonConvert.SerializeObject(new { success = r == null ? 0 : 1 }));
                else if (r == null)
                    Reply(s, 404, "text/html", "<html><body><p>Không tìm thấy mã số thuế " + HttpUtility.HtmlEncode(q["q"]) + "</p></body></html>");
                else
                    Reply(s, 200, "text/html", Page(r));
            }
            else
                Reply(s, 404, "text/plain", "not found: " + route);
        }

        // The labels' leading space is the text after each row's icon.
        static string Page(string[] r)
        {
            bool person = r[0] == "person";
            string Row(string icon, string label, string cell) => "<tr><td><i class=\"fa " + icon + "\"></i> " + label + "</td><td>" + cell + "</td></tr>\n";
            return "<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>" + r[1] + " - " + r[2] + "</title></head><body>\n"
                + "<table class=\"table table-taxinfo\">\n<thead><tr><th colspan=\"2\"><h1><span class=\"copy\">" + r[2] + "</span></h1></th></tr></thead>\n<tbody>\n"
                + Row("fa-hashtag", person ? "Mã số thuế cá nhân" : "Mã số thuế", "<span class=\"copy\">" + r[1] + "</span>")
                + Row("fa-map-marker", "Địa chỉ", "<span class=\"copy\">" + r[3] + "</span>")
                + (person ? "" : Row("fa-user", "Người đại diện", "<span itemprop=\"name\"><a href=\"/Search/?q=" + Uri.EscapeDataString(r[4]) + "&amp;type=enterpriseOwner\">" + r[4] + "</a></span>"))
                + Row("fa-phone", "Điện thoại", "<span class=\"copy\">" + r[5] + "</span>")
                + "<tr><td colspan=\"2\">Cập nhật lần cuối vào <em>" + r[6] + "</em></td></tr>\n</tbody>\n</table>\n</body></html>\n";
        }

        static void CompanyInfo(Stream s, string method, string path)
        {
            string[] r = method == "GET" && path.StartsWith("/api/InfoCompany/") ? Find(Uri.UnescapeDataString(path.Substring(17))) : null;
            if (r == null || r[0] != "company")
                Reply(s, 404, "application/json", JsonConvert.SerializeObject(new { error = "Không tìm thấy doanh nghiệp" }));
            else
                Reply(s, 200, "application/json", JsonConvert.SerializeObject(new { code = r[1], name = r[2], address = r[3], director = r[4] }));
        }

        static string[] ReadHead(Stream s)
        {
            var sb = new StringBuilder();
            while (sb.Length < 4 || sb.ToString(sb.Length - 4, 4) != "\r\n\r\n")
            {
                int b = s.ReadByte();
                if (b < 0) throw new EndOfStreamException();
                sb.Append((char)b);
            }
            return sb.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        static void Reply(Stream s, int status, string type, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + " " + (HttpStatusCode)status + "\r\nContent-Type: " + type
                + "; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            s.Write(head, 0, head.Length);
            s.Write(body, 0, body.Length);
            s.Flush();
        }

        static X509Certificate2 LoadCertificate()
        {
            string pfx = Path.Combine(Dir, "server.pfx");
            if (!File.Exists(pfx) || !File.Exists(CaPemPath))
            {
                Directory.CreateDirectory(Dir);
                var random = new SecureRandom();
                var keys = new RsaKeyPairGenerator();
                keys.Init(new KeyGenerationParameters(random, 2048));
                AsymmetricCipherKeyPair caKey = keys.GenerateKeyPair(), key = keys.GenerateKeyPair();
                var caName = new X509Name("CN=Lookup Stand-in Test CA, O=Stubs");
                BcCert ca = Issue(caName, caName, caKey.Public, caKey.Private, random, g =>
                {
                    g.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(true));
                    g.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.KeyCertSign | KeyUsage.CrlSign));
                });
                BcCert server = Issue(caName, new X509Name("CN=masothue.com"), key.Public, caKey.Private, random, g =>
                {
                    g.AddExtension(X509Extensions.SubjectAlternativeName, false, new GeneralNames(new[] {
                        new GeneralName(GeneralName.DnsName, "masothue.com"), new GeneralName(GeneralName.DnsName, "companyinfo.example") }));
                    g.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.IdKPServerAuth));
                });
                var store = new Pkcs12StoreBuilder().Build();
                store.SetKeyEntry("server", new AsymmetricKeyEntry(key.Private), new[] { new X509CertificateEntry(server), new X509CertificateEntry(ca) });
                using (var f = File.Create(pfx)) store.Save(f, "lookup".ToCharArray(), random);
                using (var w = new StreamWriter(CaPemPath)) new PemWriter(w).WriteObject(ca);
            }
            return new X509Certificate2(pfx, "lookup", X509KeyStorageFlags.Exportable);
        }

        static BcCert Issue(X509Name issuer, X509Name subject, AsymmetricKeyParameter key, AsymmetricKeyParameter signer, SecureRandom random, Action<X509V3CertificateGenerator> extensions)
        {
            var g = new X509V3CertificateGenerator();
            g.SetSerialNumber(new Org.BouncyCastle.Math.BigInteger(64, random).Add(Org.BouncyCastle.Math.BigInteger.One));
            g.SetIssuerDN(issuer);
            g.SetSubjectDN(subject);
            g.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            g.SetNotAfter(DateTime.UtcNow.AddYears(10));
            g.SetPublicKey(key);
            extensions(g);
            return g.Generate(new Asn1SignatureFactory("SHA256WITHRSA", signer, random));
        }
    }
}
