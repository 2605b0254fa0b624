namespace CalneTia
{
    partial class SettingForm
    {
        /// <summary>
        /// 필요한 디자이너 변수입니다.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 사용 중인 모든 리소스를 정리합니다.
        /// </summary>
        /// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 디자이너에서 생성한 코드

        /// <summary>
        /// 디자이너 지원에 필요한 메서드입니다. 
        /// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (SettingForm));
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.btnInstall = new System.Windows.Forms.Button();
            this.lbInstallablePrinter = new System.Windows.Forms.ListBox();
            this.clientIdDesc = new System.Windows.Forms.Label();
            this.btnClientIdSave = new System.Windows.Forms.Button();
            this.clientIdText = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.setDelayed = new System.Windows.Forms.CheckBox();
            this.btnRenamePrinter = new System.Windows.Forms.Button();
            this.cbPrinterList = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.setWallpaper = new System.Windows.Forms.CheckBox();
            this.btnEnableNoAddRemovePrograms = new System.Windows.Forms.Button();
            this.btnDisabledNoAddRemovePrograms = new System.Windows.Forms.Button();
            this.setShortcut = new System.Windows.Forms.CheckBox();
            this.clbPrinter = new System.Windows.Forms.CheckedListBox();
            this.radioColor = new System.Windows.Forms.RadioButton();
            this.radioMonochrome = new System.Windows.Forms.RadioButton();
            this.comboPaperSize = new System.Windows.Forms.ComboBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.status = new System.Windows.Forms.StatusStrip();
            this.statusText = new System.Windows.Forms.ToolStripStatusLabel();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.groupPrinter = new System.Windows.Forms.GroupBox();
            this.btnRemove = new System.Windows.Forms.Button();
            this.pnlAvailablePaper = new System.Windows.Forms.Panel();
            this.checkB4 = new System.Windows.Forms.CheckBox();
            this.checkA4 = new System.Windows.Forms.CheckBox();
            this.checkA3 = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnTestSpoolServer = new System.Windows.Forms.Button();
            this.btnSaveSpoolServer = new System.Windows.Forms.Button();
            this.spoolServerPort = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.spoolServerIp = new System.Windows.Forms.TextBox();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.status.SuspendLayout();
            this.groupPrinter.SuspendLayout();
            this.pnlAvailablePaper.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.btnInstall);
            this.groupBox3.Controls.Add(this.lbInstallablePrinter);
            this.groupBox3.Controls.Add(this.clientIdDesc);
            this.groupBox3.Controls.Add(this.btnClientIdSave);
            this.groupBox3.Controls.Add(this.clientIdText);
            this.groupBox3.Location = new System.Drawing.Point(7, 11);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(260, 474);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "PC 정보";
            // 
            // btnInstall
            // 
            this.btnInstall.Location = new System.Drawing.Point(13, 436);
            this.btnInstall.Name = "btnInstall";
            this.btnInstall.Size = new System.Drawing.Size(237, 31);
            this.btnInstall.TabIndex = 17;
            this.btnInstall.Text = "프린터 설치";
            this.btnInstall.UseVisualStyleBackColor = true;
            this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
            // 
            // lbInstallablePrinter
            // 
            this.lbInstallablePrinter.FormattingEnabled = true;
            this.lbInstallablePrinter.ItemHeight = 12;
            this.lbInstallablePrinter.Location = new System.Drawing.Point(13, 114);
            this.lbInstallablePrinter.Name = "lbInstallablePrinter";
            this.lbInstallablePrinter.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbInstallablePrinter.Size = new System.Drawing.Size(236, 316);
            this.lbInstallablePrinter.TabIndex = 18;
            // 
            // clientIdDesc
            // 
            this.clientIdDesc.Location = new System.Drawing.Point(13, 48);
            this.clientIdDesc.Name = "clientIdDesc";
            this.clientIdDesc.Size = new System.Drawing.Size(237, 59);
            this.clientIdDesc.TabIndex = 8;
            this.clientIdDesc.Text = "클라이언트 ID를 입력해주세요";
            // 
            // btnClientIdSave
            // 
            this.btnClientIdSave.Location = new System.Drawing.Point(202, 19);
            this.btnClientIdSave.Name = "btnClientIdSave";
            this.btnClientIdSave.Size = new System.Drawing.Size(50, 22);
            this.btnClientIdSave.TabIndex = 7;
            this.btnClientIdSave.Text = "저장";
            this.btnClientIdSave.UseVisualStyleBackColor = true;
            this.btnClientIdSave.Click += new System.EventHandler(this.btnClientIdSave_Click);
            // 
            // clientIdText
            // 
            this.clientIdText.Location = new System.Drawing.Point(13, 20);
            this.clientIdText.Name = "clientIdText";
            this.clientIdText.Size = new System.Drawing.Size(182, 21);
            this.clientIdText.TabIndex = 0;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.setDelayed);
            this.groupBox4.Controls.Add(this.btnRenamePrinter);
            this.groupBox4.Controls.Add(this.cbPrinterList);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Controls.Add(this.setWallpaper);
            this.groupBox4.Controls.Add(this.btnEnableNoAddRemovePrograms);
            this.groupBox4.Controls.Add(this.btnDisabledNoAddRemovePrograms);
            this.groupBox4.Controls.Add(this.setShortcut);
            this.groupBox4.Location = new System.Drawing.Point(274, 370);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(259, 114);
            this.groupBox4.TabIndex = 9;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "기타";
            // 
            // setDelayed
            // 
            this.setDelayed.AutoSize = true;
            this.setDelayed.Location = new System.Drawing.Point(126, 42);
            this.setDelayed.Name = "setDelayed";
            this.setDelayed.Size = new System.Drawing.Size(100, 16);
            this.setDelayed.TabIndex = 22;
            this.setDelayed.Text = "대기출력 사용";
            this.setDelayed.UseVisualStyleBackColor = true;
            this.setDelayed.CheckedChanged += new System.EventHandler(this.setDelayed_CheckedChanged);
            // 
            // btnRenamePrinter
            // 
            this.btnRenamePrinter.Location = new System.Drawing.Point(175, 89);
            this.btnRenamePrinter.Name = "btnRenamePrinter";
            this.btnRenamePrinter.Size = new System.Drawing.Size(77, 19);
            this.btnRenamePrinter.TabIndex = 21;
            this.btnRenamePrinter.Text = "이름변경";
            this.btnRenamePrinter.UseVisualStyleBackColor = true;
            this.btnRenamePrinter.Click += new System.EventHandler(this.btnRenamePrinter_Click);
            // 
            // cbPrinterList
            // 
            this.cbPrinterList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPrinterList.FormattingEnabled = true;
            this.cbPrinterList.Location = new System.Drawing.Point(7, 89);
            this.cbPrinterList.Name = "cbPrinterList";
            this.cbPrinterList.Size = new System.Drawing.Size(159, 20);
            this.cbPrinterList.TabIndex = 20;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 66);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 12);
            this.label1.TabIndex = 19;
            this.label1.Text = "제어판 잠금";
            // 
            // setWallpaper
            // 
            this.setWallpaper.AutoSize = true;
            this.setWallpaper.Location = new System.Drawing.Point(126, 20);
            this.setWallpaper.Name = "setWallpaper";
            this.setWallpaper.Size = new System.Drawing.Size(100, 16);
            this.setWallpaper.TabIndex = 18;
            this.setWallpaper.Text = "바탕화면 변경";
            this.setWallpaper.UseVisualStyleBackColor = true;
            this.setWallpaper.CheckedChanged += new System.EventHandler(this.setWallpaper_CheckedChanged);
            // 
            // btnEnableNoAddRemovePrograms
            // 
            this.btnEnableNoAddRemovePrograms.Location = new System.Drawing.Point(100, 63);
            this.btnEnableNoAddRemovePrograms.Name = "btnEnableNoAddRemovePrograms";
            this.btnEnableNoAddRemovePrograms.Size = new System.Drawing.Size(66, 21);
            this.btnEnableNoAddRemovePrograms.TabIndex = 17;
            this.btnEnableNoAddRemovePrograms.Text = "사용";
            this.btnEnableNoAddRemovePrograms.UseVisualStyleBackColor = true;
            this.btnEnableNoAddRemovePrograms.Click += new System.EventHandler(this.btnEnableNoAddRemovePrograms_Click);
            // 
            // btnDisabledNoAddRemovePrograms
            // 
            this.btnDisabledNoAddRemovePrograms.Location = new System.Drawing.Point(175, 63);
            this.btnDisabledNoAddRemovePrograms.Name = "btnDisabledNoAddRemovePrograms";
            this.btnDisabledNoAddRemovePrograms.Size = new System.Drawing.Size(77, 21);
            this.btnDisabledNoAddRemovePrograms.TabIndex = 16;
            this.btnDisabledNoAddRemovePrograms.Text = "사용안함";
            this.btnDisabledNoAddRemovePrograms.UseVisualStyleBackColor = true;
            this.btnDisabledNoAddRemovePrograms.Click += new System.EventHandler(this.btnDisabledNoAddRemovePrograms_Click);
            // 
            // setShortcut
            // 
            this.setShortcut.AutoSize = true;
            this.setShortcut.Location = new System.Drawing.Point(6, 42);
            this.setShortcut.Name = "setShortcut";
            this.setShortcut.Size = new System.Drawing.Size(100, 16);
            this.setShortcut.TabIndex = 15;
            this.setShortcut.Text = "바로가기 생성";
            this.setShortcut.UseVisualStyleBackColor = true;
            this.setShortcut.CheckedChanged += new System.EventHandler(this.setShortcut_CheckedChanged);
            // 
            // clbPrinter
            // 
            this.clbPrinter.FormattingEnabled = true;
            this.clbPrinter.Location = new System.Drawing.Point(7, 20);
            this.clbPrinter.Name = "clbPrinter";
            this.clbPrinter.Size = new System.Drawing.Size(243, 148);
            this.clbPrinter.TabIndex = 10;
            this.clbPrinter.SelectedValueChanged += new System.EventHandler(this.clbPrinter_SelectedValueChanged);
            // 
            // radioColor
            // 
            this.radioColor.AutoSize = true;
            this.radioColor.Location = new System.Drawing.Point(72, 189);
            this.radioColor.Name = "radioColor";
            this.radioColor.Size = new System.Drawing.Size(47, 16);
            this.radioColor.TabIndex = 1;
            this.radioColor.TabStop = true;
            this.radioColor.Text = "컬러";
            this.radioColor.UseVisualStyleBackColor = true;
            this.radioColor.CheckedChanged += new System.EventHandler(this.setting_Changed);
            // 
            // radioMonochrome
            // 
            this.radioMonochrome.AutoSize = true;
            this.radioMonochrome.Location = new System.Drawing.Point(10, 189);
            this.radioMonochrome.Name = "radioMonochrome";
            this.radioMonochrome.Size = new System.Drawing.Size(47, 16);
            this.radioMonochrome.TabIndex = 0;
            this.radioMonochrome.TabStop = true;
            this.radioMonochrome.Text = "흑백";
            this.radioMonochrome.UseVisualStyleBackColor = true;
            this.radioMonochrome.CheckedChanged += new System.EventHandler(this.setting_Changed);
            // 
            // comboPaperSize
            // 
            this.comboPaperSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPaperSize.FormattingEnabled = true;
            this.comboPaperSize.Location = new System.Drawing.Point(175, 187);
            this.comboPaperSize.Name = "comboPaperSize";
            this.comboPaperSize.Size = new System.Drawing.Size(75, 20);
            this.comboPaperSize.TabIndex = 0;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(133, 239);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(118, 28);
            this.btnSave.TabIndex = 13;
            this.btnSave.Text = "저장";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // status
            // 
            this.status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusText});
            this.status.Location = new System.Drawing.Point(0, 487);
            this.status.Name = "status";
            this.status.Padding = new System.Windows.Forms.Padding(1, 0, 16, 0);
            this.status.Size = new System.Drawing.Size(539, 22);
            this.status.TabIndex = 14;
            this.status.Text = "hello";
            // 
            // statusText
            // 
            this.statusText.Name = "statusText";
            this.statusText.Size = new System.Drawing.Size(0, 17);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(7, 239);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(118, 28);
            this.btnRefresh.TabIndex = 15;
            this.btnRefresh.Text = "새로고침";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // groupPrinter
            // 
            this.groupPrinter.Controls.Add(this.btnRemove);
            this.groupPrinter.Controls.Add(this.pnlAvailablePaper);
            this.groupPrinter.Controls.Add(this.btnRefresh);
            this.groupPrinter.Controls.Add(this.comboPaperSize);
            this.groupPrinter.Controls.Add(this.radioColor);
            this.groupPrinter.Controls.Add(this.btnSave);
            this.groupPrinter.Controls.Add(this.radioMonochrome);
            this.groupPrinter.Controls.Add(this.clbPrinter);
            this.groupPrinter.Controls.Add(this.label4);
            this.groupPrinter.Location = new System.Drawing.Point(274, 11);
            this.groupPrinter.Name = "groupPrinter";
            this.groupPrinter.Size = new System.Drawing.Size(259, 274);
            this.groupPrinter.TabIndex = 16;
            this.groupPrinter.TabStop = false;
            this.groupPrinter.Text = "프린터 출력 설정";
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(160, 136);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(84, 32);
            this.btnRemove.TabIndex = 18;
            this.btnRemove.Text = "선택 삭제";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // pnlAvailablePaper
            // 
            this.pnlAvailablePaper.Controls.Add(this.checkB4);
            this.pnlAvailablePaper.Controls.Add(this.checkA4);
            this.pnlAvailablePaper.Controls.Add(this.checkA3);
            this.pnlAvailablePaper.Location = new System.Drawing.Point(7, 210);
            this.pnlAvailablePaper.Name = "pnlAvailablePaper";
            this.pnlAvailablePaper.Size = new System.Drawing.Size(245, 23);
            this.pnlAvailablePaper.TabIndex = 16;
            // 
            // checkB4
            // 
            this.checkB4.AutoSize = true;
            this.checkB4.Location = new System.Drawing.Point(129, 4);
            this.checkB4.Name = "checkB4";
            this.checkB4.Size = new System.Drawing.Size(38, 16);
            this.checkB4.TabIndex = 2;
            this.checkB4.Text = "B4";
            this.checkB4.UseVisualStyleBackColor = true;
            // 
            // checkA4
            // 
            this.checkA4.AutoSize = true;
            this.checkA4.Location = new System.Drawing.Point(65, 4);
            this.checkA4.Name = "checkA4";
            this.checkA4.Size = new System.Drawing.Size(38, 16);
            this.checkA4.TabIndex = 1;
            this.checkA4.Text = "A4";
            this.checkA4.UseVisualStyleBackColor = true;
            // 
            // checkA3
            // 
            this.checkA3.AutoSize = true;
            this.checkA3.Location = new System.Drawing.Point(3, 4);
            this.checkA3.Name = "checkA3";
            this.checkA3.Size = new System.Drawing.Size(38, 16);
            this.checkA3.TabIndex = 0;
            this.checkA3.Text = "A3";
            this.checkA3.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(136, 191);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(36, 12);
            this.label4.TabIndex = 17;
            this.label4.Text = "기본";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(7, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(16, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "IP";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.btnTestSpoolServer);
            this.groupBox1.Controls.Add(this.btnSaveSpoolServer);
            this.groupBox1.Controls.Add(this.spoolServerPort);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.spoolServerIp);
            this.groupBox1.Location = new System.Drawing.Point(274, 291);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(258, 74);
            this.groupBox1.TabIndex = 17;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "스풀서버";
            // 
            // btnTestSpoolServer
            // 
            this.btnTestSpoolServer.Location = new System.Drawing.Point(10, 43);
            this.btnTestSpoolServer.Name = "btnTestSpoolServer";
            this.btnTestSpoolServer.Size = new System.Drawing.Size(114, 22);
            this.btnTestSpoolServer.TabIndex = 5;
            this.btnTestSpoolServer.Text = "연결확인";
            this.btnTestSpoolServer.UseVisualStyleBackColor = true;
            this.btnTestSpoolServer.Click += new System.EventHandler(this.btnTestSpoolServer_Click);
            // 
            // btnSaveSpoolServer
            // 
            this.btnSaveSpoolServer.Location = new System.Drawing.Point(136, 43);
            this.btnSaveSpoolServer.Name = "btnSaveSpoolServer";
            this.btnSaveSpoolServer.Size = new System.Drawing.Size(115, 22);
            this.btnSaveSpoolServer.TabIndex = 4;
            this.btnSaveSpoolServer.Text = "저장";
            this.btnSaveSpoolServer.UseVisualStyleBackColor = true;
            this.btnSaveSpoolServer.Click += new System.EventHandler(this.btnSaveSpoolServer_Click);
            // 
            // spoolServerPort
            // 
            this.spoolServerPort.Location = new System.Drawing.Point(194, 19);
            this.spoolServerPort.Name = "spoolServerPort";
            this.spoolServerPort.Size = new System.Drawing.Size(56, 21);
            this.spoolServerPort.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(156, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(29, 12);
            this.label3.TabIndex = 2;
            this.label3.Text = "포트";
            // 
            // spoolServerIp
            // 
            this.spoolServerIp.Location = new System.Drawing.Point(33, 19);
            this.spoolServerIp.Name = "spoolServerIp";
            this.spoolServerIp.Size = new System.Drawing.Size(116, 21);
            this.spoolServerIp.TabIndex = 1;
            // 
            // SettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(539, 509);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.status);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupPrinter);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SettingForm_FormClosing);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.status.ResumeLayout(false);
            this.status.PerformLayout();
            this.groupPrinter.ResumeLayout(false);
            this.groupPrinter.PerformLayout();
            this.pnlAvailablePaper.ResumeLayout(false);
            this.pnlAvailablePaper.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox clientIdText;
        private System.Windows.Forms.Button btnClientIdSave;
        private System.Windows.Forms.Label clientIdDesc;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox setWallpaper;
        private System.Windows.Forms.Button btnEnableNoAddRemovePrograms;
        private System.Windows.Forms.Button btnDisabledNoAddRemovePrograms;
        private System.Windows.Forms.CheckBox setShortcut;
        private System.Windows.Forms.Button btnRenamePrinter;
        private System.Windows.Forms.ComboBox cbPrinterList;
        private System.Windows.Forms.CheckedListBox clbPrinter;
        private System.Windows.Forms.RadioButton radioColor;
        private System.Windows.Forms.RadioButton radioMonochrome;
        private System.Windows.Forms.ComboBox comboPaperSize;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.StatusStrip status;
        private System.Windows.Forms.ToolStripStatusLabel statusText;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Button btnInstall;
        private System.Windows.Forms.ListBox lbInstallablePrinter;
        private System.Windows.Forms.GroupBox groupPrinter;
        private System.Windows.Forms.CheckBox setDelayed;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnTestSpoolServer;
        private System.Windows.Forms.Button btnSaveSpoolServer;
        private System.Windows.Forms.TextBox spoolServerPort;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox spoolServerIp;
        private System.Windows.Forms.Panel pnlAvailablePaper;
        private System.Windows.Forms.CheckBox checkB4;
        private System.Windows.Forms.CheckBox checkA4;
        private System.Windows.Forms.CheckBox checkA3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnRemove;
    }
}
