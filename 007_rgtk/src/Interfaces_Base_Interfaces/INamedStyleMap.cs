/*
 * Stores styles under string names, with lookup, assignment and a list of the defined names.
 */
namespace GTL_commons_Interfaces { 
  public interface INamedStyleMap {
    void cleanup();
    IStyle getStyleForName(string name);
    void setStyleForName(string name, IStyle style);
    System.Collections.Generic.List<string> getDefinedStyleNames();
  }
}
