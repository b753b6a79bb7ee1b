namespace SignUSBToken.ServiceSignUSB {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="WebServiceSoap", Namespace="http://tempuri.org/")]
    public class WebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback SendDataSignTempaltePdfOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReceiveDataSignTempaltePdfOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendDataSignXMLOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReceiveDataSignXMLOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public WebService() {
            this.Url = global::SignUSBToken.Properties.Settings.Default.SignUSBToken_ServiceSignUSB_WebService;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event SendDataSignTempaltePdfCompletedEventHandler SendDataSignTempaltePdfCompleted;
        
        public event ReceiveDataSignTempaltePdfCompletedEventHandler ReceiveDataSignTempaltePdfCompleted;
        
        public event SendDataSignXMLCompletedEventHandler SendDataSignXMLCompleted;
        
        public event ReceiveDataSignXMLCompletedEventHandler ReceiveDataSignXMLCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SendDataSignTempaltePdf", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DataSign SendDataSignTempaltePdf(DataSign _datasign) {
            object[] results = this.Invoke("SendDataSignTempaltePdf", new object[] {
                        _datasign});
            return ((DataSign)(results[0]));
        }
        
        public void SendDataSignTempaltePdfAsync(DataSign _datasign) {
            this.SendDataSignTempaltePdfAsync(_datasign, null);
        }
        
        public void SendDataSignTempaltePdfAsync(DataSign _datasign, object userState) {
            if ((this.SendDataSignTempaltePdfOperationCompleted == null)) {
                this.SendDataSignTempaltePdfOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendDataSignTempaltePdfOperationCompleted);
            }
            this.InvokeAsync("SendDataSignTempaltePdf", new object[] {
                        _datasign}, this.SendDataSignTempaltePdfOperationCompleted, userState);
        }
        
        private void OnSendDataSignTempaltePdfOperationCompleted(object arg) {
            if ((this.SendDataSignTempaltePdfCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendDataSignTempaltePdfCompleted(this, new SendDataSignTempaltePdfCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReceiveDataSignTempaltePdf", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ReceiveDataSignTempaltePdf(DataSign _datasign) {
            object[] results = this.Invoke("ReceiveDataSignTempaltePdf", new object[] {
                        _datasign});
            return ((int)(results[0]));
        }
        
        public void ReceiveDataSignTempaltePdfAsync(DataSign _datasign) {
            this.ReceiveDataSignTempaltePdfAsync(_datasign, null);
        }
        
        public void ReceiveDataSignTempaltePdfAsync(DataSign _datasign, object userState) {
            if ((this.ReceiveDataSignTempaltePdfOperationCompleted == null)) {
                this.ReceiveDataSignTempaltePdfOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReceiveDataSignTempaltePdfOperationCompleted);
            }
            this.InvokeAsync("ReceiveDataSignTempaltePdf", new object[] {
                        _datasign}, this.ReceiveDataSignTempaltePdfOperationCompleted, userState);
        }
        
        private void OnReceiveDataSignTempaltePdfOperationCompleted(object arg) {
            if ((this.ReceiveDataSignTempaltePdfCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReceiveDataSignTempaltePdfCompleted(this, new ReceiveDataSignTempaltePdfCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SendDataSignXML", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public XMLData SendDataSignXML(DataSign _datasign, XMLData _xmldata) {
            object[] results = this.Invoke("SendDataSignXML", new object[] {
                        _datasign,
                        _xmldata});
            return ((XMLData)(results[0]));
        }
        
        public void SendDataSignXMLAsync(DataSign _datasign, XMLData _xmldata) {
            this.SendDataSignXMLAsync(_datasign, _xmldata, null);
        }
        
        public void SendDataSignXMLAsync(DataSign _datasign, XMLData _xmldata, object userState) {
            if ((this.SendDataSignXMLOperationCompleted == null)) {
                this.SendDataSignXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendDataSignXMLOperationCompleted);
            }
            this.InvokeAsync("SendDataSignXML", new object[] {
                        _datasign,
                        _xmldata}, this.SendDataSignXMLOperationCompleted, userState);
        }
        
        private void OnSendDataSignXMLOperationCompleted(object arg) {
            if ((this.SendDataSignXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendDataSignXMLCompleted(this, new SendDataSignXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReceiveDataSignXML", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ReceiveDataSignXML(DataSign _datasign, XMLData _xmldata) {
            object[] results = this.Invoke("ReceiveDataSignXML", new object[] {
                        _datasign,
                        _xmldata});
            return ((int)(results[0]));
        }
        
        public void ReceiveDataSignXMLAsync(DataSign _datasign, XMLData _xmldata) {
            this.ReceiveDataSignXMLAsync(_datasign, _xmldata, null);
        }
        
        public void ReceiveDataSignXMLAsync(DataSign _datasign, XMLData _xmldata, object userState) {
            if ((this.ReceiveDataSignXMLOperationCompleted == null)) {
                this.ReceiveDataSignXMLOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReceiveDataSignXMLOperationCompleted);
            }
            this.InvokeAsync("ReceiveDataSignXML", new object[] {
                        _datasign,
                        _xmldata}, this.ReceiveDataSignXMLOperationCompleted, userState);
        }
        
        private void OnReceiveDataSignXMLOperationCompleted(object arg) {
            if ((this.ReceiveDataSignXMLCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReceiveDataSignXMLCompleted(this, new ReceiveDataSignXMLCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class DataSign {
        
        private string cNDigitalSignturesField;
        
        private string companyUsbField;
        
        private string seriField;
        
        private System.DateTime datefromField;
        
        private System.DateTime dateftoField;
        
        private System.Guid invoiceIdField;
        
        private string domainField;
        
        private string invoicetypeField;
        
        private System.Guid userCustomerIdField;
        
        private System.Guid parentCustomerIdField;
        
        private string companyField;
        
        private string codetaxField;
        
        private string datatypeField;
        
        private XMLData[] lxmlsignField;
        
        private PdfData[] lpdfsignField;
        
        private int actionField;
        
        private string messageField;
        
        private DigitalSignatureSign[] listsignField;
        
        public string CNDigitalSigntures {
            get {
                return this.cNDigitalSignturesField;
            }
            set {
                this.cNDigitalSignturesField = value;
            }
        }
        
        public string companyUsb {
            get {
                return this.companyUsbField;
            }
            set {
                this.companyUsbField = value;
            }
        }
        
        public string Seri {
            get {
                return this.seriField;
            }
            set {
                this.seriField = value;
            }
        }
        
        public System.DateTime datefrom {
            get {
                return this.datefromField;
            }
            set {
                this.datefromField = value;
            }
        }
        
        public System.DateTime datefto {
            get {
                return this.dateftoField;
            }
            set {
                this.dateftoField = value;
            }
        }
        
        public System.Guid invoiceId {
            get {
                return this.invoiceIdField;
            }
            set {
                this.invoiceIdField = value;
            }
        }
        
        public string domain {
            get {
                return this.domainField;
            }
            set {
                this.domainField = value;
            }
        }
        
        public string invoicetype {
            get {
                return this.invoicetypeField;
            }
            set {
                this.invoicetypeField = value;
            }
        }
        
        public System.Guid UserCustomerId {
            get {
                return this.userCustomerIdField;
            }
            set {
                this.userCustomerIdField = value;
            }
        }
        
        public System.Guid ParentCustomerId {
            get {
                return this.parentCustomerIdField;
            }
            set {
                this.parentCustomerIdField = value;
            }
        }
        
        public string company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
            }
        }
        
        public string codetax {
            get {
                return this.codetaxField;
            }
            set {
                this.codetaxField = value;
            }
        }
        
        public string datatype {
            get {
                return this.datatypeField;
            }
            set {
                this.datatypeField = value;
            }
        }
        
        public XMLData[] lxmlsign {
            get {
                return this.lxmlsignField;
            }
            set {
                this.lxmlsignField = value;
            }
        }
        
        public PdfData[] lpdfsign {
            get {
                return this.lpdfsignField;
            }
            set {
                this.lpdfsignField = value;
            }
        }
        
        public int action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        public string message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        public DigitalSignatureSign[] listsign {
            get {
                return this.listsignField;
            }
            set {
                this.listsignField = value;
            }
        }
    }
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class XMLData {
        
        private System.Guid guiidField;
        
        private int numberField;
        
        private string templatecodeField;
        
        private string invoiceSeriesField;
        
        private string signUSBTokenVField;
        
        private System.DateTime dateField;
        
        private System.DateTime dateCreateField;
        
        private string xmlsignField;
        
        private bool isholdField;
        
        private int statusField;
        
        public System.Guid guiid {
            get {
                return this.guiidField;
            }
            set {
                this.guiidField = value;
            }
        }
        
        public int number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        public string templatecode {
            get {
                return this.templatecodeField;
            }
            set {
                this.templatecodeField = value;
            }
        }
        
        public string invoiceSeries {
            get {
                return this.invoiceSeriesField;
            }
            set {
                this.invoiceSeriesField = value;
            }
        }
        
        public string signUSBTokenV {
            get {
                return this.signUSBTokenVField;
            }
            set {
                this.signUSBTokenVField = value;
            }
        }
        
        public System.DateTime date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        public System.DateTime dateCreate {
            get {
                return this.dateCreateField;
            }
            set {
                this.dateCreateField = value;
            }
        }
        
        public string xmlsign {
            get {
                return this.xmlsignField;
            }
            set {
                this.xmlsignField = value;
            }
        }
        
        public bool ishold {
            get {
                return this.isholdField;
            }
            set {
                this.isholdField = value;
            }
        }
        
        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    }
    
    public class InformationCompany {
        
        public string CompanyTaxCode { get; set; }
        
        public string CompanyName { get; set; }
        
        public string CompanyAddress { get; set; }
        
        public string CompanyUpdateTime { get; set; }
        
        public string CompanyDelegate { get; set; }
        
        public string CompanyPhone { get; set; }
        
        public string CompanyCallbackError { get; set; }
        
        public string CompanyCallbackProxyIp { get; set; }
        
        public string CompanyCallbackConsole { get; set; }
        
        public bool CompanyGetStatus { get; set; }
        
        public string VersionNumber { get; set; }
    }
    
    public class InformationPerson {
        
        public string PersonTaxCode { get; set; }
        
        public string PersonName { get; set; }
        
        public string PersonAddress { get; set; }
        
        public string PersonUpdateTime { get; set; }
        
        public string PersonNumberId { get; set; }
        
        public string PersonPhone { get; set; }
        
        public string PersonCallbackError { get; set; }
        
        public string PersonCallbackProxyIp { get; set; }
        
        public string PersonCallbackConsole { get; set; }
        
        public bool PersonGetStatus { get; set; }
        
        public string VersionNumber { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class DigitalSignatureSign {
        
        private string serialNumberField;
        
        public string SerialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class PdfData {
        
        private System.Guid guiidField;
        
        private string templatecodeField;
        
        private string invoiceSeriesField;
        
        private byte[] pdfsignField;
        
        private int statusField;
        
        public System.Guid guiid {
            get {
                return this.guiidField;
            }
            set {
                this.guiidField = value;
            }
        }
        
        public string templatecode {
            get {
                return this.templatecodeField;
            }
            set {
                this.templatecodeField = value;
            }
        }
        
        public string invoiceSeries {
            get {
                return this.invoiceSeriesField;
            }
            set {
                this.invoiceSeriesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] pdfsign {
            get {
                return this.pdfsignField;
            }
            set {
                this.pdfsignField = value;
            }
        }
        
        public int status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    public delegate void SendDataSignTempaltePdfCompletedEventHandler(object sender, SendDataSignTempaltePdfCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SendDataSignTempaltePdfCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SendDataSignTempaltePdfCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public DataSign Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DataSign)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    public delegate void ReceiveDataSignTempaltePdfCompletedEventHandler(object sender, ReceiveDataSignTempaltePdfCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ReceiveDataSignTempaltePdfCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ReceiveDataSignTempaltePdfCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    public delegate void SendDataSignXMLCompletedEventHandler(object sender, SendDataSignXMLCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SendDataSignXMLCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SendDataSignXMLCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public XMLData Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((XMLData)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    public delegate void ReceiveDataSignXMLCompletedEventHandler(object sender, ReceiveDataSignXMLCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ReceiveDataSignXMLCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ReceiveDataSignXMLCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }

}

namespace Microsoft.Office.Core {
    [System.Runtime.InteropServices.Guid("000C0410-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMember("Item")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface SignatureSet : _IMsoDispObj, System.Collections.IEnumerable {
        
        [System.Runtime.InteropServices.DispId(1610809352)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Microsoft.Office.Core.Signature AddSignatureLine([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] object varSigProv);
        
        [System.Runtime.InteropServices.DispId(1610809355)]
        bool ShowSignaturesPane {
            [System.Runtime.InteropServices.DispId(1610809355)]
            set;
        }
    }

    [System.Runtime.InteropServices.Guid("000CD6A1-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface SignatureSetup : _IMsoDispObj {

        [System.Runtime.InteropServices.DispId(9)]
        bool ShowSignDate {
            [System.Runtime.InteropServices.DispId(9)]
            get;

            [System.Runtime.InteropServices.DispId(9)]
            [param: System.Runtime.InteropServices.In()]
            set;
        }
    }

    [System.Runtime.InteropServices.Guid("000C0411-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Signature : _IMsoDispObj {

        [System.Runtime.InteropServices.DispId(1610809360)]
        Microsoft.Office.Core.SignatureSetup Setup {
            [System.Runtime.InteropServices.DispId(1610809360)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

    }
}

namespace Microsoft.Office.Interop.Word {
    [System.Runtime.InteropServices.Guid("0002096C-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMember("Item")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Documents : System.Collections.IEnumerable {

        [System.Runtime.InteropServices.DispId(13)]
        void Save([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object NoPrompt, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object OriginalFormat);

        [System.Runtime.InteropServices.DispId(19)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Microsoft.Office.Interop.Word.Document Open([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object FileName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object ConfirmConversions, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object ReadOnly, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object AddToRecentFiles, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object PasswordDocument, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object PasswordTemplate, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object Revert, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object WritePasswordDocument, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object WritePasswordTemplate, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object Format, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object Encoding, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object Visible, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object OpenAndRepair, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object DocumentDirection, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object NoEncodingDialog, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] [System.Runtime.InteropServices.OptionalAttribute()] ref object XMLTransform);
    }

    [System.Runtime.InteropServices.Guid("00020970-0000-0000-C000-000000000046")]
    [System.Reflection.DefaultMember("Name")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface _Application {

        [System.Runtime.InteropServices.DispId(0)]
        string Name {
            [System.Runtime.InteropServices.DispId(0)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        [System.Runtime.InteropServices.DispId(6)]
        Microsoft.Office.Interop.Word.Documents Documents {
            [System.Runtime.InteropServices.DispId(6)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        [System.Runtime.InteropServices.DispId(3)]
        Microsoft.Office.Interop.Word.Document ActiveDocument {
            [System.Runtime.InteropServices.DispId(3)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        [System.Runtime.InteropServices.DispId(1105)]
        void Quit([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object SaveChanges, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object OriginalFormat, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] ref object RouteDocument);

        [System.Runtime.InteropServices.DispId(385)]
        void Activate();
    }
}
