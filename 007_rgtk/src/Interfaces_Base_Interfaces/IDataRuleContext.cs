/*
 * Extends the rule context with the variable or level names that define its scope, and a grand
 * total scope flag.
 */
namespace GTL_commons_Interfaces { 
  public interface IDataRuleContext : IRuleContext {
    void setScopeVariables(System.Collections.Generic.List<string> variableOrLevelNames);
    System.Collections.Generic.List<string> getScopeVariables();
    bool isGrandTotalScope();
    void setIsGrandTotalScope(bool isGrandTotalScope);
  }
}
