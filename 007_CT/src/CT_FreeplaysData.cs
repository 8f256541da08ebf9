/*
 * Serializable free-play data that adds awards, a nested prizes list and a raw play prize;
 * ToString prints them after the base fields.
 */
using System;
using System.Collections.Generic;
using ScriptsSharedByGames.Utils;

namespace CT
{
	[Serializable]
	public class CT_FreeplaysData : FreeplaysData
	{
		public int[] awards;
		public List<List<List<int>>> prizes;
		public int rawPlayPrize;

		public override string ToString()
		{
			return $"{base.ToString()}\nrawPlayPrize: {rawPlayPrize}\nawards: {awards.Print()}\nprizes: {prizes.Print()}";
		}
	}
}
