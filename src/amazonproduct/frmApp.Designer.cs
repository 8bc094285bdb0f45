namespace amazonproduct
{
    partial class frmApp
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
            this.pnlProgress = new System.Windows.Forms.Panel();
            this.btnProgressStop = new System.Windows.Forms.Button();
            this.pgbProgress = new System.Windows.Forms.ProgressBar();
            this.lblProgressMessage = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabSearch = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtSearchAsin = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSearchKeyword = new System.Windows.Forms.TextBox();
            this.btnSearchStart = new System.Windows.Forms.Button();
            this.tabSetting = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtSpRefreshtoken = new System.Windows.Forms.TextBox();
            this.txtSpClientSecret = new System.Windows.Forms.TextBox();
            this.txtSpClientId = new System.Windows.Forms.TextBox();
            this.txtSpSecretAccessKey = new System.Windows.Forms.TextBox();
            this.txtSpAccessKeyId = new System.Windows.Forms.TextBox();
            this.lblSpRefreshtoken = new System.Windows.Forms.Label();
            this.lblSpClientSecret = new System.Windows.Forms.Label();
            this.lblSpClientId = new System.Windows.Forms.Label();
            this.lblSpSecretAccessKey = new System.Windows.Forms.Label();
            this.lblSpAccessKeyId = new System.Windows.Forms.Label();
            this.rdoSpClient = new System.Windows.Forms.RadioButton();
            this.rdoSpServer = new System.Windows.Forms.RadioButton();
            this.btnSettingSave = new System.Windows.Forms.Button();
            this.pnlProgress.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabSearch.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabSetting.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlProgress
            // 
            this.pnlProgress.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.pnlProgress.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlProgress.Controls.Add(this.btnProgressStop);
            this.pnlProgress.Controls.Add(this.pgbProgress);
            this.pnlProgress.Controls.Add(this.lblProgressMessage);
            this.pnlProgress.Location = new System.Drawing.Point(49, 194);
            this.pnlProgress.Name = "pnlProgress";
            this.pnlProgress.Size = new System.Drawing.Size(712, 152);
            this.pnlProgress.TabIndex = 3;
            this.pnlProgress.Visible = false;
            // 
            // btnProgressStop
            // 
            this.btnProgressStop.Location = new System.Drawing.Point(280, 112);
            this.btnProgressStop.Name = "btnProgressStop";
            this.btnProgressStop.Size = new System.Drawing.Size(152, 32);
            this.btnProgressStop.TabIndex = 2;
            this.btnProgressStop.Text = "中止";
            this.btnProgressStop.UseVisualStyleBackColor = true;
            this.btnProgressStop.Click += new System.EventHandler(this.btnProgressStop_Click);
            // 
            // pgbProgress
            // 
            this.pgbProgress.Location = new System.Drawing.Point(16, 80);
            this.pgbProgress.Name = "pgbProgress";
            this.pgbProgress.Size = new System.Drawing.Size(680, 23);
            this.pgbProgress.Step = 1;
            this.pgbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pgbProgress.TabIndex = 1;
            // 
            // lblProgressMessage
            // 
            this.lblProgressMessage.Location = new System.Drawing.Point(16, 16);
            this.lblProgressMessage.Name = "lblProgressMessage";
            this.lblProgressMessage.Size = new System.Drawing.Size(680, 56);
            this.lblProgressMessage.TabIndex = 0;
            this.lblProgressMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabSearch);
            this.tabControl.Controls.Add(this.tabSetting);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.ItemSize = new System.Drawing.Size(100, 24);
            this.tabControl.Location = new System.Drawing.Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(794, 525);
            this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl.TabIndex = 0;
            // 
            // tabSearch
            // 
            this.tabSearch.AutoScroll = true;
            this.tabSearch.AutoScrollMargin = new System.Drawing.Size(8, 8);
            this.tabSearch.Controls.Add(this.groupBox2);
            this.tabSearch.Controls.Add(this.btnSearchStart);
            this.tabSearch.Location = new System.Drawing.Point(4, 28);
            this.tabSearch.Name = "tabSearch";
            this.tabSearch.Padding = new System.Windows.Forms.Padding(3);
            this.tabSearch.Size = new System.Drawing.Size(786, 493);
            this.tabSearch.TabIndex = 0;
            this.tabSearch.Text = "商品検索";
            this.tabSearch.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.txtSearchAsin);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.txtSearchKeyword);
            this.groupBox2.Location = new System.Drawing.Point(16, 72);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(472, 408);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "商品検索条件指定";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 18);
            this.label1.TabIndex = 1;
            this.label1.Text = "キーワード指定";
            // 
            // txtSearchAsin
            // 
            this.txtSearchAsin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.txtSearchAsin.Location = new System.Drawing.Point(120, 77);
            this.txtSearchAsin.MaxLength = 0;
            this.txtSearchAsin.Multiline = true;
            this.txtSearchAsin.Name = "txtSearchAsin";
            this.txtSearchAsin.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtSearchAsin.Size = new System.Drawing.Size(336, 315);
            this.txtSearchAsin.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 18);
            this.label2.TabIndex = 1;
            this.label2.Text = "ASIN指定";
            // 
            // txtSearchKeyword
            // 
            this.txtSearchKeyword.Location = new System.Drawing.Point(120, 29);
            this.txtSearchKeyword.Name = "txtSearchKeyword";
            this.txtSearchKeyword.Size = new System.Drawing.Size(336, 25);
            this.txtSearchKeyword.TabIndex = 0;
            // 
            // btnSearchStart
            // 
            this.btnSearchStart.Location = new System.Drawing.Point(16, 16);
            this.btnSearchStart.Name = "btnSearchStart";
            this.btnSearchStart.Size = new System.Drawing.Size(152, 40);
            this.btnSearchStart.TabIndex = 2;
            this.btnSearchStart.Text = "商品検索開始";
            this.btnSearchStart.UseVisualStyleBackColor = true;
            this.btnSearchStart.Click += new System.EventHandler(this.btnSearchStart_Click);
            // 
            // tabSetting
            // 
            this.tabSetting.AutoScroll = true;
            this.tabSetting.AutoScrollMargin = new System.Drawing.Size(8, 8);
            this.tabSetting.Controls.Add(this.groupBox1);
            this.tabSetting.Controls.Add(this.btnSettingSave);
            this.tabSetting.Location = new System.Drawing.Point(4, 28);
            this.tabSetting.Name = "tabSetting";
            this.tabSetting.Padding = new System.Windows.Forms.Padding(3);
            this.tabSetting.Size = new System.Drawing.Size(786, 493);
            this.tabSetting.TabIndex = 2;
            this.tabSetting.Text = "設定";
            this.tabSetting.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtSpRefreshtoken);
            this.groupBox1.Controls.Add(this.txtSpClientSecret);
            this.groupBox1.Controls.Add(this.txtSpClientId);
            this.groupBox1.Controls.Add(this.txtSpSecretAccessKey);
            this.groupBox1.Controls.Add(this.txtSpAccessKeyId);
            this.groupBox1.Controls.Add(this.lblSpRefreshtoken);
            this.groupBox1.Controls.Add(this.lblSpClientSecret);
            this.groupBox1.Controls.Add(this.lblSpClientId);
            this.groupBox1.Controls.Add(this.lblSpSecretAccessKey);
            this.groupBox1.Controls.Add(this.lblSpAccessKeyId);
            this.groupBox1.Controls.Add(this.rdoSpClient);
            this.groupBox1.Controls.Add(this.rdoSpServer);
            this.groupBox1.Location = new System.Drawing.Point(16, 72);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(752, 288);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Amazon Selling Partner API";
            // 
            // txtSpRefreshtoken
            // 
            this.txtSpRefreshtoken.Enabled = false;
            this.txtSpRefreshtoken.Location = new System.Drawing.Point(208, 240);
            this.txtSpRefreshtoken.Name = "txtSpRefreshtoken";
            this.txtSpRefreshtoken.Size = new System.Drawing.Size(528, 25);
            this.txtSpRefreshtoken.TabIndex = 2;
            // 
            // txtSpClientSecret
            // 
            this.txtSpClientSecret.Enabled = false;
            this.txtSpClientSecret.Location = new System.Drawing.Point(208, 208);
            this.txtSpClientSecret.Name = "txtSpClientSecret";
            this.txtSpClientSecret.Size = new System.Drawing.Size(528, 25);
            this.txtSpClientSecret.TabIndex = 2;
            // 
            // txtSpClientId
            // 
            this.txtSpClientId.Enabled = false;
            this.txtSpClientId.Location = new System.Drawing.Point(208, 176);
            this.txtSpClientId.Name = "txtSpClientId";
            this.txtSpClientId.Size = new System.Drawing.Size(528, 25);
            this.txtSpClientId.TabIndex = 2;
            // 
            // txtSpSecretAccessKey
            // 
            this.txtSpSecretAccessKey.Enabled = false;
            this.txtSpSecretAccessKey.Location = new System.Drawing.Point(208, 144);
            this.txtSpSecretAccessKey.Name = "txtSpSecretAccessKey";
            this.txtSpSecretAccessKey.Size = new System.Drawing.Size(528, 25);
            this.txtSpSecretAccessKey.TabIndex = 2;
            // 
            // txtSpAccessKeyId
            // 
            this.txtSpAccessKeyId.Enabled = false;
            this.txtSpAccessKeyId.Location = new System.Drawing.Point(208, 112);
            this.txtSpAccessKeyId.Name = "txtSpAccessKeyId";
            this.txtSpAccessKeyId.Size = new System.Drawing.Size(528, 25);
            this.txtSpAccessKeyId.TabIndex = 2;
            // 
            // lblSpRefreshtoken
            // 
            this.lblSpRefreshtoken.AutoSize = true;
            this.lblSpRefreshtoken.Enabled = false;
            this.lblSpRefreshtoken.Location = new System.Drawing.Point(32, 243);
            this.lblSpRefreshtoken.Name = "lblSpRefreshtoken";
            this.lblSpRefreshtoken.Size = new System.Drawing.Size(128, 18);
            this.lblSpRefreshtoken.TabIndex = 1;
            this.lblSpRefreshtoken.Text = "リフレッシュトークン";
            // 
            // lblSpClientSecret
            // 
            this.lblSpClientSecret.AutoSize = true;
            this.lblSpClientSecret.Enabled = false;
            this.lblSpClientSecret.Location = new System.Drawing.Point(32, 211);
            this.lblSpClientSecret.Name = "lblSpClientSecret";
            this.lblSpClientSecret.Size = new System.Drawing.Size(128, 18);
            this.lblSpClientSecret.TabIndex = 1;
            this.lblSpClientSecret.Text = "クライアント機密情報";
            // 
            // lblSpClientId
            // 
            this.lblSpClientId.AutoSize = true;
            this.lblSpClientId.Enabled = false;
            this.lblSpClientId.Location = new System.Drawing.Point(32, 179);
            this.lblSpClientId.Name = "lblSpClientId";
            this.lblSpClientId.Size = new System.Drawing.Size(94, 18);
            this.lblSpClientId.TabIndex = 1;
            this.lblSpClientId.Text = "クライアントID";
            // 
            // lblSpSecretAccessKey
            // 
            this.lblSpSecretAccessKey.AutoSize = true;
            this.lblSpSecretAccessKey.Enabled = false;
            this.lblSpSecretAccessKey.Location = new System.Drawing.Point(32, 147);
            this.lblSpSecretAccessKey.Name = "lblSpSecretAccessKey";
            this.lblSpSecretAccessKey.Size = new System.Drawing.Size(152, 18);
            this.lblSpSecretAccessKey.TabIndex = 1;
            this.lblSpSecretAccessKey.Text = "シークレットアクセスキー";
            // 
            // lblSpAccessKeyId
            // 
            this.lblSpAccessKeyId.AutoSize = true;
            this.lblSpAccessKeyId.Enabled = false;
            this.lblSpAccessKeyId.Location = new System.Drawing.Point(32, 115);
            this.lblSpAccessKeyId.Name = "lblSpAccessKeyId";
            this.lblSpAccessKeyId.Size = new System.Drawing.Size(94, 18);
            this.lblSpAccessKeyId.TabIndex = 1;
            this.lblSpAccessKeyId.Text = "アクセスキーID";
            // 
            // rdoSpClient
            // 
            this.rdoSpClient.AutoSize = true;
            this.rdoSpClient.Location = new System.Drawing.Point(16, 72);
            this.rdoSpClient.Name = "rdoSpClient";
            this.rdoSpClient.Size = new System.Drawing.Size(214, 22);
            this.rdoSpClient.TabIndex = 0;
            this.rdoSpClient.Text = "所持しているAPIキーで実行する。";
            this.rdoSpClient.UseVisualStyleBackColor = true;
            this.rdoSpClient.CheckedChanged += new System.EventHandler(this.rdoSp_CheckedChanged);
            // 
            // rdoSpServer
            // 
            this.rdoSpServer.AutoSize = true;
            this.rdoSpServer.Checked = true;
            this.rdoSpServer.Location = new System.Drawing.Point(16, 32);
            this.rdoSpServer.Name = "rdoSpServer";
            this.rdoSpServer.Size = new System.Drawing.Size(322, 22);
            this.rdoSpServer.TabIndex = 0;
            this.rdoSpServer.TabStop = true;
            this.rdoSpServer.Text = "共用サーバーに処理を委任する。（※APIキーが不要）";
            this.rdoSpServer.UseVisualStyleBackColor = true;
            this.rdoSpServer.CheckedChanged += new System.EventHandler(this.rdoSp_CheckedChanged);
            // 
            // btnSettingSave
            // 
            this.btnSettingSave.Location = new System.Drawing.Point(16, 16);
            this.btnSettingSave.Name = "btnSettingSave";
            this.btnSettingSave.Size = new System.Drawing.Size(152, 40);
            this.btnSettingSave.TabIndex = 1;
            this.btnSettingSave.Text = "設定を保存する";
            this.btnSettingSave.UseVisualStyleBackColor = true;
            this.btnSettingSave.Click += new System.EventHandler(this.btnSettingSave_Click);
            // 
            // frmApp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(810, 541);
            this.Controls.Add(this.pnlProgress);
            this.Controls.Add(this.tabControl);
            this.Font = new System.Drawing.Font("メイリオ", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MinimumSize = new System.Drawing.Size(826, 580);
            this.Name = "frmApp";
            this.Padding = new System.Windows.Forms.Padding(8);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmApp";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmApp_FormClosing);
            this.Shown += new System.EventHandler(this.frmApp_Shown);
            this.pnlProgress.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabSearch.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabSetting.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel pnlProgress;
        private System.Windows.Forms.Button btnProgressStop;
        private System.Windows.Forms.ProgressBar pgbProgress;
        private System.Windows.Forms.Label lblProgressMessage;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabSearch;
        private System.Windows.Forms.TextBox txtSearchAsin;
        private System.Windows.Forms.TextBox txtSearchKeyword;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSearchStart;
        private System.Windows.Forms.TabPage tabSetting;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtSpRefreshtoken;
        private System.Windows.Forms.TextBox txtSpClientSecret;
        private System.Windows.Forms.TextBox txtSpClientId;
        private System.Windows.Forms.TextBox txtSpSecretAccessKey;
        private System.Windows.Forms.TextBox txtSpAccessKeyId;
        private System.Windows.Forms.Label lblSpRefreshtoken;
        private System.Windows.Forms.Label lblSpClientSecret;
        private System.Windows.Forms.Label lblSpClientId;
        private System.Windows.Forms.Label lblSpSecretAccessKey;
        private System.Windows.Forms.Label lblSpAccessKeyId;
        private System.Windows.Forms.RadioButton rdoSpClient;
        private System.Windows.Forms.RadioButton rdoSpServer;
        private System.Windows.Forms.Button btnSettingSave;
        private System.Windows.Forms.GroupBox groupBox2;
    }
}
