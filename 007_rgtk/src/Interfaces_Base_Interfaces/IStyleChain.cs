namespace GTL_commons_Interfaces { 
  //! Provides an abstraction layer for looking up a unique value in multiple attribute bundles. 
  public interface IStyleChain {
    void cleanup();
    System.Collections.Generic.List<IAttributeBundle> getOrderedBundles();
    bool hasAttribute(AttributeNames name);
    uint getUnsignedAttribute(AttributeNames attribute, uint defaultValue);
    bool getBoolAttribute(AttributeNames attribute, bool defaultValue);
    float getFloatAttribute(AttributeNames attribute, float defaultValue);
    string getStringAttribute(AttributeNames attribute, string defaultValue);
    IDimension getDimensionAttribute(AttributeNames attribute, IDimension defaultValue);
  };
}
