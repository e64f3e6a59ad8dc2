// Stand-in for the Ixdalor platform SDK (a Mobage-like SDK; a stand-in): the namespaces the game imports with
// `using` and takes nothing from, declared so those lines compile (a namespace declares those it lies in too), and
// com.ixdalor.debug.Logger, which ChargeSceneWarningController names in a using alias only.

namespace Ixdalor.MiniJSON { }
namespace Ixdalor.ServiceLibraries.Avatar.Messages.Responses { }
namespace Ixdalor.ServiceLibraries.Notification.Messages.Responses { }
namespace Ixdalor.ServiceLibraries.ObjectStore.Messages.Responses { }
namespace IxdalorIF { }
namespace IxdalorUnity.IxdalorResponse { }
namespace IxdalorUnity.PlatformSupport.JSON { }
namespace IxdalorWrapper.Response { }
namespace com.ixdalor.io { }

namespace com.ixdalor.debug
{
	public class Logger
	{
	}
}
