/*
 * Base rule target interface, declaring only cleanup.
 */
namespace GTL_commons_Interfaces { 
  public interface IRuleTarget {
    void cleanup();
  };
}
