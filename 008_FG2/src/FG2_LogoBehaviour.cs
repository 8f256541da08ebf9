/*
 * Builds one three-entry logo play sequence in Awake and starts it on every assigned
 * SpriteAnimationController in Start; all the controllers share the same descriptor.
 */
using UnityEngine;

namespace FG2
{
	public class FG2_LogoBehaviour : MonoBehaviour
	{
		[SerializeField]
		private SpriteAnimationController[] animationController;

		private PlaySequenceDescriptor logoAnimationSequence;

		private void Awake()
		{
			// Entries are idle, loop and idle again; each is paired with a float, 60 for the first
			// and 0 for the others.
			logoAnimationSequence = new PlaySequenceDescriptor(-1, new(PlayDescriptor, float)[3]
			{
				(new PlayDescriptor("logo", "idle", 1f), 60f),
				(new PlayDescriptor("logo", "loop", 1f), 0f),
				(new PlayDescriptor("logo", "idle", 1f), 0f)
			});
		}

		private void Start()
		{
			for (int i = 0; i < animationController.Length; i++)
			{
				animationController[i].PlaySequence(logoAnimationSequence);
			}
		}
	}
}
