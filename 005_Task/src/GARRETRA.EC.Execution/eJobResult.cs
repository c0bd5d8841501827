namespace GARRETRA.EC.Execution
{
    /// <summary>How a job ended.</summary>
    public enum eJobResult
    {
        Success,
        Failure
    }
}
