/*
 * Portable event that carries a list of warnings.
 */
namespace GTL_commons_Interfaces { 
  public interface IWarningEvent : IPortableEvent {
    System.Collections.Generic.List<IWarning> getWarnings();
    void setWarnings(System.Collections.Generic.List<IWarning> warnings);
  };
}
