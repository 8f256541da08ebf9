/*
 * Holds cabinet settings and per-session game state: volume and private-mode values with their
 * defaults, the game definitions used to look up wagers, the current play ticket, and demo and
 * lobby flags. Credit reads and writes never touch this object's own fields; both forward to
 * Cabinet.model.
 */
namespace com.telbeno.cabinet {
using System;
using System.Linq;
using com.telbeno.cabinet.compliance;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.io;
using com.telbeno.cabinet.network;
using com.telbeno.common;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.meters;
using com.telbeno.common.storage;
using com.telbeno.common.utils;
using com.telbeno.cabinet.io.Persistence;

public class GameModel : Jsonable {

    private readonly ILog logger = LoggerFactory.getLogger(typeof(GameModel));

    public PersistedInRegistryFloat masterVolume = new PersistedInRegistryFloat("Master Volume", 0.5f);
    public PersistedInRegistryFloat playerVolume = new PersistedInRegistryFloat("Player Volume", 1f);
    public PersistedInRegistryBool privateMode = new PersistedInRegistryBool("Private Mode", false);

    public GameDefinition[] gamesDefinitions;

    private int _credits;

    public int demoModeCredits;

    public PlayTicketData currentPlay;
    public bool lobbyRequested = false;

    /// <summary>
    /// Only lobbyRequested is reset; demo mode, the current play and the other fields keep their
    /// values.
    /// </summary>
    public void resetGameVars()
    {
        lobbyRequested = false;
    }

    public int wager(string gameId){
        // If no definition has this game_id, First throws InvalidOperationException; if several
        // match, the earliest one in the array wins.
        return gamesDefinitions.Where(gd => gd.game_id == gameId).First().wager;
    }

    public void updateCredits(int credits){
        Cabinet.model.updateCredits(credits);
    }

    public int credit_meter {
        get {
            return Cabinet.model.credit_meter;
        }
        set {
            Cabinet.model.updateCredits(value);
        }
    }

    public bool demoMode;
    public GameState stateOperatorWasEnabled;
}

}
