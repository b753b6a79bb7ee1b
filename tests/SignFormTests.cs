/*
 * Drives the running program's main form on its own UI thread. Click starts the shared environment
 * and posts a button press. The helpers then wait for each modal window in the order the program
 * opens them: the certificate list, the open dialog, then the save dialog. Results are read back
 * from the written files with SignedXml or pdfsig.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Xunit;

namespace SignUSBToken.Tests
{
    // The Sign form's SignXML and SignPdf buttons, clicked as a user does, the test answering each dialog.
    public class SignFormTests
    {
        /// <summary>
        /// A random name in the temp folder. The file is not created here, so when it appears it
        /// shows the program has written it.
        /// </summary>
        static string Temp(string ext) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ext);

        static void Click(string button)
        {
            TestEnv.Start();
            Sign form = Application.OpenForms.OfType<Sign>().First();
            // The buttons are private fields of Sign, so they are fetched by reflection using
            // their field names.
            Button b = (Button)typeof(Sign).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            // BeginInvoke returns at once, and PerformClick then runs on the UI thread. It can
            // open modal dialogs there without blocking the test thread.
            form.BeginInvoke((Action)(() => b.PerformClick()));
        }

        // Mono's file dialog: type the file name, then Open or Save.
        static void AnswerFile(string path)
        {
            TestEnv.OnForm(f => f.GetType().Name == "DialogForm", f =>
            {
                // The last ComboBox in the dialog's control tree is taken to be the file name box.
                TestEnv.All(f).Last(c => c.GetType() == typeof(ComboBox)).Text = path;
                TestEnv.All(f).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            }).Wait();
        }

        static void SignWithButton(string button, X509Certificate2 cert, string input, string output)
        {
            // The order matters: the certificate list comes first, then the open dialog for the
            // input, then the save dialog for the output.
            Click(button);
            TestEnv.AnswerDialog(cert).Wait();
            AnswerFile(input);
            AnswerFile(output);
            // Polls up to 300 times at 100 ms, about 30 seconds, for the output to appear. If it
            // never does, the test carries on and fails when it reads the file.
            for (int i = 0; i < 300 && !File.Exists(output); i++)
                System.Threading.Thread.Sleep(100);
        }

        [Fact]
        public void SignXmlButtonAddsTheBuyersSignature()
        {
            string input = Temp(".xml"), output = Temp(".xml");
            File.WriteAllText(input, "<HDon><DLHDon Id=\"SigningData-1\"><TTChung><SHDon>0000001</SHDon></TTChung></DLHDon><DSCKS><NBan/><NMua/></DSCKS></HDon>");
            SignWithButton("button_SignXML", TestEnv.Token, input, output);
            // The file can exist before writing has finished, so a short pause follows.
            System.Threading.Thread.Sleep(500);
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(output);
            SignedXml signed = new SignedXml(doc);
            // The buyer's signature is found under NMua by local name, whatever namespace prefix
            // it carries.
            signed.LoadXml((XmlElement)doc.SelectSingleNode("/HDon/DSCKS/NMua/*[local-name()='Signature']"));
            Assert.True(signed.CheckSignature(TestEnv.Token, true));
        }

        [Fact]
        public void SignPdfButtonSignsTheFile()
        {
            string input = Temp(".pdf"), output = Temp(".pdf");
            PdfSharp.Pdf.PdfDocument pdf = new PdfSharp.Pdf.PdfDocument();
            pdf.AddPage();
            pdf.Save(input);
            SignWithButton("button_SignPdf", TestEnv.Token, input, output);
            System.Threading.Thread.Sleep(1000);
            Assert.Contains("Signature is Valid", TestEnv.Run("pdfsig", output));
        }

        [Fact]
        public void ExpiredCertificateIsRefused()
        {
            // Builds a self-signed certificate that was valid from two years ago to one year ago,
            // so it is already expired.
            var keys = new RsaKeyPairGenerator();
            keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
            var pair = keys.GenerateKeyPair();
            var gen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=Hết hạn");
            // Using the current ticks gives a serial number that is unlikely to repeat across
            // runs.
            gen.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            gen.SetIssuerDN(name);
            gen.SetSubjectDN(name);
            gen.SetNotBefore(DateTime.UtcNow.AddYears(-2));
            gen.SetNotAfter(DateTime.UtcNow.AddYears(-1));
            gen.SetPublicKey(pair.Public);
            // Only the encoded certificate is kept, without a private key. It only needs to appear
            // in the certificate list.
            X509Certificate2 expired = new X509Certificate2(gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private)).GetEncoded());
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // Adding it to the current user's personal store makes the program's certificate list
            // offer it.
            store.Open(OpenFlags.ReadWrite);
            store.Add(expired);
            try
            {
                Click("button_SignPdf");
                TestEnv.AnswerDialog(expired).Wait();
                bool refused = false;
                // refused becomes true only if a message box opens after the expired certificate
                // is chosen.
                TestEnv.OnForm(f => f.GetType().Name == "MessageBoxForm", f => { refused = true; f.Close(); }).Wait();
                Assert.True(refused);
                // No file dialog may be visible, because the refusal has to stop the flow before
                // the open dialog.
                Assert.False(Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.GetType().Name == "DialogForm"));
            }
            finally
            {
                // Removing the certificate in finally keeps it out of later tests, even when an
                // assertion fails.
                store.Remove(expired);
            }
        }
    }
}
