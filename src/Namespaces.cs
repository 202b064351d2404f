// Namespaces that files import but that hold nothing they use.

namespace Ohayoo.RDCenter.DalneFen.AAS { }
namespace Ohayoo.ResourceManagement { }
namespace Ohayoo.Base.Asset { }
namespace Ohayoo.Base.Localization { }
namespace DalneFen.Framework.Localization { }
namespace ToolGenerate { }
namespace MiniGameCtrl { }
namespace BIGeneration { }
namespace Ohayoo.MergeLevel { }
namespace Ohayoo.RDCenter.Base.Runtime { }
namespace Ohayoo.RDCenter.Common.Runtime { }
