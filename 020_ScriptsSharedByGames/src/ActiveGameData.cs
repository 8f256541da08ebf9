using System;
using com.telbeno.cabinet.network;

/// <summary>
/// The game definition the server gave for the game being played: its code, its tag (the game's
/// title), its wager and its paytable.
/// </summary>
[Serializable]
public class ActiveGameData
{
    public GameDefinition Definition { get; }

    public PaytableValues Paytable { get; }

    public int GameCode => Definition.id_game_instance;

    public string GameTag => Definition.title;

    public ActiveGameData(GameDefinition definition)
    {
        Definition = definition;
        Paytable = new PaytableValues(definition);
    }
}
