#pragma warning disable 1591

namespace GARRETRA.EC.Directory {
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://server.webservices.facade.citation.apps.example/xsd")]
    public class DownloadRptInfo {
        
        private bool downloadFailedField;
        
        private bool downloadFailedFieldSpecified;
        
        private int errorCodeField;
        
        private bool errorCodeFieldSpecified;
        
        private string messageField;
        
        private bool pregeneratedField;
        
        private bool pregeneratedFieldSpecified;
        
        private string promptXMLField;
        
        private bool promptsRequiredField;
        
        private bool promptsRequiredFieldSpecified;
        
        private byte[] zipFileField;
        
        /// <remarks/>
        public bool downloadFailed {
            get {
                return this.downloadFailedField;
            }
            set {
                this.downloadFailedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool downloadFailedSpecified {
            get {
                return this.downloadFailedFieldSpecified;
            }
            set {
                this.downloadFailedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int errorCode {
            get {
                return this.errorCodeField;
            }
            set {
                this.errorCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool errorCodeSpecified {
            get {
                return this.errorCodeFieldSpecified;
            }
            set {
                this.errorCodeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string message {
            get {
                return this.messageField;
            }
            set {
                this.messageField = value;
            }
        }
        
        /// <remarks/>
        public bool pregenerated {
            get {
                return this.pregeneratedField;
            }
            set {
                this.pregeneratedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pregeneratedSpecified {
            get {
                return this.pregeneratedFieldSpecified;
            }
            set {
                this.pregeneratedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public string promptXML {
            get {
                return this.promptXMLField;
            }
            set {
                this.promptXMLField = value;
            }
        }
        
        /// <remarks/>
        public bool promptsRequired {
            get {
                return this.promptsRequiredField;
            }
            set {
                this.promptsRequiredField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool promptsRequiredSpecified {
            get {
                return this.promptsRequiredFieldSpecified;
            }
            set {
                this.promptsRequiredFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", IsNullable=true)]
        public byte[] zipFile {
            get {
                return this.zipFileField;
            }
            set {
                this.zipFileField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class getVersionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public getVersionResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((getVersionResponse)(this.results[0]));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class downloadReportSynchronouslyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal downloadReportSynchronouslyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <remarks/>
        public DownloadRptInfo Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((DownloadRptInfo)(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591

namespace GARRETRA.EC.Directory {
    using System;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class getGUIDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getGUIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public GUIDInfo Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((GUIDInfo)(this.results[0]));
            }
        }
    }
}
