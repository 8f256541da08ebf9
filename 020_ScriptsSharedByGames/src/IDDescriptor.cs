using System;
using UnityEngine;

/// <summary>
/// A name and its hash, the id an animation is found by.
/// </summary>
[Serializable]
public class IDDescriptor
{
    public string name;
    public int idHash;

    public IDDescriptor(string name)
    {
        this.name = name;
        idHash = Animator.StringToHash(name);
    }
}
