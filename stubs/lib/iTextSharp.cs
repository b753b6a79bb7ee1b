// Stand-in for iTextSharp 5 (not served): only the members SignPdf.cs and Sign.cs use. Pages are opened, drawn
// and saved with PDFsharp 6.2.4; the detached CMS signature is built with BouncyCastle around the value made by
// the IExternalSignature.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Signatures;
using BcCert = Org.BouncyCastle.X509.X509Certificate;

namespace iTextSharp.text
{
    public class BaseColor
    {
        public readonly int R, G, B;
        public BaseColor(int r, int g, int b) { R = r; G = g; B = b; }
    }

    public class Font
    {
        public pdf.BaseFont BaseFont;
        public float Size;
        public int Style; // 1 bold, 2 italic, 3 both: the bits of XFontStyleEx
        public BaseColor Color = new BaseColor(0, 0, 0);
        public Font(pdf.BaseFont bf, float size = 12, int style = 0) { BaseFont = bf; Size = size; Style = style; }
        public void SetColor(int r, int g, int b) { Color = new BaseColor(r, g, b); }
        internal XFont X => new XFont(BaseFont.Name, Size, (XFontStyleEx)Style, new XPdfFontOptions(PdfFontEncoding.Unicode));
    }

    public class Image
    {
        internal XImage X;
        internal float Left, Bottom, W, H;
        public float Width, Height;
        public static Image GetInstance(System.Drawing.Image img, System.Drawing.Imaging.ImageFormat format)
        {
            var ms = new MemoryStream();
            img.Save(ms, format);
            ms.Position = 0;
            return new Image { X = XImage.FromStream(ms), Width = img.Width, Height = img.Height, W = img.Width, H = img.Height };
        }
        public void ScaleAbsolute(float w, float h) { W = w; H = h; }
        public void SetAbsolutePosition(float x, float y) { Left = x; Bottom = y; }
    }

    public class Chunk
    {
        public string Content;
        public Font Font;
        public Chunk(string content, Font font) { Content = content; Font = font; }
    }

    public class Phrase : List<Chunk> { public Font Font; }

    public static class Element { public const int ALIGN_CENTER = 1, ALIGN_TOP = 4; }

    public class Rectangle
    {
        public float Left, Bottom, Right, Top;
        public Rectangle(float llx, float lly, float urx, float ury) { Left = llx; Bottom = lly; Right = urx; Top = ury; }
    }
}

namespace iTextSharp.text.pdf
{
    public class BaseFont
    {
        public const string IDENTITY_H = "Identity-H";
        public const bool EMBEDDED = true;
        static readonly Dictionary<string, byte[]> faces = new Dictionary<string, byte[]>();
        internal string Name;
        static BaseFont() { GlobalFontSettings.FontResolver = new Resolver(); }
        // Any font is embedded and drawn with Identity-H (PDFsharp's Unicode encoding).
        public static BaseFont CreateFont(string name, string encoding, bool embedded, bool cached, byte[] ttfAfm, byte[] pfb)
        {
            lock (faces) faces[name] = ttfAfm ?? File.ReadAllBytes(name);
            return new BaseFont { Name = name };
        }
        class Resolver : IFontResolver
        {
            // Bold and italic are simulated from the one TrueType file given.
            public FontResolverInfo ResolveTypeface(string family, bool bold, bool italic) => new FontResolverInfo(faces.ContainsKey(family) ? family : faces.Keys.First(), bold, italic);
            public byte[] GetFont(string face) => faces[face];
        }
    }

    public class PdfPCell
    {
        public Phrase Phrase;
        public int Border, HorizontalAlignment, VerticalAlignment;
        public PdfPCell(Phrase phrase) { Phrase = phrase; }
    }

    public class PdfPTable
    {
        internal List<PdfPCell> Cells = new List<PdfPCell>();
        /// <summary>
        /// The column count is ignored, so ColumnText.Go stacks every cell on a line of its own,
        /// while iTextSharp lays cells out in rows of that many columns.
        /// </summary>
        public PdfPTable(int columns) { }
        public void AddCell(PdfPCell cell) { Cells.Add(cell); }
    }

