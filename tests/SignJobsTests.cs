using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SignUSBToken.Tests
{
    /// <summary>Signing jobs as a page asks for them (the sample requests), against the portal stand-in.</summary>
    public class SignJobsTests
    {
        private static readonly X509Certificate2 token = TestEnv.Token;

        private static JObject Ask(string request, bool ok = true, Action<JObject> change = null)
        {
            TestEnv.Start();
            // The sample files carry a {SERIAL} placeholder, which is replaced by the token's
            // serial so the request names the certificate under test.
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(TestEnv.Root, "stubs", "Stubs", "data", "requests", request + ".json")).Replace("{SERIAL}", token.SerialNumber));
            // change edits the parsed request before it is sent, so a test can break one field at
            // a time.
            change?.Invoke(data);
            // The watcher starts before sending because Send blocks until the answer arrives, and
            // the answer only comes after the dialog is answered.
            var dialog = TestEnv.AnswerDialog(ok);
            string answer = TestEnv.Send(data.ToString());
            // Waiting on the watcher makes sure a dialog really appeared; otherwise its timeout
            // surfaces here.
            dialog.Wait();
            return JObject.Parse(answer);
        }

        /// <summary>The document the portal stored for an answered entry.</summary>
        private static XmlDocument Stored(JToken entry)
        {
            Assert.Equal(1, (int)entry["status"]);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Stubs.Portal.Xml[(Guid)entry["guiid"]]);
            return doc;
        }

        /// <summary>Each signature of the document, checked with the token's certificate: where it sits, what it signs.</summary>
        private static string[] Signatures(XmlDocument doc)
        {
            return doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>().Select(s =>
            {
                SignedXml signed = new SignedXml(doc);
                signed.LoadXml(s);
                Assert.True(signed.CheckSignature(token, true));
                string place = "";
                // Builds the path from the parent upwards, so a Signature inside /HDon/DSCKS/NBan
                // yields "/HDon/DSCKS/NBan". The loop stops at the document node, which adds
                // nothing.
                for (XmlNode n = s.ParentNode; n != doc; n = n.ParentNode)
                    place = "/" + n.Name + place;
                // Only the first Reference URI is reported, and it is appended after a space.
                return place + " " + ((Reference)signed.SignedInfo.References[0]).Uri;
            }).ToArray();
        }

        [Fact]
        public void InfoTellsTheChosenCertificate()
        {
            JObject answer = Ask("info");
            Assert.Equal(1, (int)answer["action"]);
            Assert.Equal(token.SerialNumber, (string)answer["Seri"]);
            // The dates are compared as DateTime values, so the answer must carry exactly
            // NotBefore and NotAfter.
            Assert.Equal(token.NotBefore, (DateTime)answer["datefrom"]);
            Assert.Equal(token.NotAfter, (DateTime)answer["datefto"]);
        }

        [Fact]
        public void InvoicesAreNumberedSignedAndStored()
        {
            JObject answer = Ask("xml");
            Assert.Equal(1, (int)answer["action"]);
            JToken invoice = answer["lxmlsign"][0], cash = answer["lxmlsign"][1];
            XmlDocument doc = Stored(invoice);
            // The invoice number is padded to seven digits, so number 42 must appear as 0000042.
            Assert.Equal(((int)invoice["number"]).ToString("D7"), doc.SelectSingleNode("/HDon/DLHDon/TTChung/SHDon").InnerText);
            // The signed Id is fixed by the sample request, so a signature over the wrong element
            // fails this comparison.
            Assert.Equal(new[] { "/HDon/DSCKS/NBan #SigningData-3e4519224879437ea0ddf2727e2d2e64" }, Signatures(doc));

            // A cash-register invoice takes eight digits, and is signed again inside the message (TDiep) carrying it.
            doc = Stored(cash);
            Assert.Equal(((int)cash["number"]).ToString("D8"), doc.SelectSingleNode("/TDiep/DLieu/HDon/DLHDon/TTChung/SHDon").InnerText);
            Assert.Equal(new[] { "/TDiep/DLieu/HDon/DSCKS/NBan #SigningData-861e13df87c44de6ac080eef0418794f",
                "/TDiep/CKSNNT #" + doc.SelectSingleNode("/TDiep/DLieu/@Id").Value }, Signatures(doc));
        }

        [Fact]
        public void Xml8GivesEightDigitNumbers()
        {
            JToken invoice = Ask("xml8")["lxmlsign"][0];
            XmlDocument doc = Stored(invoice);
            Assert.Equal(((int)invoice["number"]).ToString("D8"), doc.SelectSingleNode("/HDon/DLHDon/TTChung/SHDon").InnerText);
            Assert.Equal(new[] { "/HDon/DSCKS/NBan #SigningData-06f80aa24306453d82d126b3e399b57c" }, Signatures(doc));
        }

        [Theory]
        [InlineData("Registration", "/TKhai/DSCKS/NNT")]
        [InlineData("Message04", "/TBao/DSCKS/NNT")]
        [InlineData("DeductionCertification", "/CTu/DSCKS/TCTTNhap")]
        public void FormsAreSignedAndStored(string request, string place)
        {
            JObject answer = Ask(request);
            Assert.Equal(1, (int)answer["action"]);
            JToken entry = answer["lxmlsign"].Single();
            // For forms, the signed Id is built from the entry's guiid in N format: 32 hex digits
            // with no hyphens.
            Assert.Equal(new[] { place + " #SigningData-" + ((Guid)entry["guiid"]).ToString("N") }, Signatures(Stored(entry)));
        }

        [Fact]
        public void RefusalsSayWhy()
        {
            // Each refusal changes one field of a good request. Another tax code gives -3, a
            // non-matching certificate serial gives 6, a missing certificate list gives 5, and
            // Cancel in the dialog gives -2.
            Assert.Equal(-3, (int)Ask("xml", true, r => r["codetax"] = "0309876543")["action"]);
            Assert.Equal(6, (int)Ask("xml", true, r => r["listsign"][0]["SerialNumber"] = "01")["action"]);
            Assert.Equal(5, (int)Ask("xml", true, r => r.Remove("listsign"))["action"]);
            Assert.Equal(-2, (int)Ask("xml", false)["action"]);
            // A page naming a domain other than the portal's gets nothing fetched or signed.
            Assert.Equal(-2, (int)Ask("xml", true, r => r["domain"] = "http://127.0.0.2:44380")["action"]);
        }

        [Fact]
        public void PdfInvoicesAreSignedAndStored()
        {
            JObject answer = Ask("pdf");
            Assert.Equal(1, (int)answer["action"]);
            Assert.Equal(2, answer["lpdfsign"].Count());
            foreach (JToken entry in answer["lpdfsign"])
            {
                Assert.Null((string)entry["pdfsign"]);
                byte[] pdf = Stubs.Portal.Pdf[(Guid)entry["guiid"]];
                // The ?. operator turns a null result from VerifyPdf into a null thumbprint, so an
                // unverifiable PDF fails the equality check instead of throwing.
                Assert.Equal(token.Thumbprint, Stubs.Portal.VerifyPdf(pdf)?.Thumbprint);
                string file = Path.GetTempFileName();
                File.WriteAllBytes(file, pdf);
                Assert.Contains("Total document signed", TestEnv.Run("pdfsig", file));
                // The signer's simple name must appear in the page text, which shows the visible
                // stamp was drawn. The trailing dash makes pdftotext write to standard output.
                Assert.Contains(token.GetNameInfo(X509NameType.SimpleName, false), TestEnv.Run("pdftotext", file + " -"));
            }
        }
    }
}
