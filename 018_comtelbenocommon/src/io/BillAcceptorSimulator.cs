/*
 * Stands in for a bill acceptor by exchanging string-array commands with HardwareSimulatorBridge
 * under the device name "billacceptor". initialize stores the event manager and registers
 * onReceiveCommand. Incoming messages then become IOEvents queued on that manager. Outbound
 * methods send single-word commands, and most route thrown exceptions into a failure event through
 * handleIO. currentStatus changes only when a "status" message arrives, so enable and disable do
 * not flip isEnabled by themselves.
 */
using System;
using com.telbeno.common.billacceptor;
using com.telbeno.common.hal;

namespace com.telbeno.common.io
{
    public class BillAcceptorSimulator : IBillAcceptor, HALInterface
    {
        public Type configClass => typeof(object);

        private IOEventManager _eventManager;
        
        private string devicename = "billacceptor";

        /// <summary>
        /// Stays DISABLED until the simulator sends a "status" message.
        /// </summary>
        private BillAcceptorStatus currentStatus = BillAcceptorStatus.DISABLED;
        private Action<string> debugStatusCallback;

        public bool isEnabled => currentStatus == BillAcceptorStatus.ENABLED;

        public void initialize(IOEventManager eventManager, object cfg)
        {
            _eventManager = eventManager;
            HardwareSimulatorBridge.instance.connect(devicename, onReceiveCommand);
        }
        
        /// <summary>
        /// command[0] selects the event. command[1] is parsed as Int32 for bill values and as Int64
        /// for the voucher cases. Unknown keywords are ignored. A missing second element, or text
        /// that is not numeric, throws back to the bridge's caller.
        /// </summary>
        public void onReceiveCommand(string[] command)
        {
            // Receives the whole message joined with "|"; for example, {"escrow","500"} becomes
            // "escrow|500".
            debugStatusCallback?.Invoke(String.Join("|", command));
            switch (command[0])
            {
                case "escrow":
                    _eventManager.dispatch(new IOEvent(IOEventType.BILL_ESCROW_EVENT, Convert.ToInt32(command[1])));
                    break;
                case "accept_escrow_error":
                    _eventManager.dispatch(new IOEvent(IOEventType.BILL_ACCEPT_ESCROW_FAILED, Convert.ToInt32(command[1])));
                    break;
                case "stacked":
                    _eventManager.dispatch(new IOEvent(IOEventType.BILL_STACKED_EVENT, Convert.ToInt32(command[1])));
                    break;
                case "rejecting":
                    // Reports REJECTING in the event but leaves currentStatus unchanged.
                    _eventManager.dispatch(new IOEvent(IOEventType.BILL_STATUS_CHANGED, BillAcceptorStatus.REJECTING));
                    break;
                case "voucher_escrow":
                    _eventManager.dispatch(new IOEvent(IOEventType.BILLACCEPTOR_BARCODE_READ_REQUEST, Convert.ToInt64(command[1])));
                    break;
                case "voucher_stacked":
                    _eventManager.dispatch(new IOEvent(IOEventType.BILLACCEPTOR_STACKED, Convert.ToInt64(command[1])));
                    break;
                case "returned":
                    _eventManager.dispatch(new IOEvent(IOEventType.BILL_RETURNED_EVENT, Convert.ToInt32(command[1])));
                    break;
                case "status":
                    // Enum.Parse is case-sensitive and throws on an unknown name, in which case no
                    // event is dispatched. The field is updated before queueing, so status()
                    // already returns the new value when handlers run.
                    currentStatus = (BillAcceptorStatus)Enum.Parse(typeof(BillAcceptorStatus), command[1]);
                    _eventManager.dispatch(IOEventType.BILL_STATUS_CHANGED, currentStatus);
                    break;
            }
        }
        public BillAcceptorStatus status()
        {
            return currentStatus;
        }

        public void acceptEscrow()
        {
            handleIO(()=>HardwareSimulatorBridge.instance.sendCommand(devicename, new []{"accept_escrow"}), IOEventType.BILL_ACCEPT_ESCROW_FAILED);
        }

        public void returnBill()
        {
            handleIO(()=>HardwareSimulatorBridge.instance.sendCommand(devicename, new []{"return"}), IOEventType.BILL_RETURN_FAILED);
        }

        public void holdBill()
        {
            handleIO(()=>HardwareSimulatorBridge.instance.sendCommand(devicename, new []{"hold"}), IOEventType.BILL_ACCEPT_ESCROW_FAILED);
        }

        public void setDebugStatusCallback(Action<string> callback)
        {
            debugStatusCallback = callback;
        }

        public void reset()
        {
            handleIO(()=>HardwareSimulatorBridge.instance.sendCommand(devicename, new []{"reset"}), IOEventType.TICKET_PRINT_FAILED);
        }
        
        public void dispose()
        {
            HardwareSimulatorBridge.instance.close(devicename);
        }

        /// <summary>
        /// Any exception from the send is turned into a queued event of the given failure type,
        /// carrying the exception as data. Nothing is rethrown to the caller.
        /// </summary>
        private void handleIO(Action action, IOEventType fail)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                _eventManager.dispatch(fail, e);
            }
        }

        public void enable(bool value)
        {
            // Not wrapped in handleIO, so a failing send throws directly to the caller instead of
            // producing a failure event.
            HardwareSimulatorBridge.instance.sendCommand(devicename, value? new[]{"enable"}: new[]{"disable"});
        }
    }
}
