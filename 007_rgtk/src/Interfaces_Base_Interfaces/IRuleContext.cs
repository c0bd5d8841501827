/*
 * Base rule context interface, declaring only cleanup.
 */
namespace GTL_commons_Interfaces { 
  public interface IRuleContext {
    void cleanup();
  };
}
