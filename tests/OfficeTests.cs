/*
 * Checks SignOffice against small Word packages that are built on the fly. Each test runs with the
 * working folder switched to a new temporary folder, so the fixed document path lands there, and
 * Dispose deletes it. Because the working folder is shared by the whole process, this depends on
 * the assembly-wide setting in TestEnv that stops tests from running in parallel. MakeDocx writes
 * the package, SignOffice acts on it, and the test reopens the package with System.IO.Packaging to
 * inspect what was added.
 */
using SignUSBToken;
using SignUSBToken.Tests;
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

// SignOffice's fixed Windows path names, under Mono, a file in the working folder: each test gets a fresh one.
public class OfficeTests : IDisposable
{
    /// <summary>
    /// W is the WordprocessingML main namespace, used for every w: element written below.
    /// </summary>
    const string Docx = @"C:\Users\user1\Desktop\ky\1.docx", W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
    /// <summary>
    /// Rels is the shared prefix of the Open XML relationship-type and namespace URIs, and each use
    /// appends its own tail.
    /// </summary>
    const string Rels = "http://schemas.openxmlformats.org/", Dsig = SignedXml.XmlDsigNamespaceUrl;
    /// <summary>
    /// Field initializers run before the constructor body, so home still holds the original working
    /// folder and Dispose can restore it.
    /// </summary>
    readonly string home = Environment.CurrentDirectory, dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public OfficeTests() { Environment.CurrentDirectory = dir; }
    /// <summary>
    /// The working folder is restored before dir is deleted, so the process never sits inside a
    /// folder that no longer exists.
    /// </summary>
    public void Dispose() { Environment.CurrentDirectory = home; Directory.Delete(dir, true); }

    /// <summary>
    /// Creates a part of the given content type and writes the XML text into it. Disposing the
    /// writer flushes and closes the part stream before the part is returned.
    /// </summary>
    static PackagePart Part(Package p, string name, string type, string xml)
    {
        var part = p.CreatePart(new Uri(name, UriKind.Relative), type);
        using (var w = new StreamWriter(part.GetStream())) w.Write(xml);
        return part;
    }

    // Main document with its styles part, and core properties hanging off the package only.
    static void MakeDocx()
    {
        // FileMode.Create replaces any file left at the path. Disposing the package at the end of
        // the block writes the content types and relationship parts to disk.
        using (var p = Package.Open(Docx, FileMode.Create))
        {
            var doc = Part(p, "/word/document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml",
                "<w:document xmlns:w=\"" + W + "\"><w:body><w:p><w:r><w:t>Hợp đồng</w:t></w:r></w:p><w:sectPr/></w:body></w:document>");
            var styles = Part(p, "/word/styles.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml", "<w:styles xmlns:w=\"" + W + "\"/>");
            // The styles part is reachable only through the main document's relationship, so the
            // signer has a second hop to follow.
            doc.CreateRelationship(styles.Uri, TargetMode.Internal, Rels + "officeDocument/2006/relationships/styles");
            p.CreateRelationship(doc.Uri, TargetMode.Internal, Rels + "officeDocument/2006/relationships/officeDocument");
            var core = Part(p, "/docProps/core.xml", "application/vnd.openxmlformats-package.core-properties+xml", "<cp:coreProperties xmlns:cp=\"" + Rels + "package/2006/metadata/core-properties\"/>");
            p.CreateRelationship(core.Uri, TargetMode.Internal, Rels + "package/2006/relationships/metadata/core-properties");
        }
    }

    /// <summary>
    /// Relationship targets are stored relative to their source part. Resolving against SourceUri
    /// gives the absolute part URI: for example, a target of styles.xml from /word/document.xml
    /// resolves to /word/styles.xml.
    /// </summary>
    static Uri Target(PackageRelationship r) => PackUriHelper.ResolvePartUri(r.SourceUri, r.TargetUri);

