namespace HardwareSimulator.inputevent
{
    partial class InputEventPage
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
            this.btnTemperature = new System.Windows.Forms.Button();
            this.btnHWReset = new System.Windows.Forms.Button();
            this.btnPowerfail = new System.Windows.Forms.Button();
            this.btnSecureStorageCorrupted = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.battery2ok = new System.Windows.Forms.CheckBox();
            this.battery1ok = new System.Windows.Forms.CheckBox();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnTemperature
            // 
            this.btnTemperature.Location = new System.Drawing.Point(268, 47);
            this.btnTemperature.Name = "btnTemperature";
            this.btnTemperature.Size = new System.Drawing.Size(110, 26);
            this.btnTemperature.TabIndex = 6;
            this.btnTemperature.Text = "temperature fail";
            this.btnTemperature.UseVisualStyleBackColor = true;
            // 
            // btnHWReset
            // 
            this.btnHWReset.Location = new System.Drawing.Point(268, 15);
            this.btnHWReset.Name = "btnHWReset";
            this.btnHWReset.Size = new System.Drawing.Size(110, 26);
            this.btnHWReset.TabIndex = 7;
            this.btnHWReset.Text = "hardware reset";
            this.btnHWReset.UseVisualStyleBackColor = true;
            this.btnHWReset.Click += new System.EventHandler(this.btnHWReset_Click);
            // 
            // btnPowerfail
            // 
            this.btnPowerfail.Location = new System.Drawing.Point(384, 15);
            this.btnPowerfail.Name = "btnPowerfail";
            this.btnPowerfail.Size = new System.Drawing.Size(110, 26);
            this.btnPowerfail.TabIndex = 8;
            this.btnPowerfail.Text = "power fail";
            this.btnPowerfail.UseVisualStyleBackColor = true;
            // 
            // btnSecureStorageCorrupted
            // 
            this.btnSecureStorageCorrupted.Location = new System.Drawing.Point(384, 47);
            this.btnSecureStorageCorrupted.Name = "btnSecureStorageCorrupted";
            this.btnSecureStorageCorrupted.Size = new System.Drawing.Size(110, 26);
            this.btnSecureStorageCorrupted.TabIndex = 7;
            this.btnSecureStorageCorrupted.Text = "secure storage corrupted";
            this.btnSecureStorageCorrupted.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.battery2ok);
            this.groupBox2.Controls.Add(this.btnSecureStorageCorrupted);
            this.groupBox2.Controls.Add(this.battery1ok);
            this.groupBox2.Controls.Add(this.btnHWReset);
            this.groupBox2.Controls.Add(this.btnPowerfail);
            this.groupBox2.Controls.Add(this.btnTemperature);
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(500, 82);
            this.groupBox2.TabIndex = 9;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "INPUT EVENTS";
            // 
            // battery2ok
            // 
            this.battery2ok.AutoSize = true;
            this.battery2ok.Location = new System.Drawing.Point(6, 47);
            this.battery2ok.Name = "battery2ok";
            this.battery2ok.Size = new System.Drawing.Size(91, 19);
            this.battery2ok.TabIndex = 6;
            this.battery2ok.Text = "Battery 2 OK";
            this.battery2ok.UseVisualStyleBackColor = true;
            // 
            // battery1ok
            // 
            this.battery1ok.AutoSize = true;
            this.battery1ok.Location = new System.Drawing.Point(6, 22);
            this.battery1ok.Name = "battery1ok";
            this.battery1ok.Size = new System.Drawing.Size(91, 19);
            this.battery1ok.TabIndex = 5;
            this.battery1ok.Text = "Battery 1 OK";
            this.battery1ok.UseVisualStyleBackColor = true;
            this.battery1ok.CheckedChanged += new System.EventHandler(this.battery1ok_CheckedChanged);
            // 
            // InputEventPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Name = "InputEventPage";
            this.Size = new System.Drawing.Size(510, 87);
            this.Load += new System.EventHandler(this.InputEventPage_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        public System.Windows.Forms.Button btnHWReset;
        public System.Windows.Forms.Button btnTemperature;
        public System.Windows.Forms.Button btnPowerfail;
        public System.Windows.Forms.Button btnSecureStorageCorrupted;
        private System.Windows.Forms.GroupBox groupBox2;
        public System.Windows.Forms.CheckBox battery2ok;
        public System.Windows.Forms.CheckBox battery1ok;
    }
}
