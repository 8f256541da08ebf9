namespace HardwareSimulator
{
    partial class MainTabController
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.devicesPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.lightsPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // devicesPanel
            // 
            this.devicesPanel.AutoScroll = true;
            this.devicesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.devicesPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.devicesPanel.Location = new System.Drawing.Point(0, 0);
            this.devicesPanel.Name = "devicesPanel";
            this.devicesPanel.Size = new System.Drawing.Size(534, 600);
            this.devicesPanel.TabIndex = 0;
            this.devicesPanel.WrapContents = false;
            // 
            // lightsPanel
            // 
            this.lightsPanel.Name = "lightsPanel";
            this.lightsPanel.Size = new System.Drawing.Size(510, 26);
            this.lightsPanel.TabIndex = 1;
            this.lightsPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.lightsPanel_Paint);
            // 
            // MainTabController
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(534, 600);
            this.Controls.Add(this.devicesPanel);
            this.Name = "MainTabController";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Hardware Simulator";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainTabController_FormClosing);
            this.Load += new System.EventHandler(this.MainTabController_Load);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.FlowLayoutPanel devicesPanel;
        private System.Windows.Forms.Panel lightsPanel;
    }
}
