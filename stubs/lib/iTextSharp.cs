// Compile placeholder for the iTextSharp 5 stand-in (being written).
using System;
using System.Security.Cryptography.X509Certificates;
namespace iTextSharp.text
{
    public class Element { public const int ALIGN_CENTER = 1, ALIGN_TOP = 4; }
    public class Rectangle { public Rectangle(float l, float b, float r, float t) { Left = l; Bottom = b; Right = r; Top = t; } public float Left, Bottom, Right, Top; }
    public class BaseColor { public BaseColor(int r, int g, int b) { } }
    public class Font { public Font(pdf.BaseFont bf, float size, int style) { BaseFont = bf; } public pdf.BaseFont BaseFont; public BaseColor Color; public void SetColor(int r, int g, int b) { } }
    public class Chunk { public Chunk(string t, Font f) { } }
    public class Phrase { public void Add(Chunk c) { } public Font Font; }
    public class Image { public static Image GetInstance(System.Drawing.Image i, System.Drawing.Imaging.ImageFormat f) { throw new NotImplementedException(); } public float Width, Height; public void ScaleAbsolute(float w, float h) { } public void SetAbsolutePosition(float x, float y) { } }
}
namespace iTextSharp.text.pdf
{
    public class BaseFont { public const string IDENTITY_H = "Identity-H"; public const bool EMBEDDED = true; public static BaseFont CreateFont(string n, string e, bool emb) { throw new NotImplementedException(); } public static BaseFont CreateFont(string n, string e, bool emb, bool cached, byte[] ttf, byte[] pfb) { throw new NotImplementedException(); } }
    public class PdfPCell { public PdfPCell(Phrase p) { } public int Border, HorizontalAlignment, VerticalAlignment; }
    public class PdfPTable { public PdfPTable(int c) { } public void AddCell(PdfPCell c) { } }
    public class PdfContentByte { public void AddImage(Image i) { } }
    public class ColumnText { public ColumnText(PdfContentByte c) { } public int Alignment; public void SetSimpleColumn(float a, float b, float c, float d, float l, int al) { } public void AddElement(object e) { } public int Go() { return 0; } }
    public class PdfReader { public PdfReader(string f) { throw new NotImplementedException(); } public PdfReader(byte[] b) { throw new NotImplementedException(); } public int NumberOfPages; }
    public class PdfStamper { public static PdfStamper CreateSignature(PdfReader r, System.IO.Stream os, char v) { throw new NotImplementedException(); } public object Writer; public PdfSignatureAppearance SignatureAppearance; public PdfContentByte GetOverContent(int p) { return null; } }
    public class PdfSignatureAppearance { public enum RenderingMode { DESCRIPTION } public string Location; public RenderingMode SignatureRenderingMode; public DateTime SignDate; public Font Layer2Font; }
}
namespace iTextSharp.text.pdf.security
{
    public interface IExternalSignature { }
    public class X509Certificate2Signature : IExternalSignature { public X509Certificate2Signature(X509Certificate2 c, string h) { } }
    public enum CryptoStandard { CMS }
    public class MakeSignature { public static void SignDetached(PdfSignatureAppearance a, IExternalSignature s, Org.BouncyCastle.X509.X509Certificate[] chain, object crl, object ocsp, object tsa, int size, CryptoStandard st) { throw new NotImplementedException(); } }
    public class CertificateInfo { public class X509Name { public string GetField(string n) { throw new NotImplementedException(); } } public static X509Name GetSubjectFields(Org.BouncyCastle.X509.X509Certificate c) { throw new NotImplementedException(); } }
}
