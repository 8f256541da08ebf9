/*
 * Holds one lobby icon's game and its selected and interactable flags. Setup gives the data, and
 * EnterGame hands it to the scene's LobbyUI to load.
 */
using UnityEngine;

namespace Lobby
{
    /// <summary>
    /// A game's icon in the lobby: shows its game, can be selected and entered.
    /// </summary>
    public class LobbyGameIcon : MonoBehaviour
    {
        public LobbyGameData GameData { get; private set; }

        /// <summary>
        /// True only after Setup received a non-null game.
        /// </summary>
        public bool IsVisible => GameData != null;

        public bool Selected { get; private set; }

        public bool Interactable { get; private set; } = true;

        public void Setup(LobbyGameData gameData)
        {
            GameData = gameData;
        }

        public void SetGameObjectActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void setInteractable(bool value, bool affectAlpha)
        {
            Interactable = value;
        }

        public void SetSelected()
        {
            Selected = true;
        }

        public void SetUnselected()
        {
            Selected = false;
        }

        /// <summary>
        /// Does nothing until Setup has a game and while the icon is not interactable; LobbyUI is
        /// looked up anew on each call.
        /// </summary>
        public void EnterGame()
        {
            if (Interactable && GameData != null)
                FindObjectOfType<LobbyUI>().LoadGame(GameData);
        }
    }
}
