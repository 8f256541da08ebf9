namespace com.telbeno.common.io
{
    /// <summary>
    /// Values are implicit and ordinal, so inserting a member renumbers every later one and breaks
    /// any stored or transmitted integer codes.
    /// </summary>
    public enum IOEventType
    {
        TICKET_PRINTED,
        TICKET_PRINT_FAILED,
        RECEIPT_PRINTED,
        RECEIPT_PRINT_FAILED,
        TICKET_RESET_FAILED,
        TICKET_STATUS_FAILED,
        BILL_ESCROW_EVENT,
        BILL_STACKED_EVENT,
        BILL_RETURNED_EVENT,
        BILL_ACCEPT_ESCROW_FAILED,
        BILL_RETURN_FAILED,
        BILL_STATUS_CHANGED,
        BUTTON_DOWN,
        BUTTON_UP,
        DOOR_OPENED,
        DOOR_CLOSED,
        PORT_STATE_CHANGED,
        INTRUSION_CLOSED,
        INTRUSION_OPEN,
        TIME_UPDATED,
        TIME_SKEW,
        BATTERY_STATUS_CHANGED,
        TEMPERATURE_WARNING,
        POWERFAIL_DETECTED,
        HARDWARE_RESET,
        SECURE_STORAGE_CORRUPTED,
        BUTTON_PRESSED = BUTTON_DOWN,
        BUTTON_RELEASED = BUTTON_UP
    }
}
