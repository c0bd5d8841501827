/*
 * Sort state that IResultController hands out, kept per AxisDimension in three kinds: dimensional,
 * measure and relational sorts, each with getters and setters. Setters for a single measure or
 * relational sort take a shouldMakePrimary flag. It also says whether relational or dimensional
 * sort statements exist, gives relational sort indices and a data tree sort context, and creates
 * sort contexts from a result variable name and direction.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISortController 
    {
		void cleanup();
		bool hasRelationalSortStatement();
		bool hasDimensionalSortStatement();
		List<uint> getRelationalSortIndices();
		IDataTreeSortContext getDataTreeSortContext();
		IDimensionalSortContext getDimensionalSortForAxis(AxisDimension axis);
		void setDimensionalSortForAxis(AxisDimension axis, IDimensionalSortContext context);
		/// <summary>
		/// Category sorts are set per hierarchy on an axis and have no matching getter in this
		/// interface.
		/// </summary>
		void setCategorySortForAxis(AxisDimension axis, IHierarchy hierarchy, IHierarchySortContext sort);
		List<IMeasureSortContext> getMeasureSortsForAxis(AxisDimension axis);
		void setMeasureSortsForAxis(AxisDimension axis, List<IMeasureSortContext> sorts);
		void setMeasureSortForAxis(AxisDimension axis, IMeasureSortContext sort, bool shouldMakePrimary);
		List<ISortContext> getRelationalSortsForAxis(AxisDimension axis);
		void setRelationalSortsForAxis(AxisDimension axis, List<ISortContext> sorts);
		void setRelationalSortForAxis(AxisDimension axis, ISortContext sort, bool shouldMakePrimary);
		ISortContext createSortContext(string resultVariableName, SortDirection direction);
    }
}
