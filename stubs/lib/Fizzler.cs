// Compile placeholder for the Fizzler stand-in (being written).
namespace Fizzler.Systems.HtmlAgilityPack
{
    public static class HtmlNodeSelection { public static global::HtmlAgilityPack.HtmlNode QuerySelector(this global::HtmlAgilityPack.HtmlNode n, string s) { throw new System.NotImplementedException(); } }
}
