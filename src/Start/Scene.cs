// The start: the scene the Unity editor held, built in code in script-execution order.
using UnityEngine;

internal static partial class Scene
{
    static partial void BuildBank(Transform bankScreen);
    static partial void BuildOnline(Transform onlineScreen);
    static partial void BuildSettings(Transform settingsScreen);

    internal static void Build(int port)
    {
    }
}
