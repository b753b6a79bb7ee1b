// Stands for WindowsBase's PackageDigitalSignatureManager and PackageRelationshipSelector, which throw
// NotImplementedException under Mono: signs parts and relationships of an OPC package (ECMA-376 Part 2 digital
// signature: origin part, XML signature part) through SignedXml.
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;

namespace System.IO.Packaging
{
    public class PackageDigitalSignature { }

    public sealed class PackageRelationshipSelector
    {
        /// <summary>
        /// The arguments are stored unchecked here, while the real constructor throws when the
        /// source URI or the selection criteria is null.
        /// </summary>
        public PackageRelationshipSelector(Uri sourceUri, PackageRelationshipSelectorType selectorType, string selectionCriteria)
        {
            SourceUri = sourceUri;
            SelectorType = selectorType;
            SelectionCriteria = selectionCriteria;
        }
        public Uri SourceUri { get; }
        public PackageRelationshipSelectorType SelectorType { get; }
        public string SelectionCriteria { get; }
    }

    public sealed class PackageDigitalSignatureManager
    {
        const string Rel = "http://schemas.openxmlformats.org/package/2006/relationships/digital-signature/", Ct = "application/vnd.openxmlformats-package.digital-signature-";
        readonly Package package;
        public PackageDigitalSignatureManager(Package package) { this.package = package; }
        public CertificateEmbeddingOption CertificateOption { get; set; }

