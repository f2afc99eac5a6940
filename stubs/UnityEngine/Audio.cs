// Stand-in for the Unity engine: UnityEngine.Audio (named by a using of the scripts; nothing mixes sound here).
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
