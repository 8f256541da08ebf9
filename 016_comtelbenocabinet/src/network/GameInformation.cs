/*
 * Game information records: GameDefinition with raw JObject input and logic definitions plus bonus
 * definitions, the GameInformationAnswer array, and the BonusGame description.
 */
using com.telbeno.common.network;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine.Scripting;

namespace com.telbeno.cabinet.network
{
    public class GameDefinition
    {
        public string game_id;
        public string title;
        public int wager;
        public long opened_time;
        public int id_game_instance;
        public JObject input_def;
        public JObject logic_def;
        /// <summary>
        /// Starts as an empty list, so code can add to it without a null check unless the field is
        /// replaced.
        /// </summary>
        public List<BonusDefinition> bonusDefinitions = new List<BonusDefinition>();
        public long last_deck_added_time;

        public class BonusDefinition
        {
            public string bonusName;
            public JObject logic_def;
        }
    }

    public class GameInformationAnswer
    {
        public GameDefinition[] games;
    }

    /// <summary>
    /// Unity's Preserve attribute keeps this type from being removed by managed code stripping,
    /// which matters if it is only reached through reflection.
    /// </summary>
    [Preserve]
    public class BonusGame
    {
        public string alias;
        public string freeplays;
        public string name;
        public bool runtime_shuffling;
        public string[] logics;
    }
}
