// Stand-in for Unity's ParticleSystem (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    // No particles are simulated; only whether the system is emitting is kept.
    public sealed class ParticleSystem : Component
    {
        [System.NonSerialized]
        private bool _isPlaying;

        public bool isPlaying => _isPlaying && gameObject.activeInHierarchy;

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                if (system.gameObject.activeInHierarchy)
                {
                    system._isPlaying = true;
                }
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem system in Affected(withChildren))
            {
                system._isPlaying = false;
            }
        }

        private ParticleSystem[] Affected(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
