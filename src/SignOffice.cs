/*
 * Signs an Office Open XML document in two separate ways. check drives Word through COM: it opens
 * a fixed .docx, adds a signature line that shows the sign date, then saves and quits.
 * AddSignature1 opens the same file as a System.IO.Packaging package and applies an XML digital
 * signature with the given certificate. It gets the parts and relationships to sign from
 * AddSignableItems, which walks outward from the package's officeDocument relationships. The two
 * public methods share no state, and each one opens the file itself.
 */
using Microsoft.Office.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace SignUSBToken
{
    public class SignOffice
    {
        public void check()
        {
            Microsoft.Office.Interop.Word.Application word = new Microsoft.Office.Interop.Word.Application();
            object file = @"C:\Users\user1\Desktop\ky\1.docx";
            object missignObj = System.Reflection.Missing.Value;

            Microsoft.Office.Interop.Word.Document worddoc = word.Documents.Open(ref file, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj, ref missignObj);

            String SignatureProviderId = "{00000000-0000-0000-0000-000000000000}";
            try
            {
                // The signature set is read from ActiveDocument, so Word has to be activated first
                // for that to be the document just opened.
                word.Activate();
                SignatureSet signatures = word.ActiveDocument.Signatures;
                signatures.ShowSignaturesPane = false;
                Signature signatureLine = signatures.AddSignatureLine(SignatureProviderId);
                signatureLine.Setup.ShowSignDate = true;
            }
            catch (Exception ex)
            {

            }
            // Documents.Save with missing arguments saves every document open in this Word
            // instance.
            word.Documents.Save(ref missignObj, ref missignObj);
            word.Quit(ref missignObj, ref missignObj, ref missignObj);
        }



        /// <summary>
        /// Adds a selector for each relationship it reaches, but follows only internal targets. The
        /// Contains check means a part reached by two relationships gets two selectors yet is
        /// listed and descended into once, which also stops reference cycles.
        /// </summary>
        private void AddSignableItems(PackageRelationship relationship, List<Uri> partsToSign, List<PackageRelationshipSelector> relationshipsToSign)
        {
            PackageRelationshipSelector relationshipSelector = new PackageRelationshipSelector(relationship.SourceUri, PackageRelationshipSelectorType.Id, relationship.Id);
            relationshipsToSign.Add(relationshipSelector);
            if (relationship.TargetMode == TargetMode.Internal)
            {
                // Target URIs are relative to the source part, so they are resolved against
                // SourceUri to find the part.
                PackagePart part = relationship.Package.GetPart(PackUriHelper.ResolvePartUri(relationship.SourceUri, relationship.TargetUri));
                if (!partsToSign.Contains(part.Uri))
                {
                    partsToSign.Add(part.Uri);
                    foreach (PackageRelationship partRelationship in part.GetRelationships())
                        this.AddSignableItems(partRelationship, partsToSign, relationshipsToSign);
                }
            }
        }

        /// <summary>
        /// Returns true only if Sign and Close complete; any exception gives false.
        /// </summary>
        public bool AddSignature1(X509Certificate2 certificate)
        {
            string fileName = "C:\\Users\\user1\\Desktop\\ky\\1.docx";
            bool signed;
            try
            {
                List<Uri> partsToSign = new List<Uri>();
                List<PackageRelationshipSelector> relationshipsToSign = new List<PackageRelationshipSelector>();
                Package package = Package.Open(fileName, FileMode.Open, FileAccess.ReadWrite);
                foreach (PackageRelationship relationship in package.GetRelationshipsByType("http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument"))
                {
                    this.AddSignableItems(relationship, partsToSign, relationshipsToSign);
                }
                PackageDigitalSignatureManager signatureManager = new PackageDigitalSignatureManager(package);
                // Embeds the certificate inside the signature part itself.
                signatureManager.CertificateOption = CertificateEmbeddingOption.InSignaturePart;
                // The relationship selectors gathered alongside are signed too, so the relationships
                // themselves cannot be changed unnoticed.
                signatureManager.Sign(partsToSign, certificate, relationshipsToSign);
                package.Close();
                signed = true;
            }
            catch (Exception ex)
            {
                signed = false;
            }
            return signed;
        }
    }
}
