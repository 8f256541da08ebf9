namespace HardwareSimulator.Door
{
    partial class DoorPage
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
            this.gbDoor = new System.Windows.Forms.GroupBox();
            this.doorOpenCheckbox = new System.Windows.Forms.CheckBox();
            this.gbDoor.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbDoor
            // 
            this.gbDoor.Controls.Add(this.doorOpenCheckbox);
            this.gbDoor.Location = new System.Drawing.Point(0, 0);
            this.gbDoor.Name = "gbDoor";
            this.gbDoor.Size = new System.Drawing.Size(114, 48);
            this.gbDoor.TabIndex = 0;
            this.gbDoor.TabStop = false;
            this.gbDoor.Text = "door";
            // 
            // doorOpenCheckbox
            // 
            this.doorOpenCheckbox.AutoSize = true;
            this.doorOpenCheckbox.Location = new System.Drawing.Point(6, 20);
            this.doorOpenCheckbox.Name = "doorOpenCheckbox";
            this.doorOpenCheckbox.Size = new System.Drawing.Size(55, 19);
            this.doorOpenCheckbox.TabIndex = 0;
            this.doorOpenCheckbox.Text = "Open";
            this.doorOpenCheckbox.UseVisualStyleBackColor = true;
            // 
            // DoorPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbDoor);
            this.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.Name = "DoorPage";
            this.Size = new System.Drawing.Size(116, 50);
            this.gbDoor.ResumeLayout(false);
            this.gbDoor.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        public System.Windows.Forms.GroupBox gbDoor;
        public System.Windows.Forms.CheckBox doorOpenCheckbox;
    }
}
