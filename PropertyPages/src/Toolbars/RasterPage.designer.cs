namespace Toolbars {
	partial class RasterPage {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.label1 = new System.Windows.Forms.Label();
            this.elevationRasterCombo = new System.Windows.Forms.ComboBox();
            this.selectERasterButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.zScaleTextBox = new System.Windows.Forms.TextBox();
            this.zOffsetTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.bandLabel = new System.Windows.Forms.Label();
            this.bandComboBox = new System.Windows.Forms.ComboBox();
            this.visibleCheckBox = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.verticalDomainComboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 52);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Elevation raster:";
            // 
            // elevationRasterCombo
            // 
            this.elevationRasterCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.elevationRasterCombo.FormattingEnabled = true;
            this.elevationRasterCombo.Location = new System.Drawing.Point(101, 49);
            this.elevationRasterCombo.Name = "elevationRasterCombo";
            this.elevationRasterCombo.Size = new System.Drawing.Size(395, 21);
            this.elevationRasterCombo.TabIndex = 1;
            this.elevationRasterCombo.SelectedIndexChanged += new System.EventHandler(this.elevationRasterCombo_SelectedIndexChanged);
            // 
            // selectERasterButton
            // 
            this.selectERasterButton.Location = new System.Drawing.Point(502, 49);
            this.selectERasterButton.Name = "selectERasterButton";
            this.selectERasterButton.Size = new System.Drawing.Size(51, 21);
            this.selectERasterButton.TabIndex = 7;
            this.selectERasterButton.Text = "...";
            this.selectERasterButton.UseVisualStyleBackColor = true;
            this.selectERasterButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.selectERasterButton_MouseClick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 147);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(212, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Factor to convert raster values to elevation:";
            // 
            // zScaleTextBox
            // 
            this.zScaleTextBox.Location = new System.Drawing.Point(228, 144);
            this.zScaleTextBox.Name = "zScaleTextBox";
            this.zScaleTextBox.Size = new System.Drawing.Size(100, 20);
            this.zScaleTextBox.TabIndex = 9;
            this.zScaleTextBox.Text = "1";
            this.zScaleTextBox.TextChanged += new System.EventHandler(this.zScaleTextBox_TextChanged);
            this.zScaleTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.zScaleTextBox_Validating);
            // 
            // zOffsetTextBox
            // 
            this.zOffsetTextBox.Location = new System.Drawing.Point(453, 144);
            this.zOffsetTextBox.Name = "zOffsetTextBox";
            this.zOffsetTextBox.Size = new System.Drawing.Size(100, 20);
            this.zOffsetTextBox.TabIndex = 10;
            this.zOffsetTextBox.Text = "0";
            this.zOffsetTextBox.TextChanged += new System.EventHandler(this.zOffsetTextBox_TextChanged);
            this.zOffsetTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.zOffsetTextBox_Validating);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(364, 147);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(83, 13);
            this.label3.TabIndex = 11;
            this.label3.Text = "Elevation offset:";
            // 
            // bandLabel
            // 
            this.bandLabel.AutoSize = true;
            this.bandLabel.Location = new System.Drawing.Point(6, 92);
            this.bandLabel.Name = "bandLabel";
            this.bandLabel.Size = new System.Drawing.Size(35, 13);
            this.bandLabel.TabIndex = 12;
            this.bandLabel.Text = "Band:";
            // 
            // bandComboBox
            // 
            this.bandComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.bandComboBox.FormattingEnabled = true;
            this.bandComboBox.Location = new System.Drawing.Point(47, 89);
            this.bandComboBox.Name = "bandComboBox";
            this.bandComboBox.Size = new System.Drawing.Size(121, 21);
            this.bandComboBox.TabIndex = 13;
            // 
            // visibleCheckBox
            // 
            this.visibleCheckBox.AutoSize = true;
            this.visibleCheckBox.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.visibleCheckBox.Location = new System.Drawing.Point(10, 15);
            this.visibleCheckBox.Name = "visibleCheckBox";
            this.visibleCheckBox.Size = new System.Drawing.Size(56, 17);
            this.visibleCheckBox.TabIndex = 14;
            this.visibleCheckBox.Text = "Visible";
            this.visibleCheckBox.UseVisualStyleBackColor = false;
            this.visibleCheckBox.CheckedChanged += new System.EventHandler(this.visibleCheckBox_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.label4.Location = new System.Drawing.Point(10, 194);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(84, 13);
            this.label4.TabIndex = 16;
            this.label4.Text = "Vertical Domain:";
            // 
            // verticalDomainComboBox
            // 
            this.verticalDomainComboBox.AutoCompleteCustomSource.AddRange(new string[] {
            "Any",
            "Depth",
            "Time (TWT)"});
            this.verticalDomainComboBox.CausesValidation = false;
            this.verticalDomainComboBox.FormattingEnabled = true;
            this.verticalDomainComboBox.Items.AddRange(new object[] {
            "Any",
            "Depth",
            "Time (TWT)"});
            this.verticalDomainComboBox.Location = new System.Drawing.Point(128, 191);
            this.verticalDomainComboBox.Name = "verticalDomainComboBox";
            this.verticalDomainComboBox.Size = new System.Drawing.Size(80, 21);
            this.verticalDomainComboBox.TabIndex = 15;
            this.verticalDomainComboBox.TabStop = false;
            this.verticalDomainComboBox.SelectedIndexChanged += new System.EventHandler(this.verticalDomainComboBox_SelectedIndexChanged);
            // 
            // RasterPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.verticalDomainComboBox);
            this.Controls.Add(this.visibleCheckBox);
            this.Controls.Add(this.bandComboBox);
            this.Controls.Add(this.bandLabel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.zOffsetTextBox);
            this.Controls.Add(this.zScaleTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.selectERasterButton);
            this.Controls.Add(this.elevationRasterCombo);
            this.Controls.Add(this.label1);
            this.Name = "RasterPage";
            this.Size = new System.Drawing.Size(564, 236);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox elevationRasterCombo;
        private System.Windows.Forms.Button selectERasterButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox zScaleTextBox;
        private System.Windows.Forms.TextBox zOffsetTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label bandLabel;
        private System.Windows.Forms.ComboBox bandComboBox;
        private System.Windows.Forms.CheckBox visibleCheckBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox verticalDomainComboBox;
    }
}
