namespace GARRETRA.EC.Directory
{
/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="WRSRenderingWebServiceSOAP11Binding", Namespace="http://server.webservices.facade.citation.apps.garretra.com/")]
public class WRSRenderingWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    private System.Threading.SendOrPostCallback getVersionOperationCompleted;
    
    private System.Threading.SendOrPostCallback downloadReportSynchronouslyOperationCompleted;
    
    private System.Threading.SendOrPostCallback getGUIDOperationCompleted;
    
    private bool useDefaultCredentialsSetExplicitly;

    /// <remarks/>
    public WRSRenderingWebService() {
    }

    /// <remarks/>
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
    
    /// <remarks/>
    public new bool UseDefaultCredentials {
        get {
            return base.UseDefaultCredentials;
        }
        set {
            base.UseDefaultCredentials = value;
            this.useDefaultCredentialsSetExplicitly = true;
        }
    }
    
    /// <remarks/>
    public event getVersionCompletedEventHandler getVersionCompleted;
    
    /// <remarks/>
    public event downloadReportSynchronouslyCompletedEventHandler downloadReportSynchronouslyCompleted;
    
    /// <remarks/>
    public event getGUIDCompletedEventHandler getGUIDCompleted;
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:getVersion", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
    [return: System.Xml.Serialization.XmlElementAttribute("getVersionResponse", Namespace="http://server.webservices.facade.citation.apps.garretra.com/xsd")]
    public getVersionResponse getVersion() {
        object[] results = this.Invoke("getVersion", new object[0]);
        return ((getVersionResponse)(results[0]));
    }
    
    /// <remarks/>
    public void getVersionAsync() {
        this.getVersionAsync(null);
    }
    
    /// <remarks/>
    public void getVersionAsync(object userState) {
        if ((this.getVersionOperationCompleted == null)) {
            this.getVersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetVersionOperationCompleted);
        }
        this.InvokeAsync("getVersion", new object[0], this.getVersionOperationCompleted, userState);
    }
    
    private void OngetVersionOperationCompleted(object arg) {
        if ((this.getVersionCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.getVersionCompleted(this, new getVersionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:downloadReportSynchronously", RequestNamespace="http://server.webservices.facade.citation.apps.garretra.com/xsd", ResponseNamespace="http://server.webservices.facade.citation.apps.garretra.com/xsd", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public DownloadRptInfo downloadReportSynchronously([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string username, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string password, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string authDomain, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sbip, bool forceReportExecution, [System.Xml.Serialization.XmlIgnoreAttribute()] bool forceReportExecutionSpecified, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string wrsUrl, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string promptDefAndValues) {
        object[] results = this.Invoke("downloadReportSynchronously", new object[] {
                    username,
                    password,
                    authDomain,
                    sbip,
                    forceReportExecution,
                    forceReportExecutionSpecified,
                    wrsUrl,
                    promptDefAndValues});
        return ((DownloadRptInfo)(results[0]));
    }
    
    /// <remarks/>
    public void downloadReportSynchronouslyAsync(string username, string password, string authDomain, string sbip, bool forceReportExecution, bool forceReportExecutionSpecified, string wrsUrl, string promptDefAndValues) {
        this.downloadReportSynchronouslyAsync(username, password, authDomain, sbip, forceReportExecution, forceReportExecutionSpecified, wrsUrl, promptDefAndValues, null);
    }
    
    /// <remarks/>
    public void downloadReportSynchronouslyAsync(string username, string password, string authDomain, string sbip, bool forceReportExecution, bool forceReportExecutionSpecified, string wrsUrl, string promptDefAndValues, object userState) {
        if ((this.downloadReportSynchronouslyOperationCompleted == null)) {
            this.downloadReportSynchronouslyOperationCompleted = new System.Threading.SendOrPostCallback(this.OndownloadReportSynchronouslyOperationCompleted);
        }
        this.InvokeAsync("downloadReportSynchronously", new object[] {
                    username,
                    password,
                    authDomain,
                    sbip,
                    forceReportExecution,
                    forceReportExecutionSpecified,
                    wrsUrl,
                    promptDefAndValues}, this.downloadReportSynchronouslyOperationCompleted, userState);
    }
    
    private void OndownloadReportSynchronouslyOperationCompleted(object arg) {
        if ((this.downloadReportSynchronouslyCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.downloadReportSynchronouslyCompleted(this, new downloadReportSynchronouslyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("urn:getGUID", RequestNamespace="http://server.webservices.facade.citation.apps.garretra.com/xsd", ResponseNamespace="http://server.webservices.facade.citation.apps.garretra.com/xsd", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    [return: System.Xml.Serialization.XmlElementAttribute("return", IsNullable=true)]
    public GUIDInfo getGUID([System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] string sbip) {
        object[] results = this.Invoke("getGUID", new object[] {
                    sbip});
        return ((GUIDInfo)(results[0]));
    }
    
    /// <remarks/>
    public void getGUIDAsync(string sbip) {
        this.getGUIDAsync(sbip, null);
    }
    
    /// <remarks/>
    public void getGUIDAsync(string sbip, object userState) {
        if ((this.getGUIDOperationCompleted == null)) {
            this.getGUIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetGUIDOperationCompleted);
        }
        this.InvokeAsync("getGUID", new object[] {
                    sbip}, this.getGUIDOperationCompleted, userState);
    }
    
    private void OngetGUIDOperationCompleted(object arg) {
        if ((this.getGUIDCompleted != null)) {
            System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
            this.getGUIDCompleted(this, new getGUIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }
    
    /// <remarks/>
    new public void CancelAsync(object userState) {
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

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://server.webservices.facade.citation.apps.garretra.com/xsd")]
public class getVersionResponse {
    
    private float returnField;
    
    private bool returnFieldSpecified;
    
    /// <remarks/>
    public float @return {
        get {
            return this.returnField;
        }
        set {
            this.returnField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool returnSpecified {
        get {
            return this.returnFieldSpecified;
        }
        set {
            this.returnFieldSpecified = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://server.webservices.facade.citation.apps.garretra.com/xsd")]
public class GUIDInfo {
    
    private string exceptionMessageField;
    
    private string guidField;
    
    private string sbipField;
    
    private int statusField;
    
    private bool statusFieldSpecified;
    
    private int sTATUS_NOT_FOUNDField;
    
    private bool sTATUS_NOT_FOUNDFieldSpecified;
    
    private int sTATUS_OKField;
    
    private bool sTATUS_OKFieldSpecified;
    
    private int sTATUS_OTHER_ERRORField;
    
    private bool sTATUS_OTHER_ERRORFieldSpecified;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string exceptionMessage {
        get {
            return this.exceptionMessageField;
        }
        set {
            this.exceptionMessageField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string guid {
        get {
            return this.guidField;
        }
        set {
            this.guidField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
    public string sbip {
        get {
            return this.sbipField;
        }
        set {
            this.sbipField = value;
        }
    }
    
    /// <remarks/>
    public int status {
        get {
            return this.statusField;
        }
        set {
            this.statusField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool statusSpecified {
        get {
            return this.statusFieldSpecified;
        }
        set {
            this.statusFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public int STATUS_NOT_FOUND {
        get {
            return this.sTATUS_NOT_FOUNDField;
        }
        set {
            this.sTATUS_NOT_FOUNDField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool STATUS_NOT_FOUNDSpecified {
        get {
            return this.sTATUS_NOT_FOUNDFieldSpecified;
        }
        set {
            this.sTATUS_NOT_FOUNDFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public int STATUS_OK {
        get {
            return this.sTATUS_OKField;
        }
        set {
            this.sTATUS_OKField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool STATUS_OKSpecified {
        get {
            return this.sTATUS_OKFieldSpecified;
        }
        set {
            this.sTATUS_OKFieldSpecified = value;
        }
    }
    
    /// <remarks/>
    public int STATUS_OTHER_ERROR {
        get {
            return this.sTATUS_OTHER_ERRORField;
        }
        set {
            this.sTATUS_OTHER_ERRORField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool STATUS_OTHER_ERRORSpecified {
        get {
            return this.sTATUS_OTHER_ERRORFieldSpecified;
        }
        set {
            this.sTATUS_OTHER_ERRORFieldSpecified = value;
        }
    }
}
}
