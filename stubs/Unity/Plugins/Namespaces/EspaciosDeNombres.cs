// Stand-in for outside libraries whose namespaces the game's files only import (`using`) without using
// any of their types: I2 Localization (I2.Loc), ootii's message dispatcher (com.ootii.Messages), Unity UI
// (UnityEngine.UI) and Unity's social platforms (UnityEngine.SocialPlatforms). An empty namespace block
// does not reach the assembly's metadata, so each holds one internal marker type for `using` to find.
namespace I2.Loc
{
    internal static class EspacioDeNombres { }
}

namespace com.ootii.Messages
{
    internal static class EspacioDeNombres { }
}

namespace UnityEngine.UI
{
    internal static class EspacioDeNombresUI { }
}

namespace UnityEngine.SocialPlatforms
{
    internal static class EspacioDeNombresSocialPlatforms { }
}
