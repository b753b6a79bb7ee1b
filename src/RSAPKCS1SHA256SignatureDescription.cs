/*
 * Describes RSA PKCS#1 v1.5 with SHA-256, so that code given only the algorithm's URI can build
 * the matching digest, signer and verifier.
 */
using System.Security.Cryptography;

namespace SignUSBToken
{
    /// <summary>
    /// RSA PKCS#1 v1.5 signature with SHA-256, registered with CryptoConfig for
    /// http://www.w3.org/2001/04/xmldsig-more#rsa-sha256 so SignedXml can use it.
    /// </summary>
    public class RSAPKCS1SHA256SignatureDescription : SignatureDescription
    {
        public RSAPKCS1SHA256SignatureDescription()
        {
            // These are full type names because the base class resolves them through CryptoConfig
            // when it is asked for a digest or a key object.
            KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            DigestAlgorithm = typeof(SHA256Managed).FullName;
            FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(key);
            // This sets the hash identifier written into the PKCS#1 block. It must match the
            // SHA-256 digest named in the constructor, or signatures made and checked here would
            // not agree.
            deformatter.SetHashAlgorithm("SHA256");
            return deformatter;
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            RSAPKCS1SignatureFormatter formatter = new RSAPKCS1SignatureFormatter(key);
            formatter.SetHashAlgorithm("SHA256");
            return formatter;
        }
    }
}
