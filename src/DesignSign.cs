using System;
using System.Collections.Generic;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace SignUSBToken
{
    /// <summary>
    /// What the stamped block holds: the font, the text colour, the rectangle it is drawn in, the background image
    /// and the lines of text, drawn from the rectangle's top down.
    /// </summary>
    public class DesignSign
    {
        public class TextNode
        {
            public String text;
            public int style;
            public float fontSize;

            public TextNode(String text, int style, float fontSize)
            {
                this.text = text;
                this.style = style;
                this.fontSize = fontSize;
            }
        }

        public class TextColor
        {
            public int r, g, b;
        }

        public List<TextNode> texts = new List<TextNode>();
        private Font font;
        private TextColor color = new TextColor();
        private Rectangle rect;
        private Image background;
        private String location;

        public void setFont(BaseFont baseFont)
        {
            font = new Font(baseFont);
        }

        public Font getFont()
        {
            return font;
        }

        public void setTextColor(int r, int g, int b)
        {
            color = new TextColor { r = r, g = g, b = b };
        }

        public TextColor getColor()
        {
            return color;
        }

        // x, y is the lower left corner in points.
        public void setRect(float x, float y, float width, float height)
        {
            rect = new Rectangle(x, y, x + width, y + height);
        }

        public Rectangle getRect()
        {
            return rect;
        }

        public void setBackground(Image image)
        {
            background = image;
        }

        public Image getBackground()
        {
            return background;
        }

        public void appendText(TextNode node)
        {
            texts.Add(node);
        }

        public String getLocation()
        {
            return location;
        }
    }
}
