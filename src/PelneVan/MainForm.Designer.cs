namespace PelneVan
{
    partial class MainForm
    {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelPort = new System.Windows.Forms.Label();
            this.comboPort = new System.Windows.Forms.ComboBox();
            this.labelSpeed = new System.Windows.Forms.Label();
            this.comboSpeed = new System.Windows.Forms.ComboBox();
            this.labelAddress = new System.Windows.Forms.Label();
            this.numAddress = new System.Windows.Forms.NumericUpDown();
            this.buttonRegim = new System.Windows.Forms.Button();
            this.buttonSN = new System.Windows.Forms.Button();
            this.buttonID = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.comboSaveMode = new System.Windows.Forms.ComboBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCalibrate = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonRestart = new System.Windows.Forms.Button();
            this.labelResult = new System.Windows.Forms.Label();
            this.gridParam = new System.Windows.Forms.DataGridView();
            this.columnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.progressBar = new System.Windows.Forms.ToolStripProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.numAddress)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelPort
            // 
            this.labelPort.Location = new System.Drawing.Point(12, 15);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(75, 13);
            this.labelPort.TabIndex = 0;
            this.labelPort.Text = "Порт:";
            // 
            // comboPort
            // 
            this.comboPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboPort.Location = new System.Drawing.Point(90, 12);
            this.comboPort.Name = "comboPort";
            this.comboPort.Size = new System.Drawing.Size(150, 21);
            this.comboPort.TabIndex = 1;
            this.comboPort.SelectedIndexChanged += new System.EventHandler(this.comboPort_SelectedIndexChanged);
            // 
            // labelSpeed
            // 
            this.labelSpeed.Location = new System.Drawing.Point(12, 42);
            this.labelSpeed.Name = "labelSpeed";
            this.labelSpeed.Size = new System.Drawing.Size(75, 13);
            this.labelSpeed.TabIndex = 2;
            this.labelSpeed.Text = "Скорость:";
            // 
            // comboSpeed
            // 
            this.comboSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSpeed.Items.AddRange(new object[] {
            "4800",
            "9600",
            "19200"});
            this.comboSpeed.Location = new System.Drawing.Point(90, 39);
            this.comboSpeed.Name = "comboSpeed";
            this.comboSpeed.Size = new System.Drawing.Size(150, 21);
            this.comboSpeed.TabIndex = 3;
            this.comboSpeed.SelectedIndexChanged += new System.EventHandler(this.comboSpeed_SelectedIndexChanged);
            // 
            // labelAddress
            // 
            this.labelAddress.Location = new System.Drawing.Point(12, 69);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new System.Drawing.Size(75, 13);
            this.labelAddress.TabIndex = 4;
            this.labelAddress.Text = "Адрес:";
            // 
            // numAddress
            // 
            this.numAddress.Maximum = new decimal(new int[] {
            247,
            0,
            0,
            0});
            this.numAddress.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numAddress.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numAddress.Location = new System.Drawing.Point(90, 66);
            this.numAddress.Name = "numAddress";
            this.numAddress.Size = new System.Drawing.Size(150, 20);
            this.numAddress.TabIndex = 5;
            this.numAddress.ValueChanged += new System.EventHandler(this.numAddress_ValueChanged);
            // 
            // buttonRegim
            // 
            this.buttonRegim.Location = new System.Drawing.Point(12, 100);
            this.buttonRegim.Name = "buttonRegim";
            this.buttonRegim.Size = new System.Drawing.Size(228, 25);
            this.buttonRegim.TabIndex = 6;
            this.buttonRegim.Text = "Режим";
            this.buttonRegim.UseVisualStyleBackColor = true;
            this.buttonRegim.Click += new System.EventHandler(this.buttonRegim_Click);
            // 
            // buttonSN
            // 
            this.buttonSN.Location = new System.Drawing.Point(12, 130);
            this.buttonSN.Name = "buttonSN";
            this.buttonSN.Size = new System.Drawing.Size(228, 25);
            this.buttonSN.TabIndex = 7;
            this.buttonSN.Text = "Серийный номер";
            this.buttonSN.UseVisualStyleBackColor = true;
            this.buttonSN.Click += new System.EventHandler(this.buttonSN_Click);
            // 
            // buttonID
            // 
            this.buttonID.Location = new System.Drawing.Point(12, 160);
            this.buttonID.Name = "buttonID";
            this.buttonID.Size = new System.Drawing.Size(228, 25);
            this.buttonID.TabIndex = 8;
            this.buttonID.Text = "Идентификация";
            this.buttonID.UseVisualStyleBackColor = true;
            this.buttonID.Click += new System.EventHandler(this.buttonID_Click);
            // 
            // buttonLoad
            // 
            this.buttonLoad.Location = new System.Drawing.Point(12, 190);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(228, 25);
            this.buttonLoad.TabIndex = 9;
            this.buttonLoad.Text = "Считать параметры";
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // comboSaveMode
            // 
            this.comboSaveMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSaveMode.Items.AddRange(new object[] {
            "1 - Температура градуировки",
            "2 - Выход и расход",
            "3 - Серийный номер",
            "4 - Все настройки"});
            this.comboSaveMode.Location = new System.Drawing.Point(12, 223);
            this.comboSaveMode.Name = "comboSaveMode";
            this.comboSaveMode.Size = new System.Drawing.Size(228, 21);
            this.comboSaveMode.TabIndex = 10;
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(12, 250);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(228, 25);
            this.buttonSave.TabIndex = 11;
            this.buttonSave.Text = "Записать параметры";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonCalibrate
            // 
            this.buttonCalibrate.Tag = PelneVan.ComCalibrate.calibrate;
            this.buttonCalibrate.Location = new System.Drawing.Point(12, 285);
            this.buttonCalibrate.Name = "buttonCalibrate";
            this.buttonCalibrate.Size = new System.Drawing.Size(228, 25);
            this.buttonCalibrate.TabIndex = 12;
            this.buttonCalibrate.Text = "Градуировка";
            this.buttonCalibrate.UseVisualStyleBackColor = true;
            this.buttonCalibrate.Click += new System.EventHandler(this.buttonCalibrate_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Tag = PelneVan.ComCalibrate.cansel;
            this.buttonCancel.Location = new System.Drawing.Point(12, 315);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(228, 25);
            this.buttonCancel.TabIndex = 13;
            this.buttonCancel.Text = "Отмена градуировки";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCalibrate_Click);
            // 
            // buttonRestart
            // 
            this.buttonRestart.Tag = PelneVan.ComCalibrate.restart;
            this.buttonRestart.Location = new System.Drawing.Point(12, 345);
            this.buttonRestart.Name = "buttonRestart";
            this.buttonRestart.Size = new System.Drawing.Size(228, 25);
            this.buttonRestart.TabIndex = 14;
            this.buttonRestart.Text = "Перезапуск";
            this.buttonRestart.UseVisualStyleBackColor = true;
            this.buttonRestart.Click += new System.EventHandler(this.buttonCalibrate_Click);
            // 
            // labelResult
            // 
            this.labelResult.Location = new System.Drawing.Point(12, 380);
            this.labelResult.Name = "labelResult";
            this.labelResult.Size = new System.Drawing.Size(228, 150);
            this.labelResult.TabIndex = 15;
            // 
            // gridParam
            // 
            this.gridParam.AllowUserToAddRows = false;
            this.gridParam.AllowUserToDeleteRows = false;
            this.gridParam.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridParam.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnName,
            this.columnValue});
            this.gridParam.RowHeadersVisible = false;
            this.gridParam.Location = new System.Drawing.Point(255, 12);
            this.gridParam.Name = "gridParam";
            this.gridParam.Size = new System.Drawing.Size(363, 518);
            this.gridParam.TabIndex = 16;
            // 
            // columnName
            // 
            this.columnName.HeaderText = "Параметр";
            this.columnName.Name = "columnName";
            this.columnName.ReadOnly = true;
            this.columnName.Width = 160;
            // 
            // columnValue
            // 
            this.columnValue.HeaderText = "Значение";
            this.columnValue.Name = "columnValue";
            this.columnValue.Width = 180;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.progressBar});
            this.statusStrip.Location = new System.Drawing.Point(0, 538);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(630, 22);
            this.statusStrip.TabIndex = 17;
            // 
            // progressBar
            // 
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(200, 16);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(630, 560);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.gridParam);
            this.Controls.Add(this.labelResult);
            this.Controls.Add(this.buttonRestart);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonCalibrate);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.comboSaveMode);
            this.Controls.Add(this.buttonLoad);
            this.Controls.Add(this.buttonID);
            this.Controls.Add(this.buttonSN);
            this.Controls.Add(this.buttonRegim);
            this.Controls.Add(this.numAddress);
            this.Controls.Add(this.labelAddress);
            this.Controls.Add(this.comboSpeed);
            this.Controls.Add(this.labelSpeed);
            this.Controls.Add(this.comboPort);
            this.Controls.Add(this.labelPort);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "Ixdevel550 - сервисная программа";
            ((System.ComponentModel.ISupportInitialize)(this.numAddress)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridParam)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.ComboBox comboPort;
        private System.Windows.Forms.Label labelSpeed;
        private System.Windows.Forms.ComboBox comboSpeed;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.NumericUpDown numAddress;
        private System.Windows.Forms.Button buttonRegim;
        private System.Windows.Forms.Button buttonSN;
        private System.Windows.Forms.Button buttonID;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.ComboBox comboSaveMode;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonCalibrate;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonRestart;
        private System.Windows.Forms.Label labelResult;
        private System.Windows.Forms.DataGridView gridParam;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnValue;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripProgressBar progressBar;
    }
}
