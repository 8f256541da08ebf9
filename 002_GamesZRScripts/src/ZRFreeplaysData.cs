/*
 * Freeplays data with awards, a triple-nested prize list and a raw play prize, all printed by
 * ToString after the base fields.
 */
using ScriptsSharedByGames.Utils;
using System.Collections.Generic;

namespace Games.ZR._Scripts
{
    public class ZRFreeplaysData : FreeplaysData
    {
        public int[] awards;
        public List<List<List<int>>> prizes;
        public int rawPlayPrize;

        public override string ToString()
        {
            return $"{base.ToString()}\nrawPlayPrize: {rawPlayPrize}\nawards: {awards.Print("\n")}\nprizes: {prizes.Print("\n")}";
        }
    }
}
