/*
 * Two serializable records, each pairing a symbol type with a custom audio clip.
 */
using System;
using UnityEngine;

namespace CT
{
    [Serializable]
    public class SymbolSFXDefinition
    {
        public CustomAudioClip symbolSFX;
        public SymbolType type;
    }
    
    [Serializable]
    public class SymbolLandingAudioClipData
    {
        public SymbolType SymbolType;
        public CustomAudioClip CustomAudioClip;
    }
}
