/*
 * Finds files with identical contents below a chosen folder by comparing MD5 digests. It works in
 * one of three modes: every pair of matching files, files matching a chosen file, or files
 * matching a typed checksum. The form steps through three panels of equal size (mode, then
 * settings, then results) by docking one to fill and bringing it to the front. A BackgroundWorker
 * runs ScanFiles recursively off the UI thread and hands each result row, each file count and the
 * final cleanup back through lb.BeginInvoke. The control properties attach their event handlers as
 * InitializeComponent assigns them, and the mode chosen on the first panel reaches the scan
 * through specific_hash and disable_left_buttons.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System_Ninja;

namespace DuplicateFinder
{
    [DesignerGenerated]
    public class DuplicateFinder : Form
    {

        /// <summary>
        /// Subscribes the Load handler and sets up the scan state before InitializeComponent, so
        /// hash_list and the flags exist before any control event raised during initialization can
        /// run.
        /// </summary>
        public DuplicateFinder()
        {
            Load += new EventHandler(this.DuplicateFinder_Load);
            hash_list = new List<string>();
            specific_hash = null;
            ignore_large_files = false;
            // Setting boxDuplicates.Checked inside InitializeComponent already runs
            // boxDuplicates_CheckedChanged_1, because the property setter attached it first, so
            // the file and hash inputs start out disabled.
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the owned components first, and base.Dispose sits in finally so the form itself
        /// is released even if a component throws.
        /// </summary>
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Backing fields for the designer controls; code reaches them through the internal
        /// properties further down, whose setters attach the event handlers.
        /// </summary>
        private ListView _lb;
        private ColumnHeader _ColumnHeader1;
        private ColumnHeader _ColumnHeader2;
        private BackgroundWorker _AnalysisWorker;
        private ToolTip _ToolTip1;
        private Panel _Panel2;
        private GroupBox _GroupBox1;
        private CheckBox _boxLarge;
        private RadioButton _btnPictures;
        private RadioButton _btnMusic;
        private RadioButton _btnAllFiles;
        private RadioButton _boxChecksum;
        private RadioButton _boxSpecify;
        private RadioButton _boxDuplicates;
        private Panel _pnlMode;
        private Label _Label4;
        private TextBox _txtHash;
        private Label _Label3;
        private TextBox _txtFilePath;
        private DevComponents.DotNetBar.ButtonX _btnBrowseFile;
        private Panel _pnlSettings;
        private Label _Label1;
        private TextBox _txtPath;
        private DevComponents.DotNetBar.ButtonX _btnBrowse;
        private DevComponents.DotNetBar.ButtonX _btnSwitchToPathSelection;
        private DevComponents.DotNetBar.ButtonX _btnScan;
        private Panel _pnlResults;
        private DevComponents.DotNetBar.ButtonX _btnViewL;
        private DevComponents.DotNetBar.ButtonX _btnDeleteL;
        private DevComponents.DotNetBar.ButtonX _btnViewR;
        private DevComponents.DotNetBar.ButtonX _btnDeleteR;
        private MenuStrip _MenuStrip1;
        private ToolStripMenuItem _CancelScanToolStripMenuItem;
        private ToolStripMenuItem _ExportResultsToolStripMenuItem;
        private DevComponents.DotNetBar.ButtonX _btnBack;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuplicateFinder));
            this.lb = new System.Windows.Forms.ListView();
            this.ColumnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.ColumnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.AnalysisWorker = new System.ComponentModel.BackgroundWorker();
            this.ToolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.boxLarge = new System.Windows.Forms.CheckBox();
            this.btnBrowseFile = new DevComponents.DotNetBar.ButtonX();
            this.btnBrowse = new DevComponents.DotNetBar.ButtonX();
            this.Panel2 = new System.Windows.Forms.Panel();
            this.btnViewR = new DevComponents.DotNetBar.ButtonX();
            this.btnDeleteR = new DevComponents.DotNetBar.ButtonX();
            this.btnViewL = new DevComponents.DotNetBar.ButtonX();
            this.btnDeleteL = new DevComponents.DotNetBar.ButtonX();
            this.MenuStrip1 = new System.Windows.Forms.MenuStrip();
            this.CancelScanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ExportResultsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.btnPictures = new System.Windows.Forms.RadioButton();
            this.btnMusic = new System.Windows.Forms.RadioButton();
            this.btnAllFiles = new System.Windows.Forms.RadioButton();
            this.boxChecksum = new System.Windows.Forms.RadioButton();
            this.boxSpecify = new System.Windows.Forms.RadioButton();
            this.boxDuplicates = new System.Windows.Forms.RadioButton();
            this.pnlMode = new System.Windows.Forms.Panel();
            this.btnSwitchToPathSelection = new DevComponents.DotNetBar.ButtonX();
            this.Label4 = new System.Windows.Forms.Label();
            this.txtHash = new System.Windows.Forms.TextBox();
            this.Label3 = new System.Windows.Forms.Label();
            this.txtFilePath = new System.Windows.Forms.TextBox();
            this.pnlSettings = new System.Windows.Forms.Panel();
            this.btnBack = new DevComponents.DotNetBar.ButtonX();
            this.btnScan = new DevComponents.DotNetBar.ButtonX();
            this.Label1 = new System.Windows.Forms.Label();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.pnlResults = new System.Windows.Forms.Panel();
            this.Panel2.SuspendLayout();
            this.MenuStrip1.SuspendLayout();
            this.GroupBox1.SuspendLayout();
            this.pnlMode.SuspendLayout();
            this.pnlSettings.SuspendLayout();
            this.pnlResults.SuspendLayout();
            this.SuspendLayout();
            // 
            // lb
            // 
            this.lb.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.lb.BackColor = System.Drawing.Color.White;
            this.lb.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lb.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.ColumnHeader1, this.ColumnHeader2 });
            this.lb.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.lb.ForeColor = System.Drawing.Color.Black;
            this.lb.FullRowSelect = true;
            this.lb.GridLines = true;
            this.lb.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lb.HideSelection = false;
            this.lb.Location = new System.Drawing.Point(12, 33);
            this.lb.Name = "lb";
            this.lb.Size = new System.Drawing.Size(541, 200);
            this.lb.TabIndex = 15;
            this.lb.UseCompatibleStateImageBehavior = false;
            this.lb.View = System.Windows.Forms.View.Details;
            // 
            // ColumnHeader1
            // 
            this.ColumnHeader1.Text = "";
            this.ColumnHeader1.Width = 266;
            // 
            // ColumnHeader2
            // 
            this.ColumnHeader2.Text = "";
            this.ColumnHeader2.Width = 252;
            // 
            // boxLarge
            // 
            this.boxLarge.AutoSize = true;
            this.boxLarge.Location = new System.Drawing.Point(7, 79);
            this.boxLarge.Name = "boxLarge";
            this.boxLarge.Size = new System.Drawing.Size(137, 17);
            this.boxLarge.TabIndex = 3;
            this.boxLarge.Text = "Exclude +100MiB files";
            this.ToolTip1.SetToolTip(this.boxLarge, "Large files can take a long time to scan");
            this.boxLarge.UseVisualStyleBackColor = true;
            // 
            // btnBrowseFile
            // 
            this.btnBrowseFile.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnBrowseFile.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnBrowseFile.ColorTable = DevComponents.DotNetBar.eButtonColor.Blue;
            this.btnBrowseFile.Location = new System.Drawing.Point(528, 99);
            this.btnBrowseFile.Name = "btnBrowseFile";
            this.btnBrowseFile.Size = new System.Drawing.Size(25, 27);
            this.btnBrowseFile.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnBrowseFile.TabIndex = 9;
            this.btnBrowseFile.Text = "...";
            this.ToolTip1.SetToolTip(this.btnBrowseFile, "Select a folder to scan");
            // 
            // btnBrowse
            // 
            this.btnBrowse.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnBrowse.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnBrowse.ColorTable = DevComponents.DotNetBar.eButtonColor.Blue;
            this.btnBrowse.Location = new System.Drawing.Point(533, 47);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(25, 27);
            this.btnBrowse.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnBrowse.TabIndex = 6;
            this.btnBrowse.Text = "...";
            this.ToolTip1.SetToolTip(this.btnBrowse, "Select a folder to scan");
            // 
            // Panel2
            // 
            this.Panel2.BackColor = System.Drawing.Color.White;
            this.Panel2.Controls.Add(this.btnViewR);
            this.Panel2.Controls.Add(this.btnDeleteR);
            this.Panel2.Controls.Add(this.btnViewL);
            this.Panel2.Controls.Add(this.btnDeleteL);
            this.Panel2.Controls.Add(this.lb);
            this.Panel2.Controls.Add(this.MenuStrip1);
            this.Panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Panel2.Location = new System.Drawing.Point(0, 0);
            this.Panel2.Name = "Panel2";
            this.Panel2.Size = new System.Drawing.Size(565, 273);
            this.Panel2.TabIndex = 67;
            // 
            // btnViewR
            // 
            this.btnViewR.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnViewR.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnViewR.ColorTable = DevComponents.DotNetBar.eButtonColor.Blue;
            this.btnViewR.Enabled = false;
            this.btnViewR.Location = new System.Drawing.Point(324, 236);
            this.btnViewR.Name = "btnViewR";
            this.btnViewR.Size = new System.Drawing.Size(145, 30);
            this.btnViewR.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnViewR.TabIndex = 19;
            this.btnViewR.Text = "Open Containing Folder";
            // 
            // btnDeleteR
            // 
            this.btnDeleteR.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnDeleteR.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnDeleteR.ColorTable = DevComponents.DotNetBar.eButtonColor.Blue;
            this.btnDeleteR.Enabled = false;
            this.btnDeleteR.Location = new System.Drawing.Point(475, 236);
            this.btnDeleteR.Name = "btnDeleteR";
            this.btnDeleteR.Size = new System.Drawing.Size(78, 30);
            this.btnDeleteR.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnDeleteR.TabIndex = 18;
            this.btnDeleteR.Text = "Delete File";
            // 
            // btnViewL
            // 
            this.btnViewL.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnViewL.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.btnViewL.ColorTable = DevComponents.DotNetBar.eButtonColor.Blue;
            this.btnViewL.Enabled = false;
            this.btnViewL.Location = new System.Drawing.Point(96, 236);
            this.btnViewL.Name = "btnViewL";
            this.btnViewL.Size = new System.Drawing.Size(145, 30);
            this.btnViewL.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnViewL.TabIndex = 17;
            this.btnViewL.Text = "Open Containing Folder";
            // 
            // btnDeleteL
            // 
            this.btnDeleteL.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnDeleteL.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.btnDeleteL.ColorTable = DevComponents.DotNetBar.eButtonColor.Blue;
            this.btnDeleteL.Enabled = false;
            this.btnDeleteL.Location = new System.Drawing.Point(12, 236);
            this.btnDeleteL.Name = "btnDeleteL";
            this.btnDeleteL.Size = new System.Drawing.Size(78, 30);
            this.btnDeleteL.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnDeleteL.TabIndex = 16;
            this.btnDeleteL.Text = "Delete File";
            // 
            // MenuStrip1
            // 
            this.MenuStrip1.ImageScalingSize = new System.Drawing.Size(18, 18);
            this.MenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.CancelScanToolStripMenuItem, this.ExportResultsToolStripMenuItem });
            this.MenuStrip1.Location = new System.Drawing.Point(0, 0);
            this.MenuStrip1.Name = "MenuStrip1";
            this.MenuStrip1.Size = new System.Drawing.Size(565, 24);
            this.MenuStrip1.TabIndex = 20;
            this.MenuStrip1.Text = "MenuStrip1";
            // 
            // CancelScanToolStripMenuItem
            // 
            this.CancelScanToolStripMenuItem.Name = "CancelScanToolStripMenuItem";
            this.CancelScanToolStripMenuItem.Size = new System.Drawing.Size(55, 20);
            this.CancelScanToolStripMenuItem.Text = "Cancel";
            // 
            // ExportResultsToolStripMenuItem
            // 
            this.ExportResultsToolStripMenuItem.Enabled = false;
            this.ExportResultsToolStripMenuItem.Name = "ExportResultsToolStripMenuItem";
            this.ExportResultsToolStripMenuItem.Size = new System.Drawing.Size(93, 20);
            this.ExportResultsToolStripMenuItem.Text = "Export Results";
            // 
            // GroupBox1
            // 
            this.GroupBox1.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.GroupBox1.Controls.Add(this.boxLarge);
            this.GroupBox1.Controls.Add(this.btnPictures);
            this.GroupBox1.Controls.Add(this.btnMusic);
            this.GroupBox1.Controls.Add(this.btnAllFiles);
            this.GroupBox1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.GroupBox1.ForeColor = System.Drawing.Color.Black;
            this.GroupBox1.Location = new System.Drawing.Point(16, 78);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(511, 113);
            this.GroupBox1.TabIndex = 0;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "Scan Settings";
            // 
            // btnPictures
            // 
            this.btnPictures.AutoSize = true;
            this.btnPictures.Location = new System.Drawing.Point(7, 53);
            this.btnPictures.Name = "btnPictures";
            this.btnPictures.Size = new System.Drawing.Size(107, 17);
            this.btnPictures.TabIndex = 2;
            this.btnPictures.Text = "Scan image files";
            this.btnPictures.UseVisualStyleBackColor = true;
            // 
            // btnMusic
            // 
            this.btnMusic.AutoSize = true;
            this.btnMusic.Location = new System.Drawing.Point(7, 36);
            this.btnMusic.Name = "btnMusic";
            this.btnMusic.Size = new System.Drawing.Size(105, 17);
            this.btnMusic.TabIndex = 1;
            this.btnMusic.Text = "Scan music files";
            this.btnMusic.UseVisualStyleBackColor = true;
            // 
            // btnAllFiles
            // 
            this.btnAllFiles.AutoSize = true;
            this.btnAllFiles.Checked = true;
            this.btnAllFiles.Location = new System.Drawing.Point(7, 19);
            this.btnAllFiles.Name = "btnAllFiles";
            this.btnAllFiles.Size = new System.Drawing.Size(88, 17);
            this.btnAllFiles.TabIndex = 0;
            this.btnAllFiles.TabStop = true;
            this.btnAllFiles.Text = "Scan all files";
            this.btnAllFiles.UseVisualStyleBackColor = true;
            // 
            // boxChecksum
            // 
            this.boxChecksum.AutoSize = true;
            this.boxChecksum.ForeColor = System.Drawing.Color.Black;
            this.boxChecksum.Location = new System.Drawing.Point(17, 133);
            this.boxChecksum.Name = "boxChecksum";
            this.boxChecksum.Size = new System.Drawing.Size(135, 19);
            this.boxChecksum.TabIndex = 2;
            this.boxChecksum.Text = "Specify an MD5 hash";
            this.boxChecksum.UseVisualStyleBackColor = true;
            // 
            // boxSpecify
            // 
            this.boxSpecify.AutoSize = true;
            this.boxSpecify.ForeColor = System.Drawing.Color.Black;
            this.boxSpecify.Location = new System.Drawing.Point(17, 51);
            this.boxSpecify.Name = "boxSpecify";
            this.boxSpecify.Size = new System.Drawing.Size(142, 19);
            this.boxSpecify.TabIndex = 1;
            this.boxSpecify.Text = "Specify a file to match";
            this.boxSpecify.UseVisualStyleBackColor = true;
            // 
            // boxDuplicates
            // 
            this.boxDuplicates.AutoSize = true;
            this.boxDuplicates.Checked = true;
            this.boxDuplicates.ForeColor = System.Drawing.Color.Black;
            this.boxDuplicates.Location = new System.Drawing.Point(17, 17);
            this.boxDuplicates.Name = "boxDuplicates";
            this.boxDuplicates.Size = new System.Drawing.Size(171, 19);
            this.boxDuplicates.TabIndex = 0;
            this.boxDuplicates.TabStop = true;
            this.boxDuplicates.Text = "Find matching files globally";
            this.boxDuplicates.UseVisualStyleBackColor = true;
            // 
            // pnlMode
            // 
            this.pnlMode.BackColor = System.Drawing.Color.White;
            this.pnlMode.Controls.Add(this.btnSwitchToPathSelection);
            this.pnlMode.Controls.Add(this.Label4);
            this.pnlMode.Controls.Add(this.txtHash);
            this.pnlMode.Controls.Add(this.Label3);
            this.pnlMode.Controls.Add(this.txtFilePath);
            this.pnlMode.Controls.Add(this.btnBrowseFile);
            this.pnlMode.Controls.Add(this.boxChecksum);
            this.pnlMode.Controls.Add(this.boxSpecify);
            this.pnlMode.Controls.Add(this.boxDuplicates);
            this.pnlMode.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.pnlMode.Location = new System.Drawing.Point(13, 13);
            this.pnlMode.Name = "pnlMode";
            this.pnlMode.Size = new System.Drawing.Size(565, 258);
            this.pnlMode.TabIndex = 68;
            // 
            // btnSwitchToPathSelection
            // 
            this.btnSwitchToPathSelection.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnSwitchToPathSelection.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnSwitchToPathSelection.ColorTable = DevComponents.DotNetBar.eButtonColor.Blue;
            this.btnSwitchToPathSelection.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnSwitchToPathSelection.Location = new System.Drawing.Point(399, 220);
            this.btnSwitchToPathSelection.Name = "btnSwitchToPathSelection";
            this.btnSwitchToPathSelection.Size = new System.Drawing.Size(154, 30);
            this.btnSwitchToPathSelection.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnSwitchToPathSelection.TabIndex = 10;
            this.btnSwitchToPathSelection.Text = "Next";
            // 
            // Label4
            // 
            this.Label4.AutoSize = true;
            this.Label4.ForeColor = System.Drawing.Color.Black;
            this.Label4.Location = new System.Drawing.Point(31, 161);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(157, 15);
            this.Label4.TabIndex = 13;
            this.Label4.Text = "Enter an MD5 hash to match";
            // 
            // txtHash
            // 
            this.txtHash.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.txtHash.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtHash.ForeColor = System.Drawing.Color.Black;
            this.txtHash.Location = new System.Drawing.Point(34, 180);
            this.txtHash.Name = "txtHash";
            this.txtHash.Size = new System.Drawing.Size(489, 25);
            this.txtHash.TabIndex = 12;
            // 
            // Label3
            // 
            this.Label3.AutoSize = true;
            this.Label3.ForeColor = System.Drawing.Color.Black;
            this.Label3.Location = new System.Drawing.Point(31, 79);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(117, 15);
            this.Label3.TabIndex = 11;
            this.Label3.Text = "Select a file to match";
            // 
            // txtFilePath
            // 
            this.txtFilePath.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.txtFilePath.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtFilePath.ForeColor = System.Drawing.Color.Black;
            this.txtFilePath.Location = new System.Drawing.Point(34, 99);
            this.txtFilePath.Name = "txtFilePath";
            this.txtFilePath.Size = new System.Drawing.Size(489, 25);
            this.txtFilePath.TabIndex = 10;
            // 
            // pnlSettings
            // 
            this.pnlSettings.BackColor = System.Drawing.Color.White;
            this.pnlSettings.Controls.Add(this.btnBack);
            this.pnlSettings.Controls.Add(this.btnScan);
            this.pnlSettings.Controls.Add(this.GroupBox1);
            this.pnlSettings.Controls.Add(this.Label1);
            this.pnlSettings.Controls.Add(this.txtPath);
            this.pnlSettings.Controls.Add(this.btnBrowse);
            this.pnlSettings.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.pnlSettings.Location = new System.Drawing.Point(584, 13);
            this.pnlSettings.Name = "pnlSettings";
            this.pnlSettings.Size = new System.Drawing.Size(565, 258);
            this.pnlSettings.TabIndex = 69;
            // 
            // btnBack
            // 
            this.btnBack.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnBack.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.btnBack.ColorTable = DevComponents.DotNetBar.eButtonColor.Blue;
            this.btnBack.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnBack.Location = new System.Drawing.Point(16, 220);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(95, 25);
            this.btnBack.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnBack.TabIndex = 11;
            this.btnBack.Text = "Back";
            // 
            // btnScan
            // 
            this.btnScan.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnScan.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.btnScan.ColorTable = DevComponents.DotNetBar.eButtonColor.Blue;
            this.btnScan.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnScan.Location = new System.Drawing.Point(386, 220);
            this.btnScan.Name = "btnScan";
            this.btnScan.Size = new System.Drawing.Size(172, 30);
            this.btnScan.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
            this.btnScan.TabIndex = 9;
            this.btnScan.Text = "Scan for duplicates";
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.ForeColor = System.Drawing.Color.Black;
            this.Label1.Location = new System.Drawing.Point(13, 28);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(115, 15);
            this.Label1.TabIndex = 8;
            this.Label1.Text = "Select a path to scan";
            // 
            // txtPath
            // 
            this.txtPath.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.txtPath.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtPath.ForeColor = System.Drawing.Color.Black;
            this.txtPath.Location = new System.Drawing.Point(16, 47);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(511, 25);
            this.txtPath.TabIndex = 7;
            this.txtPath.Text = "C:\\";
            // 
            // pnlResults
            // 
            this.pnlResults.Controls.Add(this.Panel2);
            this.pnlResults.Location = new System.Drawing.Point(13, 277);
            this.pnlResults.Name = "pnlResults";
            this.pnlResults.Size = new System.Drawing.Size(565, 273);
            this.pnlResults.TabIndex = 70;
            // 
            // DuplicateFinder
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1161, 563);
            this.Controls.Add(this.pnlResults);
            this.Controls.Add(this.pnlSettings);
            this.Controls.Add(this.pnlMode);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.MenuStrip1;
            this.Name = "DuplicateFinder";
            this.Text = "DuplicateFinder";
            this.Panel2.ResumeLayout(false);
            this.Panel2.PerformLayout();
            this.MenuStrip1.ResumeLayout(false);
            this.MenuStrip1.PerformLayout();
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox1.PerformLayout();
            this.pnlMode.ResumeLayout(false);
            this.pnlMode.PerformLayout();
            this.pnlSettings.ResumeLayout(false);
            this.pnlSettings.PerformLayout();
            this.pnlResults.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Each control property with a handler swaps the subscription when assigned: it removes
        /// the handler from the old control, stores the new one and subscribes it.
        /// InitializeComponent assigns through these properties rather than the fields, and that is
        /// what wires every handler on this form.
        /// </summary>
        internal virtual ListView lb
        {
            get
            {
                return _lb;
            }
            // Synchronized takes a lock on the form instance for the duration of the setter.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                // A freshly built delegate still unsubscribes correctly, since delegates compare
                // equal by target and method.
                EventHandler handler = new EventHandler(lb_SelectedIndexChanged);
                ListView control = _lb;
                if (control != null)
                {
                    control.SelectedIndexChanged -= handler;
                }
                _lb = value;
                control = _lb;
                if (control != null)
                {
                    control.SelectedIndexChanged += handler;
                }
            }
        }
        internal virtual ColumnHeader ColumnHeader1
        {
            get
            {
                return _ColumnHeader1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ColumnHeader1 = value;
            }
        }
        internal virtual ColumnHeader ColumnHeader2
        {
            get
            {
                return _ColumnHeader2;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ColumnHeader2 = value;
            }
        }
        /// <summary>
        /// Its DoWork runs AnalysisWorker_DoWork on a thread-pool thread; no RunWorkerCompleted
        /// handler is attached, so the end of a scan is signalled by the ProcessFinished post made
        /// from DoWork.
        /// </summary>
        internal virtual BackgroundWorker AnalysisWorker
        {
            get
            {
                return _AnalysisWorker;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                DoWorkEventHandler handler = new DoWorkEventHandler(AnalysisWorker_DoWork);
                BackgroundWorker worker = _AnalysisWorker;
                if (worker != null)
                {
                    worker.DoWork -= handler;
                }
                _AnalysisWorker = value;
                worker = _AnalysisWorker;
                if (worker != null)
                {
                    worker.DoWork += handler;
                }
            }
        }
        internal virtual ToolTip ToolTip1
        {
            get
            {
                return _ToolTip1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ToolTip1 = value;
            }
        }
        internal virtual Panel Panel2
        {
            get
            {
                return _Panel2;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Panel2 = value;
            }
        }
        internal virtual GroupBox GroupBox1
        {
            get
            {
                return _GroupBox1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _GroupBox1 = value;
            }
        }
        /// <summary>
        /// boxLarge_CheckedChanged copies the box into ignore_large_files, which the worker reads
        /// instead of the control.
        /// </summary>
        internal virtual CheckBox boxLarge
        {
            get
            {
                return _boxLarge;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(boxLarge_CheckedChanged);
                CheckBox control = _boxLarge;
                if (control != null)
                {
                    control.CheckedChanged -= handler;
                }
                _boxLarge = value;
                control = _boxLarge;
                if (control != null)
                {
                    control.CheckedChanged += handler;
                }
            }
        }
        internal virtual RadioButton btnPictures
        {
            get
            {
                return _btnPictures;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _btnPictures = value;
            }
        }
        internal virtual RadioButton btnMusic
        {
            get
            {
                return _btnMusic;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _btnMusic = value;
            }
        }
        internal virtual RadioButton btnAllFiles
        {
            get
            {
                return _btnAllFiles;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _btnAllFiles = value;
            }
        }
        /// <summary>
        /// The three mode radio buttons each get their own CheckedChanged handler, which enables
        /// only the inputs that mode uses.
        /// </summary>
        internal virtual RadioButton boxChecksum
        {
            get
            {
                return _boxChecksum;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(boxChecksum_CheckedChanged_1);
                RadioButton control = _boxChecksum;
                if (control != null)
                {
                    control.CheckedChanged -= handler;
                }
                _boxChecksum = value;
                control = _boxChecksum;
                if (control != null)
                {
                    control.CheckedChanged += handler;
                }
            }
        }
        internal virtual RadioButton boxSpecify
        {
            get
            {
                return _boxSpecify;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(boxSpecify_CheckedChanged_1);
                RadioButton control = _boxSpecify;
                if (control != null)
                {
                    control.CheckedChanged -= handler;
                }
                _boxSpecify = value;
                control = _boxSpecify;
                if (control != null)
                {
                    control.CheckedChanged += handler;
                }
            }
        }
        internal virtual RadioButton boxDuplicates
        {
            get
            {
                return _boxDuplicates;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(boxDuplicates_CheckedChanged_1);
                RadioButton control = _boxDuplicates;
                if (control != null)
                {
                    control.CheckedChanged -= handler;
                }
                _boxDuplicates = value;
                control = _boxDuplicates;
                if (control != null)
                {
                    control.CheckedChanged += handler;
                }
            }
        }
        internal virtual Panel pnlMode
        {
            get
            {
                return _pnlMode;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _pnlMode = value;
            }
        }
        internal virtual Label Label4
        {
            get
            {
                return _Label4;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label4 = value;
            }
        }
        internal virtual TextBox txtHash
        {
            get
            {
                return _txtHash;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _txtHash = value;
            }
        }
        internal virtual Label Label3
        {
            get
            {
                return _Label3;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label3 = value;
            }
        }
        internal virtual TextBox txtFilePath
        {
            get
            {
                return _txtFilePath;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _txtFilePath = value;
            }
        }
        internal virtual DevComponents.DotNetBar.ButtonX btnBrowseFile
        {
            get
            {
                return _btnBrowseFile;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btnBrowseFile_Click);
                DevComponents.DotNetBar.ButtonX control = _btnBrowseFile;
                if (control != null)
                {
                    control.Click -= handler;
                }
                _btnBrowseFile = value;
                control = _btnBrowseFile;
                if (control != null)
                {
                    control.Click += handler;
                }
            }
        }
        internal virtual Panel pnlSettings
        {
            get
            {
                return _pnlSettings;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _pnlSettings = value;
            }
        }
        internal virtual Label Label1
        {
            get
            {
                return _Label1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }
        internal virtual TextBox txtPath
        {
            get
            {
                return _txtPath;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _txtPath = value;
            }
        }
        internal virtual DevComponents.DotNetBar.ButtonX btnBrowse
        {
            get
            {
                return _btnBrowse;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btnBrowse_Click);
                DevComponents.DotNetBar.ButtonX control = _btnBrowse;
                if (control != null)
                {
                    control.Click -= handler;
                }
                _btnBrowse = value;
                control = _btnBrowse;
                if (control != null)
                {
                    control.Click += handler;
                }
            }
        }
        internal virtual DevComponents.DotNetBar.ButtonX btnSwitchToPathSelection
        {
            get
            {
                return _btnSwitchToPathSelection;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btnSwitchToPathSelection_Click);
                DevComponents.DotNetBar.ButtonX control = _btnSwitchToPathSelection;
                if (control != null)
                {
                    control.Click -= handler;
                }
                _btnSwitchToPathSelection = value;
                control = _btnSwitchToPathSelection;
                if (control != null)
                {
                    control.Click += handler;
                }
            }
        }
        internal virtual DevComponents.DotNetBar.ButtonX btnScan
        {
            get
            {
                return _btnScan;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btnScan_Click);
                DevComponents.DotNetBar.ButtonX control = _btnScan;
                if (control != null)
                {
                    control.Click -= handler;
                }
                _btnScan = value;
                control = _btnScan;
                if (control != null)
                {
                    control.Click += handler;
                }
            }
        }
        internal virtual Panel pnlResults
        {
            get
            {
                return _pnlResults;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _pnlResults = value;
            }
        }
        internal virtual DevComponents.DotNetBar.ButtonX btnViewL
        {
            get
            {
                return _btnViewL;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btnViewL_Click);
                DevComponents.DotNetBar.ButtonX control = _btnViewL;
                if (control != null)
                {
                    control.Click -= handler;
                }
                _btnViewL = value;
                control = _btnViewL;
                if (control != null)
                {
                    control.Click += handler;
                }
            }
        }
        internal virtual DevComponents.DotNetBar.ButtonX btnDeleteL
        {
            get
            {
                return _btnDeleteL;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btnDeleteL_Click);
                DevComponents.DotNetBar.ButtonX control = _btnDeleteL;
                if (control != null)
                {
                    control.Click -= handler;
                }
                _btnDeleteL = value;
                control = _btnDeleteL;
                if (control != null)
                {
                    control.Click += handler;
                }
            }
        }
        internal virtual DevComponents.DotNetBar.ButtonX btnViewR
        {
            get
            {
                return _btnViewR;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btnViewR_Click);
                DevComponents.DotNetBar.ButtonX control = _btnViewR;
                if (control != null)
                {
                    control.Click -= handler;
                }
                _btnViewR = value;
                control = _btnViewR;
                if (control != null)
                {
                    control.Click += handler;
                }
            }
        }
        internal virtual DevComponents.DotNetBar.ButtonX btnDeleteR
        {
            get
            {
                return _btnDeleteR;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btnDeleteR_Click);
                DevComponents.DotNetBar.ButtonX control = _btnDeleteR;
                if (control != null)
                {
                    control.Click -= handler;
                }
                _btnDeleteR = value;
                control = _btnDeleteR;
                if (control != null)
                {
                    control.Click += handler;
                }
            }
        }
        internal virtual MenuStrip MenuStrip1
        {
            get
            {
                return _MenuStrip1;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _MenuStrip1 = value;
            }
        }
        /// <summary>
        /// Its text doubles as the Cancel or Start Again state, which
        /// CancelScanToolStripMenuItem_Click reads to choose its action.
        /// </summary>
        internal virtual ToolStripMenuItem CancelScanToolStripMenuItem
        {
            get
            {
                return _CancelScanToolStripMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(CancelScanToolStripMenuItem_Click);
                ToolStripMenuItem item = _CancelScanToolStripMenuItem;
                if (item != null)
                {
                    item.Click -= handler;
                }
                _CancelScanToolStripMenuItem = value;
                item = _CancelScanToolStripMenuItem;
                if (item != null)
                {
                    item.Click += handler;
                }
            }
        }
        internal virtual ToolStripMenuItem ExportResultsToolStripMenuItem
        {
            get
            {
                return _ExportResultsToolStripMenuItem;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(ExportResultsToolStripMenuItem_Click);
                ToolStripMenuItem item = _ExportResultsToolStripMenuItem;
                if (item != null)
                {
                    item.Click -= handler;
                }
                _ExportResultsToolStripMenuItem = value;
                item = _ExportResultsToolStripMenuItem;
                if (item != null)
                {
                    item.Click += handler;
                }
            }
        }
        internal virtual DevComponents.DotNetBar.ButtonX btnBack
        {
            get
            {
                return _btnBack;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                EventHandler handler = new EventHandler(btnBack_Click);
                DevComponents.DotNetBar.ButtonX control = _btnBack;
                if (control != null)
                {
                    control.Click -= handler;
                }
                _btnBack = value;
                control = _btnBack;
                if (control != null)
                {
                    control.Click += handler;
                }
            }
        }
        /// <summary>
        /// User-visible strings pass through API.translate_string; text that is compared later,
        /// such as the Cancel menu text, must be produced the same way on both sides for the
        /// comparison to hold.
        /// </summary>
        private string get_string(string str)
        {
            return API.translate_string(str);
        }

        /// <summary>
        /// Starts a scan only when the folder in txtPath exists; otherwise a message is shown and
        /// nothing else changes.
        /// </summary>
        private void btnScan_Click(object sender, EventArgs e)
        {
            if (!Directory.Exists(txtPath.Text))
            {
                MessageBox.Show(get_string("The specified firectory does not exist."));
            }
            else
            {
                btnScan.Text = get_string("Cancel");
                GroupBox1.Enabled = false;
                btnBrowse.Enabled = false;
                // The list and counter are reset here on the UI thread before the worker starts,
                // since the worker fills hash_list while it runs.
                hash_list.Clear();
                file_count = 0.0;
                lb.Columns[0].Text = file_count.ToString() + " " + get_string("Files Scanned");
                lb.Items.Clear();
                API.start_progress_marquee(true);
                // Cancellation is enabled so CancelAsync can raise CancellationPending, which
                // ScanFiles polls between subfolders; progress reporting is off because counts
                // reach the UI by BeginInvoke.
                AnalysisWorker.WorkerReportsProgress = false;
                AnalysisWorker.WorkerSupportsCancellation = true;
                AnalysisWorker.RunWorkerAsync();
                // Once docked and in front, the results panel covers the other two; Export stays
                // off until scan_completed turns it on.
                pnlResults.Dock = DockStyle.Fill;
                pnlResults.BringToFront();
                ExportResultsToolStripMenuItem.Enabled = false;
                CancelScanToolStripMenuItem.Text = get_string("Cancel");
            }
        }
        /// <summary>
        /// Signatures for the callbacks the worker posts to the UI thread through lb.BeginInvoke.
        /// </summary>
        public delegate void AddValue(string item1, string item2);

        public delegate void IncrementCount();

        public delegate void ProcessFinished();

        /// <summary>
        /// Walks rootFolder depth first, all subfolders before the folder's own files, hashing each
        /// file that passes the type and size filters and reporting matches for the current mode.
        /// It runs on the worker thread, so every list change and count update is posted to lb's
        /// thread instead of being made directly.
        /// </summary>
        public void ScanFiles(string rootFolder, string fileExtension)
        {
            // An exception from listing this folder ends the scan of this folder and everything
            // left in it. It is logged, and the caller then carries on with the next sibling
            // folder. A file that can't be read is logged and skipped.
            try
            {
                string[] directories = Directory.GetDirectories(rootFolder);
                foreach (string directory in directories)
                {
                    ScanFiles(directory, fileExtension);
                    // Cancellation is checked only after a whole subfolder returns, so a request
                    // made mid-folder takes effect once that subtree is done; each level up the
                    // recursion then returns in turn.
                    if (AnalysisWorker.CancellationPending)
                    {
                        AnalysisWorker.Dispose();
                        return;
                    }
                }
                // fileExtension is a search pattern; AnalysisWorker_DoWork passes "*.*", so the
                // music and picture filters below do all the narrowing.
                string[] files = Directory.GetFiles(rootFolder, fileExtension);
                foreach (string filename in files)
                {
                    // EndsWith compares with case here, so only the lower-case extensions listed
                    // pass; for example "song.mp3" passes the music filter and "photo.png" does
                    // not.
                    if (btnMusic.Checked && (!filename.EndsWith(".wma") && !filename.EndsWith(".mp3")))
                    {
                        continue;
                    }
                    if (btnPictures.Checked && (!filename.EndsWith(".jpg") && !filename.EndsWith(".jpeg") && !filename.EndsWith(".png") && !filename.EndsWith(".gif")))
                    {
                        continue;
                    }
                    if (ignore_large_files)
                    {
                        FileInfo finfo = new FileInfo(filename);
                        // 104857600 bytes is 100 × 1024 × 1024, the 100 MiB of the boxLarge label;
                        // a file of exactly that size is still scanned because the test is
                        // strictly greater.
                        if (finfo.Length > 104857600)
                        {
                            continue;
                        }
                    }
                    string hash;
                    try
                    {
                        // A file that can't be hashed is logged and skipped before it is counted.
                        hash = GetMD5(filename);
                    }
                    catch (Exception ex)
                    {
                        API.write_error(ex);
                        continue;
                    }
                    if (boxDuplicates.Checked)
                    {
                        // Entries have the form "hash|path". Every digest string has 32
                        // characters, so StartsWith(hash) matches exactly the entries with that
                        // digest, and the break pairs the new file with the earliest one recorded.
                        // Example: a, b and c share digest h and are found in that order; b yields
                        // row (a, b) and c yields (a, c), not (b, c).
                        foreach (var value in hash_list)
                        {
                            if (value.StartsWith(hash))
                            {
                                // Replace strips "h|" off the stored entry, leaving the earlier
                                // path for the left column.
                                lb.BeginInvoke(new AddValue(AddItems), new object[2]
                                {
                                        value.Replace(hash + "|", ""),
                                        filename
                                });
                                break;
                            }
                        }
                        // The entry is added after the search, so a file never matches itself, and
                        // the Contains check keeps one entry per path. Both the search and
                        // Contains are linear, so total cost grows with the square of the number
                        // of files.
                        if (!hash_list.Contains(hash + "|" + filename))
                        {
                            hash_list.Add(hash + "|" + filename);
                        }
                    }
                    // In the file and checksum modes the left column holds a label, not a path,
                    // which is why disable_left_buttons keeps the left buttons off. Both sides are
                    // lower-cased, so a checksum typed in upper case still matches.
                    if (boxSpecify.Checked && hash.ToLower() == specific_hash.ToLower())
                    {
                        lb.BeginInvoke(new AddValue(AddItems), new object[2]
                        {
                                get_string("Duplicate of specified file:"),
                                filename
                        });
                    }
                    if (boxChecksum.Checked && hash.ToLower() == specific_hash.ToLower())
                    {
                        lb.BeginInvoke(new AddValue(AddItems), new object[2]
                        {
                                get_string("Duplicate of specified checksum:"),
                                filename
                        });
                    }
                    // Posted once per hashed file, whether or not it matched anything.
                    lb.BeginInvoke(new IncrementCount(AddToFileCount));
                }
            }
            catch (Exception ex)
            {
                API.write_error(ex);
            }
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke, so file_count is only ever changed there.
        /// After three posts the header reads "3 Files Scanned", since a whole double prints
        /// without decimals.
        /// </summary>
        private void AddToFileCount()
        {
            file_count += 1.0;
            lb.Columns[0].Text = file_count.ToString() + " " + get_string("Files Scanned");
        }

        /// <summary>
        /// Posted last by AnalysisWorker_DoWork, so it runs after every row and count queued before
        /// it.
        /// </summary>
        private void FinishScan()
        {
            scan_completed();
        }

        /// <summary>
        /// Runs on the UI thread after finished and cancelled scans alike. It re-enables the
        /// settings, enables Export, turns the menu item into an enabled Start Again and empties
        /// hash_list and the marquee.
        /// </summary>
        public void scan_completed()
        {
            GroupBox1.Enabled = true;
            btnScan.Text = "Scan for duplicates";
            btnBrowse.Enabled = true;
            ExportResultsToolStripMenuItem.Enabled = true;
            CancelScanToolStripMenuItem.Text = get_string("Start Again");
            CancelScanToolStripMenuItem.Enabled = true;
            hash_list.Clear();
            API.start_progress_marquee(false);
        }

        /// <summary>
        /// Adds one two-column row; a row whose two cells are equal is dropped.
        /// </summary>
        public void AddItems(string first, string second)
        {
            if (first != second)
            {
                string[] items = new string[2]
                {
                    first,
                    second
                };
                ListViewItem lvi = new ListViewItem(items);
                lb.Items.Add(lvi);
            }
        }

        /// <summary>
        /// Streams the file through MD5, so a large file is never read into memory whole, and
        /// returns the digest as 32 lower-case hex characters. Open and read errors reach the
        /// caller; ScanFiles logs them and skips the file.
        /// </summary>
        public string GetMD5(string filepath)
        {
            using (FileStream fs = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                using (MD5CryptoServiceProvider cryptoServiceProvider = new MD5CryptoServiceProvider())
                {
                    byte[] checksum = cryptoServiceProvider.ComputeHash(fs);
                    return ByteArrayToString(checksum);
                }
            }
        }

        /// <summary>
        /// Writes two hex digits per byte, so a 16-byte MD5 digest becomes 32 characters, the
        /// length btnSwitchToPathSelection_Click demands. "X2" pads and upper-cases, then the whole
        /// string is lower-cased: bytes 0x0A and 0xFF give "0aff".
        /// </summary>
        public string ByteArrayToString(byte[] arrInput)
        {
            StringBuilder sOutput = new StringBuilder(arrInput.Length * 2);
            for (int i = 0; i < arrInput.Length; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString().ToLower();
        }

        /// <summary>
        /// Shows the mode panel first, then hands the form to API.translate_form. The two menu
        /// texts are set through get_string afterwards, which the Cancel text check in
        /// CancelScanToolStripMenuItem_Click relies on.
        /// </summary>
        private void DuplicateFinder_Load(object sender, EventArgs e)
        {
            pnlMode.BringToFront();
            pnlMode.Dock = DockStyle.Fill;
            API.translate_form(this);
            CancelScanToolStripMenuItem.Text = get_string("Cancel");
            ExportResultsToolStripMenuItem.Text = get_string("Export Results");
        }

        /// <summary>
        /// Runs on the worker thread. FinishScan is posted after ScanFiles returns, whether the
        /// walk ended normally or by cancellation.
        /// </summary>
        private void AnalysisWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ScanFiles(txtPath.Text, "*.*");
            lb.BeginInvoke(new ProcessFinished(FinishScan));
        }

        /// <summary>
        /// Only an OK result replaces txtPath; whether the folder exists is checked later, when
        /// Scan is pressed.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = get_string("Please select the directory you wish to scan for duplicate files.");
            fbd.ShowNewFolderButton = false;
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                txtPath.Text = fbd.SelectedPath;
            }
        }

        /// <summary>
        /// Mirrors the box into ignore_large_files so the scan reads a plain field instead of the
        /// control.
        /// </summary>
        private void boxLarge_CheckedChanged(object sender, EventArgs e)
        {
            if (boxLarge.Checked)
            {
                ignore_large_files = true;
            }
            else
            {
                ignore_large_files = false;
            }
        }
        /// <summary>
        /// Duplicate mode uses neither input, so both are disabled and cleared. The handler does
        /// not read Checked, so it does the same work when its button is unchecked.
        /// </summary>
        private void boxDuplicates_CheckedChanged_1(object sender, EventArgs e)
        {
            Label3.Enabled = false;
            txtFilePath.Enabled = false;
            txtFilePath.Text = "";
            btnBrowseFile.Enabled = false;
            Label4.Enabled = false;
            txtHash.Enabled = false;
            txtHash.Text = "";
        }
        /// <summary>
        /// Enables only the file input; txtFilePath keeps any earlier text, and the hash box is
        /// disabled and cleared.
        /// </summary>
        private void boxSpecify_CheckedChanged_1(object sender, EventArgs e)
        {
            Label3.Enabled = true;
            txtFilePath.Enabled = true;
            btnBrowseFile.Enabled = true;
            Label4.Enabled = false;
            txtHash.Enabled = false;
            txtHash.Text = "";
        }
        /// <summary>
        /// Enables only the hash input; the file path is disabled and cleared, and txtHash keeps
        /// its text.
        /// </summary>
        private void boxChecksum_CheckedChanged_1(object sender, EventArgs e)
        {
            Label3.Enabled = false;
            txtFilePath.Enabled = false;
            txtFilePath.Text = "";
            btnBrowseFile.Enabled = false;
            Label4.Enabled = true;
            txtHash.Enabled = true;
        }
        /// <summary>
        /// Digest that the scan compares against in the file and checksum modes: either the typed
        /// text as entered or GetMD5's lower-case result. It stays null until Next is pressed in
        /// one of those modes.
        /// </summary>
        internal string specific_hash;
        /// <summary>
        /// Validates the input of the chosen mode, then moves on to the settings panel. On invalid
        /// input it shows a message, keeps the mode panel in front and returns without changing
        /// panels.
        /// </summary>
        private void btnSwitchToPathSelection_Click(object sender, EventArgs e)
        {
            if (boxChecksum.Checked)
            {
                // Only the length is checked: any 32 characters are accepted, and a string that is
                // not hex simply matches no file.
                if (txtHash.Text.Length == 32)
                {
                    specific_hash = txtHash.Text;
                    disable_left_buttons = true;
                }
                else
                {
                    MessageBox.Show(get_string("Please enter a valid MD5 checksum. Value must be exactly 32 characters in length"));
                    pnlMode.BringToFront();
                    pnlMode.Dock = DockStyle.Fill;
                    return;
                }
            }
            if (boxSpecify.Checked)
            {
                if (Microsoft.VisualBasic.FileIO.FileSystem.FileExists(txtFilePath.Text))
                {
                    // The chosen file is hashed here on the UI thread before any scan starts, so a
                    // large file holds the form until its digest is done.
                    specific_hash = GetMD5(txtFilePath.Text);
                    disable_left_buttons = true;
                }
                else
                {
                    MessageBox.Show(get_string("The specified file no longer exists."));
                    pnlMode.BringToFront();
                    pnlMode.Dock = DockStyle.Fill;
                    return;
                }
            }
            // Duplicate mode fills both columns with paths, so the left buttons may act on them.
            if (boxDuplicates.Checked)
            {
                disable_left_buttons = false;
            }
            pnlSettings.Dock = DockStyle.Fill;
            pnlSettings.BringToFront();
        }
        /// <summary>
        /// Puts the chosen file's path in txtFilePath; the file is hashed only when Next is
        /// pressed.
        /// </summary>
        private void btnBrowseFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = "C:\\";
            openFileDialog.Filter = "All files (*.*)|*.*";
            openFileDialog.FilterIndex = 2;
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                txtFilePath.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// The item's text decides the action: the translated "Cancel" asks the worker to stop, and
        /// any other text, such as "Start Again", clears the results and shows the mode panel.
        /// </summary>
        private void CancelScanToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (CancelScanToolStripMenuItem.Text == get_string("Cancel"))
            {
                // CancelAsync only raises CancellationPending; ScanFiles acts on it after the
                // current subfolder returns.
                AnalysisWorker.CancelAsync();
                AnalysisWorker.Dispose();
                CancelScanToolStripMenuItem.Text = get_string("Start Again");
                // The worker ends its current subtree first; scan_completed enables Start Again.
                CancelScanToolStripMenuItem.Enabled = false;
            }
            else
            {
                // Only the list is cleared; the settings and Export state stay as they are until
                // the next scan sets them.
                lb.Items.Clear();
                pnlMode.BringToFront();
            }
            // The marquee is stopped in both branches.
            API.start_progress_marquee(false);
        }

        private void ExportResultsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passes the list view as it stands, with both columns of every row.
            API.save_listview_to_log(lb);
        }

        /// <summary>
        /// Column 0 holds the earlier-found file of each pair.
        /// </summary>
        private void btnDeleteL_Click(object sender, EventArgs e)
        {
            delete_duplicate_files(0);
        }

        /// <summary>
        /// Column 1 holds the file that produced each match.
        /// </summary>
        private void btnDeleteR_Click(object sender, EventArgs e)
        {
            delete_duplicate_files(1);
        }

        /// <summary>
        /// Deletes the file in column index (0 = left, 1 = right) for every selected row. If
        /// File.Delete throws, the error is logged and the row stays in the list.
        /// </summary>
        private void delete_duplicate_files(int index)
        {
            Cursor = Cursors.WaitCursor;
            int i = 0;
            // Both delete buttons are off during the loop, so a click handled inside DoEvents
            // can't start a second pass.
            btnDeleteL.Enabled = false;
            btnDeleteR.Enabled = false;
            // The rows are copied to an ArrayList first, because removing a row from lb.Items
            // while enumerating it directly would break the loop.
            foreach (ListViewItem item in new System.Collections.ArrayList(lb.Items))
            {
                string filename = item.SubItems[index].Text;
                if (item.Selected)
                {
                    i++;
                    try
                    {
                        File.Delete(filename);
                        item.Remove();
                    }
                    catch (Exception ex)
                    {
                        API.write_error(ex);
                    }
                }
                // i counts only selected rows, so the UI gets a DoEvents pass after every 101
                // selected rows, for example twice for 250.
                if (i > 100)
                {
                    Application.DoEvents();
                    i = 0;
                }
            }
            // The left button stays off in the file and checksum modes, whose left column holds a
            // label.
            btnDeleteL.Enabled = !disable_left_buttons;
            btnDeleteR.Enabled = true;
            Cursor = Cursors.Default;
        }

        private void btnViewL_Click(object sender, EventArgs e)
        {
            open_containing_folder(0);
        }

        private void btnViewR_Click(object sender, EventArgs e)
        {
            open_containing_folder(1);
        }

        /// <summary>
        /// Opens the folder of each selected row's file in the given column. One try surrounds the
        /// whole loop, so the first failure stops the remaining rows and shows a single alert.
        /// </summary>
        private void open_containing_folder(int index)
        {
            try
            {
                foreach (ListViewItem item in lb.Items)
                {
                    string filename = item.SubItems[index].Text;
                    if (item.Selected)
                    {
                        // Process.Start with a directory path opens that folder in the shell's
                        // default handler.
                        Process.Start(Path.GetDirectoryName(filename));
                    }
                }
            }
            catch (Exception ex)
            {
                API.write_error(ex);
                API.display_tooltip_alert(get_string("The file or folder specified may no longer exist."));
            }
        }

        /// <summary>
        /// "hash|path" entries for the running scan, written only by the worker between the clears
        /// in btnScan_Click and scan_completed.
        /// </summary>
        private List<string> hash_list;
        /// <summary>
        /// Copy of boxLarge, read by the worker.
        /// </summary>
        private bool ignore_large_files;
        /// <summary>
        /// Number of files hashed so far; changed only on the UI thread.
        /// </summary>
        private double file_count;

        /// <summary>
        /// With any row selected, the right buttons turn on, and the left ones only when
        /// disable_left_buttons is false; with no selection, all four go off.
        /// </summary>
        private void lb_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lb.SelectedItems.Count > 0)
            {
                btnDeleteR.Enabled = true;
                btnViewR.Enabled = true;
                if (!disable_left_buttons)
                {
                    btnViewL.Enabled = true;
                    btnDeleteL.Enabled = true;
                }
                return;
            }
            btnDeleteL.Enabled = false;
            btnViewL.Enabled = false;
            btnDeleteR.Enabled = false;
            btnViewR.Enabled = false;
        }

        /// <summary>
        /// Returns to the mode panel; the settings panel keeps its values for the next pass.
        /// </summary>
        private void btnBack_Click(object sender, EventArgs e)
        {
            pnlMode.BringToFront();
            pnlMode.Dock = DockStyle.Fill;
        }
        /// <summary>
        /// True in the file and checksum modes, where the left column holds a label and not a path,
        /// so the left View and Delete buttons stay disabled.
        /// </summary>
        private bool disable_left_buttons;
    }
}
