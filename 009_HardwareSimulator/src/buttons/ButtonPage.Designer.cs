namespace HardwareSimulator.buttons
{
    partial class ButtonPage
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
            this.gbButtons = new System.Windows.Forms.GroupBox();
            this.buttonsPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.gbButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbButtons
            // 
            this.gbButtons.Controls.Add(this.buttonsPanel);
            this.gbButtons.Location = new System.Drawing.Point(0, 0);
            this.gbButtons.Name = "gbButtons";
            this.gbButtons.Size = new System.Drawing.Size(500, 56);
            this.gbButtons.TabIndex = 0;
            this.gbButtons.TabStop = false;
            this.gbButtons.Text = "BUTTONS";
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Location = new System.Drawing.Point(6, 18);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(488, 34);
            this.buttonsPanel.TabIndex = 0;
            // 
            // ButtonPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbButtons);
            this.Name = "ButtonPage";
            this.Size = new System.Drawing.Size(510, 60);
            this.gbButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.GroupBox gbButtons;
        public System.Windows.Forms.FlowLayoutPanel buttonsPanel;
    }
}