        public PackageDigitalSignature Sign(IEnumerable<Uri> parts, X509Certificate certificate, IEnumerable<PackageRelationshipSelector> relationshipSelectors)
        {
            // Only InSignaturePart is accepted in this stub. The real manager also handles the
            // other embedding options, including its default, InCertificatePart.
            if (CertificateOption != CertificateEmbeddingOption.InSignaturePart) throw new NotSupportedException();
            // Mono's Package reads a file that is no package as an empty one: there is nothing to sign then.
            if (!parts.Any()) throw new ArgumentException("Nothing to sign.", nameof(parts));
            XNamespace d = SignedXml.XmlDsigNamespaceUrl, m = "http://schemas.openxmlformats.org/package/2006/digital-signature";
            var obj = new XElement(d + "Object", new XAttribute("Id", "idPackageObject"),
                new XElement(d + "Manifest", parts.Select(u =>
                {
                    // Part digests are always SHA-1 here. The real manager takes the digest method
                    // from its HashAlgorithm property, which only defaults to SHA-1.
                    var part = package.GetPart(u);
                    using (var s = part.GetStream())
                        return new XElement(d + "Reference", new XAttribute("URI", u + "?ContentType=" + part.ContentType),
                            new XElement(d + "DigestMethod", new XAttribute("Algorithm", SignedXml.XmlDsigSHA1Url)),
                            new XElement(d + "DigestValue", Convert.ToBase64String(SHA1.Create().ComputeHash(s))));
                }), relationshipSelectors.GroupBy(r => r.SourceUri.OriginalString).Select(g => RelationshipReference(g.ToList(), d, m))),
                new XElement(d + "SignatureProperties", new XElement(d + "SignatureProperty", new XAttribute("Id", "idSignatureTime"), new XAttribute("Target", "#SignatureIdValue"),
                    new XElement(m + "SignatureTime", new XAttribute(XNamespace.Xmlns + "mdssi", m.NamespaceName),
                        new XElement(m + "Format", "YYYY-MM-DDThh:mm:ssTZD"), new XElement(m + "Value", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"))))));
            var doc = new XmlDocument();
            doc.LoadXml(obj.ToString());
            var data = new DataObject();
            data.LoadXml(doc.DocumentElement);
            var signed = new SignedXml { SigningKey = ((X509Certificate2)certificate).PrivateKey };
            signed.Signature.Id = "SignatureIdValue";
            signed.AddObject(data);
            signed.AddReference(new Reference("#idPackageObject") { Type = "http://www.w3.org/2000/09/xmldsig#Object" });
            signed.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
            signed.ComputeSignature();

            var root = new Uri("/", UriKind.Relative);
            var originRel = package.GetRelationshipsByType(Rel + "origin").FirstOrDefault();
            var origin = originRel != null ? package.GetPart(PackUriHelper.ResolvePartUri(root, originRel.TargetUri))
                : package.CreatePart(new Uri("/_xmlsignatures/origin.sigs", UriKind.Relative), Ct + "origin");
            if (originRel == null) package.CreateRelationship(origin.Uri, TargetMode.Internal, Rel + "origin");
            int n = 1;
            while (package.PartExists(new Uri("/_xmlsignatures/sig" + n + ".xml", UriKind.Relative))) n++;
            var sig = package.CreatePart(new Uri("/_xmlsignatures/sig" + n + ".xml", UriKind.Relative), Ct + "xmlsignature+xml");
            origin.CreateRelationship(sig.Uri, TargetMode.Internal, Rel + "signature");
            using (var s = sig.GetStream())
            using (var w = XmlWriter.Create(s))
                signed.GetXml().WriteTo(w);
            // This returns a bare object, whereas the real Sign returns one describing the new
            // signature, such as its signer and signing time.
            return new PackageDigitalSignature();
        }

        // One source's relationship part through the relationship transform (ECMA-376 Part 2): only the selected
        // relationships, ordered by Id, with TargetMode written out, then canonical XML.
        XElement RelationshipReference(List<PackageRelationshipSelector> selectors, XNamespace d, XNamespace m)
        {
            Uri source = selectors[0].SourceUri;
            XNamespace r = "http://schemas.openxmlformats.org/package/2006/relationships";
            var relationships = source.OriginalString == "/" ? package.GetRelationships() : package.GetPart(source).GetRelationships();
            var chosen = relationships.Where(rel => selectors.Any(sel => sel.SelectorType == PackageRelationshipSelectorType.Id ? rel.Id == sel.SelectionCriteria : rel.RelationshipType == sel.SelectionCriteria));
            var doc = new XmlDocument();
            doc.LoadXml(new XElement(r + "Relationships", chosen.OrderBy(rel => rel.Id, StringComparer.Ordinal).Select(rel => new XElement(r + "Relationship",
                new XAttribute("Id", rel.Id), new XAttribute("Target", rel.TargetUri.OriginalString), new XAttribute("TargetMode", rel.TargetMode), new XAttribute("Type", rel.RelationshipType)))).ToString());
            var c14n = new XmlDsigC14NTransform();
            c14n.LoadInput(doc);
            return new XElement(d + "Reference", new XAttribute("URI", PackUriHelper.GetRelationshipPartUri(source) + "?ContentType=application/vnd.openxmlformats-package.relationships+xml"),
                new XElement(d + "Transforms",
                    new XElement(d + "Transform", new XAttribute("Algorithm", "http://schemas.openxmlformats.org/package/2006/RelationshipTransform"), new XAttribute(XNamespace.Xmlns + "mdssi", m.NamespaceName),
                        selectors.Select(sel => sel.SelectorType == PackageRelationshipSelectorType.Id ? new XElement(m + "RelationshipReference", new XAttribute("SourceId", sel.SelectionCriteria))
                            : new XElement(m + "RelationshipsGroupReference", new XAttribute("SourceType", sel.SelectionCriteria)))),
                    new XElement(d + "Transform", new XAttribute("Algorithm", SignedXml.XmlDsigC14NTransformUrl))),
                new XElement(d + "DigestMethod", new XAttribute("Algorithm", SignedXml.XmlDsigSHA1Url)),
                new XElement(d + "DigestValue", Convert.ToBase64String(SHA1.Create().ComputeHash((Stream)c14n.GetOutput(typeof(Stream))))));
        }
    }
}
