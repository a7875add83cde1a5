// Stand-in for Unity's ParticleSystem (UnityEngine), written for this project's scripts.
namespace UnityEngine
{
    // No particles are simulated; only whether the system is emitting is kept.
    public sealed class ParticleSystem : Component
    {
        [System.NonSerialized]
        private bool _isPlaying;

        public bool isPlaying => _isPlaying && gameObject.activeInHierarchy;

        // Plays the child systems too, as Unity's Play() does.
        public void Play()
        {
            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>(true))
            {
                if (system.gameObject.activeInHierarchy)
                {
                    system._isPlaying = true;
                }
            }
        }
    }
}
