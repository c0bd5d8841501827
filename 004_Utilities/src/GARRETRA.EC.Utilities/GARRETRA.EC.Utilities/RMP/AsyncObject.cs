/*
 * Runs a subclass-supplied method asynchronously and sends its return value to a handler chosen by
 * that method's name. A subclass passes a delegate to Execute. When the delegate finishes,
 * OnComplete ends the call and looks up a handler registered through AddResultHandler under the
 * delegate's method name. If none is registered it falls back to DefaultResultHandler, and any
 * exception goes to ErrorHandler. A reader-writer lock guards the handler table and is released by
 * Dispose. AsyncNeeded turns Mode and the calling thread's apartment into a yes/no answer for
 * subclasses.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;

namespace GARRETRA.EC.Utilities.RMP
{
	public abstract class AsyncObject : IDisposable
	{
		public enum eMode
		{
			Automatic,
			NonBlocking,
			Blocking,
			Synchronous = Blocking
		}

		private bool m_fDisposed;
		private Dictionary<string, Action<object>> m_ResultHandlers = new Dictionary<string, Action<object>>();
		private ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim();
		protected Action<object> m_DefaultResultHandler;
		protected Action<Exception> m_ErrorHandler;
		private eMode m_Mode = eMode.Automatic;

#region public methods
		public void AddResultHandler(string methodName, Action<object> resultHandler)
		{
			// Registration is refused unless a method of this name is found on the runtime type,
			// because handlers are later matched by the completed delegate's method name.
			if (ReflectionHelpers.GetMethod(this.GetType(), methodName) == null)
				throw new ArgumentException("Method not found.", "methodName");
			try
			{
				m_Lock.EnterWriteLock();
				// Assigning through the indexer replaces any earlier handler for the same name
				// instead of throwing on a duplicate.
				m_ResultHandlers[methodName] = resultHandler;
			}
			finally
			{
				m_Lock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Returns null when nothing is registered, which OnComplete treats as "use the default
		/// handler".
		/// </summary>
		public Action<object> GetResultHandler(string name)
		{
			try
			{
				m_Lock.EnterReadLock();
				if (m_ResultHandlers.ContainsKey(name))
					return m_ResultHandlers[name];
				return null;
			}
			finally
			{
				m_Lock.ExitReadLock();
			}
		}
#endregion

#region protected methods
		protected void Execute(Func<object[], object> method, object[] args)
		{
			// The delegate is passed as the async state so that OnComplete can call EndInvoke on
			// it and read its method name.
			method.BeginInvoke(args, this.OnComplete, method);
		}
#endregion

#region public properties
		public Action<Exception> ErrorHandler
		{
			get { return this.m_ErrorHandler; }
			set { this.m_ErrorHandler = value; }
		}

		public Action<object> DefaultResultHandler
		{
			get { return this.m_DefaultResultHandler; }
			set { this.m_DefaultResultHandler = value; }
		}

		public eMode Mode
		{
			get { return this.m_Mode; }
			set { this.m_Mode = value; }
		}

		/// <summary>
		/// In Automatic mode any non-MTA thread, such as an STA UI thread, gets true. Synchronous
		/// shares Blocking's value and takes that case. An out-of-range cast value reaches the
		/// default case.
		/// </summary>
		protected bool AsyncNeeded
		{
			get
			{
				switch (m_Mode)
				{
					case eMode.Automatic:
						return System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.MTA;

					case eMode.Blocking:
						return false;

					case eMode.NonBlocking:
						return true;

					default:
						throw new InvalidOperationException("Unexpected value for mode");
				}
			}
		}
#endregion

#region IDisposable members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!m_fDisposed)
			{
				m_fDisposed = true;

				// To prevent a rentrant call in a multi-threaded environment, make
				// sure that dispose changes the state of our object.
				//
				// Changing m_fDisposed state is required regardless if "disposing" is true.
				// The reason being that when "disposing" is false, the lack of state change
				// would cause disposing code to run again.
				if (disposing)
					m_Lock.Dispose();
			}
		}
#endregion 

#region private methods
		private void OnComplete(IAsyncResult result)
		{
			Func<object[], object> meth = result.AsyncState as Func<object[], object>;
			try
			{
				// EndInvoke rethrows whatever the method threw, so those failures and any thrown
				// by a result handler both reach the catch below.
				object returnValue = meth.EndInvoke(result);
				Action<object> resultHandler = GetResultHandler(meth.Method.Name);
				if (resultHandler != null)
					resultHandler(returnValue);
				else if (m_DefaultResultHandler != null)
					m_DefaultResultHandler(returnValue);
			}
			catch (Exception e)
			{
				// Without an ErrorHandler the exception goes no further and no result handler
				// runs.
				if (m_ErrorHandler != null)
					m_ErrorHandler(e);
			}
		}
#endregion
	}
}
