/*
 * Lets callers move the effect's boundary transform and point its golden powder particle emitter
 * at a given skinned mesh.
 */
using UnityEngine;

public class PrizeRevealVFX : GroupOfEvents
{
    [SerializeField] private Transform bondaries;
    [SerializeField] private ParticleSystem goldenPowderParticleSystem;

    public void SetBoudariesWoldPosition(Vector3 pos)
    {
        bondaries.position = pos;
    }

    public void SetGoldenPowderSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer)
    {
        // ShapeModule is a struct view whose setters write through to the particle system, so
        // setting it on the local copy takes effect.
        var shapeModule = goldenPowderParticleSystem.shape;
        shapeModule.skinnedMeshRenderer = skinnedMeshRenderer;
    }
}
