namespace GarriVel.CommandCenter.AutomaticUpdateService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CommandCenterServiceSoap", Namespace="http://cyberel.com/webservices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(object[]))]
    public partial class CommandCenterService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback IsThereAnyUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback IsThereAnyUpdatebyPlatformOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public CommandCenterService() {
            this.Url = global::GarriVel.CommandCenter.Properties.Settings.Default.CommandCenterServiceLocal;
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
        public event IsThereAnyUpdateCompletedEventHandler IsThereAnyUpdateCompleted;
        
        public event IsThereAnyUpdatebyPlatformCompletedEventHandler IsThereAnyUpdatebyPlatformCompleted;		      

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyberel.com/webservices/IsThereAnyUpdate", RequestNamespace="http://cyberel.com/webservices", ResponseNamespace="http://cyberel.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LatestVersionData IsThereAnyUpdate(VersionData currentVersionInfo) {
            object[] results = this.Invoke("IsThereAnyUpdate", new object[] {
                        currentVersionInfo});
            return ((LatestVersionData)(results[0]));
        }
        
        /// <remarks/>
        public void IsThereAnyUpdateAsync(VersionData currentVersionInfo) {
            this.IsThereAnyUpdateAsync(currentVersionInfo, null);
        }
        
        /// <remarks/>
        public void IsThereAnyUpdateAsync(VersionData currentVersionInfo, object userState) {
            if ((this.IsThereAnyUpdateOperationCompleted == null)) {
                this.IsThereAnyUpdateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsThereAnyUpdateOperationCompleted);
            }
            this.InvokeAsync("IsThereAnyUpdate", new object[] {
                        currentVersionInfo}, this.IsThereAnyUpdateOperationCompleted, userState);
        }
        
        private void OnIsThereAnyUpdateOperationCompleted(object arg) {
            if ((this.IsThereAnyUpdateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsThereAnyUpdateCompleted(this, new IsThereAnyUpdateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyberel.com/webservices/IsThereAnyUpdatebyPlatform", RequestNamespace="http://cyberel.com/webservices", ResponseNamespace="http://cyberel.com/webservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public LatestVersionData IsThereAnyUpdatebyPlatform(VersionPlatformData currentVersionInfo) {
            object[] results = this.Invoke("IsThereAnyUpdatebyPlatform", new object[] {
                        currentVersionInfo});
            return ((LatestVersionData)(results[0]));
        }
        
        /// <remarks/>
        public void IsThereAnyUpdatebyPlatformAsync(VersionPlatformData currentVersionInfo) {
            this.IsThereAnyUpdatebyPlatformAsync(currentVersionInfo, null);
        }
        
        /// <remarks/>
        public void IsThereAnyUpdatebyPlatformAsync(VersionPlatformData currentVersionInfo, object userState) {
            if ((this.IsThereAnyUpdatebyPlatformOperationCompleted == null)) {
                this.IsThereAnyUpdatebyPlatformOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsThereAnyUpdatebyPlatformOperationCompleted);
            }
            this.InvokeAsync("IsThereAnyUpdatebyPlatform", new object[] {
                        currentVersionInfo}, this.IsThereAnyUpdatebyPlatformOperationCompleted, userState);
        }
        
        private void OnIsThereAnyUpdatebyPlatformOperationCompleted(object arg) {
            if ((this.IsThereAnyUpdatebyPlatformCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsThereAnyUpdatebyPlatformCompleted(this, new IsThereAnyUpdatebyPlatformCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VersionPlatformData))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyberel.com/webservices")]
    public partial class VersionData {
        
        private string applicationNameField;
        
        private string versionNumberField;
        
        private string systemModelField;

        /// <remarks/>
        public string ApplicationName {
            get {
                return this.applicationNameField;
            }
            set {
                this.applicationNameField = value;
            }
        }
        
        /// <remarks/>
        public string VersionNumber {
            get {
                return this.versionNumberField;
            }
            set {
                this.versionNumberField = value;
            }
        }
        
        /// <remarks/>
        public string SystemModel {
            get {
                return this.systemModelField;
            }
            set {
                this.systemModelField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyberel.com/webservices")]
    public partial class LatestVersionData {
        
        private string httpVersionLocationField;
        
        private object[] releaseNotesField;
        
        private string applicationNameField;
        
        private string versionNumberField;
        
        private string systemModelField;

        /// <remarks/>
        public string HttpVersionLocation {
            get {
                return this.httpVersionLocationField;
            }
            set {
                this.httpVersionLocationField = value;
            }
        }
        
        /// <remarks/>
        public object[] ReleaseNotes {
            get {
                return this.releaseNotesField;
            }
            set {
                this.releaseNotesField = value;
            }
        }
        
        /// <remarks/>
        public string ApplicationName {
            get {
                return this.applicationNameField;
            }
            set {
                this.applicationNameField = value;
            }
        }
        
        /// <remarks/>
        public string VersionNumber {
            get {
                return this.versionNumberField;
            }
            set {
                this.versionNumberField = value;
            }
        }
        
        /// <remarks/>
        public string SystemModel {
            get {
                return this.systemModelField;
            }
            set {
                this.systemModelField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyberel.com/webservices")]
    public partial class VersionPlatformData : VersionData {
        
        private string platformField;
        
        private string cultureField;

        /// <remarks/>
        public string Platform {
            get {
                return this.platformField;
            }
            set {
                this.platformField = value;
            }
        }
        
        /// <remarks/>
        public string Culture {
            get {
                return this.cultureField;
            }
            set {
                this.cultureField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void IsThereAnyUpdateCompletedEventHandler(object sender, IsThereAnyUpdateCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IsThereAnyUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IsThereAnyUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public LatestVersionData Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((LatestVersionData)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void IsThereAnyUpdatebyPlatformCompletedEventHandler(object sender, IsThereAnyUpdatebyPlatformCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IsThereAnyUpdatebyPlatformCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IsThereAnyUpdatebyPlatformCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public LatestVersionData Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((LatestVersionData)(this.results[0]));
            }
        }
    }
}
