/*
 * Serializable struct that holds line match patterns and a bonusTriggering flag, so Unity can
 * serialize it inside components.
 */
using System;
using System.Collections.Generic;

using static PaytableValues.Logic;

using UnityEngine;
namespace Games.ZR._Scripts {
	[Serializable]
	public struct ZRWinlineControllerData {
		public List<LineMatchPattern> lineMatchPattern;
		public bool bonusTriggering;
	}
}
