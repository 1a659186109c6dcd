/*
 * Runs as a tray application that periodically turns a report file into PLU records and sends them
 * to a list of network scales. The scale list is loaded through Scales and shown in the list box
 * in the same order; the New, Edit and Delete handlers change both and save after every change.
 * The Shown event and each timer tick route through buttonDownload_Click. That handler reads
 * reports via GetPLUs and hands them to DownloadPLUs, which picks a driver class per scale. The
 * two text boxes mirror the Path and PathToMove settings and write them back as they change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DordeRen
{
    public class MainForm : Form
    {
        private Button buttonNew;
        private CheckedListBox checkedListBoxScales;
        private Button buttonEdit;
        private Button buttonDelete;
        private Button buttonDownload;
        private NotifyIcon notifyIcon;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem exitToolStripMenuItem;
        private Timer timer;
        /// <summary>
        /// Kept in the same order as the checkedListBoxScales items; the edit and delete handlers
        /// use the list box's SelectedIndex directly as an index into scales.items, so both must
        /// change together.
        /// </summary>
        private Scales scales;
        private TextBox textBoxPath;
        private TextBox textBoxPathToMove;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires every handler. The form starts minimized and off the taskbar while the tray icon
        /// is visible, and the enabled timer raises timer_Tick every 2000 ms, so polling starts as
        /// soon as the message loop runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.buttonNew = new System.Windows.Forms.Button();
            this.checkedListBoxScales = new System.Windows.Forms.CheckedListBox();
            this.buttonEdit = new System.Windows.Forms.Button();
    
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonDownload = new System.Windows.Forms.Button();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.textBoxPathToMove = new System.Windows.Forms.TextBox();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonNew
            // 
            this.buttonNew.Location = new System.Drawing.Point(316, 12);
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Size = new System.Drawing.Size(75, 23);
            this.buttonNew.TabIndex = 0;
            this.buttonNew.Text = "New";
            this.buttonNew.UseVisualStyleBackColor = true;
            this.buttonNew.Click += buttonNew_Click;
            // 
            // checkedListBoxScales
            // 
            this.checkedListBoxScales.FormattingEnabled = true;
            this.checkedListBoxScales.Location = new System.Drawing.Point(12, 12);
            this.checkedListBoxScales.Name = "checkedListBoxScales";
            this.checkedListBoxScales.Size = new System.Drawing.Size(298, 259);
            this.checkedListBoxScales.TabIndex = 1;
            // 
            // buttonEdit
            // 
            this.buttonEdit.Location = new System.Drawing.Point(316, 41);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(75, 23);
            this.buttonEdit.TabIndex = 2;
            this.buttonEdit.Text = "Edit";
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += buttonEdit_Click;
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(316, 70);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(75, 23);
            this.buttonDelete.TabIndex = 3;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += buttonDelete_Click;
            // 
            // buttonDownload
            // 
            this.buttonDownload.Location = new System.Drawing.Point(316, 248);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(75, 23);
            this.buttonDownload.TabIndex = 4;
            this.buttonDownload.Text = "Download";
            this.buttonDownload.UseVisualStyleBackColor = true;
            this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "BraroLin Scale Manager";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseDoubleClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(93, 26);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(92, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 2000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // textBoxPath
            // 
            this.textBoxPath.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.textBoxPath.Location = new System.Drawing.Point(12, 278);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.Size = new System.Drawing.Size(379, 23);
            this.textBoxPath.TabIndex = 5;
            this.textBoxPath.TextChanged += new System.EventHandler(this.textBoxPath_TextChanged);
            // 
            // textBoxPathToMove
            // 
            this.textBoxPathToMove.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.textBoxPathToMove.Location = new System.Drawing.Point(12, 305);
            this.textBoxPathToMove.Name = "textBoxPathToMove";
            this.textBoxPathToMove.Size = new System.Drawing.Size(379, 23);
            this.textBoxPathToMove.TabIndex = 6;
            this.textBoxPathToMove.TextChanged += new System.EventHandler(this.textBoxPathToMove_TextChanged);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(397, 334);
            this.Controls.Add(this.textBoxPathToMove);
            this.Controls.Add(this.textBoxPath);
            this.Controls.Add(this.buttonDownload);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonEdit);
            this.Controls.Add(this.checkedListBoxScales);
            this.Controls.Add(this.buttonNew);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "BraroLin Scale Manager";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components = null;

        public MainForm()
        {
            // The expiry check runs before any UI exists: if the current local time is past the
            // date from GetDOE, the process ends with exit code 0. A malformed date makes
            // DateTime.Parse throw here.
            if (DateTime.Now > DateTime.Parse(GetDOE()))
                Environment.Exit(0);
            // InitializeComponent must come first because Init writes the text boxes, and that
            // write fires their TextChanged handlers, which save the same values back to settings.
            InitializeComponent();
            Init();
            FillListBox();
        }

        /// <summary>
        /// Builds a year-month-day string by prefixing "20" and taking the characters at positions
        /// 3, 11, 9, 13, 7 and 16 of the doe setting. The setting must be at least 17 characters
        /// long, or an IndexOutOfRangeException is thrown.
        /// </summary>
        private string GetDOE()
        {
            string doe = Properties.Settings.Default.doe;
            return "20"+ doe[3] + doe[11] + "-" + doe[9] + doe[13] +"-" + doe[7] + doe[16];
        }

        private void Init()
        {
            textBoxPath.Text = Properties.Settings.Default.Path;
            textBoxPathToMove.Text = Properties.Settings.Default.PathToMove;
            scales = Scales.Load();
        }

        /// <summary>
        /// Sends the same PLU set to each configured scale in list order, choosing the driver from
        /// scale.Type 0, 1 or 2. Any other type skips sending and is reported as an error. All
        /// results are appended to one string shown in a single balloon.
        /// </summary>
        private void DownloadPLUs(PLUs plus)
        {
            string message = String.Empty;
            bool result;
            foreach (Scale scale in scales.items)
            {
                result = false;
                switch (scale.Type)
                {
                    case 0: result = new Cas(scale.IP).Download(plus); break;
                    case 1: result = new JHScaleTMx(scale.IP).Download(plus); break;
					case 2: result = new ShtrixM(scale.IP).Download(plus); break;
                }
                message += result ? "Success Sending PLUs. IP : " + scale.IP : "Error Sending PLUs. IP : " + scale.IP;
            }
            ShowMessage(message);
        }

        /// <summary>
        /// With no scales the message is empty and no balloon appears; 5000 is the timeout in
        /// milliseconds passed to ShowBalloonTip.
        /// </summary>
        private void ShowMessage(string message)
        {
            if (String.IsNullOrEmpty(message))
                return;
            notifyIcon.BalloonTipText = message;
            notifyIcon.ShowBalloonTip(5000);
        }

        private void FillListBox()
        {
            foreach (Scale scale in scales.items)
                checkedListBoxScales.Items.Add(GetScaleText(scale));
        }

        private void InitListner()
        {
            DirListner.Path = Environment.CurrentDirectory;
            DirListner.FileName = Properties.Settings.Default.Path;
            DirListner.Run();
            DirListner.ReceivePacket += new DirListner.ReceivePacketHandeler(DirListner_ReceivePacket);
        }

        void DirListner_ReceivePacket(string buffer)
        {
            buttonDownload_Click(null, null);
        }

        private void ListBoxAddScale(Scale s)
        {
            checkedListBoxScales.Items.Add(GetScaleText(s));
            checkedListBoxScales.SelectedIndex = checkedListBoxScales.Items.Count - 1;
        }

        /// <summary>
        /// Replaces the row at the same position so its text matches the edited scale; the
        /// reinserted item starts unchecked.
        /// </summary>
        private void ListBoxEditScale(int index, Scale s)
        {
            checkedListBoxScales.Items.RemoveAt(index);
            checkedListBoxScales.Items.Insert(index, GetScaleText(s));
            checkedListBoxScales.SelectedIndex = index;
        }

        private void ListBoxDeleteScale(int index)
        {
            checkedListBoxScales.Items.RemoveAt(index);
        }

        private string GetScaleText(Scale scale)
        {
            return scale.Name + ":" + scale.IP;
        }

        /// <summary>
        /// Only DialogResult.Yes from ScaleForm counts as confirmation; the scale is saved to
        /// storage before its row is added and selected.
        /// </summary>
        private void buttonNew_Click(object sender, EventArgs e)
        {
            ScaleForm sf = new ScaleForm();
            if (sf.ShowDialog() != DialogResult.Yes)
                return;
            Scale scale = sf.GetScale();
            scales.Add(scale);
            scales.Save();
            ListBoxAddScale(scale);
        }

        private void buttonEdit_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no row is selected, so the handler returns without opening
            // the dialog.
            int index = checkedListBoxScales.SelectedIndex;
            if (index < 0)
                return;
            ScaleForm sf = new ScaleForm();
            sf.SetScale(scales.items[index]);
            if (sf.ShowDialog() == DialogResult.Yes)
            {
                Scale scale = sf.GetScale();
                scales.Edit(index, scale);
                scales.Save();
                ListBoxEditScale(index, scale);
            }
        }

        /// <summary>
        /// Removes the scale from the collection and storage first, then removes the row at the
        /// same index, keeping both lists aligned.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            int index = checkedListBoxScales.SelectedIndex;
            if (index < 0)
                return;
            scales.Delete(index);
            scales.Save();
            ListBoxDeleteScale(index);
        }

        /// <summary>
        /// Shared entry point for the Download button, the Shown event and every timer tick, so it
        /// also runs with null arguments. It does nothing unless the file named by the Path setting
        /// exists, and any exception while reading cancels the run silently. Otherwise it shows the
        /// received count and downloads, repeating on each tick while the file remains.
        /// </summary>
        private void buttonDownload_Click(object sender, EventArgs e)
        {
            if (!File.Exists(Properties.Settings.Default.Path))
                return;
            PLUs plus;
            try
            {
                plus = GetPLUs();
            }
            catch
            {
                return;
            }
            notifyIcon.BalloonTipText = "PLU Receive Count : " + plus.items.Count;
            notifyIcon.ShowBalloonTip(5000);
            DownloadPLUs(plus);
        }

        /// <summary>
        /// Reads reports from the path typed in textBoxPathToMove, which can differ from the Path
        /// setting checked by the caller. Each report becomes a PLU built from its CodeSort, Code,
        /// GoodName, PriceOut2 and IsPiece values.
        /// </summary>
        private PLUs GetPLUs()
        {
            PLUs plus = new PLUs();
            NewDataSet ds = new NewDataSet();
            ds.items = NewDataSet.Load(textBoxPathToMove.Text);
            foreach (Report report in ds.items)
                plus.items.Add(new PLU(report.CodeSort, report.Code, report.GoodName, report.PriceOut2, report.IsPiece));
            return plus;
        }

        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Activate();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is always cancelled and the window only minimizes, so the tray menu's Exit
            // item is what ends the process.
            e.Cancel = true;
            WindowState = FormWindowState.Minimized;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            buttonDownload_Click(null, null);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            buttonDownload_Click(null, null);
        }

        private void textBoxPath_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke saves the setting. An empty box is not saved, so clearing it keeps
            // the previous path.
            if (String.IsNullOrEmpty(textBoxPath.Text))
                return;
            Properties.Settings.Default.Path = textBoxPath.Text;
            Properties.Settings.Default.Save();
        }

        private void textBoxPathToMove_TextChanged(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(textBoxPathToMove.Text))
                return;
            Properties.Settings.Default.PathToMove = textBoxPathToMove.Text;
            Properties.Settings.Default.Save();
        }
    }
}
