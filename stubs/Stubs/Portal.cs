// Stand-in for the portal's SOAP service <domain>/SignUSB/WebService.asmx (document/literal, wrapped, namespace
// http://tempuri.org/): the four operations SignUSBToken's WebService calls, over the unsigned documents and PDFs
// of data/portal/ (each named by its guiid). It numbers and dates the documents it gives out, checks what comes
// back signed (SignedXml; CMS over a PDF's /ByteRange) and keeps it in Xml / Pdf and in data/portal/signed/.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Org.BouncyCastle.Cms;

namespace Stubs
{
    public static class Portal
    {
        public const int DefaultPort = 44380;
        static readonly XNamespace T = "http://tempuri.org/", Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly Dictionary<Guid, (int number, string templatecode, string series, DateTime date)> issued = new Dictionary<Guid, (int, string, string, DateTime)>();
        static readonly Dictionary<string, int> last = new Dictionary<string, int>();
        static string dir;

        /// <summary>Signed documents the portal accepted, by guiid.</summary>
        public static readonly ConcurrentDictionary<Guid, string> Xml = new ConcurrentDictionary<Guid, string>();
        public static readonly ConcurrentDictionary<Guid, byte[]> Pdf = new ConcurrentDictionary<Guid, byte[]>();

        public static void Start(int port)
        {
            dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "portal");
            Directory.CreateDirectory(Path.Combine(dir, "signed"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() => { while (true) { HttpListenerContext c = listener.GetContext(); ThreadPool.QueueUserWorkItem(_ => Serve(c)); } }) { IsBackground = true }.Start();
        }

