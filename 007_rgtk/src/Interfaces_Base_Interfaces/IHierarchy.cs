namespace GTL_commons_Interfaces { 
  public interface IHierarchy : IEventDispatcher {
    string getName();
    string getLabel();
    System.Collections.Generic.List<ILevel> getLevels();
    ILevel getLevelWithName(string name);
    ILevel getOneLevelUp();
    ILevel getCurrentLevel();
    ILevel getOneLevelDown();
    bool isDrillable();
    bool canDrillUp();
    bool canDrillDown();
    /**
     Drills a level up.
     **/
    void drillUp();
    /**
     Drills a level down because the user selected a value and not from the context of
     a row or column.
     **/
    void drillDown(IDataValue dataValue, string formattedValue);
    IDataTreeNode getExpandedState();
    bool canExpand(IDataTreeNode node);
    bool canCollapse(IDataTreeNode node);
    bool canDrillDown(IDataTreeNode node);
    void drillDown(IDataTreeNode node);
    void expand(IDataTreeNode node);
    void collapse(IDataTreeNode node);
    bool isFromRelational();
  }
}
