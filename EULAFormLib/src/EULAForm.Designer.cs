namespace EULAFormLib
{
    partial class EULAForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EULAForm));
            richTextBox1 = new RichTextBox();
            AcceptButton = new Button();
            RejectButton = new Button();
            EulaLabel = new Label();
            EulaDisclaimerLabel = new Label();
            label1 = new Label();
            label2 = new Label();
            SuspendLayout();
            // 
            // richTextBox1
            // 
            richTextBox1.Location = new Point(12, 72);
            richTextBox1.Name = "richTextBox1";
            richTextBox1.ReadOnly = true;
            richTextBox1.Size = new Size(776, 331);
            richTextBox1.TabIndex = 0;
            richTextBox1.Text = resources.GetString("richTextBox1.Text");
            // 
            // AcceptButton
            // 
            AcceptButton.DialogResult = DialogResult.OK;
            AcceptButton.Location = new Point(694, 409);
            AcceptButton.Name = "AcceptButton";
            AcceptButton.Size = new Size(94, 29);
            AcceptButton.TabIndex = 1;
            AcceptButton.Text = "Accept";
            AcceptButton.UseVisualStyleBackColor = true;
            // 
            // RejectButton
            // 
            RejectButton.DialogResult = DialogResult.Cancel;
            RejectButton.Location = new Point(594, 409);
            RejectButton.Name = "RejectButton";
            RejectButton.Size = new Size(94, 29);
            RejectButton.TabIndex = 2;
            RejectButton.Text = "Reject";
            RejectButton.UseVisualStyleBackColor = true;
            // 
            // EulaLabel
            // 
            EulaLabel.AutoSize = true;
            EulaLabel.Location = new Point(12, 57);
            EulaLabel.Name = "EulaLabel";
            EulaLabel.Size = new Size(0, 20);
            EulaLabel.TabIndex = 3;
            // 
            // EulaDisclaimerLabel
            // 
            EulaDisclaimerLabel.AutoSize = true;
            EulaDisclaimerLabel.Location = new Point(12, 37);
            EulaDisclaimerLabel.Name = "EulaDisclaimerLabel";
            EulaDisclaimerLabel.Size = new Size(695, 20);
            EulaDisclaimerLabel.TabIndex = 4;
            EulaDisclaimerLabel.Text = "To use the AccuFIT Quantitative Respiratory Fit Testing System, you must accept the terms of this license.";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(12, 37);
            label1.Name = "label1";
            label1.Size = new Size(0, 20);
            label1.TabIndex = 5;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            label2.Location = new Point(12, 9);
            label2.Name = "label2";
            label2.Size = new Size(211, 20);
            label2.TabIndex = 6;
            label2.Text = "End-User License Agreement";
            // 
            // EULAForm
            // 
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(EulaDisclaimerLabel);
            Controls.Add(EulaLabel);
            Controls.Add(RejectButton);
            Controls.Add(AcceptButton);
            Controls.Add(richTextBox1);
            Name = "EULAForm";
            Text = "AccuFIT Software";
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private RichTextBox richTextBox1;
        private Button AcceptButton;
        private Button RejectButton;
        private Label EulaLabel;
        private Label EulaDisclaimerLabel;
        private Label label1;
        private Label label2;
    }
}
