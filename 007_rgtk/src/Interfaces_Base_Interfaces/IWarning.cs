/*
 * Describes one warning with a float severity, a level, a type name, and a message template with
 * parameters.
 */
namespace GTL_commons_Interfaces { 
  public interface IWarning {
    void cleanup();
    float getSeverity();
    void setSeverity(float severity);
    string getWarningTypeName();
    WarningLevel getLevel();
    string getMessageTemplate();
    System.Collections.Generic.List<string> getTemplateParameters();
    string getMessage();
    /// <summary>
    /// Takes a list of warnings and returns a list of warnings, declared on a single warning.
    /// </summary>
    System.Collections.Generic.List<IWarning> sortWarningsDescendingBySeverity(System.Collections.Generic.List<IWarning> warnings);
  }
}
