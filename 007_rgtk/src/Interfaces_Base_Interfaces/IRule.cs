namespace GTL_commons_Interfaces { 
  public interface IRule {
    void cleanup();
    /**
     Main call for running rules
     **/
    void run(IRuleTarget target, IRuleContext context);
    IRuleContext getBoundContext();
  }
}
