namespace jalbeNix
{
    partial class ChoiceCloud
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChoiceCloud));
            this.btnAmazon = new System.Windows.Forms.Button();
            this.btnGoogleDrive = new System.Windows.Forms.Button();
            this.btnDropBox = new System.Windows.Forms.Button();
            this.btnAzure = new System.Windows.Forms.Button();
            this.btnOneDrive = new System.Windows.Forms.Button();
            this.lblDropBox = new System.Windows.Forms.Label();
            this.lblAmazon = new System.Windows.Forms.Label();
            this.lblAzure = new System.Windows.Forms.Label();
            this.lblOneDrive = new System.Windows.Forms.Label();
            this.lblGoogleDrive = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnAmazon
            // 
            this.btnAmazon.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnAmazon.BackgroundImage")));
            this.btnAmazon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnAmazon.Enabled = false;
            this.btnAmazon.Location = new System.Drawing.Point(136, 47);
            this.btnAmazon.Name = "btnAmazon";
            this.btnAmazon.Size = new System.Drawing.Size(100, 100);
            this.btnAmazon.TabIndex = 2;
            this.btnAmazon.UseVisualStyleBackColor = true;
            this.btnAmazon.Click += new System.EventHandler(this.btnAmazon_Click);
            // 
            // btnGoogleDrive
            // 
            this.btnGoogleDrive.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnGoogleDrive.BackgroundImage")));
            this.btnGoogleDrive.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnGoogleDrive.Location = new System.Drawing.Point(179, 130);
            this.btnGoogleDrive.Name = "btnGoogleDrive";
            this.btnGoogleDrive.Size = new System.Drawing.Size(100, 100);
            this.btnGoogleDrive.TabIndex = 3;
            this.btnGoogleDrive.UseVisualStyleBackColor = true;
            this.btnGoogleDrive.Click += new System.EventHandler(this.btnGoogleDrive_Click);
            // 
            // btnDropBox
            // 
            this.btnDropBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnDropBox.BackgroundImage")));
            this.btnDropBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnDropBox.Location = new System.Drawing.Point(59, 130);
            this.btnDropBox.Name = "btnDropBox";
            this.btnDropBox.Size = new System.Drawing.Size(100, 100);
            this.btnDropBox.TabIndex = 4;
            this.btnDropBox.UseVisualStyleBackColor = true;
            this.btnDropBox.Click += new System.EventHandler(this.btnDropBox_Click);
            // 
            // btnAzure
            // 
            this.btnAzure.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnAzure.BackgroundImage")));
            this.btnAzure.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnAzure.Enabled = false;
            this.btnAzure.Location = new System.Drawing.Point(13, 47);
            this.btnAzure.Name = "btnAzure";
            this.btnAzure.Size = new System.Drawing.Size(100, 100);
            this.btnAzure.TabIndex = 5;
            this.btnAzure.UseVisualStyleBackColor = true;
            this.btnAzure.Click += new System.EventHandler(this.btnAzure_Click);
            // 
            // btnOneDrive
            // 
            this.btnOneDrive.BackgroundImage = global::UCloud.Properties.Resources.OneDrive;
            this.btnOneDrive.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnOneDrive.Location = new System.Drawing.Point(302, 130);
            this.btnOneDrive.Margin = new System.Windows.Forms.Padding(2);
            this.btnOneDrive.Name = "btnOneDrive";
            this.btnOneDrive.Size = new System.Drawing.Size(100, 100);
            this.btnOneDrive.TabIndex = 6;
            this.btnOneDrive.UseVisualStyleBackColor = true;
            this.btnOneDrive.Click += new System.EventHandler(this.btnOneDrive_Click);
            // 
            // lblDropBox
            // 
            this.lblDropBox.AutoSize = true;
            this.lblDropBox.Font = new System.Drawing.Font("Georgia", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDropBox.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.lblDropBox.Location = new System.Drawing.Point(70, 233);
            this.lblDropBox.Name = "lblDropBox";
            this.lblDropBox.Size = new System.Drawing.Size(78, 23);
            this.lblDropBox.TabIndex = 7;
            this.lblDropBox.Text = "Enable";
            this.lblDropBox.Visible = false;
            this.lblDropBox.Click += new System.EventHandler(this.lblDropBox_Click);
            // 
            // lblAmazon
            // 
            this.lblAmazon.AutoSize = true;
            this.lblAmazon.Enabled = false;
            this.lblAmazon.Font = new System.Drawing.Font("Georgia", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAmazon.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.lblAmazon.Location = new System.Drawing.Point(151, 152);
            this.lblAmazon.Name = "lblAmazon";
            this.lblAmazon.Size = new System.Drawing.Size(78, 23);
            this.lblAmazon.TabIndex = 8;
            this.lblAmazon.Text = "Enable";
            this.lblAmazon.Visible = false;
            // 
            // lblAzure
            // 
            this.lblAzure.AutoSize = true;
            this.lblAzure.Enabled = false;
            this.lblAzure.Font = new System.Drawing.Font("Georgia", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAzure.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.lblAzure.Location = new System.Drawing.Point(24, 152);
            this.lblAzure.Name = "lblAzure";
            this.lblAzure.Size = new System.Drawing.Size(78, 23);
            this.lblAzure.TabIndex = 10;
            this.lblAzure.Text = "Enable";
            this.lblAzure.Visible = false;
            // 
            // lblOneDrive
            // 
            this.lblOneDrive.AutoSize = true;
            this.lblOneDrive.Font = new System.Drawing.Font("Georgia", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOneDrive.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.lblOneDrive.Location = new System.Drawing.Point(314, 233);
            this.lblOneDrive.Name = "lblOneDrive";
            this.lblOneDrive.Size = new System.Drawing.Size(78, 23);
            this.lblOneDrive.TabIndex = 9;
            this.lblOneDrive.Text = "Enable";
            this.lblOneDrive.Visible = false;
            // 
            // lblGoogleDrive
            // 
            this.lblGoogleDrive.AutoSize = true;
            this.lblGoogleDrive.Font = new System.Drawing.Font("Georgia", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGoogleDrive.ForeColor = System.Drawing.Color.WhiteSmoke;
            this.lblGoogleDrive.Location = new System.Drawing.Point(191, 233);
            this.lblGoogleDrive.Name = "lblGoogleDrive";
            this.lblGoogleDrive.Size = new System.Drawing.Size(78, 23);
            this.lblGoogleDrive.TabIndex = 11;
            this.lblGoogleDrive.Text = "Enable";
            this.lblGoogleDrive.Visible = false;
            this.lblGoogleDrive.Click += new System.EventHandler(this.lblGoogleDrive_Click);
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.DeepSkyBlue;
            this.button2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button2.Font = new System.Drawing.Font("Georgia", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button2.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.button2.Location = new System.Drawing.Point(218, 279);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(264, 56);
            this.button2.TabIndex = 12;
            this.button2.Text = "Accept";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.linkLabel1);
            this.panel1.Controls.Add(this.btnAzure);
            this.panel1.Controls.Add(this.btnAmazon);
            this.panel1.Controls.Add(this.lblAzure);
            this.panel1.Controls.Add(this.lblAmazon);
            this.panel1.Location = new System.Drawing.Point(410, 81);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(253, 188);
            this.panel1.TabIndex = 14;
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.BackColor = System.Drawing.Color.Transparent;
            this.linkLabel1.Font = new System.Drawing.Font("Georgia", 14.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabel1.LinkColor = System.Drawing.Color.WhiteSmoke;
            this.linkLabel1.Location = new System.Drawing.Point(9, 10);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(231, 23);
            this.linkLabel1.TabIndex = 15;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Only Available for Pro";
            // 
            // ChoiceCloud
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(682, 359);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.lblGoogleDrive);
            this.Controls.Add(this.lblOneDrive);
            this.Controls.Add(this.lblDropBox);
            this.Controls.Add(this.btnOneDrive);
            this.Controls.Add(this.btnDropBox);
            this.Controls.Add(this.btnGoogleDrive);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ChoiceCloud";
            this.Text = "ChoiceCloud";
            this.Load += new System.EventHandler(this.ChoiceCloud_Load);
            this.Controls.SetChildIndex(this.btnGoogleDrive, 0);
            this.Controls.SetChildIndex(this.btnDropBox, 0);
            this.Controls.SetChildIndex(this.btnOneDrive, 0);
            this.Controls.SetChildIndex(this.lblDropBox, 0);
            this.Controls.SetChildIndex(this.lblOneDrive, 0);
            this.Controls.SetChildIndex(this.lblGoogleDrive, 0);
            this.Controls.SetChildIndex(this.button2, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Button btnAmazon;
        private System.Windows.Forms.Button btnGoogleDrive;
        private System.Windows.Forms.Button btnDropBox;
        private System.Windows.Forms.Button btnAzure;
        private System.Windows.Forms.Button btnOneDrive;
        private System.Windows.Forms.Label lblDropBox;
        private System.Windows.Forms.Label lblAmazon;
        private System.Windows.Forms.Label lblAzure;
        private System.Windows.Forms.Label lblOneDrive;
        private System.Windows.Forms.Label lblGoogleDrive;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel linkLabel1;

    }
}
