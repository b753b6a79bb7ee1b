/*
 * Runs a hidden tray form that signs invoices with a certificate from the token, in two ways:
 * buttons that sign a chosen local XML or PDF file, and a WebSocket server on port 44332 that
 * takes text requests from a web page. A JSON request is parsed into a DataSign. SignMethodCheck
 * checks it against the certificate's tax code and the configured portal address, then routes it
 * by datatype and invoicetype to one of the batch methods. Each batch method fetches documents
 * from the portal's WebService, signs them, posts them back, answers the session with JSON and
 * closes it. The static fields hold the latest request and certificate, shared by every session.
 */
using iTextSharp.text.pdf.security;
using Newtonsoft.Json;
using Org.BouncyCastle.X509;
using SignUSBToken.ServiceSignUSB;
using Newtonsoft.Json.Linq;
using SuperWebSocket;
using SuperSocket.SocketBase;
using Microsoft.Win32;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Reflection;
using SuperSocket.SocketBase.Protocol;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;
using CloseReason = SuperSocket.SocketBase.CloseReason;




namespace SignUSBToken
{
    /// <summary>
    /// A Windows form whose constructor also starts the socket server and registers autostart; the
    /// socket path runs entirely through static members, so it does not depend on the form
    /// instance.
    /// </summary>
    public class Sign : Form
    {
        /// <summary>
        /// Created by start. The four session handlers are static and are attached to this one
        /// server.
        /// </summary>
        public static WebSocketServer wsServer;

        /// <summary>
        /// Holds the most recent request and is shared by every session. The message handler
        /// replaces it on each message, and SignMethodCheck writes its error and info replies into
        /// it.
        /// </summary>
        public static DataSign _dataToSign = new DataSign();

        /// <summary>
        /// Reloaded by SignMethodCheck for every request and then passed to the batch methods as an
        /// argument.
        /// </summary>
        public static System.Security.Cryptography.X509Certificates.X509Certificate2 _X509Certificate2 = null;
      

        public static InformationCompany _informationCompany = new InformationCompany();
 
        private Button button_SignPdf;
        private Button button_SignXML;
        private NotifyIcon notifyIconUSBToken;
        private ContextMenuStrip contextMenuStripUSBToken;
        private ToolStripMenuItem MenuItem_introduce;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem MenuItemHelper;
        private ToolStripMenuItem MenuItemExit;
        private Button button_Info;
        private ToolStripSeparator toolStripSeparator2;
        private System.ComponentModel.IContainer components = null;

        public Sign()
        {
            // Resolves dependent assemblies from resources embedded in this executable. A request
            // for Newtonsoft.Json, with any version or culture, looks for a resource name ending
            // in Newtonsoft.Json.dll; that resource is read whole and loaded from bytes. Returning
            // null lets the runtime report the load failure as usual. The handler is hooked before
            // the calls below so that their use of those libraries can be resolved.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                String resourceName = new AssemblyName(args.Name).Name + ".dll";
                var resource = Array.Find(GetType().Assembly.GetManifestResourceNames(), element => element.EndsWith(resourceName));
                if (resource == null)
                {
                    return null;
                }
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                {
                    Byte[] assemblyData = new Byte[stream.Length];
                    stream.Read(assemblyData, 0, assemblyData.Length);
                    return Assembly.Load(assemblyData);
                }
            };

            // The form is built hidden and minimized with no taskbar button, so the program shows
            // only as the tray icon.
            this.InitializeComponent();
            this.Visible = false;
            this.ShowInTaskbar = false;
            this.WindowState = FormWindowState.Minimized;
            start();
            notifyIconUSBToken.Visible = true;
            notifyIconUSBToken.BalloonTipText = "Contoso";
            notifyIconUSBToken.BalloonTipTitle = "Sign Invoice";
            // Windows treats the balloon timeout only as a hint within its own limits, so 100 ms
            // does not mean the tip vanishes at once.
            notifyIconUSBToken.ShowBalloonTip(100);
            // Runs on every start, so the autostart entry is rewritten each time with the current
            // executable path.
            RegisterInStartup(true);
        }
        /// <summary>
        /// Sets or removes the value named Sign Invoice under the current user's Run key, which
        /// Windows reads at logon to start the listed programs. DeleteValue with a single argument
        /// throws ArgumentException when that value does not exist.
        /// </summary>
        private void RegisterInStartup(bool isChecked)
        {
           
            RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            if (isChecked)
            {
                registryKey.SetValue("Sign Invoice", Application.ExecutablePath);
            }
            else
            {
                registryKey.DeleteValue("Sign Invoice");
            }
        }

