/*
 * Test component that feeds LobbyGamesHandler.SetupNewGameDataMocked with subsets of the games
 * from LobbySettings when a key is pressed, so lobby layouts can be checked with different game
 * counts. Each branch returns, so at most one list is sent per frame, and keys higher in Update
 * take priority. The mocked field keeps the last list built, which makes it visible in the
 * inspector.
 */
using UnityEngine;

namespace Lobby {
public class MockedLobbyTester : MonoBehaviour
{
    [SerializeField] LobbyGamesHandler lobbyGamesHandler;
    [SerializeField] LobbySettings lobbySettings;
    [SerializeField] LobbyGameData[] lobbyGames;
    [Space]
    [SerializeField] LobbyGameData[] mocked;

    void Awake()
    {
        // Replaces any list set in the inspector with the settings' games.
        lobbyGames = lobbySettings.Games;
    }
    void Update()
    {
        // Backspace sends the whole settings list; mocked gets a copy of it.
        if (Input.GetKeyDown(KeyCode.Backspace)){

            mocked = new LobbyGameData[lobbyGames.Length];
            for (int i = 0; i< lobbyGames.Length; i++)
            {
                mocked[i] = lobbyGames[i];
            }
            lobbyGamesHandler.SetupNewGameDataMocked(lobbyGames);
            return;
        }

        // Keys 1 to 7 send the first N−1 games, so key 1 sends an empty list and key 7 sends six.
        // Key N needs at least N−1 games in settings, or indexing throws IndexOutOfRangeException.
        if (Input.GetKeyDown(KeyCode.Alpha1)){

            mocked = new LobbyGameData[0];
            lobbyGamesHandler.SetupNewGameDataMocked(mocked);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha2)){

            mocked = new LobbyGameData[1]{lobbyGames[0]};
            lobbyGamesHandler.SetupNewGameDataMocked(mocked);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha3)){

            mocked = new LobbyGameData[2]{lobbyGames[0],lobbyGames[1]};
            lobbyGamesHandler.SetupNewGameDataMocked(mocked);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha4)){

            mocked = new LobbyGameData[3]{lobbyGames[0],lobbyGames[1], lobbyGames[2] };
            lobbyGamesHandler.SetupNewGameDataMocked(mocked);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha5)){

            mocked = new LobbyGameData[4]{lobbyGames[0],lobbyGames[1], lobbyGames[2], lobbyGames[3] };
            lobbyGamesHandler.SetupNewGameDataMocked(mocked);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha6)){

            mocked = new LobbyGameData[5]{lobbyGames[0],lobbyGames[1], lobbyGames[2], lobbyGames[3], lobbyGames[4] };
            lobbyGamesHandler.SetupNewGameDataMocked(mocked);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha7)){

            mocked = new LobbyGameData[6]{lobbyGames[0],lobbyGames[1], lobbyGames[2], lobbyGames[3], lobbyGames[4], lobbyGames[5]};
            lobbyGamesHandler.SetupNewGameDataMocked(mocked);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha8)){

            // Largest even count not above the total: 7 games gives 6, and 6 gives 6.
            int evenNumber = lobbyGames.Length % 2 == 0 ? lobbyGames.Length : lobbyGames.Length - 1;

            mocked = new LobbyGameData[evenNumber];
            for (int i = 0; i< evenNumber; i++)
            {
                mocked[i] = lobbyGames[i];
            }
            lobbyGamesHandler.SetupNewGameDataMocked(mocked);
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha9)){

            // Largest odd count not above the total: 7 games gives 7, and 6 gives 5.
            int notEven = lobbyGames.Length % 2 != 0 ? lobbyGames.Length : lobbyGames.Length - 1;

            mocked = new LobbyGameData[notEven];
            for (int i = 0; i< notEven; i++)
            {
                mocked[i] = lobbyGames[i];
            }
            lobbyGamesHandler.SetupNewGameDataMocked(mocked);
        }
    }
}
}
