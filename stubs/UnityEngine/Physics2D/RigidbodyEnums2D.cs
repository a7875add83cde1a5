// Stand-in for Unity's 2D rigidbody enums (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0
    }

    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezeRotation = 4
    }

    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1
    }
}
