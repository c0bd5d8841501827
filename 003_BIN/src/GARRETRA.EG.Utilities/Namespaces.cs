// Namespaces the first-commit files name in using directives only; no type of theirs is called.
namespace GARRETRA.EG.Utilities { }
namespace GARRETRA.EG.Application { }
namespace GARRETRA.EG.PromptDisplaying { }
namespace GARRETRA.EG.Commands { }
namespace GARRETRA.EG.ErrorHandling { }
namespace GARRETRA.EG.Library { }
namespace GARRETRA.ParameterPrompting.Model { }
namespace GARRETRA.Shared.PromptPanels { }
namespace GARRETRA.Shared.Interfaces { }
