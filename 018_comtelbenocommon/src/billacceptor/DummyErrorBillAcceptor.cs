/*
 * Bill acceptor that stays in ERROR_GENERIC. initialize announces that status once through a
 * BILL_STATUS_CHANGED dispatch, and status() keeps returning it. All bill handling calls do
 * nothing. The enabled flag is the only state kept: isEnabled reflects the last enable call and
 * starts as false.
 */
using com.telbeno.common.hal;
using com.telbeno.common.io;
using System;

namespace com.telbeno.common.billacceptor
{
    public class DummyErrorBillAcceptor : IBillAcceptor, HALInterface
    {
        private bool billAcceptorEnabled;

        public Type configClass
        {
            get { return typeof(Object); }
        }

        public bool isEnabled
        {
            get { return billAcceptorEnabled; }
        }

        public void initialize(IOEventManager eventManager, object config)
        {
            // A null eventManager throws NullReferenceException here.
            eventManager.dispatch(IOEventType.BILL_STATUS_CHANGED, BillAcceptorStatus.ERROR_GENERIC);
        }

        public BillAcceptorStatus status()
        {
            return BillAcceptorStatus.ERROR_GENERIC;
        }

        public void enable(bool value)
        {
            billAcceptorEnabled = value;
        }

        public void acceptEscrow()
        {

        }

        public void returnBill()
        {

        }

        public void holdBill()
        {
        }

        public void setDebugStatusCallback(Action<string> callback)
        {
        }

        public void reset()
        { }

        public void dispose()
        {
        }

    }
}
