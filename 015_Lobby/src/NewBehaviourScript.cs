/*
 * Deserializes a JSON text asset into FG2MathProperties on Awake and logs one Pickem multiplier at
 * error level.
 */
using Newtonsoft.Json;
using UnityEngine;
using Lannovan.GameTerminal.Slots;

public class NewBehaviourScript : MonoBehaviour
{
    public TextAsset t;

    private void Awake()
    {
        var m =JsonConvert.DeserializeObject<FG2MathProperties>(t.text);
        Debug.LogError(m.Pickem.Multipliers.Multiplier[3]);
    }
    
}
