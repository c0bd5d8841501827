using System;

namespace GARRETRA.EC.Directory.Model
{
  /// <summary>
  /// Provides specialized handling for exceptions thrown from Directory Model (and 
  /// dependent) methods.
  /// <para>Each Exception contains an eErrorCode property<see cref="ErrorCode"/> value.
  /// This value is helpful in programming error handlers, since there is a
  /// discrete value for every condition that can occur.</para>
  /// </summary>
  public class SDSException : Exception
  {
    #region public Properties

    /// <summary>
    /// A value of type eErrorCode.
    /// </summary>
    public eErrorCode ErrorCode
    {
      get { return m_ErrorCode; }
    }


    /// <summary>
    /// A value of type eDetailCode.
    /// </summary>
    public eDetailCode DetailCode
  {
      get { return m_DetailCode; }
  }
    #endregion


    #region class variables
    // variables to hold the stuff we get from the passed structure events
    private eErrorCode m_ErrorCode;
    private eDetailCode m_DetailCode;
    #endregion


    #region Constructors
    public SDSException(eErrorCode errorCode, string message)
      : base(message)
    {
      m_ErrorCode = errorCode;
    }


    public SDSException(eErrorCode errorCode, eDetailCode detailCode, string message)
      : base(message)
    {
      m_ErrorCode = errorCode;
      m_DetailCode = detailCode;
    }


    public SDSException(eErrorCode errorCode, string message, Exception exception)
      : base(message, exception)
    {
      m_ErrorCode = errorCode;
    }

    public SDSException( eErrorCode errorCode, eDetailCode detailCode, string message, Exception exception)
      : base( message, exception)
    {
      m_ErrorCode = errorCode;
      m_DetailCode = detailCode;
    }

    public SDSException(eErrorCode errorCode, Exception exception)
      : base(exception.Message, exception)
    {
      m_ErrorCode = errorCode;
    }

    public SDSException( eErrorCode errorCode, eDetailCode detailCode, Exception exception)
      : base( exception.Message, exception)
    {
      m_ErrorCode = errorCode;
      m_DetailCode = detailCode;
    }
    #endregion
  }
}
