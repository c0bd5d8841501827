/*
 * Declares the callbacks that fire when the DAV service's asynchronous calls finish. Create,
 * update, rename and delete of items and folders return nothing, so their handlers take the plain
 * completed-event arguments. Each query has its own argument class that keeps the call's results
 * array and exposes its first element, typed, as Result. Error and cancellation travel in the base
 * class and are raised when Result is read.
 */
namespace GARRETRA.EC.Directory.WebServices.DAVService {
    // The delegates and event argument classes of the DAVService proxy (the generated file's tail).

    public delegate void createItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    /// <summary>
    /// Like createItem, these write operations carry no value back, only completion, error or
    /// cancellation.
    /// </summary>
    public delegate void updateItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void renameItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void deleteItemCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void createFolderCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void renameFolderCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void deleteFolderCompletedEventHandler(object sender, System.ComponentModel.AsyncCompletedEventArgs e);

    public delegate void getItemCompletedEventHandler(object sender, getItemCompletedEventArgs e);

    public partial class getItemCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// The call's return values, as an object array whose first element is the only one read.
        /// </summary>
        private object[] results;
        
        /// <summary>
        /// Internal, so only code in this assembly builds it, passing the results together with the
        /// error, cancel flag and user state of the call.
        /// </summary>
        internal getItemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Computed on every get, so every read checks the error and cancel state again before the
        /// value is handed out.
        /// </summary>
        public byte[] Result {
            get {
                // Throws when the call failed or was cancelled: TargetInvocationException wrapping
                // the error, or InvalidOperationException on cancel. So no value is returned from
                // a failed call.
                this.RaiseExceptionIfNecessary();
                // The first element is cast to byte[]; a null element gives a null array.
                return ((byte[])(this.results[0]));
            }
        }
    }

    /// <summary>
    /// The force-refresh call returns the same byte[] result shape as getItem.
    /// </summary>
    public delegate void getItemForceRefreshCompletedEventHandler(object sender, getItemForceRefreshCompletedEventArgs e);

    public partial class getItemForceRefreshCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getItemForceRefreshCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public byte[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }
    }

    public delegate void itemExistsCompletedEventHandler(object sender, itemExistsCompletedEventArgs e);

    public partial class itemExistsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal itemExistsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Unboxes to bool: the element must be a boxed bool, since a null element or another type
        /// throws on the cast.
        /// </summary>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    public delegate void getFolderSizeCompletedEventHandler(object sender, getFolderSizeCompletedEventArgs e);

    public partial class getFolderSizeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal getFolderSizeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <summary>
        /// Unboxes to long; a boxed int here would throw InvalidCastException, because unboxing
        /// needs the exact type.
        /// </summary>
        public long Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((long)(this.results[0]));
            }
        }
    }

    public delegate void folderExistsCompletedEventHandler(object sender, folderExistsCompletedEventArgs e);

    public partial class folderExistsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal folderExistsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// Like folderExists, Result is a bool and is read the same way.
    /// </summary>
    public delegate void folderEmptyCompletedEventHandler(object sender, folderEmptyCompletedEventArgs e);

    public partial class folderEmptyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal folderEmptyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }

}
