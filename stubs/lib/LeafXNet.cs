// Stands in for Leaf.xNet (not served): the HttpRequest members GetInformation calls, handed on to HttpWebRequest
// (so http_proxy applies). One HttpRequest keeps its cookies and user agent across its calls; an error status throws.
using System.IO;
using System.Net;
using System.Text;

namespace Leaf.xNet
{
    public class HttpRequest
    {
        public string UserAgent;
        readonly CookieContainer cookies = new CookieContainer();

        public HttpResponse Post(string url, string body, string contentType) => Send("POST", url, body, contentType);
        public HttpResponse Get(string url) => Send("GET", url, null, null);

        HttpResponse Send(string method, string url, string body, string contentType)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            req.UserAgent = UserAgent;
            req.CookieContainer = cookies;
            if (body != null)
            {
                req.ContentType = contentType;
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (var s = req.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            // An error status makes GetResponse throw a WebException in this stub, whereas
            // Leaf.xNet throws its own HttpException.
            using (var res = (HttpWebResponse)req.GetResponse())
            using (var ms = new MemoryStream())
            {
                res.GetResponseStream().CopyTo(ms);
                string type = res.ContentType ?? "", cs = type.Contains("charset=") ? type.Substring(type.IndexOf("charset=") + 8).Split(';')[0].Trim('"', ' ') : "utf-8";
                return new HttpResponse { IsOK = res.StatusCode == HttpStatusCode.OK, text = Encoding.GetEncoding(cs).GetString(ms.ToArray()) };
            }
        }
    }

    public class HttpResponse
    {
        internal string text;
        public bool IsOK { get; internal set; }
        public override string ToString() => text;
    }
}
