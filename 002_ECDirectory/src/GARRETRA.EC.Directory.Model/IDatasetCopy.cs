namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    /// Copier of datasets the application hands to the <see cref="Broker"/>.
    /// </summary>
    public interface IDatasetCopy
    {
    }
}
