/*
 * Loads an XML string into an XmlDocument, optionally writes an invoice number and dates into
 * fixed elements, and attaches an XML-DSig RSA signature made with the certificate's private key
 * under a fixed signer element. Each public method is a standalone variant that differs in root
 * path, signer element, SHA-1 versus SHA-256, and whether a signed SigningTime object is added. In
 * the SigningTime variants, a DataObject wraps SignatureProperties/SignatureProperty/SigningTime,
 * and a second Reference digests that object by its Id, so the time is covered by the signature.
 * Every content edit happens before ComputeSignature, and the signature element is imported and
 * appended only afterwards. Calls share no state apart from the CryptoConfig algorithm
 * registration.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace SignUSBToken
{
	/// <summary>
	/// Stateless holder of signing routines. Each call parses its own document and returns it with
	/// the Signature element appended.
	/// </summary>
	public static class SignXML
	{
		/// <summary>
		/// Signs either a TDiep message or an HDon invoice with RSA-SHA1 and SHA-1 digests,
		/// choosing the branch by whether the root is TDiep. Two references are signed: the data
		/// element found by Id, and the SigningTime object. Each node fetched with SelectSingleNode
		/// and then used must exist; otherwise the next member access throws
		/// NullReferenceException.
		/// </summary>
		public static XmlDocument SignNBanSHA1(X509Certificate2 cert, string _id, string _xml, int _numberinvoice, DateTime _date, DateTime _datecreate, string _datatype)
		{
			// A fresh GUID in "N" form (32 hex digits, no hyphens) keeps the object Id unique per
			// call. The same string is both the DataObject Id and signingTimeReference's URI, so the two
			// must stay in step.
			string signingTimeId = "SigningTime-" + Guid.NewGuid().ToString("N");
			// The serial number is lowercased, so serial "AB12" gives "Signature-ab12". Every
			// signature made with one certificate gets this same Id, and SignatureProperty's
			// Target points back at it.
			string signatureId = "Signature-" + cert.SerialNumber.ToLower();
			XmlDocument doc = new XmlDocument();
			XmlReader reader = XmlReader.Create(new StringReader(_xml));

			// XmlDocument.PreserveWhitespace is left false, so insignificant whitespace is dropped
			// on load. The digests cover that form, so the returned document must be written out
			// without reformatting.
			doc.Load(reader);

			// The path is absolute, so this matches only when TDiep is the document element. Any
			// other root is handled as an HDon invoice.
			if (doc.SelectSingleNode("/TDiep") != null)
			{
				SignedXml signedXml = new SignedXml(doc);

				// The certificate must carry a private key usable for RSA signing;
				// ComputeSignature needs it.
				signedXml.SigningKey = cert.PrivateKey;
				signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
				signedXml.Signature.Id = signatureId;

				// The empty URI is only a starting value; Uri is overwritten below to point at an
				// element Id.
				Reference reference = new Reference(string.Empty);
				XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();

				// The enveloped transform removes the Signature element from what the reference
				// selects. Because of this, a signature placed inside the referenced element does
				// not change this digest.
				reference.AddTransform(env);
				reference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
				// Reads the Id attribute of TDiep/DLieu, so Id "D1" gives "#D1". A missing DLieu
				// element or Id attribute throws NullReferenceException.
				reference.Uri = "#" + doc.SelectSingleNode("TDiep/DLieu").Attributes["Id"].Value;

				Reference signingTimeReference = new Reference(string.Empty);

				signingTimeReference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
				// This reference has no transform. It digests the Object element whose Id matches,
				// which SignedXml finds among the signature's objects.
				signingTimeReference.Uri = "#" + signingTimeId;

				// References appear in SignedInfo in the order they are added: data first, then
				// signing time.
				signedXml.AddReference(reference);
				signedXml.AddReference(signingTimeReference);

				// These elements are created by doc but never inserted into its tree; they exist
				// only inside the DataObject.
				XmlElement signatureProperties = doc.CreateElement("SignatureProperties", "http://www.w3.org/2000/09/xmldsig#");
				XmlElement signatureProperty = doc.CreateElement("SignatureProperty", "http://www.w3.org/2000/09/xmldsig#");

				// Links the property to the Signature element through the Id set on
				// signedXml.Signature.
				signatureProperty.SetAttribute("Target", "#" + signatureId);

				XmlElement signingTime = doc.CreateElement("SigningTime", "http://www.w3.org/2000/09/xmldsig#");

				// No time-zone designator is written, so _date's Kind does not appear in the text.
				signingTime.InnerText = _date.ToString("yyyy-MM-ddTHH:mm:ss");
				signatureProperty.AppendChild(signingTime);
				signatureProperties.AppendChild(signatureProperty);
				// Add an Object to the XMLSignatureObject containing the signed
				// SigningTime element.
				DataObject SigningTimeObject = new DataObject();

				SigningTimeObject.Id = signingTimeId;
				// SelectNodes(".") returns a list holding only the SignatureProperties element
				// itself, so the Object wraps that element whole.
				SigningTimeObject.Data = signatureProperties.SelectNodes(".");
				// Add the object to the signature.
				signedXml.AddObject(SigningTimeObject);

				KeyInfo keyInfo = new KeyInfo();
				KeyInfoX509Data clause = new KeyInfoX509Data(cert);

				// Besides the certificate itself, the X509Data carries the subject's distinguished
				// name as X509SubjectName.
				clause.AddSubjectName(cert.SubjectName.Name);
				keyInfo.AddClause(clause);
				signedXml.KeyInfo = keyInfo;
				// Must run after every reference, object and KeyInfo is set. It resolves both
				// references, digests them, and signs SignedInfo.
				signedXml.ComputeSignature();

				XmlElement xmlDigitalSignature = signedXml.GetXml();
				// GetXml builds the Signature in a separate XmlDocument, so it must be imported
				// into doc before it can be appended.
				XmlNode newNode = doc.ImportNode(xmlDigitalSignature, true);
				XmlNode signerNode = doc.SelectSingleNode("/TDiep/CKSNNT");

				// The append happens after signing, so the Signature element itself is not part of
				// what was digested.
				signerNode.AppendChild(newNode);
			}
			else
			{
				// Invoice branch. The number and creation date are written before signing, so the
				// digest covers them.
				XmlNode node = doc.SelectSingleNode("/HDon/DLHDon/TTChung/SHDon");

				// D7 zero-pads to at least seven digits: 42 becomes "0000042". A longer value is
				// kept whole, and a negative one keeps its sign, so -42 gives "-0000042".
				node.InnerText = _numberinvoice.ToString("D7");

				// The lookup starts from DocumentElement, but the path is absolute, so it still
				// resolves from the document root.
				XmlNode tthdon = doc.DocumentElement.SelectSingleNode("/HDon/DLHDon/TTChung/THDon");

				if (tthdon != null)
				{
					// When THDon contains this exact phrase, the number is rewritten with eight
					// digits, so 42 becomes "00000042". Contains is ordinal and case-sensitive.
					if (tthdon.InnerText.Contains("khởi tạo từ máy tính tiền"))
					{
						node.InnerText = _numberinvoice.ToString("D8");
					}
				}

				// The "xml8" data type also forces eight digits. Either condition is enough on its
				// own, and both give the same text.
				if (_datatype == "xml8")
					node.InnerText = _numberinvoice.ToString("D8");

				XmlNode nlap = doc.SelectSingleNode("/HDon/DLHDon/TTChung/NLap");

				// Only the date part of _datecreate is written; the time of day is discarded.
				nlap.InnerText = _datecreate.ToString("yyyy-MM-dd");

				SignedXml signedXml = new SignedXml(doc);

				signedXml.SigningKey = cert.PrivateKey;
				signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
				signedXml.Signature.Id = signatureId;

				Reference reference = new Reference(string.Empty);
				XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();

				reference.AddTransform(env);
				reference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
				// Unlike the TDiep branch, the target Id is built from _id instead of being read
				// from the document. An element with Id "SigningData-" + _id must therefore exist,
				// or the reference cannot be resolved during ComputeSignature.
				reference.Uri = "#SigningData-" + _id;

				Reference signingTimeReference = new Reference(string.Empty);

				signingTimeReference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
				// This points at the DataObject given the same signingTimeId below; changing one
				// without the other breaks resolution.
				signingTimeReference.Uri = "#" + signingTimeId;

				signedXml.AddReference(reference);
				signedXml.AddReference(signingTimeReference);

				XmlElement signatureProperties = doc.CreateElement("SignatureProperties", "http://www.w3.org/2000/09/xmldsig#");
				XmlElement signatureProperty = doc.CreateElement("SignatureProperty", "http://www.w3.org/2000/09/xmldsig#");

				signatureProperty.SetAttribute("Target", "#" + signatureId);

				XmlElement signingTime = doc.CreateElement("SigningTime", "http://www.w3.org/2000/09/xmldsig#");

				signingTime.InnerText = _date.ToString("yyyy-MM-ddTHH:mm:ss");
				signatureProperty.AppendChild(signingTime);
				signatureProperties.AppendChild(signatureProperty);
				// Add an Object to the XMLSignatureObject containing the signed
				// SigningTime element.
				DataObject SigningTimeObject = new DataObject();

				SigningTimeObject.Id = signingTimeId;
				SigningTimeObject.Data = signatureProperties.SelectNodes(".");
				// Add the object to the signature.
				signedXml.AddObject(SigningTimeObject);
				
				KeyInfo keyInfo = new KeyInfo();
				KeyInfoX509Data clause = new KeyInfoX509Data(cert);

				clause.AddSubjectName(cert.SubjectName.Name);
				keyInfo.AddClause(clause);
				signedXml.KeyInfo = keyInfo;
				// The number, the date and both references are all in place before this call, so
				// the signature covers them.
				signedXml.ComputeSignature();
				XmlElement xmlDigitalSignature = signedXml.GetXml();
				XmlNode newNode = doc.ImportNode(xmlDigitalSignature, true);
				// The signature goes under DSCKS/NBan, which must already exist in the input.
				XmlNode signerNode = doc.SelectSingleNode("/HDon/DSCKS/NBan");

				signerNode.AppendChild(newNode);
			}

			return doc;
		}

		/// <summary>
		/// Applies the same SHA-1 two-reference scheme as SignNBanSHA1's invoice branch to a CTu
		/// document. SCTu gets the seven-digit number, NLap gets the creation date, and the
		/// signature goes under /CTu/DSCKS/TCTTNhap. This method has no eight-digit case.
		/// </summary>
		public static XmlDocument SignNBanSHA1DeductionCertification(X509Certificate2 cert, string _id, string _xml, int _numberinvoice, DateTime _date, DateTime _datecreate)
		{
			string signingTimeId = "SigningTime-" + Guid.NewGuid().ToString("N");
			string signatureId = "Signature-" + cert.SerialNumber.ToLower();
			XmlDocument doc = new XmlDocument();
			XmlReader reader = XmlReader.Create(new StringReader(_xml));

			doc.Load(reader);
			
			XmlNode node = doc.SelectSingleNode("/CTu/DLCTu/TTChung/SCTu");

			// For example, 123 becomes "0000123"; the number is always padded to at least seven
			// digits here.
			node.InnerText = _numberinvoice.ToString("D7");

			XmlNode nlap = doc.SelectSingleNode("/CTu/DLCTu/TTChung/NLap");

			nlap.InnerText = _datecreate.ToString("yyyy-MM-dd");

			SignedXml signedXml = new SignedXml(doc);

			signedXml.SigningKey = cert.PrivateKey;
			signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
			signedXml.Signature.Id = signatureId;

			Reference reference = new Reference(string.Empty);
			XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();

			reference.AddTransform(env);
			reference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
			// An element with Id "SigningData-" + _id must exist in the CTu document for this
			// reference to resolve.
			reference.Uri = "#SigningData-" + _id;

			Reference signingTimeReference = new Reference(string.Empty);

			signingTimeReference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
			signingTimeReference.Uri = "#" + signingTimeId;

			signedXml.AddReference(reference);
			signedXml.AddReference(signingTimeReference);

			XmlElement signatureProperties = doc.CreateElement("SignatureProperties", "http://www.w3.org/2000/09/xmldsig#");
			XmlElement signatureProperty = doc.CreateElement("SignatureProperty", "http://www.w3.org/2000/09/xmldsig#");

			signatureProperty.SetAttribute("Target", "#" + signatureId);

			XmlElement signingTime = doc.CreateElement("SigningTime", "http://www.w3.org/2000/09/xmldsig#");

			signingTime.InnerText = _date.ToString("yyyy-MM-ddTHH:mm:ss");
			signatureProperty.AppendChild(signingTime);
			signatureProperties.AppendChild(signatureProperty);
			// Add an Object to the XMLSignatureObject containing the signed
			// SigningTime element.
			DataObject SigningTimeObject = new DataObject();

			SigningTimeObject.Id = signingTimeId;
			// As in the other SHA-1 variants, the Object's content is the detached
			// SignatureProperties element, and its Id matches signingTimeReference.
			SigningTimeObject.Data = signatureProperties.SelectNodes(".");
			// Add the object to the signature.
			signedXml.AddObject(SigningTimeObject);
			
			KeyInfo keyInfo = new KeyInfo();
			KeyInfoX509Data clause = new KeyInfoX509Data(cert);

			clause.AddSubjectName(cert.SubjectName.Name);
			keyInfo.AddClause(clause);
			signedXml.KeyInfo = keyInfo;
			signedXml.ComputeSignature();
			XmlElement xmlDigitalSignature = signedXml.GetXml();
			XmlNode newNode = doc.ImportNode(xmlDigitalSignature, true);
			// TCTTNhap must already exist under /CTu/DSCKS; a null result throws on the
			// AppendChild below.
			XmlNode signerNode = doc.SelectSingleNode("/CTu/DSCKS/TCTTNhap");

			signerNode.AppendChild(newNode);

			return doc;
		}
		
		/// <summary>
		/// SHA-256 invoice variant. It writes SHDon and NLap, then signs the whole document (empty
		/// URI) plus a SigningTime object with RSA-SHA256 and SHA-256 digests. The signature goes
		/// under /HDon/DSCKS/NBan. Unlike the SHA-1 variants, its SignatureProperty has no Target
		/// attribute.
		/// </summary>
		public static XmlDocument SignNBanSigningTime(X509Certificate2 cert, string _xml, int _numberinvoice, DateTime _date, DateTime _datecreate)
		{
			// Registers the signature description type under the rsa-sha256 URI, so SignedXml can
			// map SignatureMethod to an implementation. It runs on each call and must come before
			// ComputeSignature.
			CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), new string[]
			{
				"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"
			});

			XmlDocument doc = new XmlDocument();
			XmlReader reader = XmlReader.Create(new StringReader(_xml));
			
			doc.Load(reader);

			XmlNode node = doc.SelectSingleNode("/HDon/DLHDon/TTChung/SHDon");

			node.InnerText = _numberinvoice.ToString("D7");
			
			XmlNode nlap = doc.SelectSingleNode("/HDon/DLHDon/TTChung/NLap");

			nlap.InnerText = _datecreate.ToString("yyyy-MM-dd");
			
			SignedXml signedXml = new SignedXml(doc);

			signedXml.SigningKey = cert.PrivateKey;
			signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
			// The Id is built inline here, with the same "Signature-" plus lowercased serial form
			// as the SHA-1 methods.
			signedXml.Signature.Id = "Signature-" + cert.SerialNumber.ToLower();
			
			// The empty URI selects the whole document. With the enveloped transform, this covers
			// everything except the Signature element.
			Reference reference = new Reference(string.Empty);
			XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();

			reference.AddTransform(env);
			reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
			signedXml.AddReference(reference);

			XmlElement signatureProperties = doc.CreateElement("SignatureProperties", "http://www.w3.org/2000/09/xmldsig#");
			XmlElement signatureProperty = doc.CreateElement("SignatureProperty", "http://www.w3.org/2000/09/xmldsig#");
			XmlElement signingTime = doc.CreateElement("SigningTime", "http://www.w3.org/2000/09/xmldsig#");

			signingTime.InnerText = _date.ToString("yyyy-MM-ddTHH:mm:ss");
			signatureProperty.AppendChild(signingTime);
			signatureProperties.AppendChild(signatureProperty);
			// Add an Object to the XMLSignatureObject containing the signed
			// SigningTime element.
			DataObject SigningTimeObject = new DataObject();
			// Set unique ID for XMLDSIG:Object tag, and bind it to the signature.

			SigningTimeObject.Id = "SigningTime-" + Guid.NewGuid().ToString("N");
			// The Object's Id is set just above, before the reference that needs it is built
			// below.
			SigningTimeObject.Data = signatureProperties.SelectNodes(".");
			// Add the object to the signature.
			signedXml.AddObject(SigningTimeObject);

			// This reference digests the SigningTime object, which binds the signing time to the
			// signature.
			Reference signingTimeReference = new Reference("#" + SigningTimeObject.Id);
			// Both digests in this method are SHA-256, matching the rsa-sha256 signature method.
			signingTimeReference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
			signedXml.AddReference(signingTimeReference);

			// Add the key to the signature.
			KeyInfo keyInfo = new KeyInfo();
			KeyInfoX509Data clause = new KeyInfoX509Data(cert);

			clause.AddSubjectName(cert.SubjectName.Name);

			keyInfo.AddClause(clause);
			signedXml.KeyInfo = keyInfo;
			signedXml.ComputeSignature();

			// Get the CKS XML representation.
			XmlElement xmlDigitalSignature = signedXml.GetXml();
			XmlNode newNode = doc.ImportNode(xmlDigitalSignature, true);
			// NBan must already exist; the signature is added as its last child.
			XmlNode signerNode = doc.SelectSingleNode("/HDon/DSCKS/NBan");

			signerNode.AppendChild(newNode);

			return doc;
		}

		/// <summary>
		/// Signs a TKhai document unchanged with RSA-SHA256, covering the whole document and a
		/// SigningTime object. The signature goes under /TKhai/DSCKS/NNT. _date feeds only
		/// SigningTime.
		/// </summary>
		public static XmlDocument SignRegistration(X509Certificate2 cert, string _xml, DateTime _date)
		{
			// The same per-call registration as in SignNBanSigningTime; it is needed before the
			// rsa-sha256 SignatureMethod can be computed.
			CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), new string[]
			{
				"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"
			});

			XmlDocument doc = new XmlDocument();
			XmlReader reader = XmlReader.Create(new StringReader(_xml));
			
			doc.Load(reader);

			SignedXml signedXml = new SignedXml(doc);

			signedXml.SigningKey = cert.PrivateKey;
			signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
			signedXml.Signature.Id = "Signature-" + cert.SerialNumber.ToLower();
			
			// Neither reference in this method sets DigestMethod, so both use SignedXml's default
			// digest algorithm instead of the explicit SHA-256 used elsewhere.
			Reference reference = new Reference();
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
			// Setting Uri to "" after the parameterless constructor gives the same whole-document
			// reference as new Reference(string.Empty).
			reference.Uri = "";
			signedXml.AddReference(reference);

			XmlElement signatureProperties = doc.CreateElement("SignatureProperties", "http://www.w3.org/2000/09/xmldsig#");
			XmlElement signatureProperty = doc.CreateElement("SignatureProperty", "http://www.w3.org/2000/09/xmldsig#");

			// Uses a fixed Id instead of a Target, so every call writes the same value
			// "SignedPropertiesId".
			signatureProperty.SetAttribute("Id", "SignedPropertiesId");

			XmlElement signingTime = doc.CreateElement("SigningTime", "http://www.w3.org/2000/09/xmldsig#");

			signingTime.InnerText = _date.ToString("yyyy-MM-ddTHH:mm:ss");
			signatureProperty.AppendChild(signingTime);
			signatureProperties.AppendChild(signatureProperty);
			// Add an Object to the XMLSignatureObject containing the signed
			// SigningTime element.
			DataObject SigningTimeObject = new DataObject();
			// Set unique ID for XMLDSIG:Object tag, and bind it to the signature.

			SigningTimeObject.Id = "SigningTime-" + Guid.NewGuid().ToString("N");
			SigningTimeObject.Data = signatureProperties.SelectNodes(".");
			// Add the object to the signature.
			signedXml.AddObject(SigningTimeObject);

			// This reference digests the SigningTime object, which binds the signing time to the
			// signature.
			signedXml.AddReference(new Reference("#" + SigningTimeObject.Id));

			// Add the key to the signature.
			KeyInfo keyInfo = new KeyInfo();
			KeyInfoX509Data clause = new KeyInfoX509Data(cert);

			clause.AddSubjectName(cert.SubjectName.Name);

			keyInfo.AddClause(clause);
			signedXml.KeyInfo = keyInfo;
			// The Object was added before this call, so the fragment reference to it can be
			// resolved while digesting.
			signedXml.ComputeSignature();

			// Get the CKS XML representation.
			XmlElement xmlDigitalSignature = signedXml.GetXml();
			XmlNode newNode = doc.ImportNode(xmlDigitalSignature, true);
			// The signature goes under DSCKS/NNT of the TKhai root, which must exist.
			XmlNode signerNode = doc.SelectSingleNode("/TKhai/DSCKS/NNT");

			signerNode.AppendChild(newNode);

			return doc;
		}
		
		/// <summary>
		/// SHA-1 variant for TKhai. It uses the same two-reference scheme as SignNBanSHA1's invoice
		/// branch but makes no content edits. The signature goes under /TKhai/DSCKS/NNT.
		/// </summary>
		public static XmlDocument SignRegistrationSHA1(X509Certificate2 cert, string _id, string _xml, DateTime _date)
		{
			string signingTimeId = "SigningTime-" + Guid.NewGuid().ToString("N");
			string signatureId = "Signature-" + cert.SerialNumber.ToLower();
			XmlDocument doc = new XmlDocument();
			XmlReader reader = XmlReader.Create(new StringReader(_xml));

			doc.Load(reader);

			SignedXml signedXml = new SignedXml(doc);

			signedXml.SigningKey = cert.PrivateKey;
			signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
			signedXml.Signature.Id = signatureId;

			Reference reference = new Reference(string.Empty);
			XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();

			reference.AddTransform(env);
			reference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
			// The data reference targets "SigningData-" + _id, so the caller's _id must match an
			// Id already present in the TKhai document.
			reference.Uri = "#SigningData-" + _id;

			Reference signingTimeReference = new Reference(string.Empty);

			signingTimeReference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
			signingTimeReference.Uri = "#" + signingTimeId;

			signedXml.AddReference(reference);
			signedXml.AddReference(signingTimeReference);

			XmlElement signatureProperties = doc.CreateElement("SignatureProperties", "http://www.w3.org/2000/09/xmldsig#");
			XmlElement signatureProperty = doc.CreateElement("SignatureProperty", "http://www.w3.org/2000/09/xmldsig#");

			signatureProperty.SetAttribute("Target", "#" + signatureId);

			XmlElement signingTime = doc.CreateElement("SigningTime", "http://www.w3.org/2000/09/xmldsig#");

			signingTime.InnerText = _date.ToString("yyyy-MM-ddTHH:mm:ss");
			signatureProperty.AppendChild(signingTime);
			signatureProperties.AppendChild(signatureProperty);
			// Add an Object to the XMLSignatureObject containing the signed
			// SigningTime element.
			DataObject SigningTimeObject = new DataObject();

			SigningTimeObject.Id = signingTimeId;
			SigningTimeObject.Data = signatureProperties.SelectNodes(".");
			// Add the object to the signature.
			signedXml.AddObject(SigningTimeObject);

			KeyInfo keyInfo = new KeyInfo();
			KeyInfoX509Data clause = new KeyInfoX509Data(cert);

			clause.AddSubjectName(cert.SubjectName.Name);
			keyInfo.AddClause(clause);
			signedXml.KeyInfo = keyInfo;
			// Both references and the SigningTime object must already be registered at this point.
			signedXml.ComputeSignature();

			XmlElement xmlDigitalSignature = signedXml.GetXml();
			XmlNode newNode = doc.ImportNode(xmlDigitalSignature, true);
			XmlNode signerNode = doc.SelectSingleNode("/TKhai/DSCKS/NNT");

			signerNode.AppendChild(newNode);

			return doc;
		}
		/// <summary>
		/// Applies the same SHA-1 scheme to a TBao document, with the signature under
		/// /TBao/DSCKS/NNT. _date feeds only SigningTime.
		/// </summary>
		public static XmlDocument SignMessage04SHA1(X509Certificate2 cert, string _id, string _xml, DateTime _date)
		{
			string signingTimeId = "SigningTime-" + Guid.NewGuid().ToString("N");
			string signatureId = "Signature-" + cert.SerialNumber.ToLower();
			XmlDocument doc = new XmlDocument();
			XmlReader reader = XmlReader.Create(new StringReader(_xml));

			doc.Load(reader);

			SignedXml signedXml = new SignedXml(doc);

			signedXml.SigningKey = cert.PrivateKey;
			signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
			signedXml.Signature.Id = signatureId;

			Reference reference = new Reference(string.Empty);
			XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();

			reference.AddTransform(env);
			reference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
			// As in SignRegistrationSHA1, the element with Id "SigningData-" + _id must be present
			// in the input.
			reference.Uri = "#SigningData-" + _id;

			Reference signingTimeReference = new Reference(string.Empty);

			signingTimeReference.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
			signingTimeReference.Uri = "#" + signingTimeId;

			signedXml.AddReference(reference);
			signedXml.AddReference(signingTimeReference);

			XmlElement signatureProperties = doc.CreateElement("SignatureProperties", "http://www.w3.org/2000/09/xmldsig#");
			XmlElement signatureProperty = doc.CreateElement("SignatureProperty", "http://www.w3.org/2000/09/xmldsig#");

			signatureProperty.SetAttribute("Target", "#" + signatureId);

			XmlElement signingTime = doc.CreateElement("SigningTime", "http://www.w3.org/2000/09/xmldsig#");

			signingTime.InnerText = _date.ToString("yyyy-MM-ddTHH:mm:ss");
			signatureProperty.AppendChild(signingTime);
			signatureProperties.AppendChild(signatureProperty);
			// Add an Object to the XMLSignatureObject containing the signed
			// SigningTime element.
			DataObject SigningTimeObject = new DataObject();

			SigningTimeObject.Id = signingTimeId;
			SigningTimeObject.Data = signatureProperties.SelectNodes(".");
			// Add the object to the signature.
			signedXml.AddObject(SigningTimeObject);

			KeyInfo keyInfo = new KeyInfo();
			KeyInfoX509Data clause = new KeyInfoX509Data(cert);

			clause.AddSubjectName(cert.SubjectName.Name);
			keyInfo.AddClause(clause);
			signedXml.KeyInfo = keyInfo;
			signedXml.ComputeSignature();

			XmlElement xmlDigitalSignature = signedXml.GetXml();
			XmlNode newNode = doc.ImportNode(xmlDigitalSignature, true);
			// The signature goes under DSCKS/NNT of the TBao root; the document needs that element
			// beforehand.
			XmlNode signerNode = doc.SelectSingleNode("/TBao/DSCKS/NNT");

			signerNode.AppendChild(newNode);

			return doc;
		}

		/// <summary>
		/// SHA-256 variant without a SigningTime object. It writes SHDon and TDLap, appends an NKy
		/// element under NBan, then signs the whole document using exclusive canonicalization.
		/// </summary>
		public static XmlDocument SignNBan(X509Certificate2 cert, string _xml, int _numberinvoice, DateTime _date)
		{
			// The rsa-sha256 URI must be registered before ComputeSignature can use it below.
			CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), new string[]
			{
				"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256"
			});

			XmlDocument doc = new XmlDocument();
			XmlReader reader = XmlReader.Create(new StringReader(_xml));

			doc.Load(reader);

			XmlNode node = doc.SelectSingleNode("/HDon/DLHDon/TTChung/SHDon");

			node.InnerText = _numberinvoice.ToString("D7");
			
			XmlNode ngay = doc.SelectSingleNode("/HDon/DLHDon/TTChung/TDLap");

			// TDLap gets only the date part of _date, and NKy below gets the same text.
			ngay.InnerText = _date.ToString("yyyy-MM-dd");


			XmlNode nban = doc.SelectSingleNode("/HDon/DSCKS/NBan");
			// NKy is created with no namespace. It is appended before ComputeSignature, so it is
			// part of the signed content, and the signature then follows it under the same NBan.
			XmlElement sNky = doc.CreateElement("NKy");

			sNky.InnerText = _date.ToString("yyyy-MM-dd");
			nban.AppendChild(sNky);



			SignedXml signedXml = new SignedXml(doc);
			Reference reference = new Reference(string.Empty);
			XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();


			reference.AddTransform(env);
			reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
			// This is the only reference: no SigningTime object and no Signature Id are produced
			// by this method.
			signedXml.AddReference(reference);

			KeyInfo keyInfo = new KeyInfo();
			// KeyInfo here carries only the certificate, with no subject-name clause.
			keyInfo.AddClause(new KeyInfoX509Data(cert));
			signedXml.KeyInfo = keyInfo;

			signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
			// Exclusive canonicalization is applied to SignedInfo. The other methods keep
			// SignedXml's default canonicalization.
			signedXml.SignedInfo.CanonicalizationMethod = "http://www.w3.org/2001/10/xml-exc-c14n#";
			// Key, signature method and canonicalization can be set in any order, as long as all
			// of them come before ComputeSignature.
			signedXml.SigningKey = cert.PrivateKey;
			
			signedXml.ComputeSignature();

			XmlElement xmlDigitalSignature = signedXml.GetXml();
			XmlNode newNode = doc.ImportNode(xmlDigitalSignature, true);
			XmlNode signerNode = doc.SelectSingleNode("/HDon/DSCKS/NBan");

			signerNode.AppendChild(newNode);

			return doc;
		}

		/// <summary>
		/// Signs an HDon document without changing it, using RSA-SHA256 and a SHA-256
		/// whole-document digest. The signature is appended under /HDon/DSCKS/NMua, with no
		/// SigningTime object and no Signature Id. Unlike the other SHA-256 methods, it does not
		/// register the rsa-sha256 algorithm itself.
		/// </summary>
		public static XmlDocument SignNMua(X509Certificate2 cert, string _xml)
		{
			XmlDocument doc = new XmlDocument();
			XmlReader reader = XmlReader.Create(new StringReader(_xml));

			doc.Load(reader);
			
			SignedXml signedXml = new SignedXml(doc);
			Reference reference = new Reference(string.Empty);
			XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();

			reference.AddTransform(env);
			reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";
			signedXml.AddReference(reference);
			signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

			KeyInfo keyInfo = new KeyInfo();

			KeyInfoX509Data clause = new KeyInfoX509Data(cert);

			keyInfo.AddClause(clause);
			signedXml.KeyInfo = keyInfo;
			signedXml.SigningKey = cert.PrivateKey;

			// The SigningKey is set just above; like the other settings, it only has to be in
			// place before this call.
			signedXml.ComputeSignature();
			
			XmlElement xmlDigitalSignature = signedXml.GetXml();
			XmlNode newNode = doc.ImportNode(xmlDigitalSignature, true);
			// NMua must already exist under /HDon/DSCKS; a null result throws on the AppendChild
			// below.
			XmlNode signerNode = doc.SelectSingleNode("/HDon/DSCKS/NMua");

			signerNode.AppendChild(newNode);

			return doc;
		}
	}
}
