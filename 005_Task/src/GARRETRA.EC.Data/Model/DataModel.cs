using System.Collections.Generic;

namespace GARRETRA.EC.Data.Model
{
    /// <summary>A row read from a GARRETRA data set: its cells in column order.</summary>
    public interface IDataRow
    {
        IList<IDataCell> Items { get; }
    }

    /// <summary>A cell of a row, as text.</summary>
    public interface IDataCell
    {
        string Text { get; }
    }

    /// <summary>A column of a data set: name, label and zero-based position.</summary>
    public interface IDataColumn
    {
        string Name { get; }
        string Label { get; }
        int Index { get; }
    }
}
