using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.RMP {
    /// <summary>
    /// This is a base interface for remote objects hosted in a container.
    /// Make them remotable by deriving from it. 
    /// </summary>
    public abstract class RemoteObject : AsyncObject {

        /// <summary>
        /// The event call used to pass event messages to the container.
        /// </summary>
        protected Action<Message> m_EventCall;

        /// <summary>
        /// The remote call provided by the container.
        /// </summary>
        protected Action<string, Action<string>> m_RemoteCall;

        private string m_IID;

        /// <summary>
        /// A dictionary of event surrogates.
        /// </summary>
        private ConcurrentDictionary<string, RemoteEventSurrogate> m_Surrogates = new ConcurrentDictionary<string, RemoteEventSurrogate>();

        /// <summary>
        /// Creates the remote object.
        /// </summary>
        protected RemoteObject() {
            if (Common.IsAddressable(GetType())) {
                m_IID = String.Format(CultureInfo.InvariantCulture, "@{0}", Util.GetUniqueKey(8, false));
            }
        }

        /// <summary>
        /// Creates the remote object with the specified remote call.
        /// </summary>
        protected RemoteObject(Action<string, Action<string>> remoteCall) {
            m_RemoteCall = remoteCall;
        }

        /// <summary>
        /// Creates the remote object with the specified event call.
        /// </summary>
        protected RemoteObject(Action<Message> eventCall)
            : this() {
            m_EventCall = eventCall;
        }

        /// <summary>
        /// Subscribes to the specified event.
        /// </summary>
        [Callable]
        public void Subscribe(string eventName, bool fWaitForReply) {

            object[] args = new object[] { eventName, fWaitForReply };
            Subscribe(args);
        }

        /// <summary>
        /// Unsubscribes to the specified event.
        /// </summary>
        [Callable]
        public void Unsubscribe(string eventName) {

            object[] args = new object[] { eventName };
            Unsubscribe(args);
        }

        /// <summary>
        /// The instance id of this remote object.
        /// </summary>
        public string IID {
            get { return m_IID; }
            internal set { m_IID = value; }
        }

        /// <summary>
        /// The container provides the remote call to the remote object.
        /// </summary>
        public Action<string, Action<string>> RemoteCall {
            get { return m_RemoteCall; }
            set { m_RemoteCall = value; }
        }

        /// <summary>
        /// Replies to an event.
        /// </summary>
        public void Reply(string eventName, EventArgs args) {

            if (m_Surrogates.ContainsKey(eventName)) {
                var surrogate = m_Surrogates[eventName];
                surrogate.Reply(args);
            }
        }

        private void Subscribe(object[] args) {
            string eventName = args[0] as string;
            bool fWaitForReply = (bool)args[1];

            if (!m_Surrogates.ContainsKey(eventName)) {
                var surrogate = new RemoteEventSurrogate(m_EventCall, this, eventName, fWaitForReply);
                m_Surrogates[eventName] = surrogate;
            }
        }

        private void Unsubscribe(object[] args) {
            string eventName = args[0] as string;
        }

        /// <summary>
        /// Handles the result of a remote method call.
        /// </summary>
        protected void OnComplete(string result) {
            try {

                // Push callback to client
                // Example: result = "<Container><Method><Object><String>Hello World</String></Object></Method></Container>";
                // Example: result = "<Container><Method method="Move"> ... </Method></Container>";
                if (string.IsNullOrEmpty(result))
                    return;

                // Get the response object
                XElement container = XElement.Parse(result);

                // Hydrate the object
                object responseObject = container.Element("Object") != null ? Decoder.GetObject(container.Element("Object")) : null;

                // Check for error
                if ((responseObject is System.Exception) && (m_ErrorHandler != null)) {

                    // Get Exception.State (this contains the exception type and stack trace)
                    if (container.Element("State") != null) {
                        m_ErrorHandler(new RemoteException(container.Element("State")));
                    }
                    else {
                        m_ErrorHandler(responseObject as System.Exception);
                    }
                }
                else {

                    // Get specific handler from container
                    Action<object> resultHandler = GetResultHandler(container.Attribute("method").Value);
                    if (resultHandler != null) {
                        resultHandler(responseObject);
                    }
                    else if (m_DefaultResultHandler != null) {
                        // Default handler by extender object
                        m_DefaultResultHandler(responseObject);
                    }
                }
            }
            catch (Exception ex) {
                if (m_ErrorHandler != null) {
                    m_ErrorHandler(ex);
                }
            }
        }
    }
}
