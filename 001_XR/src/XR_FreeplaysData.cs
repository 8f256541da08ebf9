using System;
using System.Collections.Generic;
using ScriptsSharedByGames.Utils;

namespace XR
{
	/// <summary>
	/// FreeplaysData extended with the award of each play, the 5x5 linked prize grid of each play
	/// and the one rawPlayPrize of all plays.
	/// </summary>
	[Serializable]
	public class XR_FreeplaysData : FreeplaysData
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