    public class ColumnText
    {
        readonly PdfContentByte cb;
        readonly List<PdfPTable> tables = new List<PdfPTable>();
        float left, right, top, bottom;
        public int Alignment;
        public ColumnText(PdfContentByte cb) { this.cb = cb; }
        /// <summary>
        /// The leading and alignment arguments are ignored here, and so is the Alignment field,
        /// while iTextSharp uses them for line spacing and text alignment in the column.
        /// </summary>
        public void SetSimpleColumn(float llx, float lly, float urx, float ury, float leading, int alignment)
        {
            left = Math.Min(llx, urx); right = Math.Max(llx, urx); top = Math.Max(lly, ury); bottom = Math.Min(lly, ury);
        }
        public void AddElement(PdfPTable table) { tables.Add(table); }
        // Cells are stacked from the column's top down, each one line with 2 points of padding above and below and
        // 1.5 times its largest font size of leading; a cell that would pass the bottom ends the writing.
        public void Go()
        {
            float y = top;
            foreach (var cell in tables.SelectMany(t => t.Cells))
            {
                float size = cell.Phrase.Max(c => c.Font.Size), h = size * 1.5f + 4;
                if (y - h < bottom) break;
                double x = left + 2, w = cell.Phrase.Sum(c => cb.G.MeasureString(c.Content, c.Font.X).Width);
                if (cell.HorizontalAlignment == Element.ALIGN_CENTER) x = (left + right - w) / 2;
                foreach (var c in cell.Phrase)
                {
                    var color = XColor.FromArgb(c.Font.Color.R, c.Font.Color.G, c.Font.Color.B);
                    cb.G.DrawString(c.Content, c.Font.X, new XSolidBrush(color), x, cb.H - (y - 2 - size));
                    x += cb.G.MeasureString(c.Content, c.Font.X).Width;
                }
                y -= h;
            }
            tables.Clear();
        }
    }

    // PDF user space (origin bottom left) over PDFsharp's page graphics (origin top left).
    public class PdfContentByte
    {
        internal readonly XGraphics G;
        internal readonly double H;
        internal PdfContentByte(PdfPage page) { G = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append); H = page.Height.Point; }
        public void AddImage(Image image) { G.DrawImage(image.X, image.Left, H - image.Bottom - image.H, image.W, image.H); }
    }

    public class PdfReader
    {
        internal readonly PdfDocument Doc;
        public PdfReader(string filename) { Doc = PdfSharp.Pdf.IO.PdfReader.Open(filename, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify); }
        public PdfReader(byte[] pdf) { Doc = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(pdf), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Modify); }
        public int NumberOfPages => Doc.PageCount;
    }

    public class PdfStamper
    {
        PdfReader reader;
        Stream os;
        readonly Dictionary<int, PdfContentByte> over = new Dictionary<int, PdfContentByte>();
        public PdfSignatureAppearance SignatureAppearance;
        public static PdfStamper CreateSignature(PdfReader reader, Stream os, char pdfVersion)
        {
            var s = new PdfStamper { reader = reader, os = os };
            s.SignatureAppearance = new PdfSignatureAppearance { Stamper = s };
            return s;
        }
        public PdfContentByte GetOverContent(int page) => over.TryGetValue(page, out var cb) ? cb : over[page] = new PdfContentByte(reader.Doc.Pages[page - 1]);
        // Ends the drawing and writes the whole file into os; PDFsharp asks the signer over the byte range.
        internal void Sign(IDigitalSigner signer)
        {
            foreach (var cb in over.Values) cb.G.Dispose();
            DigitalSignatureHandler.ForDocument(reader.Doc, signer, new DigitalSignatureOptions { Location = SignatureAppearance.Location });
            reader.Doc.Save(os, false);
        }
    }

    public class PdfSignatureAppearance
    {
        public enum RenderingMode { DESCRIPTION }
        public string Location;
        /// <summary>
        /// SignatureRenderingMode and Layer2Font are only stored in this stub, and nothing draws a
        /// signature appearance from them as iTextSharp does.
        /// </summary>
        public RenderingMode SignatureRenderingMode;
        /// <summary>
        /// If it is left unset, SignDate keeps the default DateTime value and that becomes the
        /// signing time written into the CMS, while iTextSharp's appearance starts with the current
        /// time.
        /// </summary>
        public DateTime SignDate;
        public Font Layer2Font;
        internal PdfStamper Stamper;
    }
}

namespace iTextSharp.text.pdf.security
{
    public enum CryptoStandard { CMS }

    /// <summary>
    /// iTextSharp's IExternalSignature also has GetEncryptionAlgorithm, which this one lacks, and
    /// the CMS built below always names RSA whatever key signed.
    /// </summary>
    public interface IExternalSignature
    {
        string GetHashAlgorithm();
        byte[] Sign(byte[] message);
    }

