using System;
using System.Collections.Generic;

using PaytableValues.Logic;

using UnityEngine;
namespace Games.ZR._Scripts {
	/// <summary>
	/// Values are explicit because serialized data stores these integers.
	/// </summary>
	public enum BoostType {
		CashBoost = 0,
		Multiplier = 1,
		CashAndMultiplier = 2,
		NoBoost = 3
	}

	[Serializable]
	public struct ZRWinlineControllerData {
		public List<LineMatchPattern> lineMatchPattern;
		public bool bonusTriggering;
	}
}
