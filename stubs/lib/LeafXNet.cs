// Compile placeholder for the Leaf.xNet stand-in (being written).
namespace Leaf.xNet
{
    public class HttpResponse { public bool IsOK; }
    public class HttpRequest { public string UserAgent; public HttpResponse Post(string u, string b, string c) { throw new System.NotImplementedException(); } public HttpResponse Get(string u) { throw new System.NotImplementedException(); } }
}
