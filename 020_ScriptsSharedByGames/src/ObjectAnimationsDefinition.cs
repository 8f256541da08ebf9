using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animations of one object (a symbol, by its name): each a list of frames played at a frame
/// rate. Objects and animations are found by the hash of their ID.
/// </summary>
[Serializable]
public class ObjectAnimationsDefinition<TFrame, TKey>
{
    [Serializable]
    public class AnimationDefinition
    {
        public TKey ID;
        public List<TFrame> Frames = new List<TFrame>();
        public float FrameRate = 30f;

        public int HashID => Animator.StringToHash(ID?.ToString() ?? "");

        public float Duration => FrameRate > 0f ? Frames.Count / FrameRate : 0f;
    }

    public TKey ID;
    public List<AnimationDefinition> Animations = new List<AnimationDefinition>();

    public int HashID => Animator.StringToHash(ID?.ToString() ?? "");
}
