// Stand-in for Unity's GraphicRaycaster (UnityEngine.UI), written for this project's scripts.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : MonoBehaviour
    {
    }
}
