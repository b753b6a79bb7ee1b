/*
 * Tests SignPdf's entry points on PDFs that PdfSharp generates in memory. The results are judged
 * by outside tools where possible: pdftotext for the visible stamp, pdfsig for signature validity,
 * and BouncyCastle's CMS parser for the raw signature bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Org.BouncyCastle.Cms;
using Xunit;

namespace SignUSBToken.Tests
{
    public class PdfTests
    {
        /// <summary>
        /// Builds a blank PDF with the given page count in a fresh memory stream and returns its
        /// bytes.
        /// </summary>
        static byte[] Pdf(int pages)
        {
            var doc = new PdfSharp.Pdf.PdfDocument();
            for (int i = 0; i < pages; i++) doc.AddPage();
            var ms = new MemoryStream();
            doc.Save(ms);
            return ms.ToArray();
        }

        [Fact]
        public void SignFilePdf_StampsEveryPageWithGivenDate_SignatureValid()
        {
            // A new folder for each test keeps files from earlier runs out of the way.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string input = Path.Combine(dir, "in.pdf"), output = Path.Combine(dir, "out.pdf");
            File.WriteAllBytes(input, Pdf(2));

            SignPdf.SignFilePdf(TestEnv.Token, input, output, new DateTime(2021, 3, 4));

            TestEnv.Run("pdftotext", "\"" + output + "\" \"" + output + ".txt\"");
            string text = File.ReadAllText(output + ".txt");
            // The date 4 March 2021 is printed day first as 04/03/2021. Two matches mean one stamp
            // on each page of the two-page input.
            Assert.Equal(2, Regex.Matches(text, "Ký ngày: 04/03/2021").Count);
            Assert.Contains("được ký điện tử bởi", text);
            Assert.Contains("Signature is Valid.", TestEnv.Run("pdfsig", "\"" + output + "\""));
        }

        [Fact]
        public void SignFilePdf_SigningFails_KeepsTheExistingOutput()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string input = Path.Combine(dir, "in.pdf"), output = Path.Combine(dir, "out.pdf");
            File.WriteAllBytes(input, Pdf(1));
            File.WriteAllText(output, "bản đã ký trước");
            // A certificate without its private key: signing throws, and the error is shown in a message box,
            // on the program's own thread as for its button.
            TestEnv.Start();
            // The watcher is started before the call because Invoke blocks until the message box
            // closes, and only the watcher closes it.
            var shown = TestEnv.OnForm(f => f.GetType().Name == "MessageBoxForm", f => f.Close());
            System.Windows.Forms.Application.OpenForms.OfType<Sign>().First().Invoke((Action)(() =>
                SignPdf.SignFilePdf(new System.Security.Cryptography.X509Certificates.X509Certificate2(TestEnv.Token.RawData), input, output, DateTime.Now)));
            shown.Wait();
            Assert.Equal("bản đã ký trước", File.ReadAllText(output));
        }

        [Fact]
        public void SignFPdfSHA1_CmsSignsByteRangeWithSha1()
        {
            // The reader is opened on the bytes of a one-page PDF, and the result is turned into a
            // byte array for scanning.
            byte[] signed = SignPdf.SignFPdfSHA1(TestEnv.Token, new iTextSharp.text.pdf.PdfReader(Pdf(1)), null).ToArray();
            // ASCII decoding gives one character per byte, so the keywords, numbers and hex digits
            // can be read with regular expressions.
            string s = Encoding.ASCII.GetString(signed);
            // ByteRange holds two offset and length pairs. For example, [0 840 9034 1200] covers
            // bytes 0 to 839 and 9034 to 10233, which is everything except the Contents hex
            // between them.
            int[] range = Regex.Match(s, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)").Groups.Cast<Group>().Skip(1).Select(g => int.Parse(g.Value)).ToArray();
            byte[] content = signed.Skip(range[0]).Take(range[1]).Concat(signed.Skip(range[2]).Take(range[3])).ToArray();
            // The Contents hex is decoded into the detached CMS structure, which is then paired
            // with the signed byte ranges.
            byte[] cms = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(Regex.Match(s, @"/Contents\s*<([0-9A-Fa-f]+)>").Groups[1].Value);

            var signer = new CmsSignedData(new CmsProcessableByteArray(content), cms).GetSignerInfos().GetSigners().Cast<SignerInformation>().Single();

            // 1.3.14.3.2.26 is the standard object identifier for SHA-1.
            Assert.Equal("1.3.14.3.2.26", signer.DigestAlgOid);
            Assert.True(signer.Verify(new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(TestEnv.Token.RawData)));
        }

        [Fact]
        public void SignFPdfStream_NoPdf_ReturnsNull()
        {
            // Bytes that are not a PDF must make SignFPdfStream return null rather than throw.
            Assert.Null(SignPdf.SignFPdfStream(TestEnv.Token, Encoding.ASCII.GetBytes("no pdf here")));
        }
    }
}