    [Fact]
    public void AddSignature1SignsThePartsReachableFromTheMainDocument()
    {
        MakeDocx();
        Assert.True(new SignOffice().AddSignature1(TestEnv.Token));
        using (var p = Package.Open(Docx, FileMode.Open, FileAccess.Read))
        {
            // The signature is found the way a reader finds it: first the package-level origin
            // relationship, then the origin part's signature relationship. Single fails the test
            // unless there is exactly one of each.
            var origin = Target(p.GetRelationshipsByType(Rels + "package/2006/relationships/digital-signature/origin").Single());
            var sig = Target(p.GetPart(origin).GetRelationshipsByType(Rels + "package/2006/relationships/digital-signature/signature").Single());
            // Whitespace is kept so that the canonicalised bytes match the ones that were signed.
            var xml = new XmlDocument { PreserveWhitespace = true };
            using (var s = p.GetPart(sig).GetStream()) xml.Load(s);
            var signed = new SignedXml(xml);
            signed.LoadXml(xml.DocumentElement);
            // The certificate is read from the KeyInfo inside the signature, so this also proves
            // the signer embedded the token's certificate there.
            var cert = new X509Certificate2(Convert.FromBase64String(xml.GetElementsByTagName("X509Certificate", Dsig)[0].InnerText));
            Assert.Equal(TestEnv.Token.Thumbprint, cert.Thumbprint);
            // Passing true checks the signature value against the certificate's key only, without
            // building or validating a certificate chain.
            Assert.True(signed.CheckSignature(cert, true));
            // Only the first Manifest is read, and each of its child elements is one Reference.
            var refs = xml.GetElementsByTagName("Manifest", Dsig)[0].ChildNodes.Cast<XmlElement>().ToList();
            // Anything after a question mark in a reference URI is cut off before comparing. The
            // expected order is the two content parts first, then the two relationship parts.
            Assert.Equal(new[] { "/word/document.xml", "/word/styles.xml", "/_rels/.rels", "/word/_rels/document.xml.rels" }, refs.Select(r => r.GetAttribute("URI").Split('?')[0]));
            // The relationships walked through are signed as well, each in the relationship part of its source.
            var walked = new[] { p.GetRelationshipsByType(Rels + "officeDocument/2006/relationships/officeDocument").Single().Id,
                p.GetPart(new Uri("/word/document.xml", UriKind.Relative)).GetRelationships().Single().Id };
            // For the two relationship-part references, the SourceId of each RelationshipReference
            // must name the relationship the walk followed, in the same order.
            Assert.Equal(walked, refs.Skip(2).Select(r => r.GetElementsByTagName("RelationshipReference", Rels + "package/2006/digital-signature")[0].Attributes["SourceId"].Value));
            // The two content parts are hashed again with SHA-1 and compared with the stored
            // digests, so a part that was changed after signing fails here.
            foreach (var r in refs.Take(2))
                using (var s = p.GetPart(new Uri(r.GetAttribute("URI").Split('?')[0], UriKind.Relative)).GetStream())
                    Assert.Equal(Convert.ToBase64String(SHA1.Create().ComputeHash(s)), r["DigestValue", Dsig].InnerText);
        }
    }

    [Fact]
    public void AddSignature1FailsOnAFileThatIsNoPackage()
    {
        // A plain text file cannot be opened as a package. AddSignature1 must report this by
        // returning false, since an exception would fail the test.
        File.WriteAllText(Docx, "không phải tài liệu Word");
        Assert.False(new SignOffice().AddSignature1(TestEnv.Token));
    }

    [Fact]
    public void CheckAddsASignatureLineShowingTheSignDate()
    {
        MakeDocx();
        new SignOffice().check();
        // Opening for writing succeeds only once Word has quit and let the file go.
        using (var p = Package.Open(Docx, FileMode.Open, FileAccess.ReadWrite))
        {
            var xml = new XmlDocument();
            using (var s = p.GetPart(new Uri("/word/document.xml", UriKind.Relative)).GetStream()) xml.Load(s);
            // Single requires exactly one o:signatureline in the main document part. The value t
            // is the VML form of true.
            var line = xml.GetElementsByTagName("signatureline", "urn:schemas-microsoft-com:office:office").Cast<XmlElement>().Single();
            Assert.Equal("t", line.GetAttribute("showsigndate"));
            Assert.Equal("{00000000-0000-0000-0000-000000000000}", line.GetAttribute("provid"));
        }
    }
}
