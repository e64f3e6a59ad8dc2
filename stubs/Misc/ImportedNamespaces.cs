// Namespaces the game's files import with `using` but take nothing from (libraries and modules the project does
// not have): declared empty so that those using lines compile.
namespace Ballance { }
namespace BattleSystem { }
namespace BridaFen.Voltage.Shared.ServerApi { }
namespace KmConfig { }
namespace MaleHomeConst { }
namespace Master { }
namespace mHotween { }
namespace mMessage { }
namespace Net.ZenviTia.Milk.Shared { }
namespace NvExtension { }
namespace NvGlLog { }
namespace NvUI { }
namespace SmartLocalization { }
namespace TypeEnum { }
