// Namespaces StringTable.cs imports that hold nothing yet.
namespace UnityCommon
{
}

namespace RaldeRa.UnityCommon.Utilities
{
}
