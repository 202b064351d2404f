// Namespaces that files import but that hold no type: declared empty so that the imports compile.

namespace Ohayoo.RDCenter.DalneFen.AAS { }
namespace Ohayoo.ResourceManagement { }
namespace Ohayoo.Base.Asset { }
namespace Ohayoo.Base.Localization { }
namespace DalneFen.Framework.Localization { }
namespace ToolGenerate { }
namespace MiniGameCtrl { }
namespace BIGeneration { }
namespace Ohayoo.RDCenter.Common.Runtime { }
