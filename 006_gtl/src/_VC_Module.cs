/*
 * Defines the exceptions raised when a C++ module fails to load, plus a singleton stack of cleanup
 * handlers. ModuleLoadExceptionHandlerException carries a second, nested exception next to the
 * inner one, saves it during serialization and prints both in ToString. ModuleUninitializer
 * collects handlers through AddHandler under a shared static lock. Its private constructor
 * subscribes SingletonDomainUnload to DomainUnload and ProcessExit, and that method runs every
 * stored handler while holding the same lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using Microsoft.VisualC;

namespace c
{
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        /// <summary>
        /// Fixed message text describing a failure that occurs after the primary load failure.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        protected ModuleLoadException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }

        public ModuleLoadException(string message, Exception innerException) :
            base(message, innerException)
        {
        }

        public ModuleLoadException(string message) :
            base(message)
        {
        }
    }

    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Placeholders are filled as {0} type, {1} message, {2} inner (primary) exception and {3}
        /// nested exception.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        private Exception m_nestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) :
            base(info, context) 
        {
            // Reads the same "NestedException" key that GetObjectData writes, so the two names
            // must stay identical.
            NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException):
            base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException
        {
            get { return m_nestedException; }
            set { m_nestedException = value; }
        }

        public override string ToString()
        {
            string innerExceptionString;
            string nestedExceptionString;

            // A missing inner or nested exception prints as an empty section rather than failing.
            if (InnerException != null)
                innerExceptionString = InnerException.ToString();
            else
                innerExceptionString = string.Empty;

            if (NestedException != null)
                nestedExceptionString = NestedException.ToString();
            else
                nestedExceptionString = string.Empty;

            return string.Format(formatString, GetType(), Message != null ? Message : string.Empty,
                                innerExceptionString != null ? innerExceptionString : string.Empty,
                                nestedExceptionString != null ? nestedExceptionString : string.Empty);
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored as type Exception so the deserializing constructor can cast it back.
            info.AddValue("NestedException", NestedException, typeof(Exception));
        }
    }

    internal class ModuleUninitializer : Stack
    {
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            // Monitor.Enter sets lockTaken to true only once the lock is actually held, so finally
            // calls Exit only when it is needed.
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref lockTaken);
                // Prepares the handler in advance so that calling it later, during unload, needs
                // no further preparation.
                RuntimeHelpers.PrepareDelegate(handler);
                // Stack order means the handler added last runs first.
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(@lock);
            }
        }

        #region "Singleton Pattern"

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock is created before the singleton instance, so it exists before any code can
            // reach AddHandler.
            @lock = new object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        static readonly object @lock;
        internal static ModuleUninitializer _ModuleUninitializer;

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            EventHandler eventHandler = new EventHandler(SingletonDomainUnload);
            // The same handler is attached to both events, so cleanup runs on whichever of them is
            // raised.
            AppDomain.CurrentDomain.DomainUnload += eventHandler;
            AppDomain.CurrentDomain.ProcessExit += eventHandler;
        }

        [SecurityCritical]
        [PrePrepareMethod]
        void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool locked = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(@lock, ref locked);
                // Enumerating does not pop anything, so the handlers stay on the stack after they
                // run.
                IEnumerator enumerator = GetEnumerator();
                using (enumerator as IDisposable)
                {
                    // Stack enumeration starts at the top: if A is added and then B, the loop
                    // calls B and then A.
                    while (enumerator.MoveNext())
                        ((EventHandler)enumerator.Current)(source, arguments);
                }
            }
            finally
            {
                if (locked)
                    Monitor.Exit(@lock);
            }
        }
        #endregion
    }
}
