/*
 * An action applied to a rule target within a rule context.
 */
namespace GTL_commons_Interfaces { 
  public interface IRuleAction {
    void cleanup();
    /**
     Apply actions
     **/
    void apply(IRuleTarget target, IRuleContext context);
  }
}
