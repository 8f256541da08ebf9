// The host's part of the terminal: what the engine does with the scene, on the engine stand-in.
using System;
using System.Threading;
using com.telbeno.cabinet;
using UnityEngine;

namespace TerminalHost
{
    class Program
    {
        /// <summary>
        /// Creates the scene's root objects and runs frames until Ctrl+C.
        /// </summary>
        static void Main(string[] args)
        {
            bool stopped = false;
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped = true; };
            Application.targetFrameRate = 60;
            new GameObject("CabinetMain").AddComponent<CabinetMain>();
            // The bezel lights: their controller picks the board once the cabinet's hardware is up.
            Scene.Load<CabinetLightManager>();
            CabinetLightController lights = Scene.Load<CabinetLightController>();
            Cabinet.gameEvents.registerCallback(e =>
            {
                if (e.EventType == com.telbeno.cabinet.events.GameEventType.PREPARED_PERIPHERY)
                    lights.Initialize();
            });
            Scenes.LoadLobby();
            Scenes.RegisterGames();
            Engine.Run(() => stopped);
            Engine.Quit();
        }
    }
}
