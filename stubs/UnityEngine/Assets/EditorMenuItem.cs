// Stand-in for Unity's MenuItem attribute (UnityEditor), written for this project's editor tool.
using System;

namespace UnityEditor
{
    /// <summary>
    /// Marks a static method as an editor menu command; the host finds it by its menu path.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MenuItemAttribute : Attribute
    {
        public readonly string menuItem;

        public MenuItemAttribute(string itemName)
        {
            menuItem = itemName;
        }
    }
}
