using System;
using System.Collections.Generic;
using System.Linq;
using com.telbeno.cabinet.fsm;
using com.telbeno.common.button;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;

namespace com.telbeno.cabinet.context
{
    /// <summary>
    /// Who gets the cabinet's buttons and keys. Contexts are held in the order they were entered,
    /// and the last one entered and not yet left owns them: only its callback gets the events.
    /// CABINET_ENABLED is a state flag, never the owner; the bill acceptor is on while it is held.
    /// Entering a held context again moves it to the top with the new callback.
    /// </summary>
    public class HardwareControl
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(HardwareControl));

        private class HeldContext
        {
            public ControlContext context;
            public Action<ControlEvent> callback;
        }

        private readonly List<HeldContext> contexts = new List<HeldContext>();
        private readonly ControlState state = new ControlState();
        private bool hardwareInitialized;
        private bool billAcceptorEnabled;
        private Func<int> credits;
        private Func<int> wager;
        private int lastCredits;
        private int lastWager;

        /// <summary>
        /// Raised after the contexts or the state are worked out again.
        /// </summary>
        public event Action OnContextsOrStateChanged;

        private HeldContext owner => contexts.LastOrDefault(held => held.context != ControlContext.CABINET_ENABLED);

        public ControlContext ContextOwner => owner != null ? owner.context : ControlContext.DEFAULT;

        public void contextEnter(ControlContext context, Action<ControlEvent> callback = null)
        {
            contexts.RemoveAll(held => held.context == context);
            contexts.Add(new HeldContext { context = context, callback = callback });
            logger.DEBUG(LogCategory.CABINET, "CONTEXT ENTER ", context, " OWNER ", ContextOwner);
            EvaluateContexts();
        }

        public void contextExit(ControlContext context)
        {
            if (contexts.RemoveAll(held => held.context == context) > 0)
            {
                logger.DEBUG(LogCategory.CABINET, "CONTEXT EXIT ", context, " OWNER ", ContextOwner);
                EvaluateContexts();
            }
        }

        public bool containsAny(params ControlContext[] anyOf)
        {
            return contexts.Any(held => anyOf.Contains(held.context));
        }

        /// <summary>
        /// Joins the HAL's buttons: from here on their presses and releases go to the owner.
        /// </summary>
        public void initHardware()
        {
            Cabinet.ioEvents.registerCallback(OnIOEvent);
            hardwareInitialized = true;
            EvaluateContexts();
        }

        /// <summary>
        /// The game's credits and wager: play is possible only with credits covering the wager.
        /// </summary>
        public void initGameDetailsFunction(Func<int> credits, Func<int> wager)
        {
            this.credits = credits;
            this.wager = wager;
        }

        /// <summary>
        /// Called every frame: a change of the game's credits or wager is evaluated at once.
        /// </summary>
        public void Update()
        {
            if (credits == null) return;
            int currentCredits = credits();
            int currentWager = Singleton<AbstractGameController>.Instance != null ? wager() : 0;
            if (currentCredits == lastCredits && currentWager == lastWager) return;
            lastCredits = currentCredits;
            lastWager = currentWager;
            EvaluateContexts();
        }

        private void OnIOEvent(IOEvent ioEvent)
        {
            if (ioEvent.EventType != IOEventType.BUTTON_PRESSED && ioEvent.EventType != IOEventType.BUTTON_RELEASED)
            {
                return;
            }

            ButtonInfo button = (ButtonInfo)ioEvent.Data;
            bool pressed = ioEvent.EventType == IOEventType.BUTTON_PRESSED;
            // The player's buttons are named BUTTON<n>; the others (key1, key2) are the operator's keys.
            ControlEventType type = button.name.StartsWith("BUTTON")
                ? (pressed ? ControlEventType.BUTTON_DOWN : ControlEventType.BUTTON_UP)
                : (pressed ? ControlEventType.KEY_ON : ControlEventType.KEY_OFF);
            sendToOwner(new ControlEvent(type, button.action, state));
            // The operator key also reaches the screens that read it as a button: held while it is on,
            // released when it is turned off.
            if (button.action == ButtonAction.OPERATOR_MENU)
                sendToOwner(new ControlEvent(pressed ? ControlEventType.ButtonHeld : ControlEventType.BUTTON_UP, button.action, state));
        }

        /// <summary>
        /// Works the state out again, lights the buttons that may be used, runs a reactivation left
        /// for when the lobby is idle, and tells the owner.
        /// </summary>
        public void EvaluateContexts()
        {
            bool enabled = containsAny(ControlContext.CABINET_ENABLED);
            bool hasCredits = Cabinet.model != null && Cabinet.model.credit_meter > 0;
            state.buttonBarBlocked = !enabled;
            // A game is selected in the lobby without credit; in a game, play needs the wager's credit.
            state.selectActive = enabled && ContextOwner == ControlContext.LOBBY_IDLE;
            state.playActive = enabled && hasCredits && (credits == null || credits() >= lastWager);
            state.cashoutActive = enabled && hasCredits;

            if (hardwareInitialized && Cabinet.HAL.buttons != null)
            {
                Cabinet.HAL.buttons.buttonLight(ButtonAction.CASHOUT, state.cashoutActive);
                Cabinet.HAL.buttons.buttonLight(ButtonAction.SELECT, state.selectActive || state.playActive);
                Cabinet.HAL.buttons.buttonLight(ButtonAction.OPTION, state.selectActive);
            }

            // The bill acceptor takes notes and vouchers only while the cabinet is enabled.
            if (hardwareInitialized && Cabinet.HAL.billacceptor != null && billAcceptorEnabled != enabled)
            {
                billAcceptorEnabled = enabled;
                Cabinet.HAL.billacceptor.enable(enabled);
            }

            if (ContextOwner == ControlContext.LOBBY_IDLE && Cabinet.model != null && Cabinet.model.reactivateDeviceRequested)
            {
                Cabinet.model.reactivateDeviceRequested = false;
                Cabinet.FSM.Go(CabinetState.ACTIVATION);
            }

            sendToOwner(new ControlEvent(ControlEventType.STATE_UPDATE, ButtonAction.NONE, state));
            OnContextsOrStateChanged?.Invoke();
        }

        private void sendToOwner(ControlEvent controlEvent)
        {
            owner?.callback?.Invoke(controlEvent);
        }
    }
}
