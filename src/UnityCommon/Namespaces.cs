// Namespaces that files import and that hold nothing yet.
namespace UnityCommon
{
}

namespace RaldeRa.UnityCommon.Utilities
{
}

namespace RaldeRa.UnityCommon.InGame
{
}

namespace RaldeRa.UnityCommon.Matchmaking
{
}

// The engine's UI namespace: nothing in it is used.
namespace UnityEngine.UI
{
}

// The AI's namespace, imported by MetaGame: nothing in it is used.
namespace RaldeRa.ArmelloUnity.Ai
{
}
