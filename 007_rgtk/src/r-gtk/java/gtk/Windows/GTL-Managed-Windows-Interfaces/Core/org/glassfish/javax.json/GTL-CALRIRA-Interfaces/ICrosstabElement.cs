// CALRIRA model ICrosstabElement interface
using System;
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Crosstab visual built on a data definition: axes hold the row and column layout, summary and
    /// labels add totals and captions, and the enums set layout, replication and style precedence.
    /// </summary>
    public interface ICrosstabElement : IVisualElement
    {
        IDataDefinition dataDefinition
        {
            get;
            set;
        }

        CrosstabLayout layout
        {
            get;
            set;
        }

        CrosstabReplicate replicate
        {
            get;
            set;
        }

        CrosstabStylePrecedence stylePrecedence
        {
            get;
            set;
        }

        /// <summary>
        /// visibleRows and visibleColumns are plain Int32 counts, and the interface sets no range
        /// on them.
        /// </summary>
        Int32 visibleRows
        {
            get;
            set;
        }

        Int32 visibleColumns
        {
            get;
            set;
        }

        /// <summary>
        /// cellSpacing and cellPadding use IDimension, so each carries a unit along with its value.
        /// </summary>
        IDimension cellSpacing
        {
            get;
            set;
        }

        IDimension cellPadding
        {
            get;
            set;
        }

        ICrosstabSummary summary
        {
            get;
            set;
        }

        List<ICrosstabLabel> labels
        {
            get;
            set;
        }

        List<ICrosstabAxis> axes
        {
            get;
            set;
        }
    }
}
