/*
 * Names the five states a monster can be in; no transitions are defined here.
 */
namespace JamProject.Features.Gameplay.Monster.Model
{
    public enum MonsterState { Dormant, Pursuing, Retreating, Escaping, Hidden }
}
