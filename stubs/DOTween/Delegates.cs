// Stand-in for DOTween's callback, getter and setter delegates (DG.Tweening), written for this project's scripts.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
