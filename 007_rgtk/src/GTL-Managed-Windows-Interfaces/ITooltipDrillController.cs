/*
 * Drill and expand operations offered from a tooltip. setPickResults supplies the picked items,
 * and each action has a matching can-query. Drill down, expand and collapse come in parameterless
 * forms and in overloads taking one IDataTreeNode, and drillUp has an overload taking an integer
 * level. The label getters return labels for the current level and for one level up and one level
 * down.
 */
using GTL_commons_Interfaces;
using GTL_gtl_Interfaces;
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITooltipDrillController
    {
        void cleanup();
        void setPickResults(List<IPickResult> pickResults);
        bool canDrillDown();
        bool canDrillUp();
        bool canExpand();
        bool canCollapse();
        void drillUp();
        void drillUp(int level);
        void drillDown();
        void expand();
        void collapse();
        bool canExpand(IDataTreeNode node);
        bool canCollapse(IDataTreeNode node);
        bool canDrillDown(IDataTreeNode node);
        void drillDown(IDataTreeNode node);
        void expand(IDataTreeNode node);
        void collapse(IDataTreeNode node);
        string getLabel();
        string getOneLevelUpLabel();
        string getCurrentLevelLabel();
        string getOneLevelDownLabel();
    }
}
