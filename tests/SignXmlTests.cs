/*
 * Calls the signing and certificate helpers directly, without the UI or the service. Signatures
 * are checked with SignedXml against the token's certificate. The helpers that read a
 * certificate's subject or dates are given either that certificate or hand-written subject
 * strings.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace SignUSBToken.Tests
{
    // SignXML's SHA-256 calls, and CA's and GuidExtensions' helpers, on the token's real certificate.
    public class SignXmlTests
    {
        /// <summary>
        /// A bare invoice with empty number and date fields and both signer slots, NBan and NMua.
        /// </summary>
        const string Invoice = "<HDon><DLHDon><TTChung><SHDon/><TDLap/><NLap/></TTChung></DLHDon><DSCKS><NBan/><NMua/></DSCKS></HDon>";

        static void Verifies(XmlDocument doc, string signer, bool valid = true)
        {
            SignedXml signed = new SignedXml(doc);
            signed.LoadXml((XmlElement)doc.SelectSingleNode(signer + "/*[local-name()='Signature']"));
            // The expected outcome is a parameter, so the same helper also confirms that a
            // tampered document fails.
            Assert.Equal(valid, signed.CheckSignature(TestEnv.Token, true));
        }

        // The signing time is signed too: once it is changed, the signature no longer verifies.
        static void SigningTimeIsSigned(XmlDocument doc, string signer)
        {
            Verifies(doc, signer);
            // Only the first SigningTime is changed, since each document here holds a single
            // signature.
            doc.GetElementsByTagName("SigningTime", SignedXml.XmlDsigNamespaceUrl)[0].InnerText = "2000-01-01T00:00:00";
            Verifies(doc, signer, false);
        }

        [Fact]
        public void Sha256SignaturesVerify()
        {
            X509Certificate2 cert = TestEnv.Token;
            // Number 42 and 5 March 2026 go in. The asserts below show the number padded to seven
            // digits and the date written as yyyy-MM-dd in both TDLap and NKy.
            XmlDocument nban = SignXML.SignNBan(cert, Invoice, 42, new DateTime(2026, 3, 5));
            Verifies(nban, "/HDon/DSCKS/NBan");
            Assert.Equal("0000042", nban.SelectSingleNode("/HDon/DLHDon/TTChung/SHDon").InnerText);
            Assert.Equal("2026-03-05", nban.SelectSingleNode("/HDon/DLHDon/TTChung/TDLap").InnerText);
            Assert.Equal("2026-03-05", nban.SelectSingleNode("/HDon/DSCKS/NBan/NKy").InnerText);
            // The buyer signs the seller-signed text, so NMua's signature is added alongside the
            // one already in NBan.
            Verifies(SignXML.SignNMua(cert, nban.OuterXml), "/HDon/DSCKS/NMua");
            SigningTimeIsSigned(SignXML.SignNBanSigningTime(cert, Invoice, 7, DateTime.Now, DateTime.Now), "/HDon/DSCKS/NBan");
            SigningTimeIsSigned(SignXML.SignRegistration(cert, "<TKhai><DLTKhai/><DSCKS><NNT/></DSCKS></TKhai>", DateTime.Now), "/TKhai/DSCKS/NNT");
        }

        [Fact]
        public void TaxCodeHelpersReadTheSubject()
        {
            X509Certificate2 cert = TestEnv.Token;
            Assert.Equal("0101234567", CA.GetMaSoThueOfCA(cert));
            Assert.Equal("0101234567", CA.GetinfoCertificate(cert.Subject, "MST"));
            Assert.Equal("Công ty TNHH Thử Nghiệm", CA.GetinfoCertificate(cert.Subject, "CN"));
            // A subject key that is absent gives null.
            Assert.Null(CA.GetinfoCertificate(cert.Subject, "OU"));
            // The tax code is taken from the UID value after MST:, including the hyphenated branch
            // suffix.
            Assert.Equal("0101234567-001", CA.GetMSTCertificate("CN=Chi nhánh, UID=MST:0101234567-001, C=VN"));
            Assert.Null(CA.GetMSTCertificate("CN=Không có, C=VN"));
        }

        [Fact]
        public void CheckValidDateIncludesBothBounds()
        {
            X509Certificate2 cert = TestEnv.Token;
            // Both ends of the validity period count as valid, but one second outside either end
            // does not.
            Assert.True(CA.CheckValidDate(cert, cert.NotBefore));
            Assert.True(CA.CheckValidDate(cert, cert.NotAfter));
            Assert.False(CA.CheckValidDate(cert, cert.NotBefore.AddSeconds(-1)));
            Assert.False(CA.CheckValidDate(cert, cert.NotAfter.AddSeconds(1)));
        }

        [Fact]
        public void GuidRoundTripKeepsTheTicks()
        {
            DateTime now = new DateTime(2026, 12, 14, 8, 30, 15, 123, DateTimeKind.Local);
            // The round trip keeps every tick, including the 123 ms, but Kind comes back as
            // Unspecified, so the Local kind does not survive.
            DateTime back = now.ToGuid().ToDateTime();
            Assert.Equal(now.Ticks, back.Ticks);
            Assert.Equal(DateTimeKind.Unspecified, back.Kind);
        }
    }
}
