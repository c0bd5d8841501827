/*
 * Minimal event interface with an int type code and cleanup.
 */
namespace GTL_commons_Interfaces { 
  public interface IPortableEvent {
    void cleanup();
    int getType();
  }
}
