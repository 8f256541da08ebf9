/*
 * Simulates a bill and voucher acceptor as a WinForms panel, driven both by operator buttons and
 * by string commands from a host. A bill button or the insert-voucher button reports "accepting",
 * then after two seconds moves the device into escrow and reports the value or barcode. The host
 * must answer with "accept_escrow" before waitAckTimer fires, or the note is returned. After
 * acceptance, the stacked event is sent either by stackTimer (automatic mode) or by the operator's
 * Stacked button (manual mode). The error-mode combo box decides whether each step succeeds,
 * rejects, jams or fills the stacker, and every status change is also sent to the host as a
 * "status" command.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace HardwareSimulator
{
    /// <summary>
    /// All timers here are System.Windows.Forms timers, so their ticks run on the UI thread and can
    /// touch controls and fields without locking.
    /// </summary>
    class BillAcceptorDevice : DeviceHandler
    {
        public enum BillAcceptorStatus
        {
            NONE,
            INITIALIZING,
            DISABLED,
            ENABLED,
            ACCEPTING,
            ESCROW,
            BUSY,
            ERROR_JAM,
            REJECTING,
            RETURNING,
            ERROR_STACKER_FULL,
            ERROR_STACKER_OPEN,
            ERROR_GENERIC
        };

        /// <summary>
        /// Mirrors the status label; the early-return checks against ERROR_STACKER_FULL read this
        /// field, while holdBill and accept_escrow read the label text instead.
        /// </summary>
        private BillAcceptorStatus currentStatus = BillAcceptorStatus.NONE;
        /// <summary>
        /// Armed when STACKER FULL mode is chosen, so that exactly one more note is accepted and
        /// stacked before the device reports ERROR_STACKER_FULL.
        /// </summary>
        private bool firstStackerFullNote = false;
        /// <summary>
        /// Escrow acknowledgement timeout; when it fires the note is treated as unacknowledged and
        /// returned.
        /// </summary>
        private Timer waitAckTimer = new Timer();
        /// <summary>
        /// Delay between the host's acceptance and the stacked event in automatic mode.
        /// </summary>
        private Timer stackTimer = new Timer();

        private BillAcceptorPage inner;

        const string NORMAL_MODE = "NORMAL";
        const string STACKER_OPEN_MODE = "STACKER OPEN";
        const string JAMMED_MODE = "JAMMED";
        const string JAMMED_MODE_AFTER_ACCEPTING = "JAMMED_AFTER_ACCEPTING";
        const string STACKER_FULL_MODE = "STACKER FULL";
        const string REJECTING_MODE = "REJECTING";
        const string ESCROW_FREEZE_MODE = "ESCROW FREEZE";

        public override Panel initialize()
        {
            // Each denomination button passes its face value, which later becomes
            // billValueInEscrow and the payload of "escrow" and "stacked".
            index = 0;

            Panel deviceContainer = new Panel
            {
                BackColor = Color.White,
                Text = "Bill Acceptor"
            };

            inner = new BillAcceptorPage();
            inner.button1.Click += (sender, e) => { OnClick(100); };
            inner.button2.Click += (sender, e) => { OnClick(200); };
            inner.button3.Click += (sender, e) => { OnClick(500); };
            inner.button4.Click += (sender, e) => { OnClick(1000); };
            inner.button5.Click += (sender, e) => { OnClick(2000); };
            inner.button6.Click += (sender, e) => { OnClick(5000); };
            inner.button7.Click += (sender, e) => { OnClick(10000); };
            inner.errorMode.SelectedIndexChanged += OnModeChange;
            inner.escrowButton.Click += OnEscrowClick;
            inner.stackedButton.Click += OnStackedClick;
            inner.insertButton.Click += OnInsertClick;
            inner.autoCheckbox.Enabled = true;
            inner.escrowButton.Enabled = false;
            inner.stackedButton.Enabled = false;
            inner.insertButton.Enabled = false;

            deviceContainer.Controls.Add(inner);
            deviceContainer.Height = inner.Height;
            deviceContainer.Width = inner.Width;

            // Sets the device to DISABLED, which also disables every bill button until the host
            // sends "enable".
            setCurrentStatus(BillAcceptorStatus.DISABLED);

            waitAckTimer.Tick += rejectBillByTimeout;
            stackTimer.Tick += processStack;

            return deviceContainer;
        }

        /// <summary>
        /// Only NORMAL, STACKER OPEN and STACKER FULL act when the mode is picked; the other modes
        /// are read later, at the step they affect.
        /// </summary>
        private void OnModeChange(object sender, EventArgs e)
        {
            string mode = inner.errorMode.Text;
            if (mode == NORMAL_MODE)
            {
                returnToNormalState();
            }
            else if (mode == STACKER_OPEN_MODE)
            {
                setCurrentStatus(BillAcceptorStatus.ERROR_STACKER_OPEN);
            }
            else if (mode == STACKER_FULL_MODE)
            {
                // The status is not changed here, so the next bill is still accepted normally and
                // checkIfStackIsFull raises the error after it stacks.
                firstStackerFullNote = true;
            }
        }

        private bool automaticProcessingWhenBillInserted
        {
            get => inner.autoCheckbox.Checked;
        }

        private string barcode
        {
            get => inner.barcodeValue.Text;
        }

        /// <summary>
        /// Manual-mode completion: the operator confirms the stack, which cancels the pending
        /// timeout before the event is sent.
        /// </summary>
        private void OnStackedClick(object sender, EventArgs e)
        {
            waitAckTimer.Stop();
            if (isAcceptingBarcode)
                sendBarcodeStackedEvent();
            else
                sendStackedEvent();

            inner.autoCheckbox.Enabled = true;
            inner.stackedButton.Enabled = false;
            // The insert button is left available only in manual mode.
            inner.insertButton.Enabled = !automaticProcessingWhenBillInserted;
        }

        /// <summary>
        /// Decides which event family (voucher_* or plain) the stacking step reports; set by
        /// processBarcode and cleared by bill paths.
        /// </summary>
        bool isAcceptingBarcode = false;

        /// <summary>
        /// Manual-mode escrow: the host gets 180000 ms (three minutes) to answer instead of the
        /// default 5000 ms.
        /// </summary>
        private void OnEscrowClick(object sender, EventArgs e)
        {
            isAcceptingBarcode = false;

            processEscrow(billValueInEscrow, 180000);
            inner.escrowButton.Enabled = false;
            // Enabled after processEscrow because processEscrow does not call setCurrentStatus,
            // which would otherwise disable it again.
            inner.stackedButton.Enabled = true;
        }

        /// <summary>
        /// Same two-second accepting delay as a bill, but the barcode is read from the text box
        /// only when the timer fires, not at click time.
        /// </summary>
        private void OnInsertClick(object sender, EventArgs e)
        {
            sendCommand("accepting");
            setCurrentStatus(BillAcceptorStatus.ACCEPTING);

            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 2000;
            t.Tick += (s, a) => {
                ((System.Windows.Forms.Timer)s).Stop();
                processBarcode(barcode);
            };
            t.Start();
        }

        /// <summary>
        /// In REJECTING mode the note goes REJECTING, then 2000 ms later returns to ENABLED or
        /// DISABLED and reports "rejected"; true tells the caller to stop.
        /// </summary>
        private bool checkIfRejectEnabled()
        {
            if (inner.errorMode.Text == REJECTING_MODE)
            {
                setCurrentStatus(BillAcceptorStatus.REJECTING);
                sendCommand("rejecting");

                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
                t.Interval = 2000;
                t.Tick += (s, a) => {
                    ((System.Windows.Forms.Timer)s).Stop();
                    returnToNormalState();
                    sendCommand("rejected");
                };
                t.Start();

                return true;
            }
            return false;
        }

        private void processBarcode(string barcode)
        {
            // The order matters: rejection is checked first, then a full stacker, then a jam, so
            // REJECTING mode wins over the others.
            if (checkIfRejectEnabled()) return;

            if (currentStatus == BillAcceptorStatus.ERROR_STACKER_FULL) return;

            if (handleJamAfterAccepting()) return;

            // escrow
            setCurrentStatus(BillAcceptorStatus.ESCROW);
            // Also disables escrow and stacked buttons, so in manual mode a voucher can only
            // finish through accept_escrow or the timeout.
            setButtonsEnabled(false);

            isAcceptingBarcode = true;

            sendCommand("voucher_escrow", barcode);

            // The voucher path always uses the 5000 ms acknowledgement window, whatever the
            // automatic checkbox says.
            waitAckTimer.Interval = 5000;
            waitAckTimer.Start();

            if (!automaticProcessingWhenBillInserted)
            {
                inner.autoCheckbox.Enabled = false;
                inner.escrowButton.Enabled = false;
            }
        }

        /// <summary>
        /// Simulates a jam after the note is taken in: the device stops in ERROR_JAM without
        /// reporting escrow, and the timer is stopped so no return follows.
        /// </summary>
        private bool handleJamAfterAccepting()
        {
            if (inner.errorMode.Text == JAMMED_MODE_AFTER_ACCEPTING)
            {
                setCurrentStatus(BillAcceptorStatus.ERROR_JAM);
                waitAckTimer.Stop();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Bill buttons, the automatic checkbox and the voucher insert button are usable only in
        /// ENABLED; any other status disables them, and escrow and stacked buttons are always
        /// disabled here.
        /// </summary>
        private void setCurrentStatus(BillAcceptorStatus status)
        {
            setButtonsEnabled(status == BillAcceptorStatus.ENABLED);

            inner.autoCheckbox.Enabled = status == BillAcceptorStatus.ENABLED;
            inner.statusLabel.Text = status.ToString();
            currentStatus = status;
            // Every status change is reported to the host by enum name, e.g. "status", "ESCROW".
            sendCommand("status", status.ToString());

            inner.enableInsertVoucherButton(status == BillAcceptorStatus.ENABLED);
        }

        /// <summary>
        /// The lambda captures value, so each click's own denomination arrives at processClick two
        /// seconds later even if another timer is running.
        /// </summary>
        private void OnClick(int value)
        {
            sendCommand("accepting");
            setCurrentStatus(BillAcceptorStatus.ACCEPTING);

            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 2000;
            t.Tick += (s, a) => {
                ((System.Windows.Forms.Timer)s).Stop();
                processClick(value);
            };
            t.Start();
        }

        private void processClick(int value)
        {
            isAcceptingBarcode = false;

            if (checkIfRejectEnabled()) return;

            if (currentStatus == BillAcceptorStatus.ERROR_STACKER_FULL) return;

            // Stored before the status change so that later "stacked", "returned" and
            // "accept_escrow_error" messages report this note, e.g. 500.
            billValueInEscrow = value;
            setCurrentStatus(BillAcceptorStatus.ESCROW);

            // Automatic mode asks the host at once; manual mode waits for the operator's Escrow
            // button and locks the checkbox so the mode cannot switch mid-transaction.
            if (automaticProcessingWhenBillInserted)
            {
                processEscrow(value);                
            }
            else
            {
                inner.autoCheckbox.Enabled = false;
                inner.escrowButton.Enabled = true;
            }
        }

        /// <summary>
        /// Starts the acknowledgement window; if "accept_escrow" does not stop the timer in time,
        /// rejectBillByTimeout returns the note.
        /// </summary>
        private void processEscrow(int value, int interval = 5000)
        {
            sendCommand("escrow", $"{value}");

            waitAckTimer.Interval = interval;
            waitAckTimer.Start();
        }

        private void T_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            returnToNormalState();
        }        

        /// <summary>
        /// Escrow and stacked buttons are forced off regardless of value; callers enable them
        /// explicitly afterwards when needed.
        /// </summary>
        private void setButtonsEnabled(bool value)
        {
            inner.button1.Enabled = value;
            inner.button2.Enabled = value;
            inner.button3.Enabled = value;
            inner.button4.Enabled = value;
            inner.button5.Enabled = value;
            inner.button6.Enabled = value;
            inner.button7.Enabled = value;
            inner.insertButton.Enabled = value;
            inner.escrowButton.Enabled = false;
            inner.stackedButton.Enabled = false;
        }

        private void sendStackedEvent()
        {
            // Status is restored first, then "stacked" is sent, then the stacker-full check may
            // override the status just set.
            returnToNormalState();
            setButtonsEnabled(true);
            sendCommand("stacked", $"{billValueInEscrow}");

            checkIfStackIsFull();
        }

        private void sendBarcodeStackedEvent()
        {
            returnToNormalState();
            setButtonsEnabled(true);
            sendCommand("voucher_stacked", barcode);

            checkIfStackIsFull();
        }

        /// <summary>
        /// Consumes the one-shot flag, so only the first note stacked after choosing STACKER FULL
        /// triggers the error.
        /// </summary>
        private void checkIfStackIsFull()
        {
            if (firstStackerFullNote)
            {
                firstStackerFullNote = false;
                setCurrentStatus(BillAcceptorStatus.ERROR_STACKER_FULL);
            }
        }

        /// <summary>
        /// Expects command to have at least one element; command[0] selects the action and other
        /// elements are ignored.
        /// </summary>
        public override void OnReceivedCommand(string[] command)
        {
            Log.info("BillAcceptor received command " + command[0]);

            switch (command[0])
            {
                case "OK":
                    inner.errorMode.Text = NORMAL_MODE;
                    break;

                case "accept_escrow":
                    {
                        var mode = inner.errorMode.Text;
                        // Acceptance succeeds in NORMAL and ESCROW FREEZE, and in STACKER FULL
                        // only while the one-shot flag is still set; for example, the second note
                        // after choosing STACKER FULL fails with ERROR_STACKER_FULL.
                        bool success = mode == NORMAL_MODE || mode == ESCROW_FREEZE_MODE || (mode == STACKER_FULL_MODE && firstStackerFullNote);
                        if (success)
                        {
                            if (automaticProcessingWhenBillInserted)
                            {
                                // The label check ignores an acceptance that arrives when no note
                                // is in escrow.
                                if (inner.statusLabel.Text == "ESCROW")
                                {
                                    waitAckTimer.Stop();
                                    // ESCROW FREEZE stops the timeout but never starts stacking,
                                    // leaving the note held in escrow.
                                    if (mode != ESCROW_FREEZE_MODE)
                                    {
                                        stackTimer.Interval = 3000;
                                        stackTimer.Start();
                                    }
                                        
                                }
                            }
                            else
                            {
                                // In manual mode a plain bill waits for the Stacked button, while
                                // a voucher is stacked immediately on acceptance.
                                if (isAcceptingBarcode)
                                {
                                    waitAckTimer.Stop();
                                    sendBarcodeStackedEvent();
                                }
                            }
                        }
                        else
                        {
                            // Any failing mode other than JAMMED and STACKER FULL is reported as
                            // ERROR_GENERIC.
                            BillAcceptorStatus statusEvent = BillAcceptorStatus.ERROR_GENERIC;
                            if (inner.errorMode.Text == JAMMED_MODE)                            
                            {
                                statusEvent = BillAcceptorStatus.ERROR_JAM;
                            }
                            else if (inner.errorMode.Text == STACKER_FULL_MODE)
                            {
                                statusEvent = BillAcceptorStatus.ERROR_STACKER_FULL;
                            }
                            setCurrentStatus(statusEvent);
                            sendCommand("accept_escrow_error", $"{billValueInEscrow}", statusEvent.ToString());
                            waitAckTimer.Stop();
                        }
                        break;
                    }
                case "enable":
                    {
                        // Enabling is refused while any error mode is selected and skipped when
                        // already enabled, so no duplicate ENABLED status is sent.
                        if (inner.errorMode.Text == NORMAL_MODE)
                        {
                            if(!innerEnabled)
                                enable();
                        }
                        break;
                    }
                case "disable":
                    {
                        if (innerEnabled)
                            if (inner.errorMode.Text == NORMAL_MODE)
                            {
                                changeToDisable();
                            }
                        break;
                    }
                case "hold":
                    {
                        // Extends the escrow window to 10000 ms, but only while the label shows
                        // ESCROW.
                        holdBill();
                        break;
                    }
                case "return":
                    {
                        returnBill();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// stackTimer fires once per acceptance because it is stopped on its first tick.
        /// </summary>
        private void processStack(Object sender, EventArgs e)
        {
            stackTimer.Stop();
            if (isAcceptingBarcode)
                sendBarcodeStackedEvent();
            else
                sendStackedEvent();
        }

        private void returnBill()
        {
            // Status is restored only from ENABLED or RETURNING; other states, such as an error,
            // are kept while "returned" is still sent.
            if (currentStatus == BillAcceptorStatus.ENABLED || currentStatus == BillAcceptorStatus.RETURNING)
            {
                returnToNormalState();
            }
            sendCommand("returned", $"{billValueInEscrow}");
            
            // In STACKER FULL mode the device drops back into the stacker error after any return.
            if(inner.errorMode.Text == STACKER_FULL_MODE)
                setCurrentStatus(BillAcceptorStatus.ERROR_STACKER_FULL);
        }

        private void enable()
        {
            innerEnabled = true;
            setCurrentStatus(BillAcceptorStatus.ENABLED);
        }

        /// <summary>
        /// Return to enable or disable depend on a actual state
        /// </summary>
        private void returnToNormalState()
        {
            var mode = inner.errorMode.Text;
            if (innerEnabled)
            {
                enable();
            }
            else
            {
                changeToDisable();
            }
        }

        /// <summary>
        /// Stops the timer first so it does not fire again, shows RETURNING, and completes the
        /// return 200 ms later through returnBill.
        /// </summary>
        private void rejectBillByTimeout(Object sender, EventArgs e)
        {
            waitAckTimer.Stop();
            setCurrentStatus(BillAcceptorStatus.RETURNING);

            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
            t.Interval = 200;
            t.Tick += (s, a) => {
                ((System.Windows.Forms.Timer)s).Stop();
                returnBill();
            };
            t.Start();
        }

        private void holdBill()
        {
            // Stop and Start are needed so the new 10000 ms interval counts from now.
            if (inner.statusLabel.Text == "ESCROW")
            {
                waitAckTimer.Stop();
                waitAckTimer.Interval = 10000;
                waitAckTimer.Start();
            }
        }

        /// <summary>
        /// Sends DISABLED even if the device was already disabled.
        /// </summary>
        public void changeToDisable()
        {
            innerEnabled = false;
            setCurrentStatus(BillAcceptorStatus.DISABLED);
        }

        private int billValueInEscrow;

        /// <summary>
        /// Отображать номер купюры в этом контроле
        /// </summary>
        public void UpdateBarcode(string barcode)
        {
            if(!string.IsNullOrEmpty(barcode))
                inner.barcodeValue.Text = barcode;
            else inner.barcodeValue.Text = string.Empty;
        }

        /// <summary>
        /// Records the host's last enable or disable; returnToNormalState uses it to pick ENABLED
        /// or DISABLED after each transaction.
        /// </summary>
        private bool innerEnabled;

        public override void dispose()
        {
            
        }             
    }
}
