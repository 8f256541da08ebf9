namespace HardwareSimulator
{
    partial class BillAcceptorPage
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
            this.autoCheckbox = new System.Windows.Forms.CheckBox();
            this.errorMode = new System.Windows.Forms.ComboBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.button5 = new System.Windows.Forms.Button();
            this.button6 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.escrowButton = new System.Windows.Forms.Button();
            this.stackedButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.barcodeValue = new System.Windows.Forms.TextBox();
            this.insertButton = new System.Windows.Forms.Button();
            this.BILLACCEPTOR = new System.Windows.Forms.GroupBox();
            this.BILLACCEPTOR.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 15);
            this.label1.TabIndex = 0;
            this.label1.Text = "Status:";
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(54, 19);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(46, 15);
            this.statusLabel.TabIndex = 1;
            this.statusLabel.Text = "             ";
            // 
            // autoCheckbox
            // 
            this.autoCheckbox.AutoSize = true;
            this.autoCheckbox.Checked = true;
            this.autoCheckbox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoCheckbox.Location = new System.Drawing.Point(190, 17);
            this.autoCheckbox.Name = "autoCheckbox";
            this.autoCheckbox.Size = new System.Drawing.Size(83, 19);
            this.autoCheckbox.TabIndex = 9;
            this.autoCheckbox.Text = "Automatic";
            this.autoCheckbox.UseVisualStyleBackColor = true;
            // 
            // errorMode
            // 
            this.errorMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.errorMode.FormattingEnabled = true;
            this.errorMode.Items.AddRange(new object[] {
            "NORMAL",
            "STACKER OPEN",
            "JAMMED",
            "JAMMED_AFTER_ACCEPTING",
            "STACKER FULL",
            "REJECTING",
            "ESCROW FREEZE"});
            this.errorMode.Location = new System.Drawing.Point(300, 15);
            this.errorMode.Name = "errorMode";
            this.errorMode.Size = new System.Drawing.Size(194, 23);
            this.errorMode.TabIndex = 10;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(6, 45);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(64, 26);
            this.button1.TabIndex = 2;
            this.button1.Text = "100";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(76, 45);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(64, 26);
            this.button2.TabIndex = 3;
            this.button2.Text = "200";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(146, 45);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(64, 26);
            this.button3.TabIndex = 4;
            this.button3.Text = "500";
            this.button3.UseVisualStyleBackColor = true;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(216, 45);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(64, 26);
            this.button4.TabIndex = 5;
            this.button4.Text = "1000";
            this.button4.UseVisualStyleBackColor = true;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(286, 45);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(64, 26);
            this.button5.TabIndex = 6;
            this.button5.Text = "2000";
            this.button5.UseVisualStyleBackColor = true;
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(356, 45);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(64, 26);
            this.button6.TabIndex = 7;
            this.button6.Text = "5000";
            this.button6.UseVisualStyleBackColor = true;
            // 
            // button7
            // 
            this.button7.Location = new System.Drawing.Point(426, 45);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(64, 26);
            this.button7.TabIndex = 8;
            this.button7.Text = "10000";
            this.button7.UseVisualStyleBackColor = true;
            // 
            // escrowButton
            // 
            this.escrowButton.Location = new System.Drawing.Point(6, 77);
            this.escrowButton.Name = "escrowButton";
            this.escrowButton.Size = new System.Drawing.Size(80, 26);
            this.escrowButton.TabIndex = 11;
            this.escrowButton.Text = "Escrow";
            this.escrowButton.UseVisualStyleBackColor = true;
            // 
            // stackedButton
            // 
            this.stackedButton.Location = new System.Drawing.Point(92, 77);
            this.stackedButton.Name = "stackedButton";
            this.stackedButton.Size = new System.Drawing.Size(80, 26);
            this.stackedButton.TabIndex = 12;
            this.stackedButton.Text = "Stacked";
            this.stackedButton.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(196, 82);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(52, 15);
            this.label2.TabIndex = 13;
            this.label2.Text = "Voucher:";
            // 
            // barcodeValue
            // 
            this.barcodeValue.Location = new System.Drawing.Point(254, 78);
            this.barcodeValue.Name = "barcodeValue";
            this.barcodeValue.Size = new System.Drawing.Size(146, 23);
            this.barcodeValue.TabIndex = 14;
            // 
            // insertButton
            // 
            this.insertButton.Location = new System.Drawing.Point(406, 77);
            this.insertButton.Name = "insertButton";
            this.insertButton.Size = new System.Drawing.Size(88, 26);
            this.insertButton.TabIndex = 15;
            this.insertButton.Text = "Insert";
            this.insertButton.UseVisualStyleBackColor = true;
            // 
            // BILLACCEPTOR
            // 
            this.BILLACCEPTOR.Controls.Add(this.label1);
            this.BILLACCEPTOR.Controls.Add(this.statusLabel);
            this.BILLACCEPTOR.Controls.Add(this.autoCheckbox);
            this.BILLACCEPTOR.Controls.Add(this.errorMode);
            this.BILLACCEPTOR.Controls.Add(this.button1);
            this.BILLACCEPTOR.Controls.Add(this.button2);
            this.BILLACCEPTOR.Controls.Add(this.button3);
            this.BILLACCEPTOR.Controls.Add(this.button4);
            this.BILLACCEPTOR.Controls.Add(this.button5);
            this.BILLACCEPTOR.Controls.Add(this.button6);
            this.BILLACCEPTOR.Controls.Add(this.button7);
            this.BILLACCEPTOR.Controls.Add(this.escrowButton);
            this.BILLACCEPTOR.Controls.Add(this.stackedButton);
            this.BILLACCEPTOR.Controls.Add(this.label2);
            this.BILLACCEPTOR.Controls.Add(this.barcodeValue);
            this.BILLACCEPTOR.Controls.Add(this.insertButton);
            this.BILLACCEPTOR.Location = new System.Drawing.Point(0, 0);
            this.BILLACCEPTOR.Name = "BILLACCEPTOR";
            this.BILLACCEPTOR.Size = new System.Drawing.Size(500, 112);
            this.BILLACCEPTOR.TabIndex = 0;
            this.BILLACCEPTOR.TabStop = false;
            this.BILLACCEPTOR.Text = "BILL ACCEPTOR";
            // 
            // BillAcceptorPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.BILLACCEPTOR);
            this.Name = "BillAcceptorPage";
            this.Size = new System.Drawing.Size(510, 115);
            this.BILLACCEPTOR.ResumeLayout(false);
            this.BILLACCEPTOR.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.Label statusLabel;
        public System.Windows.Forms.CheckBox autoCheckbox;
        public System.Windows.Forms.ComboBox errorMode;
        public System.Windows.Forms.Button button1;
        public System.Windows.Forms.Button button2;
        public System.Windows.Forms.Button button3;
        public System.Windows.Forms.Button button4;
        public System.Windows.Forms.Button button5;
        public System.Windows.Forms.Button button6;
        public System.Windows.Forms.Button button7;
        public System.Windows.Forms.Button escrowButton;
        public System.Windows.Forms.Button stackedButton;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.TextBox barcodeValue;
        public System.Windows.Forms.Button insertButton;
        private System.Windows.Forms.GroupBox BILLACCEPTOR;
    }
}
