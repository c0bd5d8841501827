namespace GARRETRA.EC.Utilities
{
    /// <summary>Where a data source of a request lives.</summary>
    public enum eLibraryTypes
    {
        UserLibrary,
        ODAnalysisData,
        UserContent,
        Embedded,
    }
}
