/*
 * Describes the server's game catalogue for a device and turns its pull-tab forms into
 * GameDefinition objects. JSON deserialization fills CurrentForm and its nested Multichance,
 * Flare, Paytable and bonus-game data. ConvertToGame then walks pulltab_games in order and builds
 * one GameDefinition per form, at the same index. Each definition gets the form's id, title,
 * wager, opened time in Unix milliseconds, inputDef and logicData as JObjects, and one bonus
 * definition per bonus game. Its input_def is then extended with the serial, the payout and a
 * prize list built from the flare entries.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.telbeno.common.network;


namespace  com.telbeno.cabinet.network
{
    /// <summary>
    /// PreserveAttribute stops Unity's managed code stripping from removing this type, which the
    /// JSON deserializer creates by reflection.
    /// </summary>
    [UnityEngine.Scripting.PreserveAttribute]
    public class Multichance
    {
        public int form;
        public MultichanceLevel[] levels;
    }
    
    [UnityEngine.Scripting.PreserveAttribute]
    public class MultichanceLevel
    {
        public int level;
        public int wager;
        public MultichanceChance[] chances;
    }
    
    [UnityEngine.Scripting.PreserveAttribute]
    public class MultichanceChance {
        public int amount;
    }
    
    [UnityEngine.Scripting.PreserveAttribute]
    public class Flare {
        public int pays;
        public int count;
        public int[] win_amounts;	// an array of the found win value for each bonus type
        public int prize_index;		// the index of the largest win found in the matching bonus types			
        public int[] matches;
        public string bonus;
    }
    
    [UnityEngine.Scripting.PreserveAttribute]
    public class Paytable
    {
        public string[] symbols;
        public int pays;
        public int count;
        public int index; // used at bingo
        public string mode; // e.g. : 'NEW' | 'UPDATED' | 'UPDATED_CF'
        public string count_custom_text; // used at bingo

        public Paytable CreateDeepCopy(){
            return (Paytable)MemberwiseClone();
        }
        
        public Dictionary<string, int> multipliers = new Dictionary<string, int>();
    }

    [UnityEngine.Scripting.PreserveAttribute]
    public class CurrentForm
    {
        public string version;
        public int[][][] all_match_pattern;
        public bool autoclose;
        public int autocloselimit;
        public BonusGame[] bonusgames;
        public Multichance multichance;
        public int columns;
        public string created_time;
        public Flare[] flare;
        public string form; // form name in server - sent to device
        public string form_variant;
        public Dictionary<string, string[]> groups;
        public string opened_time;
        public Paytable[] paytable;
        public int rows;
        public string rtp;
        public int serial; // serial sequence - to track last dostribution for a device
        public int ticketcount; // safety limit to make a single matching cycle
        public string title; // human readable title
        public int wager;
        public JToken logicData;
        public JToken inputDef;

        /// <summary>
        /// Parses a timestamp that carries its own offset, moves it to UTC and then to the device's
        /// local zone. A value stamped +03:00 and one stamped Z for the same instant give the same
        /// local DateTime. Unparseable text throws FormatException.
        /// </summary>
        public static DateTime ConvertTimeToLocal(string datetime) {
            return DateTimeOffset.Parse(datetime).UtcDateTime.ToLocalTime();
        }
    }


    public class GameInformationForDeviceResponse: Response
    {
        public CurrentForm[] pulltab_games;
        public object[] bingo_games;
        public string[] forms;



        /// <summary>
        /// bingo_games and forms are not read. pulltab_games must be non-null, and so must each
        /// form's bonusgames, flare and win_amounts arrays, or the loops below throw.
        /// </summary>
        public static GameDefinition[] ConvertToGame(GameInformationForDeviceResponse response) {
            var list = new GameDefinition[response.pulltab_games.Length];
            for (int i = 0; i < response.pulltab_games.Length; i++) {
                var gameDefinition = new GameDefinition();
                list[i] = gameDefinition;
                var form = response.pulltab_games[i];
                gameDefinition.game_id = form.form;
                gameDefinition.title = form.title;
                gameDefinition.wager = form.wager;
                // DateTime.Parse honours an offset in the text. Text without one is treated as
                // device local time by ToUniversalTime, and the result is stored as Unix
                // milliseconds.
                gameDefinition.opened_time = new DateTimeOffset( DateTime.Parse(form.opened_time).ToUniversalTime() ).ToUnixTimeMilliseconds();
                gameDefinition.id_game_instance = 0;
                gameDefinition.last_deck_added_time = 0;
                gameDefinition.input_def = JObject.FromObject(form.inputDef);
                gameDefinition.logic_def = JObject.FromObject(form.logicData);

                // Every bonus definition gets its bonus name plus the parent form's logicData. The
                // list is sized to the bonus count up front.
                gameDefinition.bonusDefinitions = new List<GameDefinition.BonusDefinition>(form.bonusgames.Length);
                foreach (var bonusGames in form.bonusgames) {
                    var newBonusGame = new GameDefinition.BonusDefinition();
                    newBonusGame.bonusName = bonusGames.name;
                    newBonusGame.logic_def = JObject.FromObject(form.logicData);
                    
                    gameDefinition.bonusDefinitions.Add(newBonusGame);
                }
                gameDefinition.input_def["version"] = form.serial;
                // rtp is parsed with the invariant culture, so its decimal separator must be a
                // dot. Null or non-numeric rtp throws.
                gameDefinition.input_def["payout"] = float.Parse(form.rtp, System.Globalization.CultureInfo.InvariantCulture);
                var list2 = new JArray();
                // Each flare becomes one prize-list object: pays as value, count as both qt and
                // samples, and prize_index. Example: pays 500, count 3, prize_index 1, win_amounts
                // [0,500], with no bonus or matches, gives {value:500, qt:3, samples:3,
                // prize_index:1, win_amounts:[0,500]}.
                foreach (var flare in form.flare) {
                    JObject obj = new JObject {
                        { "value", flare.pays },
                        { "qt", flare.count },
                        { "samples", flare.count },
                        { "prize_index", flare.prize_index }
                    };
                    // A null bonus leaves the key out rather than writing a JSON null. A null
                    // matches array is handled the same way below.
                    if (flare.bonus != null) {
                        obj["bonus"] = flare.bonus;
                    }
                    var array1 = new JArray();
                    foreach (var win in flare.win_amounts) {
                        array1.Add(win);
                    }
                    obj["win_amounts"] = array1;
                    if (flare.matches!=null) {
                        var array2 = new JArray();
                        foreach (var match in flare.matches) {
                            array2.Add(match);
                        }
                        obj["matches"] = array2;
                    }
                    list2.Add(obj);
                }
                gameDefinition.input_def["prizelist"] = list2;
            }
            return list;
        }
    }
}
