// Stands for Microsoft Word reached through its Office interop (COM) types, which this machine can't have: a plain
// Word that opens the .docx at the path given, keeps the signature lines added to it, writes them into the document
// on Save (VML signature-line shapes in the main part, as Word saves them) and closes the file on Quit.
using Microsoft.Office.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Microsoft.Office.Core
{
    [ComImport, Guid("000C0300-0000-0000-C000-000000000046")]
    public interface _IMsoDispObj { }
}

namespace Microsoft.Office.Interop.Word
{
    [ComImport, Guid("0002096B-0000-0000-C000-000000000046")]
    public interface Document { SignatureSet Signatures { get; } }

    [ComImport, Guid("00020970-0000-0000-C000-000000000046"), CoClass(typeof(WordApplication))]
    public interface Application : _Application { }

    public class WordApplication : Application, Documents
    {
        readonly List<WordDocument> open = new List<WordDocument>();
        public string Name => "Microsoft Word";
        public Documents Documents => this;
        public Document ActiveDocument => open.Count > 0 ? open[open.Count - 1] : throw new COMException("This command is not available because no document is open.");
        /// <summary>
        /// Activate does nothing in this stub, while Word's Application.Activate brings the Word
        /// window to the front.
        /// </summary>
        public void Activate() { }
        public IEnumerator GetEnumerator() => open.GetEnumerator();
        /// <summary>
        /// Only FileName is read here, and the fifteen other arguments are ignored, while Word's
        /// Documents.Open acts on them (ReadOnly, PasswordDocument and the rest).
        /// </summary>
        public Document Open(ref object FileName, ref object a, ref object b, ref object c, ref object d, ref object e, ref object f, ref object g, ref object h, ref object i, ref object j, ref object k, ref object l, ref object m, ref object n, ref object o)
        {
            var doc = new WordDocument((string)FileName);
            open.Add(doc);
            return doc;
        }
        public void Save(ref object NoPrompt, ref object OriginalFormat) { open.ForEach(d => d.Save()); }
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            open.ForEach(d => d.Package.Close());
            open.Clear();
        }
    }

    public class WordDocument : Document, SignatureSet
    {
        public readonly Package Package;
        readonly List<SignatureLine> lines = new List<SignatureLine>();
        int saved;
        public WordDocument(string path)
        {
            if (!File.Exists(path)) throw new COMException("Sorry, we couldn't find your file. Was it moved, renamed, or deleted?\n(" + path + ")");
            Package = Package.Open(path, FileMode.Open, FileAccess.ReadWrite);
        }
        public SignatureSet Signatures => this;
        /// <summary>
        /// The setter drops its value in this stub, while in Word ShowSignaturesPane shows or hides
        /// the Signatures task pane.
        /// </summary>
        public bool ShowSignaturesPane { set { } }
        public IEnumerator GetEnumerator() => lines.GetEnumerator();
        public Signature AddSignatureLine(object varSigProv)
        {
            var line = new SignatureLine { Provider = varSigProv as string };
            lines.Add(line);
            return line;
        }
        public void Save()
        {
            var rel = Package.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument").First();
            var part = Package.GetPart(PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), rel.TargetUri));
            XDocument x;
            using (var s = part.GetStream()) x = XDocument.Load(s);
            XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main", v = "urn:schemas-microsoft-com:vml", o = "urn:schemas-microsoft-com:office:office";
            x.Root.SetAttributeValue(XNamespace.Xmlns + "v", v.NamespaceName);
            x.Root.SetAttributeValue(XNamespace.Xmlns + "o", o.NamespaceName);
            var body = x.Root.Element(w + "body");
            foreach (var l in lines.Skip(saved))
            {
                var p = new XElement(w + "p", new XElement(w + "r", new XElement(w + "pict", new XElement(v + "shape", new XAttribute("style", "width:192pt;height:96pt"),
                    new XElement(o + "signatureline", new XAttribute(v + "ext", "edit"), new XAttribute("id", l.Id.ToString("B").ToUpper()), new XAttribute("provid", l.Provider),
                        new XAttribute("issignatureline", "t"), new XAttribute("showsigndate", l.ShowSignDate ? "t" : "f"))))));
                var sect = body.Element(w + "sectPr");
                if (sect != null) sect.AddBeforeSelf(p); else body.Add(p);
            }
            using (var s = part.GetStream(FileMode.Create)) x.Save(s);
            Package.Flush();
            saved = lines.Count;
        }
    }

    public class SignatureLine : Signature, SignatureSetup
    {
        public readonly Guid Id = Guid.NewGuid();
        public string Provider;
        public SignatureSetup Setup => this;
        public bool ShowSignDate { get; set; }
    }
}
