// Stand-in for Unity's EventSystem and input modules (UnityEngine.EventSystems), written for this project's scripts.
namespace UnityEngine.EventSystems
{
    [DisallowMultipleComponent]
    public class EventSystem : MonoBehaviour
    {
        // The first enabled event system on an active object, oldest first, as Unity keeps them.
        public static EventSystem current
        {
            get
            {
                var systems = FindObjectsByType<EventSystem>(FindObjectsSortMode.InstanceID);
                for (var i = 0; i < systems.Length; i++)
                {
                    if (systems[i] != null && systems[i].isActiveAndEnabled)
                    {
                        return systems[i];
                    }
                }
                return null;
            }
        }

        // The module that would turn pointer input into UI events now, or null.
        internal BaseInputModule DeliveringModule
        {
            get
            {
                if (!isActiveAndEnabled)
                {
                    return null;
                }
                var modules = GetComponents<BaseInputModule>();
                for (var i = 0; i < modules.Length; i++)
                {
                    if (modules[i] != null && modules[i].isActiveAndEnabled && modules[i].CanDeliver)
                    {
                        return modules[i];
                    }
                }
                return null;
            }
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : MonoBehaviour
    {
        internal abstract bool CanDeliver { get; }
    }

    public class StandaloneInputModule : BaseInputModule
    {
        // The legacy module reads the old input manager, which is off in a project that uses the
        // Input System only, so it has no actions and delivers nothing.
        internal override bool CanDeliver => false;
    }
}
