namespace MELBEREN.Excel.Tool
{
    partial class FrmSetting
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSetting));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnAdSetting = new System.Windows.Forms.Button();
            this.ckBoxAllowTrust = new System.Windows.Forms.CheckBox();
            this.ckBoxAllowLoaded = new System.Windows.Forms.CheckBox();
            this.lblAllowTrust = new System.Windows.Forms.Label();
            this.lblAllowLoaded = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnLog = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSetting = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.txtSvrUrl = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolPB = new System.Windows.Forms.ToolStripProgressBar();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnAdSetting);
            this.groupBox1.Controls.Add(this.ckBoxAllowTrust);
            this.groupBox1.Controls.Add(this.ckBoxAllowLoaded);
            this.groupBox1.Controls.Add(this.lblAllowTrust);
            this.groupBox1.Controls.Add(this.lblAllowLoaded);
            this.groupBox1.Location = new System.Drawing.Point(7, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(228, 99);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // btnAdSetting
            // 
            this.btnAdSetting.Location = new System.Drawing.Point(15, 70);
            this.btnAdSetting.Name = "btnAdSetting";
            this.btnAdSetting.Size = new System.Drawing.Size(174, 23);
            this.btnAdSetting.TabIndex = 2;
            this.btnAdSetting.Text = "KI界面修复";
            this.btnAdSetting.UseVisualStyleBackColor = true;
            this.btnAdSetting.Click += new System.EventHandler(this.btnAdSetting_Click);
            // 
            // ckBoxAllowTrust
            // 
            this.ckBoxAllowTrust.AutoSize = true;
            this.ckBoxAllowTrust.Location = new System.Drawing.Point(174, 45);
            this.ckBoxAllowTrust.Name = "ckBoxAllowTrust";
            this.ckBoxAllowTrust.Size = new System.Drawing.Size(15, 14);
            this.ckBoxAllowTrust.TabIndex = 1;
            this.ckBoxAllowTrust.UseVisualStyleBackColor = true;
            this.ckBoxAllowTrust.CheckedChanged += new System.EventHandler(this.ckBoxAllowTrust_CheckedChanged);
            // 
            // ckBoxAllowLoaded
            // 
            this.ckBoxAllowLoaded.AutoSize = true;
            this.ckBoxAllowLoaded.Location = new System.Drawing.Point(174, 17);
            this.ckBoxAllowLoaded.Name = "ckBoxAllowLoaded";
            this.ckBoxAllowLoaded.Size = new System.Drawing.Size(15, 14);
            this.ckBoxAllowLoaded.TabIndex = 1;
            this.ckBoxAllowLoaded.UseVisualStyleBackColor = true;
            this.ckBoxAllowLoaded.CheckedChanged += new System.EventHandler(this.ckBoxAllowLoaded_CheckedChanged);
            // 
            // lblAllowTrust
            // 
            this.lblAllowTrust.AutoSize = true;
            this.lblAllowTrust.Location = new System.Drawing.Point(13, 45);
            this.lblAllowTrust.Name = "lblAllowTrust";
            this.lblAllowTrust.Size = new System.Drawing.Size(143, 12);
            this.lblAllowTrust.TabIndex = 0;
            this.lblAllowTrust.Text = "MELBEREN.Excel.AddIn 是否信任";
            // 
            // lblAllowLoaded
            // 
            this.lblAllowLoaded.AutoSize = true;
            this.lblAllowLoaded.Location = new System.Drawing.Point(13, 17);
            this.lblAllowLoaded.Name = "lblAllowLoaded";
            this.lblAllowLoaded.Size = new System.Drawing.Size(143, 12);
            this.lblAllowLoaded.TabIndex = 0;
            this.lblAllowLoaded.Text = "MELBEREN.Excel.AddIn 是否加载";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnLog);
            this.groupBox2.Controls.Add(this.btnCancel);
            this.groupBox2.Controls.Add(this.btnSetting);
            this.groupBox2.Location = new System.Drawing.Point(241, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(111, 101);
            this.groupBox2.TabIndex = 0;
            this.groupBox2.TabStop = false;
            // 
            // btnLog
            // 
            this.btnLog.Enabled = false;
            this.btnLog.Location = new System.Drawing.Point(16, 62);
            this.btnLog.Name = "btnLog";
            this.btnLog.Size = new System.Drawing.Size(75, 23);
            this.btnLog.TabIndex = 0;
            this.btnLog.Text = "错误日志";
            this.btnLog.UseVisualStyleBackColor = true;
            this.btnLog.Click += new System.EventHandler(this.btnLog_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(16, 37);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "关  闭";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSetting
            // 
            this.btnSetting.Location = new System.Drawing.Point(16, 12);
            this.btnSetting.Name = "btnSetting";
            this.btnSetting.Size = new System.Drawing.Size(75, 23);
            this.btnSetting.TabIndex = 0;
            this.btnSetting.Text = "设  置";
            this.btnSetting.UseVisualStyleBackColor = true;
            this.btnSetting.Click += new System.EventHandler(this.btnSetting_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.txtSvrUrl);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Location = new System.Drawing.Point(0, 107);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(349, 40);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            // 
            // txtSvrUrl
            // 
            this.txtSvrUrl.Location = new System.Drawing.Point(70, 13);
            this.txtSvrUrl.Margin = new System.Windows.Forms.Padding(1);
            this.txtSvrUrl.Name = "txtSvrUrl";
            this.txtSvrUrl.Size = new System.Drawing.Size(273, 21);
            this.txtSvrUrl.TabIndex = 1;
            this.txtSvrUrl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtSvrUrl_KeyUp);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "服务地址：";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolPB,
            this.lblStatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 149);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(346, 22);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolPB
            // 
            this.toolPB.Name = "toolPB";
            this.toolPB.Size = new System.Drawing.Size(100, 25);
            this.toolPB.Visible = false;
            // 
            // lblStatus
            // 
            this.lblStatus.BackColor = System.Drawing.Color.Yellow;
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(31, 17);
            this.lblStatus.Text = "状态";
            // 
            // FrmSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 171);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(362, 200);
            this.Name = "FrmSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MELBEREN.Excel.Tool";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmSetting_FormClosing);
            this.Load += new System.EventHandler(this.FrmSetting_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox ckBoxAllowTrust;
        private System.Windows.Forms.CheckBox ckBoxAllowLoaded;
        private System.Windows.Forms.Label lblAllowTrust;
        private System.Windows.Forms.Label lblAllowLoaded;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSetting;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox txtSvrUrl;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnLog;
        private System.Windows.Forms.Button btnAdSetting;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolPB;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus;
    }
}
