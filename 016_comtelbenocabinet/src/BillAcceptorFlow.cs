using com.telbeno.common.log;
using com.telbeno.common.model;
using System;
using System.Threading;
using BillState = com.telbeno.common.model.BillState;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// This class is responsible for sending bill acceptor confirmations
    /// </summary>
    public class BillAcceptorFlow : Sender
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        public static BillAcceptorFlow instance = new BillAcceptorFlow();

        //-------------------------------------------------------------------------

        //logger used in this class
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(BillAcceptorFlow));

        /// <summary>
        /// Resend interval for insert confirmations. A bill or voucher still INSERTED 5000 ms after
        /// its last send is confirmed again.
        /// </summary>
        private const int INSERT_CONFIRMATION_TIMEOUT = 5000; // 5 seconds
        /// <summary>
        /// Resend interval for stack confirmations. An item stays STACKED_IN_SERVER and is
        /// confirmed again every 5000 ms until its status changes.
        /// </summary>
        private const int STACK_CONFIRMATION_TIMEOUT = 5000; // 5 seconds

        //--------------------------------------------------------

        public BillAcceptorFlow()
        {
            this.threadName = "Bill Acceptor Flow Thread";
        }

        //------------------------------------------------------

        /// <summary>
        /// Send insert confirmation for bill to server.
        /// </summary>
        private void sendBillInsertConfirmation(BillState billState)
        {
            //update bill Status to inserted
            billState.status = BillState.BillStateStatus.INSERTED;
            billState.type = BillState.BillStateType.BILL;
            // The timestamp is reset on every send, so the INSERTED timeout in SenderLoop counts
            // from the latest attempt, not from the insertion.
            billState.timestamp = DateTime.Now;

            //update the model
            Cabinet.model.currentBillState.Value = billState;

            //send confirmation
            Cabinet.network.billInserted(billState.amount.ToString(), billState.guid.ToString());
        }

        /// <summary>
        /// Send return confirmation for bill to server.
        /// </summary>
        private void sendBillReturnedConfirmation(BillState billState)
        {
            //update bill Status to RETURNED
            billState.status = BillState.BillStateStatus.RETURNED;
            billState.type = BillState.BillStateType.BILL;
            billState.timestamp = DateTime.Now;

            // Register the time only in the first attemp
            if (!Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer.HasValue)
            {
                // This is recorded only on the first attempt.
                // TiltsHelper.isWaitingStackConfirmation compares against it to raise the
                // unconfirmed-stack tilt once 5 seconds have passed.
                Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer = DateTime.Now;
            }

            //update the model
            Cabinet.model.currentBillState.Value = billState;

            //send confirmation
            Cabinet.network.billStacked(billState.amount.ToString(), billState.guid.ToString(), false);
        }

        /// <summary>
        /// Send stack confirmation for bill to server.
        /// </summary>
        private void sendBillStackConfirmation(BillState billState)
        {
            //update bill Status to stacked in server
            billState.status = BillState.BillStateStatus.STACKED_IN_SERVER;
            billState.type = BillState.BillStateType.BILL;
            billState.timestamp = DateTime.Now;


            // Register the time only in the first attemp
            if (!Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer.HasValue)
            {
                // Later resends keep the time of the first attempt, so the 5-second tilt window is
                // not pushed back by retries.
                Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer = DateTime.Now;
            }

            //update the model
            Cabinet.model.currentBillState.Value = billState;

            //send confirmation
            Cabinet.network.billStacked(billState.amount.ToString(), billState.guid.ToString(), true);
        }

        /// <summary>
        /// Send insert confirmation for voucher to server.
        /// </summary>
        private void sendVoucherInsertConfirmation(BillState billState)
        {
            //update bill Status to inserted
            billState.status = BillState.BillStateStatus.INSERTED;
            billState.type = BillState.BillStateType.VOUCHER;
            billState.timestamp = DateTime.Now;

            //update the model
            Cabinet.model.currentBillState.Value = billState;

            //send confirmation
            Cabinet.network.voucherInserted(billState.barcode);
        }

        /// <summary>
        /// Send stack confirmation for voucher to server.
        /// </summary>
        private void sendVoucherStackConfirmation(BillState billState)
        {
            //update bill Status to stacked in server
            billState.status = BillState.BillStateStatus.STACKED_IN_SERVER;
            billState.type = BillState.BillStateType.VOUCHER;
            billState.timestamp = DateTime.Now;

            // Register the time only in the first attemp
            if (!Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer.HasValue)
            {
                Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer = DateTime.Now;
            }

            //update the model
            Cabinet.model.currentBillState.Value = billState;

            //send confirmation
            Cabinet.network.voucherStacked(true, billState.barcode);
        }

        /// <summary>
        /// Starts to run BillAcceptorFlow actions in a loop
        /// </summary>
        public override void SenderLoop()
        {
            // This short pause makes the loop poll the shared bill state about 20 times a second
            // without spinning.
            Thread.Sleep(50);

            //get current bill state
            BillState billState = Cabinet.model.currentBillState.Value;
            if (billState != null)
            {
                //do things with billState
                try
                {
                    // This loop advances WAITING to INSERTED and STACKED to STACKED_IN_SERVER,
                    // then repeats each confirmation after its timeout. Statuses not listed here
                    // are left untouched.
                    switch (billState.status)
                    {
                        // This is the first pass over a new item. Any type other than BILL is
                        // handled as a voucher.
                        case BillState.BillStateStatus.WAITING:
                            if (billState.type == BillState.BillStateType.BILL)
                            {
                                sendBillInsertConfirmation(billState);
                            }
                            else
                            {
                                sendVoucherInsertConfirmation(billState);
                            }
                            break;

                        // The item stays INSERTED until something else changes its status. Until
                        // then the confirmation is repeated once per timeout.
                        case BillState.BillStateStatus.INSERTED:
                            // check for timeout
                            if ((DateTime.Now - billState.timestamp).TotalMilliseconds > INSERT_CONFIRMATION_TIMEOUT)
                            {
                                if (billState.type == BillState.BillStateType.BILL)
                                {
                                    sendBillInsertConfirmation(billState);
                                }
                                else
                                {
                                    sendVoucherInsertConfirmation(billState);
                                }
                            }
                            break;

                        // A stacked item is moved straight to STACKED_IN_SERVER by the send.
                        // Retries are handled by the next case.
                        case BillState.BillStateStatus.STACKED:
                            if (billState.type == BillState.BillStateType.BILL)
                            {
                                sendBillStackConfirmation(billState);
                            }
                            else
                            {
                                sendVoucherStackConfirmation(billState);
                            }
                            break;

                        case BillState.BillStateStatus.STACKED_IN_SERVER:
                            // check for timeout
                            if ((DateTime.Now - billState.timestamp).TotalMilliseconds > STACK_CONFIRMATION_TIMEOUT)
                            {
                                if (billState.type == BillState.BillStateType.BILL)
                                {
                                    sendBillStackConfirmation(billState);
                                }
                                else
                                {
                                    sendVoucherStackConfirmation(billState);
                                }
                            }
                            break;

                        // Only bills have a returned confirmation. A returned voucher is left as
                        // it is.
                        case BillState.BillStateStatus.RETURNED:
                            if (billState.type == BillState.BillStateType.BILL
                                && (!Cabinet.model.timestampFirstAttempConfirmBillVoucherStackedInServer.HasValue
                                    || (DateTime.Now - billState.timestamp).TotalMilliseconds > STACK_CONFIRMATION_TIMEOUT))
                            {
                                sendBillReturnedConfirmation(billState);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    logger.EXCEPTION(LogCategory.NETWORK_SEND, ex);
                    // Back off for a second so a persistent network error is not retried every 50
                    // ms.
                    Thread.Sleep(1000); //wait here before retrying
                }
            }
        }
    }
}
