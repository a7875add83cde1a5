// Stand-in for Unity's InputActionType (UnityEngine.InputSystem), written for this project's scripts.
namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough,
    }
}
