// Namespaces that the game's files only import and never use: declared once, empty. Compiled
// into the game's assembly (an empty namespace is not visible from another assembly).

namespace MiniJSON
{
}

namespace LZ4Sharp
{
}

namespace Zenmetor.Device
{
}

namespace Zenmetor.ContractKiller3.Profiling
{
}

namespace Zenmetor.Plugins.AStory.BugReporting
{
}

namespace Zenmetor.ContractKiller3.Game.Master
{
}

namespace Zenmetor.ContractKiller3.Game.Instances
{
}

namespace Zenmetor.Events
{
}

namespace UnityEngine.SocialPlatforms
{
}

namespace Zenmetor.AssetBundleManager
{
}

namespace Zenmetor.CommandLine
{
}

namespace Zenmetor.AssetManagement.Authoring
{
}

namespace Zenmetor.ContractKiller3.Displayers.NetworkPlayer
{
}

namespace Zenmetor.ContractKiller3.Displayers.NetworkEnemy
{
}

namespace Zenmetor.EncodingUtil
{
}

namespace Zenmetor.ContractKiller3.Refs
{
}

namespace Zenmetor.Logging
{
}

namespace Zenmetor.ContractKiller3.Components
{
}

namespace Zenmetor.DomainDictionary
{
}

namespace Zenmetor.Animations
{
}

namespace Zenmetor.Plinq
{
}

namespace Zenmetor.ContractKiller3.Netflow
{
}

namespace Zenmetor.ContractKiller3.Sound
{
}

namespace Zenmetor.MessageBus
{
}

namespace Zenmetor.ContractKiller3.UI
{
}

// StoreScreenContentRobo/Skin import DLC.AssetBundlePack from within Zenmetor.ContractKiller3,
// where the global DLC.AssetBundlePack is a class; they use nothing from it.
namespace Zenmetor.ContractKiller3.DLC.AssetBundlePack
{
}

namespace Zenmetor.ContractKiller3.Custom
{
}

namespace Zenmetor.ContractKiller3.Unity
{
}

namespace Zenmetor.ProjectConfigs
{
}
