// Stand-in for Unity's post-processing package (the namespace only). Own code, not Unity's.
namespace UnityEngine.Rendering.PostProcessing;

public sealed class PostProcessVolume : Behaviour { }
