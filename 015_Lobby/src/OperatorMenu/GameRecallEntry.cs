using com.telbeno.cabinet.log;
using UnityEngine;

/// <summary>
/// One recalled play's row in the operator menu's game recall panel.
/// </summary>
public class GameRecallEntry : MonoBehaviour
{
    public GameRecallLog log;

    public void Load(GameRecallLog recallLog, GameRecallPanel panel, int index)
    {
        log = recallLog;
    }
}
