using com.telbeno.common.model;

namespace com.telbeno.cabinet.context
{
    /// <summary>
    /// What the owner context receives: a button or key change with the button's action, or a
    /// state update (action NONE). state is what the buttons may do at that moment.
    /// </summary>
    public class ControlEvent
    {
        public ControlEventType type;
        public ButtonAction action;
        public ControlState state;

        public ControlEvent(ControlEventType type, ButtonAction action, ControlState state)
        {
            this.type = type;
            this.action = action;
            this.state = state;
        }
    }

    /// <summary>
    /// Worked out by HardwareControl.EvaluateContexts: the button bar is blocked unless the cabinet
    /// is enabled, and play and cash-out need credits.
    /// </summary>
    public class ControlState
    {
        public bool buttonBarBlocked;
        public bool playActive;
        public bool selectActive;
        public bool cashoutActive;
    }
}
