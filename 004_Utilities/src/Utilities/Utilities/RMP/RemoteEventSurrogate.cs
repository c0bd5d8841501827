using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.RMP {

    /// <summary> 
    /// This subscribes to events on remote objects, translates the events into messages and surrogates, 
    /// passes the messages to the container to dispatch to clients, and waits for replies to 
    /// the events. 
    /// </summary>
    internal class RemoteEventSurrogate: IDisposable {

        private const int c_Timeout = 30000;

        private bool m_fDisposed;

        internal RemoteEventSurrogate(Action<Message> eventCall, object target, string eventName, bool fWaitForReply) {
            m_EventCall = eventCall;
            m_Target = target;
            m_EventName = eventName;
            m_EventInfo = target.GetType().GetEvent(eventName);
            m_fWaitForReply = fWaitForReply;

            // Grab handler Invoke information
            Type handlerType = m_EventInfo.EventHandlerType;
            MethodInfo invoke = handlerType.GetMethod("Invoke");
            ParameterInfo[] parameters = invoke.GetParameters();

            // Validate event handler
            if ((parameters.Length != 2) || !parameters[1].ParameterType.IsSubclassOf(typeof(EventArgs))) {
                InvalidOperationException ex = new InvalidOperationException("Event handler must be of form EventHandler<TEventArgs>.");
                ex.Data["eventName"] = eventName;
                throw ex;
            }

            // Grab the type of the second argument (derived from EventArgs base class)
            Type eventArgsType = parameters[1].ParameterType;

            // Obtain *all* properties that can be written on the EventArgs object
            foreach (PropertyInfo pi in eventArgsType.GetProperties()) {
                if (pi.CanWrite) {
                    m_WriteProperties.Add(pi.Name);
                }
            }

            // Create the EventHandler to subscribe to events
            {
                MethodInfo mi = GetType().GetMethod("OnEvent", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
                m_Delegate = Delegate.CreateDelegate(handlerType, this, mi);
                m_EventInfo.AddEventHandler(m_Target, m_Delegate);
            }
        }

        internal void Reply(EventArgs ea) {
            Type concreteEAType = ea.GetType();
            Type sentEAType = m_EventArgs.GetType();

            // Iterate "getable" properties of event args
            foreach (string propertyName in m_WriteProperties) {
                object result = concreteEAType.InvokeMember(propertyName, BindingFlags.GetProperty, null, ea, null, CultureInfo.InvariantCulture);
                sentEAType.InvokeMember(propertyName, BindingFlags.SetProperty, null, m_EventArgs, new Object[] { result }, CultureInfo.InvariantCulture);
            }

            m_SyncEvent.Set();
        }

        internal void Unsubscribe() {
            m_EventInfo.RemoveEventHandler(m_Target, m_Delegate);
        }

        internal string EventName {
            get { return m_EventName; }
        }

        private void OnEvent(object sender, EventArgs ea) {
            StringBuilder sb = new StringBuilder();

            // Hydrate private object members that are not settable by client because they can be returned
            if (Common.IsTransferable(m_Target.GetType())) {
                var properties = m_Target.GetType().GetProperties().Where(pi => Common.IsCallable(pi));
                var elements = properties.Select(pi => new XElement(pi.Name, pi.GetValue(m_Target, null)));
                foreach (var element in elements) {
                    sb.Append(element.ToString());
                }
            }

            // Remember the actual instance
            m_EventArgs = ea;

            // Format delegate pair
            // Example = DCE.CU.Pad:SqlCompletedEventArgs
            string delegatePair = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", m_Target.GetType().FullName, m_EventName);

            // Message the event
            {
                Message message = new Message(Message.eType.Event, delegatePair, ea, sb.ToString());
                m_SyncEvent.Reset();
                m_EventCall(message);

                // Wait for a reply?
                if (m_fWaitForReply == true) {
                    m_SyncEvent.WaitOne(c_Timeout);
                }
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (!m_fDisposed) {
                m_fDisposed = true;
                if (disposing) {
                    Unsubscribe();
                    m_SyncEvent.Close();
                }
            }
        }

        private object m_Target;

        private string m_EventName;

        private EventArgs m_EventArgs;

        private EventInfo m_EventInfo;

        private bool m_fWaitForReply = false;

        // Get/Set properties of actual instance of event args (there may be more properties than these)
        private List<string> m_WriteProperties = new List<string>();

        private ManualResetEvent m_SyncEvent = new ManualResetEvent(false);

        private Action<Message> m_EventCall;

        // Actual delegate passed to container for subscribing to events
        private Delegate m_Delegate;
    }
}
