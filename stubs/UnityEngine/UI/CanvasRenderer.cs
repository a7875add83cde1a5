// Stand-in for Unity's CanvasRenderer (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    [DisallowMultipleComponent]
    public sealed class CanvasRenderer : Component
    {
    }
}
