using UnityEngine;

/// <summary>
/// The tickets of local play, in order, when a game is to play given tickets rather than random
/// samples: GetNextTicket hands them out one by one and null once all have been played.
/// </summary>
public class LocalTicketController : MonoBehaviour
{
    [SerializeField] private TextAsset[] tickets = new TextAsset[0];

    private int next;

    public string GetNextTicket()
    {
        return next < tickets.Length ? tickets[next++].text : null;
    }
}
