/*
 * Signs PDF documents with the private key of an X509Certificate2, producing a detached CMS
 * signature through iText. The entry points that take a file name or a byte array first build a
 * DesignSign holding font, colour, rectangle, background image and lines of text, then pass it to
 * the signing core. The core wraps the source in a signing stamper over a MemoryStream, applies
 * the design to the signature appearance, stamps the same text block and image onto every page,
 * and then signs. Failures become either a message box and false or a null return, depending on
 * the entry point.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.IO;

using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.X509;



namespace SignUSBToken
{
    public class SignPdf
    {
        #region sign now

        /// <summary>
        /// The time argument appears only in the printed date line; the signature's own SignDate is
        /// taken from the clock later, inside the signing core.
        /// </summary>
        public static bool SignFilePdf(X509Certificate2 cert, String InputFile, String OutputFile, DateTime time)
        {
            var certParser = new X509CertificateParser();
            // A one-element chain is parsed here only so the signer's common name can be read from
            // its subject.
            var chain = new[] { certParser.ReadCertificate(cert.RawData) };

            DesignSign design = new DesignSign();

            // The Times TrueType font is loaded from embedded resource bytes with Identity-H
            // encoding and embedded in the output, so the Vietnamese text lines render even where
            // the viewer lacks the font.
            BaseFont fontNormal = BaseFont.CreateFont("times.ttf", BaseFont.IDENTITY_H, BaseFont.EMBEDDED, true, SignUSBToken.Properties.Resources.times, null);
            design.setFont(fontNormal);
            design.setTextColor(70, 70, 240);
            design.setRect(350, 80, 210, 100);
            // The background PNG comes from embedded resources, so no external image file is
            // needed.
            Image background= Image.GetInstance(SignUSBToken.Properties.Resources.sign, System.Drawing.Imaging.ImageFormat.Png);
          
            design.setBackground(background);
            design.appendText(new DesignSign.TextNode(" ", 1, 3));
            design.appendText(new DesignSign.TextNode("Ðã được ký điện tử bởi", 1, 11));
            design.appendText(new DesignSign.TextNode("(Signed digitally by)", 3, 9));
            design.appendText(new DesignSign.TextNode(CertificateInfo.GetSubjectFields(chain[0]).GetField("CN"), 1, 11));
            // The custom format writes a two-digit day, a two-digit month and a four-digit year;
            // '/' is replaced by the current culture's date separator.
            design.appendText(new DesignSign.TextNode("Ký ngày: " + String.Format("{0:dd/MM/yyyy}", time), 1, 9));
            // On failure SignFPdf has already shown a message box.
            return SignFPdf(cert, InputFile, OutputFile, design);
        }
        #endregion
        #region sign stream
        /// <summary>
        /// Builds the same design as SignFilePdf but with a different background resource and
        /// today's date, and works entirely in memory. Any exception, such as an unreadable PDF or
        /// an unusable key, is swallowed and reported only as a null return.
        /// </summary>
        public static byte[] SignFPdfStream(X509Certificate2 cert, byte[] SourcePdfFile)
        {
            try
            {
                PdfReader reader = new PdfReader(SourcePdfFile);
                var certParser = new X509CertificateParser();
                var chain = new[] { certParser.ReadCertificate(cert.RawData) };

                DesignSign design = new DesignSign();
                BaseFont fontNormal = BaseFont.CreateFont("times.ttf", BaseFont.IDENTITY_H, BaseFont.EMBEDDED, true, SignUSBToken.Properties.Resources.times, null);
                design.setFont(fontNormal);
                design.setTextColor(70, 70, 240);
                design.setRect(350, 80, 210, 100);
                Image background = Image.GetInstance(SignUSBToken.Properties.Resources.check, System.Drawing.Imaging.ImageFormat.Png);
            
                design.setBackground(background);
                design.appendText(new DesignSign.TextNode(" ", 1, 3));
                design.appendText(new DesignSign.TextNode("Ðã được ký điện tử bởi", 1, 11));
                design.appendText(new DesignSign.TextNode("(Signed digitally by)", 3, 9));
                design.appendText(new DesignSign.TextNode(CertificateInfo.GetSubjectFields(chain[0]).GetField("CN"), 1, 11));
                design.appendText(new DesignSign.TextNode("Ký ngày: " + String.Format("{0:dd/MM/yyyy}", DateTime.Now), 1, 9));
                return SignFPdf(cert, reader, design).ToArray();
            }
            catch (Exception)
            {
                return null;
            }


        }
        #endregion
        #region sign
        /// <summary>
        /// Reads the whole source, signs it in memory and then writes the bytes with
        /// FileMode.Create, which replaces any existing destination file.
        /// </summary>
        public static bool SignFPdf(X509Certificate2 cert, String SourcePdfFileName, String DestPdfFileName, DesignSign design)
        {
            try
            {
                PdfReader reader = new PdfReader(SourcePdfFileName);
                // The file is opened only once signing has succeeded, so a failure leaves an
                // existing file as it was.
                byte[] outb = SignFPdf(cert, reader, design).ToArray();
                using (FileStream fileoutput = new FileStream(DestPdfFileName, FileMode.Create, FileAccess.ReadWrite))
                {
                    fileoutput.Write(outb, 0, outb.Length);
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is shown to the user.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                return false;
            }
            return true;
        }
        /// <summary>
        /// Follows the same steps as the SHA-256 SignFPdf, except that SHA-1 is the digest handed
        /// to X509Certificate2Signature.
        /// </summary>
        public static MemoryStream SignFPdfSHA1(X509Certificate2 cert, PdfReader pdfReader, DesignSign design)
        {
            // certificate chain
            var chain = __makeChain(cert);
            // Creating the appearance
            MemoryStream os = new MemoryStream() ;
            // '\0' keeps the source PDF version; the stamper writes the signed copy into os.
            PdfStamper pdfStamper = PdfStamper.CreateSignature(pdfReader, os, '\0');

            var externalSignature = new X509Certificate2Signature(cert, "SHA-1");

            var signatureAppearance = pdfStamper.SignatureAppearance; 
            // With a null design the appearance keeps iText's defaults and no page gets the
            // stamped block.
            if (design != null)
            {
                signatureAppearance = makePdfSignature(signatureAppearance, design);
                // iText numbers pages from 1, so i + 1 maps the zero-based loop onto pages 1 to
                // NumberOfPages.
                for (int i = 0; i < pdfReader.NumberOfPages; ++i)
                {
                    __drawFooter(pdfStamper, design, i + 1);
                }
            }

            // set the signing time to the actual time
            signatureAppearance.SignDate = DateTime.Now;

            try
            {
                var k = (System.Security.Cryptography.RSACryptoServiceProvider)cert.PrivateKey;
                System.Security.Cryptography.CspParameters cspParam = new System.Security.Cryptography.CspParameters();
                cspParam.KeyContainerName = k.CspKeyContainerInfo.KeyContainerName;
                cspParam.ProviderName = k.CspKeyContainerInfo.ProviderName;
                cspParam.ProviderType = k.CspKeyContainerInfo.ProviderType;
                cspParam.Flags = System.Security.Cryptography.CspProviderFlags.NoPrompt;
                System.Security.Cryptography.RSACryptoServiceProvider RSAalg = new System.Security.Cryptography.RSACryptoServiceProvider(cspParam);

                k.PersistKeyInCsp = true;
            }
            catch (Exception)
            {
                
              
            }
           
        
            // No CRLs, OCSP client or timestamp authority are supplied, and an estimated size of 0
            // lets iText choose how much space to reserve for the signature. This call also
            // finishes the stamper and writes the final bytes into os.
            MakeSignature.SignDetached(signatureAppearance, externalSignature, chain, null, null, null, 0, CryptoStandard.CMS);
            
            return os;
        }
        #endregion
        #region signstream
        /// <summary>
        /// Core signer used by both entry points, with SHA-256 as the digest. Callers take the
        /// result with ToArray, which still works on a MemoryStream after it has been closed.
        /// </summary>
        public static MemoryStream SignFPdf(X509Certificate2 cert, PdfReader pdfReader, DesignSign design)
        {
            // certificate chain
            var chain = __makeChain(cert);
            // Creating the appearance
            MemoryStream os = new MemoryStream();
            PdfStamper pdfStamper = PdfStamper.CreateSignature(pdfReader, os, '\0');

            var externalSignature = new X509Certificate2Signature(cert, "SHA-256");
              
            
            var signatureAppearance = pdfStamper.SignatureAppearance; 
            if (design != null)
            {
                signatureAppearance = makePdfSignature(signatureAppearance, design);
                for (int i = 0; i < pdfReader.NumberOfPages; ++i)
                {
                    __drawFooter(pdfStamper, design, i + 1);
                }
            }

            // set the signing time to the actual time
            signatureAppearance.SignDate = DateTime.Now;

            try
            {
                var k = (System.Security.Cryptography.RSACryptoServiceProvider)cert.PrivateKey;
                System.Security.Cryptography.CspParameters cspParam = new System.Security.Cryptography.CspParameters();
                cspParam.KeyContainerName = k.CspKeyContainerInfo.KeyContainerName;
                cspParam.ProviderName = k.CspKeyContainerInfo.ProviderName;
                cspParam.ProviderType = k.CspKeyContainerInfo.ProviderType;
                cspParam.Flags = System.Security.Cryptography.CspProviderFlags.NoPrompt;
                System.Security.Cryptography.RSACryptoServiceProvider RSAalg = new System.Security.Cryptography.RSACryptoServiceProvider(cspParam);

                k.PersistKeyInCsp = true;
            }
            catch (Exception)
            {


            }
           
        
            // Once this returns, os holds the complete signed PDF.
            MakeSignature.SignDetached(signatureAppearance, externalSignature, chain, null, null, null, 0, CryptoStandard.CMS);
            return os;
        }
        #endregion
      
        /// <summary>
        /// Wraps the certificate in a BouncyCastle array that holds only the signer; no issuer
        /// certificates are added, so the embedded chain always has length one.
        /// </summary>
        public static Org.BouncyCastle.X509.X509Certificate[] __makeChain(X509Certificate2 cert)
        {
            
            var certParser = new X509CertificateParser();
            var chain = new[] { certParser.ReadCertificate(cert.RawData) };

            return chain;
        }

        #region __drawFooter
        /// <summary>
        /// Draws the design block onto the over-content layer of one page, so it sits above the
        /// page's existing content.
        /// </summary>
        public static void __drawFooter(PdfStamper pdfStamper, DesignSign design, int page)
        {
            iTextSharp.text.pdf.ColumnText ct = new iTextSharp.text.pdf.ColumnText(pdfStamper.GetOverContent(page));
            // The column bounds come straight from the design rectangle, with a leading of 20.
            ct.SetSimpleColumn(design.getRect().Left, design.getRect().Top, design.getRect().Right, design.getRect().Bottom, 20, iTextSharp.text.Element.ALIGN_TOP);
            // Each text node becomes its own borderless one-cell table, so every line is centred
            // and the lines are stacked in the order they were appended.
            for (int i = 0; i < design.texts.Count; i++)
            {
                ct.Alignment = Element.ALIGN_CENTER;
                Font font = new Font(design.getFont().BaseFont, design.texts[i].fontSize, design.texts[i].style);
                font.Color = new BaseColor(design.getColor().r, design.getColor().g, design.getColor().b);
                iTextSharp.text.Chunk chunk = new iTextSharp.text.Chunk(design.texts[i].text, font);
                Phrase phrase = new Phrase();
                phrase.Add(chunk);
                phrase.Font = font;
                PdfPTable table = new PdfPTable(1);
                PdfPCell cell = new PdfPCell(phrase);
                cell.Border = 0;
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                cell.VerticalAlignment = Element.ALIGN_TOP;
                table.AddCell(cell);
                ct.AddElement(table);
            }
            if (design.getBackground() != null)
            {
                iTextSharp.text.Image image = design.getBackground();
                float width = design.getRect().Right - design.getRect().Left;
                // The height keeps the image's aspect ratio at the rectangle's width: a 400 by 200
                // image in a rectangle 200 units wide is scaled to 200 by 100.
                float height = (width / image.Width) * image.Height;
                image.ScaleAbsolute(width, height);
                // The image's lower-left corner is placed 75 units below the rectangle's Top.
                image.SetAbsolutePosition(design.getRect().Left, design.getRect().Top - 75);
                pdfStamper.GetOverContent(page).AddImage(image);
            }
            // Go runs after the image has been added to the same layer, so the text is painted
            // over the background.
            ct.Go();
        }
        #endregion
        #region makePdfSignature
        /// <summary>
        /// Sets the location, the text-only DESCRIPTION rendering, a SignDate that the caller later
        /// overwrites, and the layer-2 font and colour. It changes the appearance passed in and
        /// returns that same object.
        /// </summary>
        public static PdfSignatureAppearance makePdfSignature(PdfSignatureAppearance signatureAppearance, DesignSign design)
        {



            signatureAppearance.Location = design.getLocation();
            signatureAppearance.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.DESCRIPTION;
            signatureAppearance.SignDate = DateTime.Now;
            signatureAppearance.Layer2Font = design.getFont();
            signatureAppearance.Layer2Font.SetColor(design.getColor().r, design.getColor().g, design.getColor().b);

            return signatureAppearance;
        }
        #endregion
    }
}
