namespace GARRETRA.EC.Directory.WebServices.DAVService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    using Microsoft.Web.Services3;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DAVServiceInterfaceBinding", Namespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2")]
    public class DAVService : WebServicesClientProtocol {
        
        private System.Threading.SendOrPostCallback createItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback getItemForceRefreshOperationCompleted;
        
        private System.Threading.SendOrPostCallback itemExistsOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback renameItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteItemOperationCompleted;
        
        private System.Threading.SendOrPostCallback createFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback getFolderSizeOperationCompleted;
        
        private System.Threading.SendOrPostCallback folderExistsOperationCompleted;
        
        private System.Threading.SendOrPostCallback folderEmptyOperationCompleted;
        
        private System.Threading.SendOrPostCallback renameFolderOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteFolderOperationCompleted;
        public DAVService() {
        }
        public event createItemCompletedEventHandler createItemCompleted;
        
        public event getItemCompletedEventHandler getItemCompleted;
        
        public event getItemForceRefreshCompletedEventHandler getItemForceRefreshCompleted;
        
        public event itemExistsCompletedEventHandler itemExistsCompleted;
        
        public event updateItemCompletedEventHandler updateItemCompleted;
        
        public event renameItemCompletedEventHandler renameItemCompleted;
        
        public event deleteItemCompletedEventHandler deleteItemCompleted;
        
        public event createFolderCompletedEventHandler createFolderCompleted;
        
        public event getFolderSizeCompletedEventHandler getFolderSizeCompleted;
        
        public event folderExistsCompletedEventHandler folderExistsCompleted;
        
        public event folderEmptyCompletedEventHandler folderEmptyCompleted;
        
        public event renameFolderCompletedEventHandler renameFolderCompleted;
        
        public event deleteFolderCompletedEventHandler deleteFolderCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/createIte" +
            "m", RequestElementName="createItemDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", OneWay=true, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void createItem(string objectPath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] content) {
            this.Invoke("createItem", new object[] {
                        objectPath,
                        content});
        }
        
        public System.IAsyncResult BegincreateItem(string objectPath, byte[] content, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createItem", new object[] {
                        objectPath,
                        content}, callback, asyncState);
        }
        
        public void EndcreateItem(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void createItemAsync(string objectPath, byte[] content) {
            this.createItemAsync(objectPath, content, null);
        }
        
        public void createItemAsync(string objectPath, byte[] content, object userState) {
            if ((this.createItemOperationCompleted == null)) {
                this.createItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateItemOperationCompleted);
            }
            this.InvokeAsync("createItem", new object[] {
                        objectPath,
                        content}, this.createItemOperationCompleted, userState);
        }
        
        private void OncreateItemOperationCompleted(object arg) {
            if ((this.createItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createItemCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/getItem", RequestElementName="getItemDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", ResponseElementName="getItemDAVServiceInterfaceResponse", ResponseNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("content", DataType="base64Binary")]
        public byte[] getItem(string objectPath) {
            object[] results = this.Invoke("getItem", new object[] {
                        objectPath});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetItem(string objectPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getItem", new object[] {
                        objectPath}, callback, asyncState);
        }
        
        public byte[] EndgetItem(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getItemAsync(string objectPath) {
            this.getItemAsync(objectPath, null);
        }
        
        public void getItemAsync(string objectPath, object userState) {
            if ((this.getItemOperationCompleted == null)) {
                this.getItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetItemOperationCompleted);
            }
            this.InvokeAsync("getItem", new object[] {
                        objectPath}, this.getItemOperationCompleted, userState);
        }
        
        private void OngetItemOperationCompleted(object arg) {
            if ((this.getItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getItemCompleted(this, new getItemCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/getItemF" +
            "orceRefresh", RequestElementName="getItemForceRefreshDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", ResponseElementName="getItemForceRefreshDAVServiceInterfaceResponse", ResponseNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("content", DataType="base64Binary")]
        public byte[] getItemForceRefresh(string objectPath) {
            object[] results = this.Invoke("getItemForceRefresh", new object[] {
                        objectPath});
            return ((byte[])(results[0]));
        }
        
        public System.IAsyncResult BegingetItemForceRefresh(string objectPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getItemForceRefresh", new object[] {
                        objectPath}, callback, asyncState);
        }
        
        public byte[] EndgetItemForceRefresh(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((byte[])(results[0]));
        }
        
        public void getItemForceRefreshAsync(string objectPath) {
            this.getItemForceRefreshAsync(objectPath, null);
        }
        
        public void getItemForceRefreshAsync(string objectPath, object userState) {
            if ((this.getItemForceRefreshOperationCompleted == null)) {
                this.getItemForceRefreshOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetItemForceRefreshOperationCompleted);
            }
            this.InvokeAsync("getItemForceRefresh", new object[] {
                        objectPath}, this.getItemForceRefreshOperationCompleted, userState);
        }
        
        private void OngetItemForceRefreshOperationCompleted(object arg) {
            if ((this.getItemForceRefreshCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getItemForceRefreshCompleted(this, new getItemForceRefreshCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/itemEx" +
            "ists", RequestElementName="itemExistsDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", ResponseElementName="itemExistsDAVServiceInterfaceResponse", ResponseNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("itemExists")]
        public bool itemExists(string objectPath) {
            object[] results = this.Invoke("itemExists", new object[] {
                        objectPath});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginitemExists(string objectPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("itemExists", new object[] {
                        objectPath}, callback, asyncState);
        }
        
        public bool EnditemExists(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void itemExistsAsync(string objectPath) {
            this.itemExistsAsync(objectPath, null);
        }
        
        public void itemExistsAsync(string objectPath, object userState) {
            if ((this.itemExistsOperationCompleted == null)) {
                this.itemExistsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnitemExistsOperationCompleted);
            }
            this.InvokeAsync("itemExists", new object[] {
                        objectPath}, this.itemExistsOperationCompleted, userState);
        }
        
        private void OnitemExistsOperationCompleted(object arg) {
            if ((this.itemExistsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.itemExistsCompleted(this, new itemExistsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/updateIte" +
            "m", RequestElementName="updateItemDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", OneWay=true, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void updateItem(string objectPath, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] content) {
            this.Invoke("updateItem", new object[] {
                        objectPath,
                        content});
        }
        
        public System.IAsyncResult BeginupdateItem(string objectPath, byte[] content, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateItem", new object[] {
                        objectPath,
                        content}, callback, asyncState);
        }
        
        public void EndupdateItem(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void updateItemAsync(string objectPath, byte[] content) {
            this.updateItemAsync(objectPath, content, null);
        }
        
        public void updateItemAsync(string objectPath, byte[] content, object userState) {
            if ((this.updateItemOperationCompleted == null)) {
                this.updateItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateItemOperationCompleted);
            }
            this.InvokeAsync("updateItem", new object[] {
                        objectPath,
                        content}, this.updateItemOperationCompleted, userState);
        }
        
        private void OnupdateItemOperationCompleted(object arg) {
            if ((this.updateItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateItemCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/renameI" +
            "tem", RequestElementName="renameItemDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", OneWay=true, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void renameItem(string objectPath, string newName) {
            this.Invoke("renameItem", new object[] {
                        objectPath,
                        newName});
        }
        
        public System.IAsyncResult BeginrenameItem(string objectPath, string newName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("renameItem", new object[] {
                        objectPath,
                        newName}, callback, asyncState);
        }
        
        public void EndrenameItem(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void renameItemAsync(string objectPath, string newName) {
            this.renameItemAsync(objectPath, newName, null);
        }
        
        public void renameItemAsync(string objectPath, string newName, object userState) {
            if ((this.renameItemOperationCompleted == null)) {
                this.renameItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrenameItemOperationCompleted);
            }
            this.InvokeAsync("renameItem", new object[] {
                        objectPath,
                        newName}, this.renameItemOperationCompleted, userState);
        }
        
        private void OnrenameItemOperationCompleted(object arg) {
            if ((this.renameItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.renameItemCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/deleteI" +
            "tem", RequestElementName="deleteItemDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", OneWay=true, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteItem(string objectPath) {
            this.Invoke("deleteItem", new object[] {
                        objectPath});
        }
        
        public System.IAsyncResult BegindeleteItem(string objectPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteItem", new object[] {
                        objectPath}, callback, asyncState);
        }
        
        public void EnddeleteItem(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void deleteItemAsync(string objectPath) {
            this.deleteItemAsync(objectPath, null);
        }
        
        public void deleteItemAsync(string objectPath, object userState) {
            if ((this.deleteItemOperationCompleted == null)) {
                this.deleteItemOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteItemOperationCompleted);
            }
            this.InvokeAsync("deleteItem", new object[] {
                        objectPath}, this.deleteItemOperationCompleted, userState);
        }
        
        private void OndeleteItemOperationCompleted(object arg) {
            if ((this.deleteItemCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteItemCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/createFol" +
            "der", RequestElementName="createFolderDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", OneWay=true, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void createFolder(string objectPath) {
            this.Invoke("createFolder", new object[] {
                        objectPath});
        }
        
        public System.IAsyncResult BegincreateFolder(string objectPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createFolder", new object[] {
                        objectPath}, callback, asyncState);
        }
        
        public void EndcreateFolder(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void createFolderAsync(string objectPath) {
            this.createFolderAsync(objectPath, null);
        }
        
        public void createFolderAsync(string objectPath, object userState) {
            if ((this.createFolderOperationCompleted == null)) {
                this.createFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateFolderOperationCompleted);
            }
            this.InvokeAsync("createFolder", new object[] {
                        objectPath}, this.createFolderOperationCompleted, userState);
        }
        
        private void OncreateFolderOperationCompleted(object arg) {
            if ((this.createFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createFolderCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/getFold" +
            "erSize", RequestElementName="getFolderSizeDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", ResponseElementName="getFolderSizeDAVServiceInterfaceResponse", ResponseNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("folderSize")]
        public long getFolderSize(string objectPath) {
            object[] results = this.Invoke("getFolderSize", new object[] {
                        objectPath});
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult BegingetFolderSize(string objectPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getFolderSize", new object[] {
                        objectPath}, callback, asyncState);
        }
        
        public long EndgetFolderSize(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        public void getFolderSizeAsync(string objectPath) {
            this.getFolderSizeAsync(objectPath, null);
        }
        
        public void getFolderSizeAsync(string objectPath, object userState) {
            if ((this.getFolderSizeOperationCompleted == null)) {
                this.getFolderSizeOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetFolderSizeOperationCompleted);
            }
            this.InvokeAsync("getFolderSize", new object[] {
                        objectPath}, this.getFolderSizeOperationCompleted, userState);
        }
        
        private void OngetFolderSizeOperationCompleted(object arg) {
            if ((this.getFolderSizeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getFolderSizeCompleted(this, new getFolderSizeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/folderEx" +
            "ists", RequestElementName="folderExistsDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", ResponseElementName="folderExistsDAVServiceInterfaceResponse", ResponseNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("folderExists")]
        public bool folderExists(string objectPath) {
            object[] results = this.Invoke("folderExists", new object[] {
                        objectPath});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginfolderExists(string objectPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folderExists", new object[] {
                        objectPath}, callback, asyncState);
        }
        
        public bool EndfolderExists(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void folderExistsAsync(string objectPath) {
            this.folderExistsAsync(objectPath, null);
        }
        
        public void folderExistsAsync(string objectPath, object userState) {
            if ((this.folderExistsOperationCompleted == null)) {
                this.folderExistsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfolderExistsOperationCompleted);
            }
            this.InvokeAsync("folderExists", new object[] {
                        objectPath}, this.folderExistsOperationCompleted, userState);
        }
        
        private void OnfolderExistsOperationCompleted(object arg) {
            if ((this.folderExistsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.folderExistsCompleted(this, new folderExistsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/folderEm" +
            "pty", RequestElementName="folderEmptyDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", ResponseElementName="folderEmptyDAVServiceInterfaceResponse", ResponseNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("folderEmpty")]
        public bool folderEmpty(string objectPath) {
            object[] results = this.Invoke("folderEmpty", new object[] {
                        objectPath});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginfolderEmpty(string objectPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("folderEmpty", new object[] {
                        objectPath}, callback, asyncState);
        }
        
        public bool EndfolderEmpty(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void folderEmptyAsync(string objectPath) {
            this.folderEmptyAsync(objectPath, null);
        }
        
        public void folderEmptyAsync(string objectPath, object userState) {
            if ((this.folderEmptyOperationCompleted == null)) {
                this.folderEmptyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnfolderEmptyOperationCompleted);
            }
            this.InvokeAsync("folderEmpty", new object[] {
                        objectPath}, this.folderEmptyOperationCompleted, userState);
        }
        
        private void OnfolderEmptyOperationCompleted(object arg) {
            if ((this.folderEmptyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.folderEmptyCompleted(this, new folderEmptyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/renameF" +
            "older", RequestElementName="renameFolderDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", OneWay=true, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void renameFolder(string objectPath, string newName) {
            this.Invoke("renameFolder", new object[] {
                        objectPath,
                        newName});
        }
        
        public System.IAsyncResult BeginrenameFolder(string objectPath, string newName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("renameFolder", new object[] {
                        objectPath,
                        newName}, callback, asyncState);
        }
        
        public void EndrenameFolder(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void renameFolderAsync(string objectPath, string newName) {
            this.renameFolderAsync(objectPath, newName, null);
        }
        
        public void renameFolderAsync(string objectPath, string newName, object userState) {
            if ((this.renameFolderOperationCompleted == null)) {
                this.renameFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrenameFolderOperationCompleted);
            }
            this.InvokeAsync("renameFolder", new object[] {
                        objectPath,
                        newName}, this.renameFolderOperationCompleted, userState);
        }
        
        private void OnrenameFolderOperationCompleted(object arg) {
            if ((this.renameFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.renameFolderCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2/DAVServiceInterface/deleteF" +
            "older", RequestElementName="deleteFolderDAVServiceInterfaceRequest", RequestNamespace="http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2", OneWay=true, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void deleteFolder(string objectPath) {
            this.Invoke("deleteFolder", new object[] {
                        objectPath});
        }
        
        public System.IAsyncResult BegindeleteFolder(string objectPath, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteFolder", new object[] {
                        objectPath}, callback, asyncState);
        }
        
        public void EnddeleteFolder(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void deleteFolderAsync(string objectPath) {
            this.deleteFolderAsync(objectPath, null);
        }
        
        public void deleteFolderAsync(string objectPath, object userState) {
            if ((this.deleteFolderOperationCompleted == null)) {
                this.deleteFolderOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteFolderOperationCompleted);
            }
            this.InvokeAsync("deleteFolder", new object[] {
                        objectPath}, this.deleteFolderOperationCompleted, userState);
        }
        
        private void OndeleteFolderOperationCompleted(object arg) {
            if ((this.deleteFolderCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteFolderCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
