/*
 * Describes a pick result through paired getters and setters for a color, a flag saying whether to
 * use that color, display list node bounds, a preferred target location and a list of entries,
 * plus a cleanup method.
 */
using System.Collections.Generic;
using System.Windows;

namespace GTL_gtl_Interfaces
{
	public interface IPickResult
	{
        void cleanup();

        uint getColor();
        void setColor(uint color);
        bool getShouldUseColor();
        void setShouldUseColor(bool shouldUseColor);
        Rect getDisplayListNodeBounds();
        void setDisplayListNodeBounds(Rect displayListNodeBounds);
        Point getPreferredTargetLocation();
        void setPreferredTargetLocation(Point preferredTargetLocation);
        List<IPickResultEntry> getEntries();
        void setEntries(List<IPickResultEntry> entries);
	}
}
