namespace GTL_commons_Interfaces { 
  //! Measures are sorted within the context of an explicit crossing hierarchy.
  public interface IMeasureSortContext : ISortContext {
    IHierarchy getCrossingHierarchy();
    void setCrossingHierarchy(IHierarchy crossingHierarchy);
    System.Collections.Generic.List<string> getCrossingHierarchyPath();
    void setCrossingHierarchyPath(System.Collections.Generic.List<string> crossingHierarchyPath);
  }

}
