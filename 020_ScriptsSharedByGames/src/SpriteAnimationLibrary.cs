using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprite animations of a set of objects, as an asset.
/// </summary>
public class SpriteAnimationLibrary : ScriptableObject
{
    public List<ObjectAnimationsDefinition<Sprite, string>> Objects = new List<ObjectAnimationsDefinition<Sprite, string>>();

    public List<ObjectAnimationsDefinition<Sprite, string>> GetObjects(int objectHash)
    {
        return Objects.FindAll(o => o != null && o.HashID == objectHash);
    }
}
