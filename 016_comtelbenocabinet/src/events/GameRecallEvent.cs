/*
 * Immutable-context record for a game recall event. It holds a name context, a delay, an optional
 * custom id and a first-event flag, and stamps the Unity frame number at construction.
 */
using System;
using com.telbeno.common.log;
using UnityEngine;

namespace com.telbeno.cabinet.events
{
    public class GameRecallEvent
    {
        public GameRecallEvent(string nameContext = "base", float delay = 0.0f, Guid? customGuid = null, bool firstEvent = false)
        {
            // Dashes in the context name are turned into spaces.
            this.NameContext = nameContext.Replace('-', ' ');
            this.Delay = delay;
            this.CustomGuid = customGuid;
            this.FirstEvent = firstEvent;
            // The frame is the Unity frame count at the moment of construction; it can be
            // overwritten later through its setter.
            this.Frame = Time.frameCount;
        }
        public bool FirstEvent { get; }
        public string NameContext { get; }
        public float Delay { get; }
        public Guid? CustomGuid { get; set; }
        public int Frame { get; set; }
    }
}
