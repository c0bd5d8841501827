/*
 * Defines the exceptions the scripting layer raises. ScriptingException turns a return code into
 * an HResult and takes its message either from the assembly's string resources or from the caller.
 * Three fixed-code exceptions report failures to open, create and save projects.
 */
using System;
using System.Text;
using System.Resources;
using System.Reflection;

namespace GARRETRA.EG.Scripting
{
    #region GARRETRA.EG.Scripting.ScriptingException
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ScriptingException : ApplicationException
    {
        /// <summary>
        /// Returned by the Message override, so callers see this text rather than the base message
        /// passed to the constructors.
        /// </summary>
        private string message = string.Empty;

        /// <summary>
        /// Shared by all instances; it looks up messages in the Strings resources of this assembly,
        /// keyed by the return code's name.
        /// </summary>
        internal static ResourceManager rm = new ResourceManager("GARRETRA.EG.Scripting.Strings", Assembly.GetExecutingAssembly());

        /// <summary>
        /// The message is the resource string named after the code, for example the entry named
        /// EG_E_INVALID_STYLE. When that lookup gives an empty string, the code name itself is
        /// used.
        /// </summary>
        public ScriptingException(SASEGReturnCodes errorCode)
        {
            base.HResult = MakeHResult((int)errorCode);

            string rmMessage = rm.GetString(errorCode.ToString());
            if (rmMessage != string.Empty)
            {
                this.message = rmMessage;
            }
            else
            {
                this.message = errorCode.ToString();
            }
        }
        /// <summary>
        /// The caller's message is kept and followed by the trace details from BuildTraceMessage.
        /// </summary>
        public ScriptingException(SASEGReturnCodes errorCode, string message) : base(string.Empty)
        {
            this.message = message + this.BuildTraceMessage();
            base.HResult = MakeHResult((int)errorCode);
        }
        public ScriptingException(SASEGReturnCodes errorCode, string message, Exception innerException) : base(string.Empty, innerException)
        {
            this.message = message + this.BuildTraceMessage();
            base.HResult = MakeHResult((int)errorCode);
        }
        public ScriptingException(SASEGReturnCodes errorCode, Exception innerException) : base(string.Empty, innerException)
        {
            string rmMessage = rm.GetString(errorCode.ToString());
            if (rmMessage != string.Empty)
            {
                this.message = rmMessage;
            }
            else
            {
                this.message = errorCode.ToString();
            }

            base.HResult = MakeHResult((int)errorCode);
        }

        /// <summary>
        /// GetBaseException gives the innermost exception, or this one when there is no inner
        /// exception. Its source, target method and stack trace are appended, each on its own line
        /// after a line break.
        /// </summary>
        private string BuildTraceMessage()
        {
            Exception baseException = base.GetBaseException();
            return string.Format("\r\n{0}\r\n{1}\r\n{2}", baseException.Source, baseException.TargetSite, baseException.StackTrace);
        }

        public override string Message
        {
            get
            {
                return this.message;
            }
        }

        /// <summary>
        /// ORs the code into the high bits 0x80040000, so code 0x12 becomes 0x80040012. The
        /// unchecked block lets the constant 0x80040000 be cast to a negative int.
        /// </summary>
        internal int MakeHResult(int errorCode)
        {
            return unchecked((int)0x80040000) | errorCode;
        }
    }
    #endregion

    #region GARRETRA.EG.Scripting.OpenFailedException
    [System.Runtime.InteropServices.ComVisible(false)]
    public class OpenFailedException : ApplicationException
    {
        public OpenFailedException()
        {
            // Every constructor sets HResult to 1000, whatever message or inner exception is
            // given.
            base.HResult = 1000;
        }
        public OpenFailedException(string message) : base(message)
        {
            base.HResult = 1000;
        }
        public OpenFailedException(string message, Exception innerException) : base(message, innerException)
        {
            base.HResult = 1000;
        }
    }
    #endregion

    #region GARRETRA.EG.Scripting.NewProjectFailedException
    [System.Runtime.InteropServices.ComVisible(false)]
    public class NewProjectFailedException : ApplicationException
    {
        public NewProjectFailedException()
        {
            // All constructors use HResult 1001.
            base.HResult = 1001;
        }
        public NewProjectFailedException(string message) : base(message)
        {
            base.HResult = 1001;
        }
        public NewProjectFailedException(string message, Exception innerException) : base(message, innerException)
        {
            base.HResult = 1001;
        }
    }
    #endregion

    #region GARRETRA.EG.Scripting.SaveFailedException
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SaveFailedException : ApplicationException
    {
        public SaveFailedException()
        {
            // All constructors use HResult 1010.
            base.HResult = 1010;
        }
        public SaveFailedException(string message) : base(message)
        {
            base.HResult = 1010;
        }
        public SaveFailedException(string message, Exception innerException) : base(message, innerException)
        {
            base.HResult = 1010;
        }
    }
    #endregion
}
