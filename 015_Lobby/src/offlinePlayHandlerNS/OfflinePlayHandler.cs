/*
 * Lazily created singleton that supplies recorded plays for games run offline. The
 * CacheAllDummyTickets coroutine loads one JSON TextAsset per wager amount through Addressables
 * and stores it by denomination. GetRandomDummyTicket looks up the current paytable's
 * denomination, returns the JSON of one randomly chosen play and records the form and ticket ids.
 * The coroutine must have finished for the active game before a ticket is requested; otherwise the
 * lookup fails and returns null.
 */
using System.Collections;
using System.Collections.Generic;
using com.telbeno.common.log;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using com.telbeno.cabinet.network;

namespace offlinePlayHandlerNS
{
    public class OfflinePlayHandler
    {
        protected static readonly ILog logger = LoggerFactory.getLogger(typeof(LocalTicketController));
        private static OfflinePlayHandler instance;
        public string Game_Form_ID { get; private set; }
        public string Ticket_ID { get; private set; }
        public static OfflinePlayHandler Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new OfflinePlayHandler();
                }
                return instance;
            }
        }

        /// <summary>
        /// Assets are kept loaded until the next caching run releases them through Addressables.
        /// </summary>
        private readonly Dictionary<int, TextAsset> cachedDummyTickets = new Dictionary<int, TextAsset>();
        private AbstractGameController gameController => AbstractGameController.Instance;

        /// <summary>
        /// Must be run as a coroutine. Previously cached assets are released first, so switching
        /// games does not keep the old assets loaded. Assets load one at a time, one yield each.
        /// </summary>
        public IEnumerator CacheAllDummyTickets()
        {
            int[] wagers = AbstractGameController.Instance.WagerAmounts;
            string gameTag = PulltabsPlayer.Instance.ActiveGameData.GameTag;

            if (cachedDummyTickets.Count > 0)
            {
                foreach (TextAsset ticket in cachedDummyTickets.Values)
                {
                    Addressables.Release(ticket);
                }
                cachedDummyTickets.Clear();
            }

            logger.PLAYER_DEBUG(LogCategory.GAME, $"DummyTicket Paytable Length: {wagers.Length} for {gameTag}");

            foreach (int denomination in wagers)
            {
                // A wager amount that repeats is loaded only once. Example: wager 50 loads
                // ".../DummyTickets/DummyTicket50.json" under the active game tag.
                if (!cachedDummyTickets.ContainsKey(denomination))
                {
                    var dummyTicketPath = $"Assets/Games/{gameTag}/DummyTickets/DummyTicket{denomination}.json";
                    AsyncOperationHandle<TextAsset> handle = Addressables.LoadAssetAsync<TextAsset>(dummyTicketPath);

                    yield return handle;

                    if (handle.Result != null)
                    {
                        cachedDummyTickets.Add(denomination, handle.Result);
                        logger.PLAYER_DEBUG(LogCategory.GAME, $"DummyTicket loaded for {denomination} in {gameTag}.");
                    }
                    else
                    {
                        // The denomination is left out of the cache, so GetRandomDummyTicket later
                        // returns null for it.
                        logger.ERROR(LogCategory.GAME, $"DummyTicket not found for {denomination} in {gameTag}");
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when nothing is cached for the current denomination.
        /// </summary>
        public string GetRandomDummyTicket()
        {
            // 1) fetch current denomination
            int denomination = gameController.CurrentPaytable.Denomination;

            // 2) try loading the cached dummy‐ticket for this denomination
            if (cachedDummyTickets.TryGetValue(denomination, out var dummyTicketAsset) && dummyTicketAsset != null)
            {
                string json = dummyTicketAsset.text;
                return GetRandomGamePlay(json);
            }
            else
            {
                logger.ERROR(LogCategory.GAME, $"DummyTicket not loaded for denomination: {denomination}");
                return null;
            }
        }

        private string GetRandomGamePlay(string json)
        {
            // 3) parse JSON
            var root = JsonNode.Parse(json);
            // Expects the first element of the "answer" array to hold a "plays" array; a missing
            // "answer" or "plays" gives null.
            var plays = root["answer"]?[0]?["plays"]?.AsArray();
            if (plays == null || plays.Count == 0)
            {
                logger.ERROR(LogCategory.GAME, "No dummy plays found");
                return null;
            }

            // 4) pick one at random
            int idx = Random.Range(0, plays.Count);
            var playObj = plays[idx];

            // ToJsonString returns JSON text, so a string id keeps its quotes, e.g. abc is stored
            // as "abc". Game_Form_ID becomes null when "form" is absent, and each play must
            // contain ticket.id. Both ids change only when a play is returned.
            Game_Form_ID = root["answer"]?[0]?["form"]?.ToJsonString();
            Ticket_ID = playObj["ticket"]["id"].ToJsonString();
            // 5) return its JSON string
            return playObj.ToJsonString();
        }

    }



}
