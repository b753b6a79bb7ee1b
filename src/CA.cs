/*
 * Lets the user pick a signing certificate from the current user's personal store through the
 * Windows certificate selection dialog, and reads values out of a certificate's subject. The two
 * pickers differ only in whether certificates outside their validity period are offered. Both
 * close the store before returning and return null when nothing is selected. The string helpers
 * work on the subject distinguished-name text: one splits it on commas, one searches for a named
 * attribute, and one uses a regular expression for the value after the MST: marker.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography;
using System.Web;


namespace SignUSBToken
{
    public static class CA
    {
        /// <summary>
        /// Function Select Certificate
        /// </summary>
        /// <returns></returns>
        public static System.Security.Cryptography.X509Certificates.X509Certificate2 LoadCertificateFromStore()
        {
            IntPtr handle = IntPtr.Zero;
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // OpenExistingOnly opens the store read-only and fails rather than creating the store
            // when it does not exist.
            store.Open(OpenFlags.OpenExistingOnly);
            X509Certificate2Collection certificatesInStore = store.Certificates;
            // Only certificates whose validity period covers the current local time are offered;
            // passing false for validOnly skips chain validation, so the time test is the only
            // filter.
            X509Certificate2Collection findResult = certificatesInStore.Find(X509FindType.FindByTimeValid, DateTime.Now, false);

            X509Certificate2Collection signerCertificates = X509Certificate2UI.SelectFromCollection(findResult, "Danh sách chứng thư số", "Hãy chọn một chứng thư số để thực hiện ký", X509SelectionFlag.SingleSelection, handle);

            // The dialog allows a single selection, so a non-empty result holds one certificate;
            // an empty result means nothing was picked or the dialog was cancelled, and null is
            // returned.
            if (signerCertificates.Count > 0)
            {
                X509Certificate2Enumerator en = signerCertificates.GetEnumerator();
                en.MoveNext();
                store.Close();
                return en.Current;
            }
            else
            {
                store.Close();
                return null;
            }
        }

        /// <summary>
        /// Function Select Certificate
        /// </summary>
        /// <returns></returns>
        public static System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificate()
        {
            IntPtr handle = IntPtr.Zero;
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);

            X509Certificate2Collection certificatesInStore = store.Certificates;
            X509Certificate2 x509cer = null;

            // Unlike the other picker, every certificate in the store is listed, including expired
            // ones.
            X509Certificate2Collection signerCertificates = X509Certificate2UI.SelectFromCollection(certificatesInStore, "Danh sách chứng thư số", "Hãy chọn một chứng thư số để thực hiện ký", X509SelectionFlag.SingleSelection, handle);

            if (signerCertificates.Count > 0)
            {
                X509Certificate2Enumerator en = signerCertificates.GetEnumerator();
                en.MoveNext();
                x509cer = en.Current;
            }

            store.Close();
            return x509cer;
        }

        /// <summary>
        /// Function Check the validity of the certificate
        /// </summary>
        /// <param name="cer"></param>
        /// <param name="dtCheck"></param>
        /// <returns></returns>
        public static bool CheckValidDate(X509Certificate2 cer, DateTime dtCheck)
        {
            try
            {
                // Both bounds are inclusive, so a check time exactly equal to NotAfter still
                // counts as valid; a null certificate throws and the exception is rethrown.
                return (dtCheck >= cer.NotBefore && dtCheck <= cer.NotAfter);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Function Get tax code from certificate.
        /// </summary>
        /// <param name="cer"></param>
        /// <returns></returns>
        public static string GetMaSoThueOfCA(X509Certificate2 cer)
        {
            string maSoThue = "";
            string subjectName = cer.SubjectName.Name;
            // Each comma is treated as an attribute boundary. The first attribute containing MST:
            // wins and everything after the marker is returned, so X=MST:12345 yields 12345; with
            // no match the result stays an empty string.
            string[] attributes = subjectName.Split(',');
            string attributeMSThue = "";
            for (int i = 0; i < attributes.Length; i++)
            {
                if (attributes[i].IndexOf("MST:") > -1)
                {
                    attributeMSThue = attributes[i];
                    int length = attributeMSThue.IndexOf("MST:");
                    maSoThue = attributeMSThue.Substring(length + "MST:".Length);
                    break;
                }
            }
            return maSoThue;
        }

        public static string GetinfoCertificate(string _subject, string _name)
        {
            int index = _subject.IndexOf(_name);

            if (index != -1)
            {
                // Skips the name plus one character for the separator, then cuts at the next
                // comma: subject CN=Acme, O=Org with name CN gives Acme. The first occurrence
                // anywhere in the text is used, and a name ending the text makes Substring throw.
                var value = _subject.Substring(index + _name.Length + 1);
                var comma = value.IndexOf(',');
                if (comma != -1)
                {
                    value = value.Substring(0, comma);
                    return value;
                }
                return value;
            }
            return null;


        }
        public static string GetMSTCertificate(string _subject)
        {
            //- Pattern if the MST has a "-":
            //MST:[0-9-]*


            System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(@"MST:[0-9-]*");
            // The pattern takes digits and hyphens after MST:, so UID=MST:0101-234, CN=X yields
            // 0101-234; MST: followed by a letter yields an empty string, and text without the
            // marker yields null.
            System.Text.RegularExpressions.Match match = rx.Match(_subject);
            if (match.Success)
            {
                return match.Value.Replace("MST:", string.Empty).Replace(" ", string.Empty);
            }
            return null;
        }
    }
}
