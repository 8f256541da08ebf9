using System.Collections.Generic;
using com.telbeno.cabinet.events;
using com.telbeno.common.log;
using UnityEngine;

namespace com.telbeno.cabinet.gamerecall
{
    /// <summary>
    /// Takes the recall pictures of the current play. The stand-in engine renders nothing, so a
    /// recall is kept as the record of what was asked (context, play and frame).
    /// </summary>
    public class GameRecallProcedure : MonoBehaviour
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(GameRecallProcedure));

        public readonly List<GameRecallEvent> captured = new List<GameRecallEvent>();

        public void captureScreenshotOfCurrentPlay(GameRecallEvent recall)
        {
            logger.DEBUG(LogCategory.GAME, "Game recall ", recall.NameContext, " of play ", recall.CustomGuid, " at frame ", recall.Frame);
            captured.Add(recall);
        }
    }
}
