namespace HardwareSimulator.lights
{
    partial class LightPage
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
            this.autorefresh = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // autorefresh
            // 
            this.autorefresh.AutoSize = true;
            this.autorefresh.Location = new System.Drawing.Point(3, 0);
            this.autorefresh.Name = "autorefresh";
            this.autorefresh.Size = new System.Drawing.Size(138, 19);
            this.autorefresh.TabIndex = 12;
            this.autorefresh.Text = "Enable Lights Refresh";
            this.autorefresh.UseVisualStyleBackColor = true;
            this.autorefresh.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // LightPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.autorefresh);
            this.Name = "LightPage";
            this.Size = new System.Drawing.Size(510, 26);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        public System.Windows.Forms.CheckBox autorefresh;
    }
}
