// Stand-in for Unity's Physics2D (UnityEngine), written for this project's scripts.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        private const int IgnoreRaycastLayer = 2;

        // As in Unity's default query: triggers count, the Ignore Raycast layer does not, and the
        // result is sorted by increasing z.
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            var hits = new List<Collider2D>();
            foreach (Collider2D collider in Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None))
            {
                if (collider.gameObject.layer == IgnoreRaycastLayer || !PhysicsWorld2D.IsInWorld(collider))
                {
                    continue;
                }

                if (collider.ContainsPoint(point))
                {
                    hits.Add(collider);
                }
            }

            hits.Sort((a, b) => a.transform.position.z.CompareTo(b.transform.position.z));
            return hits.ToArray();
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            PhysicsWorld2D.EnsureHooked();
            PhysicsWorld2D.SetPairIgnored(collider1, collider2, ignore);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            PhysicsWorld2D.EnsureHooked();
            PhysicsWorld2D.SetLayersIgnored(layer1, layer2, ignore);
        }
    }
}
