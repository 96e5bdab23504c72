namespace DraviLor
{
    partial class FrmMain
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.picBack = new System.Windows.Forms.PictureBox();
            this.labTime = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.ChangeID = new System.Windows.Forms.Button();
            this.btnNext = new ControlExs.ImageButton();
            this.btnpre = new ControlExs.ImageButton();
            this.btnClose = new ControlExs.ImageButton();
            this.btnMin = new ControlExs.ImageButton();
            ((System.ComponentModel.ISupportInitialize)(this.picBack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnNext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnpre)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnMin)).BeginInit();
            this.SuspendLayout();
            // 
            // picBack
            // 
            this.picBack.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picBack.Image = global::DraviLor.Properties.Resources._5_CHN;
            this.picBack.Location = new System.Drawing.Point(0, 0);
            this.picBack.Name = "picBack";
            this.picBack.Size = new System.Drawing.Size(560, 404);
            this.picBack.TabIndex = 0;
            this.picBack.TabStop = false;
            this.picBack.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrmMain_MouseDown);
            // 
            // labTime
            // 
            this.labTime.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(251)))), ((int)(((byte)(253)))), ((int)(((byte)(252)))));
            this.labTime.Font = new System.Drawing.Font("宋体", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labTime.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            this.labTime.Location = new System.Drawing.Point(111, 167);
            this.labTime.Name = "labTime";
            this.labTime.Size = new System.Drawing.Size(32, 20);
            this.labTime.TabIndex = 8;
            this.labTime.Text = "20";
            this.labTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labTime.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 250;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Interval = 200;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // ChangeID
            // 
            this.ChangeID.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(214)))), ((int)(((byte)(208)))), ((int)(((byte)(200)))));
            this.ChangeID.BackgroundImage = global::DraviLor.Properties.Resources.ChangeID_CHN;
            this.ChangeID.FlatAppearance.BorderSize = 0;
            this.ChangeID.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ChangeID.ForeColor = System.Drawing.Color.Black;
            this.ChangeID.Location = new System.Drawing.Point(21, 356);
            this.ChangeID.Margin = new System.Windows.Forms.Padding(0);
            this.ChangeID.Name = "ChangeID";
            this.ChangeID.Size = new System.Drawing.Size(102, 29);
            this.ChangeID.TabIndex = 11;
            this.ChangeID.UseVisualStyleBackColor = false;
            this.ChangeID.Click += new System.EventHandler(this.ChangeID_Click);
            // 
            // btnNext
            // 
            this.btnNext.BackColor = System.Drawing.Color.Transparent;
            this.btnNext.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnNext.DownImage = null;
            this.btnNext.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(58)))), ((int)(((byte)(148)))), ((int)(((byte)(25)))));
            this.btnNext.HoverImage = null;
            this.btnNext.IsSmall = false;
            this.btnNext.Location = new System.Drawing.Point(419, 347);
            this.btnNext.Name = "btnNext";
            this.btnNext.NormalImage = global::DraviLor.Properties.Resources.EnterBind_CHN;
            this.btnNext.Size = new System.Drawing.Size(121, 38);
            this.btnNext.TabIndex = 3;
            this.btnNext.TabStop = false;
            this.btnNext.ToolTipText = null;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnpre
            // 
            this.btnpre.BackColor = System.Drawing.Color.Transparent;
            this.btnpre.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnpre.DownImage = null;
            this.btnpre.HoverImage = null;
            this.btnpre.IsSmall = false;
            this.btnpre.Location = new System.Drawing.Point(296, 347);
            this.btnpre.Name = "btnpre";
            this.btnpre.NormalImage = global::DraviLor.Properties.Resources.Pre_CHN;
            this.btnpre.Size = new System.Drawing.Size(124, 38);
            this.btnpre.TabIndex = 4;
            this.btnpre.TabStop = false;
            this.btnpre.ToolTipText = null;
            this.btnpre.Visible = false;
            this.btnpre.Click += new System.EventHandler(this.btnpre_Click);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnClose.DownImage = global::DraviLor.Properties.Resources.Close;
            this.btnClose.HoverImage = global::DraviLor.Properties.Resources.Close_D;
            this.btnClose.IsSmall = false;
            this.btnClose.Location = new System.Drawing.Point(517, 0);
            this.btnClose.Name = "btnClose";
            this.btnClose.NormalImage = global::DraviLor.Properties.Resources.Close;
            this.btnClose.Size = new System.Drawing.Size(43, 17);
            this.btnClose.TabIndex = 2;
            this.btnClose.TabStop = false;
            this.btnClose.ToolTipText = null;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnMin
            // 
            this.btnMin.BackColor = System.Drawing.Color.Transparent;
            this.btnMin.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnMin.DownImage = global::DraviLor.Properties.Resources.Min;
            this.btnMin.HoverImage = global::DraviLor.Properties.Resources.Min_D;
            this.btnMin.IsSmall = false;
            this.btnMin.Location = new System.Drawing.Point(491, 0);
            this.btnMin.Name = "btnMin";
            this.btnMin.NormalImage = global::DraviLor.Properties.Resources.Min;
            this.btnMin.Size = new System.Drawing.Size(26, 17);
            this.btnMin.TabIndex = 1;
            this.btnMin.TabStop = false;
            this.btnMin.ToolTipText = null;
            this.btnMin.Click += new System.EventHandler(this.btnMin_Click);
            // 
            // FrmMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImage = global::DraviLor.Properties.Resources._5_CHN;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(560, 404);
            this.ControlBox = false;
            this.Controls.Add(this.ChangeID);
            this.Controls.Add(this.labTime);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnpre);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnMin);
            this.Controls.Add(this.picBack);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DraviLorV1.3";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmMain_FormClosed);
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrmMain_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.picBack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnNext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnpre)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnMin)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox picBack;
        private ControlExs.ImageButton btnMin;
        private ControlExs.ImageButton btnClose;
        private ControlExs.ImageButton btnNext;
        private ControlExs.ImageButton btnpre;
        private System.Windows.Forms.Label labTime;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Timer timer2;
        private System.Windows.Forms.Button ChangeID;
    }
}