        private void button_SignXML_Click(object sender, EventArgs e)
        {
            // Reads the whole input as text, signs it with SignXML.SignNMua and writes the
            // OuterXml of the returned document to the chosen output path.
            SignFile("XML (*.xml)|*.xml", (cert, input, output) => System.IO.File.WriteAllText(output, SignXML.SignNMua(cert, System.IO.File.ReadAllText(input)).OuterXml));
        }

        private void button_SignPdf_Click(object sender, EventArgs e)
        {
            // The signing time passed in is the local time of the click.
            SignFile("PDF (*.pdf)|*.pdf", (cert, input, output) => SignPdf.SignFilePdf(cert, input, output, DateTime.Now));
        }

        /// <summary>
        /// Every certificate of the store is offered, and one outside its validity is refused with a message;
        /// then the file to sign and where to save it are chosen.
        /// </summary>
        private void SignFile(string filter, Action<X509Certificate2, string, string> sign)
        {
            // A null result ends the flow without any message.
            X509Certificate2 cert = CA.GetCertificate();
            if (cert == null)
            {
                return;
            }
            // Validity is checked against the present moment, before any file dialog opens.
            if (!CA.CheckValidDate(cert, DateTime.Now))
            {
                MessageBox.Show("Chứng thư số đã hết hạn hoặc chưa đến ngày hiệu lực!");
                return;
            }
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.Filter = filter;
            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = filter;
            // Because of short-circuit evaluation, the save dialog opens only after an input file
            // is chosen. Cancelling either dialog signs nothing.
            if (openFile.ShowDialog() == DialogResult.OK && saveFile.ShowDialog() == DialogResult.OK)
            {
                sign(cert, openFile.FileName, saveFile.FileName);
            }
        }

        private void MenuItemHelper_Click(object sender, EventArgs e)
        {
            Help help = new Help();
            help.Show();
        }

