namespace HardwareSimulator.ticketprinter
{
    partial class TicketPrinterPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.statusLabel = new System.Windows.Forms.Label();
            this.printsListBox = new System.Windows.Forms.ListBox();
            this.rbErrorPrint = new System.Windows.Forms.RadioButton();
            this.rbNotReady = new System.Windows.Forms.RadioButton();
            this.rbPaperLow = new System.Windows.Forms.RadioButton();
            this.rbGenericError = new System.Windows.Forms.RadioButton();
            this.rbPaperJam = new System.Windows.Forms.RadioButton();
            this.rbOutOfPaper = new System.Windows.Forms.RadioButton();
            this.rbReady = new System.Windows.Forms.RadioButton();
            this.PRINTER = new System.Windows.Forms.GroupBox();
            this.PRINTER.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 15);
            this.label1.TabIndex = 1;
            this.label1.Text = "Status:";
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.BackColor = System.Drawing.SystemColors.Control;
            this.statusLabel.Location = new System.Drawing.Point(54, 19);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(46, 15);
            this.statusLabel.TabIndex = 2;
            this.statusLabel.Text = "             ";
            // 
            // printsListBox
            // 
            this.printsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.printsListBox.FormattingEnabled = true;
            this.printsListBox.HorizontalScrollbar = true;
            this.printsListBox.ItemHeight = 15;
            this.printsListBox.Location = new System.Drawing.Point(6, 71);
            this.printsListBox.Name = "printsListBox";
            this.printsListBox.ScrollAlwaysVisible = true;
            this.printsListBox.Size = new System.Drawing.Size(488, 94);
            this.printsListBox.TabIndex = 3;
            this.printsListBox.SelectedIndexChanged += new System.EventHandler(this.printsListBox_SelectedIndexChanged);
            // 
            // rbErrorPrint
            // 
            this.rbErrorPrint.AutoSize = true;
            this.rbErrorPrint.ForeColor = System.Drawing.Color.DarkRed;
            this.rbErrorPrint.Location = new System.Drawing.Point(398, 40);
            this.rbErrorPrint.Name = "rbErrorPrint";
            this.rbErrorPrint.Size = new System.Drawing.Size(96, 19);
            this.rbErrorPrint.TabIndex = 3;
            this.rbErrorPrint.Text = "PRINT ERROR";
            this.rbErrorPrint.UseVisualStyleBackColor = true;
            this.rbErrorPrint.CheckedChanged += new System.EventHandler(this.rbErrorPrint_CheckedChanged);
            // 
            // rbNotReady
            // 
            this.rbNotReady.AutoSize = true;
            this.rbNotReady.Location = new System.Drawing.Point(211, 15);
            this.rbNotReady.Name = "rbNotReady";
            this.rbNotReady.Size = new System.Drawing.Size(87, 19);
            this.rbNotReady.TabIndex = 2;
            this.rbNotReady.Text = "NOT READY";
            this.rbNotReady.UseVisualStyleBackColor = true;
            // 
            // rbPaperLow
            // 
            this.rbPaperLow.AutoSize = true;
            this.rbPaperLow.Location = new System.Drawing.Point(304, 40);
            this.rbPaperLow.Name = "rbPaperLow";
            this.rbPaperLow.Size = new System.Drawing.Size(88, 19);
            this.rbPaperLow.TabIndex = 1;
            this.rbPaperLow.Text = "PAPER LOW";
            this.rbPaperLow.UseVisualStyleBackColor = true;
            // 
            // rbGenericError
            // 
            this.rbGenericError.AutoSize = true;
            this.rbGenericError.Location = new System.Drawing.Point(211, 40);
            this.rbGenericError.Name = "rbGenericError";
            this.rbGenericError.Size = new System.Drawing.Size(61, 19);
            this.rbGenericError.TabIndex = 1;
            this.rbGenericError.Text = "ERROR";
            this.rbGenericError.UseVisualStyleBackColor = true;
            // 
            // rbPaperJam
            // 
            this.rbPaperJam.AutoSize = true;
            this.rbPaperJam.ForeColor = System.Drawing.Color.DarkRed;
            this.rbPaperJam.Location = new System.Drawing.Point(398, 15);
            this.rbPaperJam.Name = "rbPaperJam";
            this.rbPaperJam.Size = new System.Drawing.Size(85, 19);
            this.rbPaperJam.TabIndex = 1;
            this.rbPaperJam.Text = "PAPER JAM";
            this.rbPaperJam.UseVisualStyleBackColor = true;
            // 
            // rbOutOfPaper
            // 
            this.rbOutOfPaper.AutoSize = true;
            this.rbOutOfPaper.Location = new System.Drawing.Point(304, 15);
            this.rbOutOfPaper.Name = "rbOutOfPaper";
            this.rbOutOfPaper.Size = new System.Drawing.Size(85, 19);
            this.rbOutOfPaper.TabIndex = 1;
            this.rbOutOfPaper.Text = "PAPER OUT";
            this.rbOutOfPaper.UseVisualStyleBackColor = true;
            // 
            // rbReady
            // 
            this.rbReady.AutoSize = true;
            this.rbReady.Checked = true;
            this.rbReady.Location = new System.Drawing.Point(106, 40);
            this.rbReady.Name = "rbReady";
            this.rbReady.Size = new System.Drawing.Size(75, 19);
            this.rbReady.TabIndex = 0;
            this.rbReady.TabStop = true;
            this.rbReady.Text = "NORMAL";
            this.rbReady.UseVisualStyleBackColor = true;
            // 
            // PRINTER
            // 
            this.PRINTER.Controls.Add(this.rbErrorPrint);
            this.PRINTER.Controls.Add(this.label1);
            this.PRINTER.Controls.Add(this.printsListBox);
            this.PRINTER.Controls.Add(this.rbGenericError);
            this.PRINTER.Controls.Add(this.rbPaperLow);
            this.PRINTER.Controls.Add(this.rbNotReady);
            this.PRINTER.Controls.Add(this.statusLabel);
            this.PRINTER.Controls.Add(this.rbPaperJam);
            this.PRINTER.Controls.Add(this.rbReady);
            this.PRINTER.Controls.Add(this.rbOutOfPaper);
            this.PRINTER.Location = new System.Drawing.Point(0, 0);
            this.PRINTER.Name = "PRINTER";
            this.PRINTER.Size = new System.Drawing.Size(500, 170);
            this.PRINTER.TabIndex = 5;           
            this.PRINTER.TabStop = false;
            this.PRINTER.Text = "PRINTER";
            // 
            // TicketPrinterPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.PRINTER);
            this.Name = "TicketPrinterPage";
            this.Size = new System.Drawing.Size(510, 170);
            this.PRINTER.ResumeLayout(false);
            this.PRINTER.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.Label statusLabel;
        public System.Windows.Forms.ListBox printsListBox;
        public System.Windows.Forms.RadioButton rbOutOfPaper;
        public System.Windows.Forms.RadioButton rbReady;
        public System.Windows.Forms.RadioButton rbPaperJam;
        public System.Windows.Forms.RadioButton rbGenericError;
        public System.Windows.Forms.RadioButton rbPaperLow;
        public System.Windows.Forms.RadioButton rbNotReady;
        public System.Windows.Forms.RadioButton rbErrorPrint;
        private System.Windows.Forms.GroupBox PRINTER;
    }
}
