/*
 * Extends free-play data with award amounts, a prize list nested three levels deep and a raw play
 * prize, and adds all three to the base text dump.
 */
using System.Collections.Generic;
using ScriptsSharedByGames.Utils;

namespace Games.BF._Scripts
{
    public class BFFreeplaysData : FreeplaysData
    {
        public int[] awards;

        public List<List<List<int>>> prizes;

        public int rawPlayPrize;

        public override string ToString()
        {
            return $"{base.ToString()}" +
                   $"\n" +
                   $"rawPlayPrize: {rawPlayPrize}\n" +
                   $"awards: {awards.Print("\n")}\n" +
                   $"prizes: {prizes.Print("\n")}";
        }
    }
}
