// Stands in for Fizzler.Systems.HtmlAgilityPack (not served): QuerySelector for "element" and "element.class"
// selectors, the first matching descendant or null, handed on to HtmlAgilityPack's XPath.
using HtmlAgilityPack;

namespace Fizzler.Systems.HtmlAgilityPack
{
    public static class HtmlNodeSelection
    {
        public static HtmlNode QuerySelector(this HtmlNode node, string selector)
        {
            string[] p = selector.Split('.');
            return node.SelectSingleNode(".//" + p[0] + (p.Length > 1 ? "[contains(concat(' ', normalize-space(@class), ' '), ' " + p[1] + " ')]" : ""));
        }
    }
}