        private void Sign_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
        private void button_Info_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Thong tin");
        }
        /// <summary>
        /// Sets up the listener on the fixed port 44332, attaches the four session handlers and
        /// then starts it. It is called once, from the constructor.
        /// </summary>
        public static void start()
        {
            wsServer = new WebSocketServer();

            int port = 44332;
           
            wsServer.Setup(port);

            // The handlers are attached before Start so that none of them is missing when the
            // first session arrives.
            wsServer.NewSessionConnected += new SessionHandler<WebSocketSession>(WsServer_NewSessionConnected);
            wsServer.NewMessageReceived += new SessionHandler<WebSocketSession, string>(WsServer_NewMessageReceived);
            wsServer.NewDataReceived += new SessionHandler<WebSocketSession, byte[]>(WsServer_NewDataReceived);
            wsServer.SessionClosed += new SessionHandler<WebSocketSession, CloseReason>(WsServer_SessionClosed);
            wsServer.Start();
        
        }

        private static void WsServer_SessionClosed(WebSocketSession session, CloseReason value)
        {
            Console.WriteLine("SessionClosed");

        }
        /// <summary>
        /// Binary frames are only logged. Every signing or lookup request must arrive as a text
        /// message.
        /// </summary>
        private static void WsServer_NewDataReceived(WebSocketSession session, byte[] value)
        {
            Console.WriteLine("NewDataReceived");
        }
        /// <summary>
        /// A text message has three outcomes. The probe StartSyns is ignored with no reply. Text
        /// that parses into a DataSign goes to SignMethodCheck, and a null parse result, such as
        /// the JSON literal null, gets action -2 and the session is closed. Any exception thrown in
        /// the try block, including DeserializeObject rejecting text that is not JSON, sends the
        /// text to the catch. There it is read as a lookup of the form key*company or key*person.
        /// </summary>
        private static void WsServer_NewMessageReceived(WebSocketSession session, string value)
        {
            if (value == "StartSyns")
            {
                return;
            }
            try
            {
                // Cleared first, so that when deserialization throws, the shared field holds null
                // rather than the previous session's request.
                _dataToSign = null;
                _dataToSign = JsonConvert.DeserializeObject<DataSign>(value);
                if (_dataToSign != null)
                {
                    SignMethodCheck(session, _dataToSign);
                    return;
                }
                else
                {
                    _dataToSign = new DataSign();
                    _dataToSign.action = -2;
                    _dataToSign.message = "Chọn hóa đơn lỗi!";
                    string strJson = JsonConvert.SerializeObject(_dataToSign);
                    session.Send(strJson);
                    session.Close();
                    return;
                }
            }
            catch
            {
				// For example, abc*person splits into parts[0] = abc and parts[1] = person, and
				// abc is passed to GetInformationPerson.
				string[] parts = value.Split('*');
                // A second part other than company or person sends nothing and leaves the session
                // open.
                if (parts[1] == "company")
                {
                    InformationCompany _Company =  GetInformation.GetInformationCompany(parts[0]);
                    // Each lookup reply is stamped with the fixed version string before it is
                    // serialized.
                    _Company.VersionNumber = "2.6.8";
                    string strJson = JsonConvert.SerializeObject(_Company);
                    session.Send(strJson);
                    session.Close();
                    return;
                }
                else if (parts[1] == "person")
                {
                    InformationPerson _Person = GetInformation.GetInformationPerson(parts[0]);
                    _Person.VersionNumber = "2.6.8";
                     
                    string strJson = JsonConvert.SerializeObject(_Person);
                    session.Send(strJson);
                    session.Close();
                    return;
                }
            }
        }

        /// <summary>
        /// Validates and routes one request. The checks run in this order: a certificate must be
        /// loaded, its tax code must match codetax, info requests are answered without the portal,
        /// the domain must match the configured WebService address, and only then is a document
        /// type dispatched. Each rejection sends an action code with a message and closes the
        /// session. The codes used are -2, -3, 5 and 6, with -4 for exceptions.
        /// </summary>
        public static void SignMethodCheck(WebSocketSession session, DataSign dataSign)
        {
            _X509Certificate2 = CA.LoadCertificateFromStore();
         
            if (_X509Certificate2 == null)
            {
                // Replies before dispatch are written into the shared _dataToSign. When the
                // message handler makes the call, that is the same object as dataSign, so the
                // reply echoes the request's fields.
                _dataToSign.action = -2;
                _dataToSign.message = "Ký không thành công, không load được chữ ký số";
                string strJson = JsonConvert.SerializeObject(_dataToSign);
                session.Send(strJson);
                session.Close();
            }
            else
            {
                string mst = null;
                try
                {
                    // The tax code is first read from the subject field named MST. If that lookup
                    // throws, CA.GetMSTCertificate is tried on the same subject string instead.
                    mst = CA.GetinfoCertificate(_X509Certificate2.Subject, "MST").Trim();
                }
                catch (Exception ex)
                {
                    mst = CA.GetMSTCertificate(_X509Certificate2.Subject);
                }
                // A null or empty tax code skips the comparison entirely, so signing continues for
                // whatever codetax the request carries.
                if (mst!=null && mst != "")
                {
                    // Spaces are removed from both sides before comparing, so 0101 234 567 matches
                    // 0101234567. Apart from that, the match is exact and case-sensitive.
                    if (dataSign.codetax.Replace(" ", string.Empty) != mst.Replace(" ", string.Empty))
                    {
                        _dataToSign.action = -3;
                        _dataToSign.message = "Ký không thành công, không đúng mã số thuế : " + mst + " trong chữ ký số là công ty : " + CNDigitalSigntures(_X509Certificate2);
                        string strJson3 = JsonConvert.SerializeObject(_dataToSign);
                        session.Send(strJson3);
                        session.Close();
                        return;
                    }
                }
                // code ky
                try
                {
                    // An info request signs a fixed test document with id a. The result is
                    // discarded: the call only proves that the key can sign, and a failure lands
                    // in the catch below as action -4.
                    if (dataSign.datatype == "info") // kiem tra thong tin chu ky so
                    {
                        string xmlControl1 = "<TKhai><DLTKhai Id=\"SigningData-a\"></DLTKhai><DSCKS><NNT></NNT></DSCKS></TKhai>";
                        var signature = SignXML.SignRegistrationSHA1(_X509Certificate2, "a", xmlControl1, DateTime.Now);

                        // The reply reports the subject's simple name, the serial number and the
                        // validity range of the certificate.
                        _dataToSign.companyUsb = _X509Certificate2.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, true);
                        _dataToSign.Seri = _X509Certificate2.SerialNumber;

                        _dataToSign.datefrom = _X509Certificate2.NotBefore;
                        _dataToSign.datefto = _X509Certificate2.NotAfter;
                        _dataToSign.action = 1;
                        _dataToSign.message = "Ký thành công";
                        string strJson = JsonConvert.SerializeObject(_dataToSign);
                        session.Send(strJson);
                        session.Close();
                        return;
                    }

                    // Documents are fetched from and sent back to the portal that the WebService address
                    // setting names, and to no other domain that a page names.
                    if (!string.Equals(dataSign.domain + "/SignUSB/WebService.asmx", Properties.Settings.Default.SignUSBToken_ServiceSignUSB_WebService, StringComparison.OrdinalIgnoreCase))
                    {
                        _dataToSign.action = -2;
                        _dataToSign.message = "Ký không thành công, tên miền không được phép : " + dataSign.domain;
                        string strJsond = JsonConvert.SerializeObject(_dataToSign);
                        session.Send(strJsond);
                        session.Close();
                        return;
                    }
                    // There is no return after the PDF batch. A pdf datatype matches none of the
                    // checks below and simply falls out of the method.
                    if (dataSign.datatype == "pdf") //kiem tra thong tin hoa don pdf
                    {
                            SignListTempatePDFData(_X509Certificate2, dataSign, session);
                    }
                    if (dataSign.datatype == "Registration")
                    {
                        SignRegistration(_X509Certificate2, dataSign, session);
                        return;
                    }
                    // Datatypes other than pdf, Registration, xml, Message04 and xml8 reach the
                    // end with no reply, and the session stays open.
                    if (dataSign.datatype == "xml" || dataSign.datatype == "Message04"|| dataSign.datatype == "xml8") //kiem tra thong tin hoa don xml
                    {
                        // listsign lists the certificates the portal knows for this request. A
                        // null list answers action 5, and a list without this certificate's serial
                        // answers action 6. Both checks happen before any document is fetched.
                        if (dataSign.listsign != null)
                        {
                            if (dataSign.listsign.Where(p => p.SerialNumber == _X509Certificate2.SerialNumber).Any() == false)
                            {
                                _dataToSign.action = 6;
                                _dataToSign.message = "Chứng thư số chưa được đăng ký với Cơ Quan Thuế";
                                string strJsonx = JsonConvert.SerializeObject(_dataToSign);
                                session.Send(strJsonx);
                                session.Close();
                                return;
                            }

                        }
                        else
                        {
                            _dataToSign.action = 5;
                            _dataToSign.message = "Không tìm thấy chứng thư số đã đăng ký với Cơ Quan Thuế";
                            string strJsonx = JsonConvert.SerializeObject(_dataToSign);
                            session.Send(strJsonx);
                            session.Close();
                            return;
                        }
                       
                        // This routing uses invoicetype, not datatype, so datatype Message04 with
                        // any other invoicetype goes to SignListXMLData.
                        if (dataSign.invoicetype == "Message04")
                        {
                            SignMessage04(_X509Certificate2, dataSign, session);
                            return;
                        }
                        else if (dataSign.invoicetype == "DeductionCertification")
                        {
                            SignListXMLDataDeductionCertification(_X509Certificate2, dataSign, session);
                            return;
                        }
                        else
                        {
                            SignListXMLData(_X509Certificate2, dataSign, session);
                            return;
                        }
                        
                    }
                }
                catch (Exception sEx)
                {
                    // Any exception from the routed signing, including a web service failure
                    // inside a batch method, is reported as action -4 with the full exception
                    // text.
                    _dataToSign.action = -4;
                    _dataToSign.message = "Ký không thành công, lỗi trong quá trình ký! : " + sEx.ToString();
                    string strJson = JsonConvert.SerializeObject(_dataToSign);
                    session.Send(strJson);
                    session.Close();
                }
            }
        }
        private static void WsServer_NewSessionConnected(WebSocketSession session)
        {
            Console.WriteLine("NewSessionConnected");
        }

        /// <summary>
        /// For each entry, SendDataSignXML returns the document to sign. Status 0 means ready; any
        /// other status is copied onto the entry, which stays unsigned. A signed document is stored
        /// with status 1 and version V2, and its number, dates, template code and series are copied
        /// onto the entry. ReceiveDataSignXML then uploads it, and its returned status becomes the
        /// status of both objects. A null signature leaves the entry's status unchanged.
        /// </summary>
        public static void SignListXMLDataDeductionCertification(X509Certificate2 _X509Certificate2, DataSign _dataSignid, WebSocketSession session)
        {

            string versionsign = "V2";
            WebService service = new WebService();
            // The address is built from the same domain string that SignMethodCheck compared
            // against the setting.
            service.Url = _dataSignid.domain + "/SignUSB/WebService.asmx";
            foreach (var entry in _dataSignid.lxmlsign)
            {
                XMLData xemlData = service.SendDataSignXML(_dataSignid, entry);
                if (xemlData.status == 0)
                {
                    // The Guid format N gives 32 hex digits with no hyphens, and that string is
                    // passed as the signature id.
                    var signed = SignXML.SignNBanSHA1DeductionCertification(_X509Certificate2, xemlData.guiid.ToString("N"), xemlData.xmlsign, xemlData.number,xemlData.date,xemlData.dateCreate);
                    if (signed != null)
                    {

                        xemlData.xmlsign = signed.InnerXml;
                        xemlData.status = 1;
                        xemlData.signUSBTokenV = versionsign;
                        entry.number = xemlData.number;
                        entry.date = xemlData.date;
                        entry.dateCreate = xemlData.dateCreate;
                        entry.templatecode = xemlData.templatecode;
                        entry.invoiceSeries = xemlData.invoiceSeries;

                        // The 1 set above goes to the portal only with this upload. The status the
                        // portal returns overwrites it in both objects.
                        entry.status = xemlData.status = service.ReceiveDataSignXML(_dataSignid, xemlData);
                    }
                    
                }
                else
                {
                    entry.status = xemlData.status;
                }
            }
            // Action 1 is sent whether or not any entry succeeded, so the page must read the
            // per-entry statuses in the echoed request.
            _dataSignid.action = 1;
            _dataSignid.message = "Ký hoàn tất!";
            string strJson = JsonConvert.SerializeObject(_dataSignid);
            session.Send(strJson);
            session.Close();
        }


        /// <summary>
        /// Runs the same fetch, sign and upload cycle as the deduction certificate batch, but signs
        /// with SignNBanSHA1 and passes the request's datatype. Invoices whose title contains a
        /// fixed phrase get a second round.
        /// </summary>
        public static void SignListXMLData(X509Certificate2 _X509Certificate2, DataSign _dataSignid, WebSocketSession session)
        {

            string versionsign = "V2";
            WebService service = new WebService();
            service.Url = _dataSignid.domain + "/SignUSB/WebService.asmx";
            foreach(var entry in _dataSignid.lxmlsign)
            {
                
                XMLData xemlData = service.SendDataSignXML(_dataSignid, entry);
                if (xemlData.status == 0)
                {
                    var signed = SignXML.SignNBanSHA1(_X509Certificate2, xemlData.guiid.ToString("N"), xemlData.xmlsign, xemlData.number, xemlData.date,xemlData.dateCreate,_dataSignid.datatype);
                    if(signed!=null)
                    {                       
                        // The XPath is absolute from the document root, so THDon is found only
                        // when the root element is HDon.
                        XmlNode tthdon = signed.DocumentElement.SelectSingleNode("/HDon/DLHDon/TTChung/THDon");
                        // For matching invoices, the first signed document is placed in
                        // entry.xmlsign and sent to the portal again. Whatever the portal returns
                        // from that second SendDataSignXML is signed and uploaded. If the second
                        // signature is null, the entry keeps its earlier status.
                        if (tthdon != null && tthdon.InnerText.Contains("khởi tạo từ máy tính tiền"))
                        {
                            entry.xmlsign = signed.InnerXml;
                            
                            xemlData = service.SendDataSignXML(_dataSignid, entry);
                            signed = SignXML.SignNBanSHA1(_X509Certificate2, xemlData.guiid.ToString("N"), xemlData.xmlsign, xemlData.number, xemlData.date, xemlData.dateCreate, _dataSignid.datatype);
                            if (signed != null)
                            {
                                xemlData.xmlsign = signed.InnerXml;
                                xemlData.status = 1;
                                xemlData.signUSBTokenV = versionsign;
                                entry.number = xemlData.number;
                                entry.date = xemlData.date;
                                entry.dateCreate = xemlData.dateCreate;
                                entry.templatecode = xemlData.templatecode;
                                entry.invoiceSeries = xemlData.invoiceSeries;
                                entry.status = xemlData.status = service.ReceiveDataSignXML(_dataSignid, xemlData);
                            }
                        }
                        else
                        {
                            xemlData.xmlsign = signed.InnerXml;
                            xemlData.status = 1;
                            xemlData.signUSBTokenV = versionsign;
                            entry.number = xemlData.number;
                            entry.date = xemlData.date;
                            entry.dateCreate = xemlData.dateCreate;
                            entry.templatecode = xemlData.templatecode;
                            entry.invoiceSeries = xemlData.invoiceSeries;

                            entry.status = xemlData.status = service.ReceiveDataSignXML(_dataSignid, xemlData);
                        }
                    }
                    continue;
                }
                else
                {
                    entry.status = xemlData.status;
                }
            }
            _dataSignid.action = 1;
            _dataSignid.message = "Ký hoàn tất!";
            string strJson = JsonConvert.SerializeObject(_dataSignid);
            session.Send(strJson);
            session.Close();
            
        }

        /// <summary>
        /// Runs the same cycle for registration documents, signed with SignRegistrationSHA1 using
        /// only the document date. CNDigitalSigntures is set before the loop, so every send and
        /// receive call carries the signer's common name.
        /// </summary>
        public static void SignRegistration(X509Certificate2 _X509Certificate2, DataSign _dataSignid, WebSocketSession session)
        {
            string versionsign = "V2";
            WebService service = new WebService();
            service.Url = _dataSignid.domain + "/SignUSB/WebService.asmx";
            _dataSignid.CNDigitalSigntures = CNDigitalSigntures(_X509Certificate2);
            foreach (var entry in _dataSignid.lxmlsign)
            {
                XMLData xemlData = service.SendDataSignXML(_dataSignid, entry);
                if (xemlData.status == 0)
                {
                    var signed = SignXML.SignRegistrationSHA1(_X509Certificate2, xemlData.guiid.ToString("N"), xemlData.xmlsign, xemlData.date);
                    if (signed != null)
                    {

                        xemlData.xmlsign = signed.InnerXml;
                        xemlData.status = 1;
                        xemlData.signUSBTokenV = versionsign;
                        
                        entry.number = xemlData.number;
                        entry.date = xemlData.date;
                        entry.dateCreate = xemlData.dateCreate;
                        entry.templatecode = xemlData.templatecode;
                        entry.invoiceSeries = xemlData.invoiceSeries;

                        entry.status = xemlData.status = service.ReceiveDataSignXML(_dataSignid, xemlData);
                    }
                    continue;
                }
                else
                {
                    entry.status = xemlData.status;
                }
            }
            _dataSignid.action = 1;
            _dataSignid.message = "Ký hoàn tất!";
            string strJson = JsonConvert.SerializeObject(_dataSignid);
            session.Send(strJson);
            session.Close();

        }

        /// <summary>
        /// Runs the same cycle for Message04 documents, signed with SignMessage04SHA1. As with
        /// registrations, the signer's common name is set on the request before the loop.
        /// </summary>
        public static void SignMessage04(X509Certificate2 _X509Certificate2, DataSign _dataSignid, WebSocketSession session)
        {
            string versionsign = "V2";
            WebService service = new WebService();
            service.Url = _dataSignid.domain + "/SignUSB/WebService.asmx";
            _dataSignid.CNDigitalSigntures = CNDigitalSigntures(_X509Certificate2);
            foreach (var entry in _dataSignid.lxmlsign)
            {
                XMLData xemlData = service.SendDataSignXML(_dataSignid, entry);
                if (xemlData.status == 0)
                {
                    var signed = SignXML.SignMessage04SHA1(_X509Certificate2, xemlData.guiid.ToString("N"), xemlData.xmlsign, xemlData.date);
                    if (signed != null)
                    {

                        xemlData.xmlsign = signed.InnerXml;
                        xemlData.status = 1;
                        xemlData.signUSBTokenV = versionsign;
                        entry.number = xemlData.number;
                        entry.date = xemlData.date;
                        entry.dateCreate = xemlData.dateCreate;
                        entry.templatecode = xemlData.templatecode;
                        entry.invoiceSeries = xemlData.invoiceSeries;
                        entry.status = xemlData.status = service.ReceiveDataSignXML(_dataSignid, xemlData);
                    }
                    continue;
                }
                else
                {
                    entry.status = xemlData.status;
                }
            }
            _dataSignid.action = 1;
            _dataSignid.message = "Ký hoàn tất!";
            string strJson = JsonConvert.SerializeObject(_dataSignid);
            session.Send(strJson);
            session.Close();

        }

        /// <summary>
        /// Re-parses the certificate's DER bytes with BouncyCastle so that iTextSharp's
        /// CertificateInfo can read the subject, and returns its CN field. Only the single
        /// certificate at index 0 is used.
        /// </summary>
        public static string CNDigitalSigntures(X509Certificate2 cert)
        {
            var parser = new X509CertificateParser();
            X509Certificate[] certificateChain = new X509Certificate[] { parser.ReadCertificate(cert.RawData) };
            string certificateName = CertificateInfo.GetSubjectFields(certificateChain[0]).GetField("CN");
            return certificateName;
        }

        /// <summary>
        /// Unlike the XML batches, one SendDataSignTempaltePdf call returns all the PDFs at once in
        /// lpdfsign. Each is signed in memory, with status 1 on success or 0 when SignFPdfStream
        /// returns null. The whole set is then posted in one ReceiveDataSignTempaltePdf call, whose
        /// result becomes the action in the reply.
        /// </summary>
        public static void SignListTempatePDFData(X509Certificate2 _X509Certificate2, DataSign _dataSignid, WebSocketSession session)
        {
            WebService service = new WebService();
            service.Url = _dataSignid.domain + "/SignUSB/WebService.asmx";
            DataSign _dataSignS = service.SendDataSignTempaltePdf(_dataSignid);
            _dataSignS.CNDigitalSigntures = CNDigitalSigntures(_X509Certificate2);
            foreach (var entry in _dataSignS.lpdfsign)
            {
                var signed = SignPdf.SignFPdfStream(_X509Certificate2, entry.pdfsign);
                if (signed != null)
                {
                    entry.pdfsign = signed;
                    entry.status = 1;
                }
                else
                {
                    entry.status = 0;
                }                    
            }
            _dataSignS.action = service.ReceiveDataSignTempaltePdf(_dataSignS);
            // The PDF contents are cleared after the upload, so the JSON sent to the page carries
            // only the statuses and not the documents.
            foreach (var entry in _dataSignS.lpdfsign)
            {
                entry.pdfsign = null;
            }
            _dataSignS.message = "Ký hoàn tất!";
            string strJson = JsonConvert.SerializeObject(_dataSignS);
            session.Send(strJson);
            session.Close();
        }
        private void MenuItemExit_Click(object sender, EventArgs e)
        {
            // Ends the message loop and closes the forms.
            Application.Exit();
        }

        private void MenuItem_introduce_Click(object sender, EventArgs e)
        {
            Introduce introduce = new Introduce();
            introduce.Show();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The tray icon and context menu were created with components as their container, so
            // disposing it disposes them too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        /// 
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Sign));
            this.button_SignPdf = new System.Windows.Forms.Button();
            this.button_SignXML = new System.Windows.Forms.Button();
            this.notifyIconUSBToken = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStripUSBToken = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MenuItem_introduce = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.MenuItemHelper = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.MenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.button_Info = new System.Windows.Forms.Button();
            this.contextMenuStripUSBToken.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_SignPdf
            // 
            this.button_SignPdf.Location = new System.Drawing.Point(12, 12);
            this.button_SignPdf.Name = "button_SignPdf";
            this.button_SignPdf.Size = new System.Drawing.Size(75, 23);
            this.button_SignPdf.TabIndex = 0;
            this.button_SignPdf.Text = "SignPdf";
            this.button_SignPdf.UseVisualStyleBackColor = true;
            this.button_SignPdf.Click += new System.EventHandler(this.button_SignPdf_Click);
            // 
            // button_SignXML
            // 
            this.button_SignXML.Location = new System.Drawing.Point(97, 12);
            this.button_SignXML.Name = "button_SignXML";
            this.button_SignXML.Size = new System.Drawing.Size(75, 23);
            this.button_SignXML.TabIndex = 1;
            this.button_SignXML.Text = "SignXML";
            this.button_SignXML.UseVisualStyleBackColor = true;
            this.button_SignXML.Click += new System.EventHandler(this.button_SignXML_Click);
            // 
            // notifyIconUSBToken
            // 
            this.notifyIconUSBToken.ContextMenuStrip = this.contextMenuStripUSBToken;
            this.notifyIconUSBToken.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconUSBToken.Icon")));
            this.notifyIconUSBToken.Text = "InvoiceCALVENIX";
            this.notifyIconUSBToken.Visible = true;
            // 
            // contextMenuStripUSBToken
            // 
            this.contextMenuStripUSBToken.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuItem_introduce,
            this.toolStripSeparator1,
            this.MenuItemHelper,
            this.toolStripSeparator2,
            this.MenuItemExit});
            this.contextMenuStripUSBToken.Name = "contextMenuStripUSBToken";
            this.contextMenuStripUSBToken.Size = new System.Drawing.Size(126, 82);
            // 
            // MenuItem_introduce
            // 
            this.MenuItem_introduce.Name = "MenuItem_introduce";
            this.MenuItem_introduce.Size = new System.Drawing.Size(125, 22);
            this.MenuItem_introduce.Text = "Giới thiệu";
            this.MenuItem_introduce.Click += new System.EventHandler(this.MenuItem_introduce_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(122, 6);
            // 
            // MenuItemHelper
            // 
            this.MenuItemHelper.Name = "MenuItemHelper";
            this.MenuItemHelper.Size = new System.Drawing.Size(125, 22);
            this.MenuItemHelper.Text = "Trợ giúp";
            this.MenuItemHelper.Click += new System.EventHandler(this.MenuItemHelper_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(122, 6);
            // 
            // MenuItemExit
            // 
            this.MenuItemExit.Name = "MenuItemExit";
            this.MenuItemExit.Size = new System.Drawing.Size(125, 22);
            this.MenuItemExit.Text = "Thoát";
            this.MenuItemExit.Click += new System.EventHandler(this.MenuItemExit_Click);
            // 
            // button_Info
            // 
            this.button_Info.Location = new System.Drawing.Point(12, 50);
            this.button_Info.Name = "button_Info";
            this.button_Info.Size = new System.Drawing.Size(75, 23);
            this.button_Info.TabIndex = 2;
            this.button_Info.Text = "ShowInfo";
            this.button_Info.UseVisualStyleBackColor = true;
            this.button_Info.Click += new System.EventHandler(this.button_Info_Click);
            // 
            // Sign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(203, 123);
            this.Controls.Add(this.button_Info);
            this.Controls.Add(this.button_SignXML);
            this.Controls.Add(this.button_SignPdf);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Sign";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sign";
            this.TransparencyKey = System.Drawing.Color.Transparent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Sign_FormClosing);
            this.contextMenuStripUSBToken.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
