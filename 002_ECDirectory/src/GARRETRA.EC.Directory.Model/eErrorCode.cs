namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    /// Conditions an <see cref="SDSException"/> reports.
    /// </summary>
    public enum eErrorCode
    {
        XMLParse,
        MetadataMissing,
        GARRETRAOperation,
        UserCancel,
        MaxTextLineLengthExceeded,
        NoPoolingSupport,
        InvalidMVSFileName,
        IOMProvider,
        ConnectionRequired,
        ConnectionLost,
        Connection,
        Authentication
    }

    /// <summary>
    /// Detail of an <see cref="SDSException"/>'s condition.
    /// </summary>
    public enum eDetailCode
    {
        Unspecified,
        OSLoginFailure
    }
}
