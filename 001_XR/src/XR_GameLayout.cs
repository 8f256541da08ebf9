using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace XR
{
    /// <summary>
    /// The XR game screen: plays the win sound of a bonus symbol and stops or restarts the base
    /// game soundtrack around a bonus end popup.
    /// </summary>
    public class XR_GameLayout : GameLayout
    {
        [Serializable]
        public class SymbolSfx
        {
            public SymbolType type;
            public CustomAudioClip symbolSFX;
        }

        [Header("Symbols SFX")]
        [SerializeField]
        private List<SymbolSfx> symbolsSfx = new List<SymbolSfx>();

        /// <summary>
        /// Only the first definition of the symbol plays; with none nothing plays.
        /// </summary>
        public void PlaySymbolWinSfx(SymbolType symbol)
        {
            var sfx = symbolsSfx.FirstOrDefault(sfxDefinition => sfxDefinition.type == symbol);
            sfx?.symbolSFX?.Play();
        }

        /// <summary>
        /// true restarts the default soundtrack, false stops the track.
        /// </summary>
        public void HanldeBaseGameBGM(bool play)
        {
            if (play)
            {
                PlayDefaultSoundtrack();
            }
            else
            {
                Singleton<SoundManager>.Instance?.StopTrack();
            }
        }
    }
}
