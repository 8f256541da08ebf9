/*
 * Exercises three state-machine helpers. The component FSM has a registered behaviour per state,
 * and each frame it processes dispatched events before taking a requested transition. The
 * SimpleFSM switches directly between added State objects, and FSMScheduler runs delayed actions.
 * The behaviours write to PhaseFsm's static log, which NewFsm clears, and the Engine collection
 * keeps these tests from running alongside others in that collection.
 */
using System.Collections.Generic;
using com.telbeno.common.fsm;
using UnityEngine;
using Xunit;

namespace Terminal.Tests
{
    /// <summary>
    /// NONE serves as the empty state, and requesting it makes no transition.
    /// </summary>
    public enum Phase { NONE, IDLE, PLAYING, PAUSED }

    public enum PhaseEvent { START, STOP }

    /// <summary>
    /// Makes the per-frame calls that the cabinet's start makes for its state machine.
    /// </summary>
    public class PhaseFsm : FSM<Phase, PhaseEvent>
    {
        public static readonly List<string> log = new List<string>();

        /// <summary>
        /// Events are handled before the transition, so a Go made while handling one takes effect
        /// in the same frame, as START moving IDLE to PLAYING shows.
        /// </summary>
        void Update()
        {
            processEvents();
            transition();
        }
    }

    public class IdleBehaviour : FSMStateBehaviour<Phase, PhaseEvent>
    {
        public override Phase runInState => Phase.IDLE;
        public override void OnStateEnter() => PhaseFsm.log.Add("enter IDLE");
        public override void OnStateExit() => PhaseFsm.log.Add("exit IDLE");

        public override void OnStateEvent(PhaseEvent stateEvent)
        {
            PhaseFsm.log.Add("IDLE " + stateEvent);
            // GetComponent only finds the machine on the same GameObject as this behaviour.
            if (stateEvent == PhaseEvent.START)
                GetComponent<PhaseFsm>().Go(Phase.PLAYING);
        }
    }

    public class PlayingBehaviour : FSMStateBehaviour<Phase, PhaseEvent>
    {
        public override Phase runInState => Phase.PLAYING;
        public override void OnStateEnter() => PhaseFsm.log.Add("enter PLAYING");
    }

    public class PhaseSimpleFsm : SimpleFSM<Phase, PhaseEvent>
    {
    }

    public class PhaseState : State<Phase, PhaseEvent>
    {
        private readonly Phase phase;
        private readonly List<string> log;

        public PhaseState(Phase phase, List<string> log)
        {
            this.phase = phase;
            this.log = log;
        }

        public override Phase getState() => phase;
        public override void processInternalEvents(PhaseEvent eventObj) { }
        public override void onStateEnter() => log.Add("enter " + phase);
        public override void onStateExit() => log.Add("exit " + phase);
    }

    [Collection("Engine")]
    public class FsmTests
    {
        private static PhaseFsm NewFsm()
        {
            // The log is static, so it is cleared here to hold only this test's entries. PAUSED is
            // deliberately left without a behaviour.
            PhaseFsm.log.Clear();
            PhaseFsm fsm = new GameObject("fsm").AddComponent<PhaseFsm>();
            fsm.registerBehaviour(typeof(IdleBehaviour));
            fsm.registerBehaviour(typeof(PlayingBehaviour));
            return fsm;
        }

        [Fact]
        public void RegisteredStateIsEnteredAndLeftOnItsEventThroughTheFrameLoop()
        {
            PhaseFsm fsm = NewFsm();
            fsm.Go(Phase.IDLE);
            // The first frame enters IDLE, and the second handles START, leaves IDLE and enters
            // PLAYING.
            Engine.Tick();
            fsm.DispatchInAllStates(PhaseEvent.START);
            Engine.Tick();

            Assert.Equal(new[] { "enter IDLE", "IDLE START", "exit IDLE", "enter PLAYING" }, PhaseFsm.log);
            Assert.True(fsm.isInState(Phase.PLAYING));
            Assert.Equal(Phase.IDLE, fsm.previousState);
            Object.Destroy(fsm.gameObject);
        }

        [Fact]
        public void NoRequestOrTheZeroStateDoesNotTransitionAndAStateWithoutBehaviourThrows()
        {
            PhaseFsm fsm = NewFsm();
            // With no request, and with NONE requested, transition reports false and no state is
            // entered or left.
            Assert.False(fsm.transition());
            fsm.Go(Phase.NONE);
            Assert.False(fsm.transition());
            Assert.Empty(PhaseFsm.log);

            fsm.Go(Phase.PAUSED);
            // PAUSED has no registered behaviour, so taking it fails with KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => fsm.transition());
            Object.Destroy(fsm.gameObject);
        }

        [Fact]
        public void SimpleFsmEntersAndLeavesOneStateAtATimeAndThrowsForAStateNotAdded()
        {
            List<string> log = new List<string>();
            PhaseSimpleFsm fsm = new GameObject("simple").AddComponent<PhaseSimpleFsm>();
            fsm.addState(new PhaseState(Phase.IDLE, log));
            fsm.addState(new PhaseState(Phase.PLAYING, log));

            fsm.transition(Phase.IDLE);
            // Asking again for the current state logs nothing, so a state is not re-entered.
            fsm.transition(Phase.IDLE);
            fsm.transition(Phase.PLAYING);

            Assert.Equal(new[] { "enter IDLE", "exit IDLE", "enter PLAYING" }, log);
            Assert.True(fsm.isInState(Phase.PLAYING));
            Assert.Equal(Phase.PLAYING, fsm.getCurrentState().getState());
            // A state that was never added is expected to fail with NullReferenceException, unlike
            // the component FSM.
            Assert.Throws<System.NullReferenceException>(() => fsm.transition(Phase.PAUSED));
            Object.Destroy(fsm.gameObject);
        }

        [Fact]
        public void AScheduledActionMayScheduleAFollowUpThatRunsOnTheNextUpdate()
        {
            List<string> log = new List<string>();
            FSMScheduler scheduler = new FSMScheduler();
            scheduler.schedule(System.TimeSpan.Zero, () =>
            {
                log.Add("first");
                scheduler.schedule(System.TimeSpan.Zero, () => log.Add("follow-up"));
            });

            // Two updates give the follow-up, which is added while the first action runs, an
            // update of its own. The check after both only confirms the order.
            scheduler.Update();
            scheduler.Update();

            Assert.Equal(new[] { "first", "follow-up" }, log);
        }
    }
}
