namespace RalveTro
{
	partial class EditHotstringsDialog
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
            this.keyTextLabel = new System.Windows.Forms.Label();
            this.keyTextBox = new System.Windows.Forms.TextBox();
            this.valueTextLabel = new System.Windows.Forms.Label();
            this.valueTextBox = new System.Windows.Forms.TextBox();
            this.addHotstringButton = new System.Windows.Forms.Button();
            this.existingHotstringsLabel = new System.Windows.Forms.Label();
            this.hotstringsListbox = new System.Windows.Forms.ListBox();
            this.deleteHotstringButton = new System.Windows.Forms.Button();
            this.CloseButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // keyTextLabel
            // 
            this.keyTextLabel.AutoSize = true;
            this.keyTextLabel.Location = new System.Drawing.Point(13, 13);
            this.keyTextLabel.Name = "keyTextLabel";
            this.keyTextLabel.Size = new System.Drawing.Size(31, 13);
            this.keyTextLabel.TabIndex = 0;
            this.keyTextLabel.Text = "Text:";
            // 
            // keyTextBox
            // 
            this.keyTextBox.Location = new System.Drawing.Point(51, 13);
            this.keyTextBox.Name = "keyTextBox";
            this.keyTextBox.Size = new System.Drawing.Size(190, 20);
            this.keyTextBox.TabIndex = 1;
            // 
            // valueTextLabel
            // 
            this.valueTextLabel.AutoSize = true;
            this.valueTextLabel.Location = new System.Drawing.Point(257, 13);
            this.valueTextLabel.Name = "valueTextLabel";
            this.valueTextLabel.Size = new System.Drawing.Size(75, 13);
            this.valueTextLabel.TabIndex = 2;
            this.valueTextLabel.Text = "Replace With:";
            // 
            // valueTextBox
            // 
            this.valueTextBox.Location = new System.Drawing.Point(339, 13);
            this.valueTextBox.Name = "valueTextBox";
            this.valueTextBox.Size = new System.Drawing.Size(210, 20);
            this.valueTextBox.TabIndex = 3;
            // 
            // addHotstringButton
            // 
            this.addHotstringButton.Location = new System.Drawing.Point(414, 40);
            this.addHotstringButton.Name = "addHotstringButton";
            this.addHotstringButton.Size = new System.Drawing.Size(134, 23);
            this.addHotstringButton.TabIndex = 4;
            this.addHotstringButton.Text = "Add/Change Hotsrting";
            this.addHotstringButton.UseVisualStyleBackColor = true;
            this.addHotstringButton.Click += new System.EventHandler(this.addHotstringButton_Click);
            // 
            // existingHotstringsLabel
            // 
            this.existingHotstringsLabel.AutoSize = true;
            this.existingHotstringsLabel.Location = new System.Drawing.Point(16, 56);
            this.existingHotstringsLabel.Name = "existingHotstringsLabel";
            this.existingHotstringsLabel.Size = new System.Drawing.Size(96, 13);
            this.existingHotstringsLabel.TabIndex = 5;
            this.existingHotstringsLabel.Text = "Existing Hotstrings:";
            // 
            // hotstringsListbox
            // 
            this.hotstringsListbox.FormattingEnabled = true;
            this.hotstringsListbox.Location = new System.Drawing.Point(19, 72);
            this.hotstringsListbox.Name = "hotstringsListbox";
            this.hotstringsListbox.Size = new System.Drawing.Size(365, 173);
            this.hotstringsListbox.TabIndex = 6;
            this.hotstringsListbox.SelectedIndexChanged += new System.EventHandler(this.hotstringsListbox_SelectedIndexChanged);
            // 
            // deleteHotstringButton
            // 
            this.deleteHotstringButton.Location = new System.Drawing.Point(414, 72);
            this.deleteHotstringButton.Name = "deleteHotstringButton";
            this.deleteHotstringButton.Size = new System.Drawing.Size(134, 23);
            this.deleteHotstringButton.TabIndex = 7;
            this.deleteHotstringButton.Text = "Delete Hotstring";
            this.deleteHotstringButton.UseVisualStyleBackColor = true;
            this.deleteHotstringButton.Click += new System.EventHandler(this.deleteHotstringButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.Location = new System.Drawing.Point(414, 221);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(133, 23);
            this.CloseButton.TabIndex = 8;
            this.CloseButton.Text = "Close";
            this.CloseButton.UseVisualStyleBackColor = true;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // EditHotstringsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(561, 259);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.deleteHotstringButton);
            this.Controls.Add(this.hotstringsListbox);
            this.Controls.Add(this.existingHotstringsLabel);
            this.Controls.Add(this.addHotstringButton);
            this.Controls.Add(this.valueTextBox);
            this.Controls.Add(this.valueTextLabel);
            this.Controls.Add(this.keyTextBox);
            this.Controls.Add(this.keyTextLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditHotstringsDialog";
            this.Text = "Edit Hotstrings";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private TextHelper.HotstringReplacer lHotstrings;
		private System.Windows.Forms.Label keyTextLabel;
		private System.Windows.Forms.TextBox keyTextBox;
		private System.Windows.Forms.Label valueTextLabel;
		private System.Windows.Forms.TextBox valueTextBox;
		private System.Windows.Forms.Button addHotstringButton;
		private System.Windows.Forms.Label existingHotstringsLabel;
		private System.Windows.Forms.ListBox hotstringsListbox;
		private System.Windows.Forms.Button deleteHotstringButton;
		private System.Windows.Forms.Button CloseButton;
	}
}