        static void Serve(HttpListenerContext c)
        {
            XElement reply;
            try
            {
                // Anything but a POST to the service path gets a SOAP fault with status 500,
                // including the GET for the help page or for ?wsdl that an ASP.NET .asmx service
                // answers with HTML or its WSDL.
                if (c.Request.HttpMethod != "POST" || c.Request.Url.AbsolutePath != "/SignUSB/WebService.asmx")
                    throw new InvalidOperationException("No such operation: " + c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath);
                // The operation is chosen by the body's first element, and the SOAPAction header
                // is ignored, whereas an ASP.NET .asmx service routes on SOAPAction by default;
                // only the SOAP 1.1 envelope namespace is looked for, so a SOAP 1.2 request, which
                // .asmx also accepts, finds no Body and ends in a fault.
                XElement op = XDocument.Load(c.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                XElement ds = op.Element(T + "_datasign"), xd = op.Element(T + "_xmldata");
                object result;
                lock (issued)
                    switch (op.Name.LocalName)
                    {
                        case "SendDataSignXML": result = SendXml(xd); break;
                        case "ReceiveDataSignXML": result = ReceiveXml(xd); break;
                        case "SendDataSignTempaltePdf": result = SendPdf(ds); break;
                        case "ReceiveDataSignTempaltePdf": result = ReceivePdf(ds); break;
                        default: throw new InvalidOperationException("No such operation: " + op.Name);
                    }
                reply = new XElement(T + (op.Name.LocalName + "Response"), new XElement(T + (op.Name.LocalName + "Result"), result));
            }
            catch (Exception e)
            {
                c.Response.StatusCode = 500;
                reply = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", reply)).ToString(SaveOptions.DisableFormatting));
            c.Response.ContentType = "text/xml; charset=utf-8";
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
        }

        static XElement E(string name, object value) => value == null ? null : new XElement(T + name, value);

        static string Document(Guid id) => File.ReadAllText(Path.Combine(dir, id.ToString("N") + ".xml"));

        /// <summary>Gives the document with its number and dates (status 0), or only the status once it is stored.
        /// A cash-register invoice that comes back with its first signature is given again inside the message
        /// (TDiep) that carries it, for the second signature.</summary>
        static object[] SendXml(XElement xd)
        {
            Guid id = (Guid)xd.Element(T + "guiid");
            if (Xml.ContainsKey(id))
                return Data(id, null, 1);
            string doc = Document(id), signed = (string)xd.Element(T + "xmlsign");
            if (signed != null && Cash(id))
            {
                if (!Checked(id, signed))
                    return Data(id, null, 2);
                XDocument message = Directory.GetFiles(dir, "*.xml").Select(f => XDocument.Load(f)).First(d => d.Root.Name == "TDiep");
                message.Root.Element("DLieu").Add(XElement.Parse(signed));
                doc = message.Root.ToString(SaveOptions.DisableFormatting);
            }
            return Data(id, doc, 0);
        }

        static bool Cash(Guid id) => XDocument.Parse(Document(id)).Descendants("THDon").Any(t => t.Value.Contains("khởi tạo từ máy tính tiền"));

        static object[] Data(Guid id, string xml, int status)
        {
            if (!issued.TryGetValue(id, out var i))
            {
                XElement head = XDocument.Parse(Document(id)).Root.Elements().First().Element("TTChung");
                string templatecode = head?.Elements().FirstOrDefault(e => e.Name.LocalName.StartsWith("KHMS"))?.Value;
                string series = head?.Elements().FirstOrDefault(e => e.Name.LocalName.StartsWith("KH") && !e.Name.LocalName.StartsWith("KHMS"))?.Value;
                int number = 0;
                if (series != null)
                    last[templatecode + series] = number = (last.TryGetValue(templatecode + series, out int n) ? n : 0) + 1;
                issued[id] = i = (number, templatecode, series, DateTime.Now);
            }
            return new object[] { E("guiid", id), E("number", i.number), E("templatecode", i.templatecode), E("invoiceSeries", i.series),
                E("date", i.date), E("dateCreate", i.date.Date), E("xmlsign", xml), E("status", status) };
        }

        /// <summary>Stores the signed document (1) when it is the one given out (a cash-register invoice: inside its
        /// message) and all its signatures verify, else 2.</summary>
        static int ReceiveXml(XElement xd)
        {
            Guid id = (Guid)xd.Element(T + "guiid");
            string xml = (string)xd.Element(T + "xmlsign");
            if (!issued.ContainsKey(id) || xml == null || !Checked(id, xml) || Cash(id) != xml.StartsWith("<TDiep"))
                return 2;
            Xml[id] = xml;
            File.WriteAllText(Path.Combine(dir, "signed", id.ToString("N") + ".xml"), xml);
            return 1;
        }

        static bool Checked(Guid id, string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            List<XmlElement> signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).Cast<XmlElement>().ToList();
            return doc.SelectSingleNode("//*[@Id='SigningData-" + id.ToString("N") + "']") != null && signatures.Count > 0 && signatures.All(s => Verify(s) != null);
        }

        /// <summary>The certificate carried in an XML signature, when the signature verifies under it; else null.</summary>
        public static X509Certificate2 Verify(XmlElement signature)
        {
            SignedXml signedXml = new SignedXml(signature.OwnerDocument);
            signedXml.LoadXml(signature);
            X509Certificate2 cert = signedXml.KeyInfo.OfType<KeyInfoX509Data>().Select(d => d.Certificates.Cast<X509Certificate2>().FirstOrDefault()).FirstOrDefault();
            return cert != null && signedXml.CheckSignature(cert, true) ? cert : null;
        }

        /// <summary>Fills lpdfsign with the requested invoices' PDFs the portal holds (others are left out).</summary>
        static IEnumerable<XElement> SendPdf(XElement ds)
        {
            foreach (XElement p in ds.Element(T + "lpdfsign")?.Elements(T + "PdfData").ToList() ?? new List<XElement>())
            {
                Guid id = (Guid)p.Element(T + "guiid");
                string file = Path.Combine(dir, id.ToString("N") + ".pdf");
                if (!File.Exists(file))
                {
                    p.Remove();
                    continue;
                }
                object[] data = Data(id, null, 0);
                p.ReplaceNodes(data[0], data[2], data[3], E("pdfsign", Convert.ToBase64String(File.ReadAllBytes(file))), E("status", 0));
            }
            return ds.Elements();
        }

        /// <summary>Stores each PDF whose signature verifies; 1 when all do, else 2.</summary>
        static int ReceivePdf(XElement ds)
        {
            List<XElement> list = ds.Element(T + "lpdfsign")?.Elements(T + "PdfData").ToList() ?? new List<XElement>();
            int stored = 0;
            foreach (XElement p in list)
            {
                Guid id = (Guid)p.Element(T + "guiid");
                string b64 = (string)p.Element(T + "pdfsign");
                byte[] pdf = b64 == null ? null : Convert.FromBase64String(b64);
                if (pdf == null || VerifyPdf(pdf) == null)
                    continue;
                Pdf[id] = pdf;
                File.WriteAllBytes(Path.Combine(dir, "signed", id.ToString("N") + ".pdf"), pdf);
                stored++;
            }
            return list.Count > 0 && stored == list.Count ? 1 : 2;
        }

        /// <summary>The signer's certificate of a PDF's last signature, when its CMS verifies over the /ByteRange and
        /// that range covers the whole file; else null.</summary>
        public static X509Certificate2 VerifyPdf(byte[] pdf)
        {
            string text = Encoding.GetEncoding(28591).GetString(pdf);
            Match m = Regex.Matches(text, @"/ByteRange\s*\[\s*(\d+)\s+(\d+)\s+(\d+)\s+(\d+)\s*\]").Cast<Match>().LastOrDefault();
            if (m == null)
                return null;
            int[] r = Enumerable.Range(1, 4).Select(g => int.Parse(m.Groups[g].Value)).ToArray();
            if (r[0] != 0 || r[2] + r[3] != pdf.Length || r[1] >= r[2])
                return null;
            byte[] signedBytes = pdf.Take(r[1]).Concat(pdf.Skip(r[2]).Take(r[3])).ToArray();
            byte[] contents = Org.BouncyCastle.Utilities.Encoders.Hex.Decode(text.Substring(r[1] + 1, r[2] - r[1] - 2));
            CmsSignedData cms = new CmsSignedData(new CmsProcessableByteArray(signedBytes), contents);
            foreach (SignerInformation signer in cms.GetSignerInfos().GetSigners())
                foreach (Org.BouncyCastle.X509.X509Certificate cert in cms.GetCertificates("Collection").GetMatches(signer.SignerID))
                    if (signer.Verify(cert))
                        return new X509Certificate2(cert.GetEncoded());
            return null;
        }
    }
}
