namespace GTL_commons_Interfaces { 
  public interface IStyle : IEventDispatcher {
    IStyle getParentStyle();
    void setParentStyle(IStyle parentStyle);
    string getName();
    void setName(string name);
    AttributePriority getAttributePriority();
    void setAttributePriority(AttributePriority attributePriority);
    /*! \brief To be overridden by type specific subclasses.*/
    IStyle getSharedInstance();
    int getAttributeBundleIDForName(string name);
    IAttributeBundle getAttributeBundleForId(int id);
    IAttributeBundle getPredefinedAttributeBundle(PredefinedAttributeBundles predefinedID);
    IAttributeBundle getLocalAttributeBundleForId(int id);
    /*! \brief Implemented based on type of GTL container that inherits this interface.*/
    int getNumberOfGraphDataStyles();
    IAttributeBundle getGraphDataStyle(int index);
    void updateGraphDataStyleOverrides();
    /*! \brief Implemented based on type of GTL container that inherits this interface.*/
    int getNumberOfKPIRangeStyles();
    void updateKPIRangeStyleOverrides();
    /*! \brief Public methods to implicitly add CSS styling.*/
    void addAttributeBundlesDefinedInCSSString(string cssData, string nameFilter);
    void addAttributeBundlesDefinedInCSSString(string cssData);
    void addAttributeBundlesDefinedInCSSFile(string fullyQualifiedPathToCSSFile, string nameFilter);
    void addAttributeBundlesDefinedInCSSFile(string fullyQualifiedPathToCSSFile);
    /*! Resets populated attribute bundle instance to default state.*/
    void clear();
    string getDescription();
    /*! \brief Setup attribute default bundle instance containing all known properties name/value pairs.*/
    void initAttributeDefaults();
    void initDefaultStyle();
    void initDarkStyle();
    void initDark2Style();
    void initRavenStyle();
  }
}
