using System;
using System.Linq;
using com.telbeno.cabinet.network;

/// <summary>
/// The player at the terminal: the cash (cents) and the definition of the game being played,
/// which the server's game information updates.
/// </summary>
public class PulltabsPlayer
{
    private static PulltabsPlayer instance;

    public static PulltabsPlayer Instance => instance ?? (instance = new PulltabsPlayer());

    public event Action OnCashUpdated;

    public event Action<Guid> OnActiveGameDataUpdatedEvent;

    public int CashAmount { get; private set; }

    public ActiveGameData ActiveGameData { get; private set; }

    /// <summary>
    /// The tag (title) of the game being played, which picks its definition from the game
    /// information.
    /// </summary>
    public string ActiveGameTag { get; set; }

    public void SetCashAmount(int cash)
    {
        CashAmount = cash;
        OnCashUpdated?.Invoke();
    }

    /// <summary>
    /// Takes the definition of the game being played (the first one when no game tag is set or
    /// none carries it).
    /// </summary>
    public void UpdateActiveGameData(GameInformationAnswer gameInformation, Guid id)
    {
        GameDefinition definition = gameInformation.games?.FirstOrDefault(g => g.title == ActiveGameTag) ?? gameInformation.games?.FirstOrDefault();
        if (definition == null) return;
        ActiveGameData = new ActiveGameData(definition);
        OnActiveGameDataUpdatedEvent?.Invoke(id);
    }
}
