using com.telbeno.common.hal;
using com.telbeno.common.io;
namespace com.telbeno.common.billacceptor
{
    public interface IBillAcceptor : HALInterface
    {
        BillAcceptorStatus status();
        /// <summary>
        /// Both return void; IOEventType has BILL_ACCEPT_ESCROW_FAILED and BILL_RETURN_FAILED for
        /// these outcomes.
        /// </summary>
        void acceptEscrow();
        void returnBill();
        void enable(bool p); // main control for the bill acceptor during the game
        bool isEnabled { get; }
    }
}
