using com.telbeno.common.hal;
using com.telbeno.common.io;
namespace com.telbeno.common.billacceptor
{
    public interface IBillAcceptor : HALInterface, HALSerialInterface
    {
        BillAcceptorStatus status();
        /// <summary>
        /// Both return void; IOEventType has BILL_ACCEPT_ESCROW_FAILED and BILL_RETURN_FAILED for
        /// these outcomes.
        /// </summary>
        void acceptEscrow();
        void returnBill();
        /// <summary>
        /// Keeps the bill in escrow while the cabinet waits for the server to take it.
        /// </summary>
        void holdBill();
        void enable(bool p); // main control for the bill acceptor during the game
        bool isEnabled { get; }
    }
}
