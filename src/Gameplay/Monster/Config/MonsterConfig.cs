/*
 * Holds inspector-edited monster movement values and builds a fresh MonsterModel from the pursuit
 * and retreat values, while MonsterBootstrap reads the gravity scale separately for the view's
 * physics.
 */
using JamProject.Features.Gameplay.Monster.Model;
using UnityEngine;

namespace JamProject.Features.Gameplay.Monster.Config
{
    /// <summary>
    /// Designer-authored values for the monster's movement.
    /// </summary>
    [CreateAssetMenu(fileName = "MonsterConfig", menuName = "Jam/Gameplay/Monster Config")]
    public sealed class MonsterConfig : ScriptableObject
    {
        /// <summary>
        /// Min clamps only inspector input, not values set from code.
        /// </summary>
        [SerializeField, Min(0.01f)]
        private float _pursuitSpeed = 7.75f;

        [SerializeField, Min(0.01f)]
        private float _gravityScale = 3f;

        [SerializeField, Min(0.01f)]
        private float _retreatSpeed = 3.1f;

        [SerializeField, Min(0.1f)]
        private float _retreatDistance = 4f;

        public float PursuitSpeed => _pursuitSpeed;
        public float GravityScale => _gravityScale;
        public float RetreatSpeed => _retreatSpeed;
        public float RetreatDistance => _retreatDistance;

        /// <summary>
        /// Each call returns a new model; MonsterBootstrap calls it once in Awake.
        /// </summary>
        public MonsterModel CreateModel()
        {
            return new MonsterModel(_pursuitSpeed, _retreatSpeed, _retreatDistance);
        }
    }
}