    // PKCS#1 v1.5 with the certificate's RSA private key.
    public class X509Certificate2Signature : IExternalSignature
    {
        readonly X509Certificate2 cert;
        readonly string hash;
        public X509Certificate2Signature(X509Certificate2 cert, string hashAlgorithm) { this.cert = cert; hash = hashAlgorithm; }
        public string GetHashAlgorithm() => hash;
        /// <summary>
        /// Only an RSA key is used here: for a certificate with another kind of key
        /// GetRSAPrivateKey gives null and this line throws, while iTextSharp's class also signs
        /// with DSA keys.
        /// </summary>
        public byte[] Sign(byte[] message) => cert.GetRSAPrivateKey().SignData(message, new HashAlgorithmName(hash.Replace("-", "")), RSASignaturePadding.Pkcs1);
    }

    public static class CertificateInfo
    {
        public class X509Name
        {
            readonly Org.BouncyCastle.Asn1.X509.X509Name name;
            internal X509Name(Org.BouncyCastle.Asn1.X509.X509Name name) { this.name = name; }
            public string GetField(string field)
            {
                var v = name.GetValueList((DerObjectIdentifier)Org.BouncyCastle.Asn1.X509.X509Name.DefaultLookup[field.ToLowerInvariant()]);
                return v.Count > 0 ? (string)v[0] : null;
            }
        }
        public static X509Name GetSubjectFields(BcCert cert) => new X509Name(cert.SubjectDN);
    }

    public static class MakeSignature
    {
        /// <summary>
        /// crlList, ocspClient, tsaClient, estimatedSize and sigtype are all ignored here, so no
        /// revocation data or timestamp is embedded and the reserved space comes from
        /// GetSignatureSizeAsync, while iTextSharp uses these arguments for exactly those things.
        /// </summary>
        public static void SignDetached(PdfSignatureAppearance sap, IExternalSignature externalSignature, ICollection<BcCert> chain,
            object crlList, object ocspClient, object tsaClient, int estimatedSize, CryptoStandard sigtype)
        {
            sap.Stamper.Sign(new Signer { Sap = sap, Ext = externalSignature, Chain = chain.ToArray() });
        }

        class Signer : IDigitalSigner
        {
            internal PdfSignatureAppearance Sap;
            internal IExternalSignature Ext;
            internal BcCert[] Chain;
            public string CertificateName => CertificateInfo.GetSubjectFields(Chain[0]).GetField("CN");
            public Task<int> GetSignatureSizeAsync() => Task.FromResult(Chain.Sum(c => c.GetEncoded().Length) + 2048);
            // SignedData: the signed attributes (content type, signing time, digest of the byte range) are signed by
            // the IExternalSignature; the chain goes along, the content stays outside (detached).
            public Task<byte[]> GetSignatureAsync(Stream stream)
            {
                var data = new byte[stream.Length];
                for (int n = 0, k; n < data.Length && (k = stream.Read(data, n, data.Length - n)) > 0; n += k) { }
                string hash = Ext.GetHashAlgorithm();
                var digAlg = new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Security.DigestUtilities.GetObjectIdentifier(hash), DerNull.Instance);
                var attrs = new DerSet(
                    new Org.BouncyCastle.Asn1.Cms.Attribute(CmsAttributes.ContentType, new DerSet(CmsObjectIdentifiers.Data)),
                    new Org.BouncyCastle.Asn1.Cms.Attribute(CmsAttributes.SigningTime, new DerSet(new Time(Sap.SignDate.ToUniversalTime()))),
                    new Org.BouncyCastle.Asn1.Cms.Attribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(Org.BouncyCastle.Security.DigestUtilities.CalculateDigest(hash, data)))));
                var sid = new SignerIdentifier(new IssuerAndSerialNumber(Chain[0].IssuerDN, Chain[0].SerialNumber));
                var si = new SignerInfo(sid, digAlg, attrs, new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers.RsaEncryption, DerNull.Instance),
                    new DerOctetString(Ext.Sign(attrs.GetEncoded(Asn1Encodable.Der))), (Asn1Set)null);
                var sd = new SignedData(new DerSet(digAlg), new ContentInfo(CmsObjectIdentifiers.Data, null),
                    new DerSet(Chain.Select(c => (Asn1Encodable)c.CertificateStructure).ToArray()), null, new DerSet(si));
                return Task.FromResult(new ContentInfo(CmsObjectIdentifiers.SignedData, sd).GetEncoded(Asn1Encodable.Der));
            }
        }
    }
}
