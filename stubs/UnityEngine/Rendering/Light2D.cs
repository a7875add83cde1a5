// Stand-in for the 2D renderer's Light2D (UnityEngine.Rendering.Universal), written for this project's scripts.
namespace UnityEngine.Rendering.Universal
{
    // Lighting is not drawn; the light keeps the values the scripts read and animate.
    public class Light2D : Behaviour
    {
        [SerializeField]
        private float _intensity = 1f;

        [SerializeField]
        private float _pointLightOuterRadius = 1f;

        public float intensity
        {
            get => _intensity;
            set => _intensity = value;
        }

        public float pointLightOuterRadius
        {
            get => _pointLightOuterRadius;
            set => _pointLightOuterRadius = value;
        }
    }
}
