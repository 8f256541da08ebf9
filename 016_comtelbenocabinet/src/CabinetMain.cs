using UnityEngine;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// The scene object that sets the cabinet going, with the build's settings.
    /// </summary>
    public class CabinetMain : MonoBehaviour
    {
        public static CabinetMain Instance;

        public GameBuildSettings gameBuildSettings = new GameBuildSettings();

        void Awake()
        {
            Instance = this;
        }
    }
}
