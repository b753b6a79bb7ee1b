// Compile placeholder (being written).
using System.Collections.Generic;
using iTextSharp.text;
using iTextSharp.text.pdf;
namespace SignUSBToken
{
    public class DesignSign
    {
        public class TextNode { public TextNode(string t, int s, int f) { } public string text; public int style; public int fontSize; }
        public class RGB { public int r, g, b; }
        public List<TextNode> texts = new List<TextNode>();
        public void setFont(BaseFont f) { } public Font getFont() { return null; }
        public void setTextColor(int r, int g, int b) { } public RGB getColor() { return null; }
        public void setRect(float x, float y, float w, float h) { } public Rectangle getRect() { return null; }
        public void setBackground(Image i) { } public Image getBackground() { return null; }
        public void appendText(TextNode t) { } public string getLocation() { return null; }
    }
}
