// Stand-in for DOTween's Ease, LoopType and RotateMode (DG.Tweening), written for this project's scripts.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        OutCubic,
        OutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast
    }
}
