namespace fte
{
	partial class Form1
	{
		private void InitializeComponent()
		{
			this.PathBox = new System.Windows.Forms.TextBox();
			this.ExamineButton = new System.Windows.Forms.Button();
			this.ReportBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// PathBox
			// 
			this.PathBox.Location = new System.Drawing.Point(12, 12);
			this.PathBox.Name = "PathBox";
			this.PathBox.Size = new System.Drawing.Size(600, 20);
			this.PathBox.TabIndex = 0;
			// 
			// ExamineButton
			// 
			this.ExamineButton.Location = new System.Drawing.Point(618, 10);
			this.ExamineButton.Name = "ExamineButton";
			this.ExamineButton.Size = new System.Drawing.Size(90, 23);
			this.ExamineButton.TabIndex = 1;
			this.ExamineButton.Text = "Examine";
			this.ExamineButton.Click += new System.EventHandler(this.ExamineButton_Click);
			// 
			// ReportBox
			// 
			this.ReportBox.Location = new System.Drawing.Point(12, 40);
			this.ReportBox.Multiline = true;
			this.ReportBox.Name = "ReportBox";
			this.ReportBox.ReadOnly = true;
			this.ReportBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.ReportBox.Size = new System.Drawing.Size(696, 500);
			this.ReportBox.TabIndex = 2;
			this.ReportBox.WordWrap = false;
			// 
			// Form1
			// 
			this.AcceptButton = this.ExamineButton;
			this.ClientSize = new System.Drawing.Size(720, 552);
			this.Controls.Add(this.PathBox);
			this.Controls.Add(this.ExamineButton);
			this.Controls.Add(this.ReportBox);
			this.Name = "Form1";
			this.Text = "fte";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		internal System.Windows.Forms.TextBox PathBox;
		internal System.Windows.Forms.Button ExamineButton;
		internal System.Windows.Forms.TextBox ReportBox;
	}
}
