// Stand-in for Unity's Font (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }
    }
}
