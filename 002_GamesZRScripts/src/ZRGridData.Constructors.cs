/*
 * The grid data for one play is built in one of two ways. A free play stores only its flag and
 * paytable. A ticket is parsed from JSON by the base constructor, then read again for this game's
 * ticket model and anticipation flag.
 */
using System.Collections.Generic;
using core.models;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public partial class ZRGridData
    {
        /// <summary>
        /// A free-play grid, filled later through SetFreePlaysValues.
        /// </summary>
        public ZRGridData(bool isFreeplays, PaytableValues paytableValues)
        {
            this.isFreeplays = isFreeplays;
            this.paytableValues = paytableValues;
        }

        public ZRGridData(string json, Vector2Int revealDirection, bool includeTopSymbols, bool useScatter, bool columnReveal, List<SymbolType> expectationSymbols, List<SymbolType> removedSymbolsForScatterExpectations = null, PaytableValues paytableValues = null) : base(json, revealDirection, includeTopSymbols, useScatter, columnReveal, expectationSymbols, removedSymbolsForScatterExpectations, paytableValues)
        {
            // The same json is deserialized a second time, as SampleTicketModel, alongside the
            // base parse.
            currentTicket = PulltabsUtility.Deserialize<SampleTicketModel>(json, true);
            // False when there is no gameplay data or no anticipation key.
            hasAnticipation = gameplayRawData != null && gameplayRawData.ContainsKey("anticipation") && ParseToBool(gameplayRawData["anticipation"]);
        }
    }
}
