namespace GARRETRA.EG.DataAccess.DataModel
{
    /// <summary>The kinds of source a data shortcut reads.</summary>
    public enum DataSourceType
    {
        DataSet,
        InformationMap,
        OlapCube,
        File
    }

    /// <summary>The data model of a data shortcut: what kind of source it reads.</summary>
    public class DataSourceManager
    {
        public DataSourceManager(DataSourceType dataSourceType)
        {
            DataSourceType = dataSourceType;
        }

        public DataSourceType DataSourceType { get; private set; }
    }
}
