namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    /// Receives the progress of a file transfer; setting <see cref="TransferProgressEventArgs.CancelFlag"/> cancels it.
    /// </summary>
    public delegate void TransferProgressEventHandler(TransferProgressEventArgs e);
}
