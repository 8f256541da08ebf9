/*
 * Slot symbol that adds expectation, idle-breaker and collect animation hooks. Expect plays a
 * pooled expectation animation from expectationAnimationBehaviour, and StopExpect stops it and
 * releases it. ResetAnimation always runs StopExpect, so a reset never leaves an expectation
 * playing. SC_BONUS also switches its sprite between the expectation and idle animations, and
 * SC_BONUS and JACKPOT replay their idle animation once they finish appearing. Collect events are
 * raised through public invokers and through a PlayableDirector stop handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Playables;

namespace CT
{
	public class CT_GridSlotSymbol : CT_GridSlotSymbolBase
	{
		[HideInInspector]
		public SlotSymbolAnimationBehaviour expectationAnimationBehaviour;
		private CT_ExpectationAnimation expectationAnimation;
		private readonly IDDescriptor   expectationIDDescriptor = new IDDescriptor("expectation");
		private readonly IDDescriptor   landingIDDescriptor     = new IDDescriptor("landing");
		protected IDDescriptor          idleBreakerIDDescriptor = new IDDescriptor("idlebreaker");
		private SymbolType[] bonusSymbols = {SymbolType.SC_BONUS, SymbolType.JACKPOT};

		public event Action OnCollectEndEvent;
		public event Action OnCollectBeginEvent;
		
		protected override void Awake()
		{
			base.Awake();

			// Subscribed once per instance in Awake.
			this.OnAppearEndEvent += CT_OnAppearEndEvent;
		}
		
		private void CT_OnAppearEndEvent()
		{
			if (bonusSymbols.Contains(Symbol))
			{
				spriteAnimationController.Play(idleIDDescriptor.idHash, GetSymbolHash(), 1, false, 0, null, null, null, AbstractGameController.Instance);
			}
		}

		public override void Expect()
		{
			base.Expect();

			// The animation is kept so StopExpect can stop it and release it later.
			expectationAnimation = expectationAnimationBehaviour.GetAnimation() as CT_ExpectationAnimation;
			expectationAnimation.Play(this);
			
			// Only SC_BONUS also switches its sprite animation. Other symbols rely on the
			// expectation animation alone.
			if (Symbol != SymbolType.SC_BONUS)
				return;
			spriteAnimationController.Play(expectationIDDescriptor.idHash, GetSymbolHash(), 1, false, -1, null, null, null, AbstractGameController.Instance);
		}

		public override void ResetAnimation()
		{
			base.ResetAnimation();
			this.StopExpect();
		}

		public void StopExpect()
		{
			if (expectationAnimation != null)
			{
				expectationAnimation.Stop(this);
				expectationAnimation.Release();
				// Clearing the field makes repeated StopExpect calls, such as one from
				// ResetAnimation, skip the stop and release.
				expectationAnimation = null;
			}
			
			if (Symbol != SymbolType.SC_BONUS)
				return;
			spriteAnimationController.SetAnimation(idleIDDescriptor.idHash,
		                                           SymbolTypeMapper.GetHashFromType(this.Symbol),
		                                           0,
		                                           false,
		                                           0,
		                                           false);
		}


		public void PlayIdleBreaker()
		{
			// When playback completes, the callback sets normalized time back to 0.
			// externalControlled is raised around that call and lowered again afterwards.
			spriteAnimationController.Play(idleBreakerIDDescriptor.idHash,
			                               SymbolTypeMapper.GetHashFromType(Symbol),
			                               1, false, 0, null,
			                               null,
			                               () =>
		                                   {
			                                   this.spriteAnimationController.externalControlled = true;
			                                   this.spriteAnimationController.SetNormalizedTime(0);
			                                   this.spriteAnimationController.externalControlled = false;
		                                   });
		}


		public bool HasIdleBreakerAnimation()
		{
			// Only the first definition registered for this symbol's hash is checked for an
			// idle-breaker animation.
			List<ObjectAnimationsDefinition<Sprite, string>> symbolObjects = spriteAnimationController.Library.GetObjects(GetSymbolHash());
			if (symbolObjects.Count > 0)
			{
				ObjectAnimationsDefinition<Sprite, string> symbolObject = symbolObjects[0];
				if (symbolObject != null)
				{
					for (int i = 0; i < symbolObject.Animations.Count; i++)
					{
						if (symbolObject.Animations[i].HashID.Equals(idleBreakerIDDescriptor.idHash))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public void InvokeOnCollectEndEvent()
		{
			if (OnCollectEndEvent != null)
				OnCollectEndEvent.Invoke();
		}
		
		public void PlayAnimation(IDDescriptor animationID)
		{
			spriteAnimationController.Play(animationID.idHash,
			                               SymbolTypeMapper.GetHashFromType(this.Symbol));
		}

		private void OnCollectDirectorStopped(PlayableDirector playableDirector)
		{
			// The handler unsubscribes itself, so each subscription raises the end event only
			// once.
			playableDirector.stopped -= OnCollectDirectorStopped;
			InvokeOnCollectEndEvent();
		}

		public virtual void Collect()
		{
			TriggerAnimation();
		}

		public void InvokeOnCollectBeginEvent()
		{
			OnCollectBeginEvent?.Invoke();
		}
	}
}
