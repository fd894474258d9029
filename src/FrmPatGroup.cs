/*
 * Dialog that creates or edits a channel group in the channels collection. With a null chnl it
 * sets up a new bus; when chnl has a Pins list it loads the bus's pins, format, endianness and
 * LSB; when Pins is null it switches to single-bit mode. In single-bit mode the bus controls are
 * hidden and lstBus2 becomes a single-choice pin picker. In both lists, A selects every item, and
 * Insert or Delete call the add or remove button handler.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class FrmPatGroup : System.Windows.Forms.Form
    {
        System.Windows.Forms.Button btnOk;
        System.Windows.Forms.Button btnCancel;
        System.Windows.Forms.ComboBox cboFormat;
        System.Windows.Forms.ComboBox cboEndian;
        System.Windows.Forms.Label lblFormat;
        System.Windows.Forms.TextBox txtName;
        System.Windows.Forms.Label lblLSB;
        System.Windows.Forms.Label lblMSB;
        System.Windows.Forms.NumericUpDown numMSB;
        System.Windows.Forms.NumericUpDown numLSB;
        System.Windows.Forms.Label lblEndian;
        System.Windows.Forms.Label lblName;
        System.Windows.Forms.TableLayoutPanel tlp;
        System.Windows.Forms.ListBox lstBus;
        System.Windows.Forms.ToolStrip tls;
        System.Windows.Forms.ToolStripButton btnBusAdd;
        System.Windows.Forms.ToolStripButton btnBusRem;
        System.Windows.Forms.ToolStripButton btnBusUp;
        System.Windows.Forms.ToolStripButton btnBusDown;
        System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        System.Windows.Forms.ListBox lstBus2;
        System.Windows.Forms.TableLayoutPanel tlpm;
        System.Windows.Forms.Label lblBus2;
        System.Windows.Forms.Label lblBus;
        System.Windows.Forms.CheckBox chkAnalog;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Collection being edited; the constructor reads its FreePins counts and GetFreeName from
        /// it.
        /// </summary>
        OODigChannels channels;
        /// <summary>
        /// Channel under edit: null means a new bus, and a null Pins list means a single-bit
        /// channel.
        /// </summary>
        OODigChannel chnl;
        /// <summary>
        /// Stored from the constructor argument.
        /// </summary>
        int idxInsert;
        int pBusDrag;

        public unsafe FrmPatGroup(OODigChannels channels, OODigChannel chnl, int idxInsert)
        {
            string szPin;
            byte cChannel;
            int iPos;
            string szPin2 = null;
            string szPin3 = null;
            bool fInited = false;
            try
            {
                this.channels = channels;
                this.chnl = chnl;
                this.idxInsert = idxInsert;

                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                // Images from Utils.imgList replace the ones loaded by InitializeComponent, so
                // this must run after it.
                Icon = Utils.imgList.DigiIcon;

                btnBusAdd.Image = Utils.imgList["right"];
                btnBusRem.Image = Utils.imgList["left"];
                btnBusUp.Image = Utils.imgList["up"];
                btnBusDown.Image = Utils.imgList["down"];

                if (chnl != null)
                {
                    Text = "Edit \"" + chnl.Name + "\"";
                    txtName.Text = chnl.Name;
                    if (chnl.Pins != null)
                    {
                        chkAnalog.Checked = chnl.AnalogShow;
                        // The Format value is cast straight to an index, so its order must match
                        // the cboFormat items.
                        cboFormat.SelectedIndex = (int)chnl.Bus.Format;
                        cboEndian.SelectedIndex = chnl.Bus.Endianness;
                        // Pins are added from last to first, so the last pin in chnl.Pins is shown
                        // at the top of lstBus.
                        for (iPos = chnl.Pins.Count - 1; iPos >= 0; iPos--)
                        {
                            int pinPos = chnl.Pins[iPos].Pin;
                            // A negative pin number is shown as "ND" instead of a number.
                            szPin = pinPos < 0 ? "ND" : pinPos.ToString();
                            szPin2 = string.Format("DIO {0} ", szPin);
                            lstBus.Items.Add(szPin2);
                        }
                        Utils.NumValue(numLSB, chnl.Bus.LSB);
                    }
                    else
                    {
                        // single bit
                        tlp.ColumnStyles[1].Width = 0;
                        tlp.ColumnStyles[2].Width = 0;
                        lstBus.Visible = false;
                        tls.Visible = false;
                        lblBus.Visible = false;
                        chkAnalog.Visible = false;
                        lblFormat.Visible = false;
                        cboFormat.Visible = false;
                        lblEndian.Visible = false;
                        cboEndian.Visible = false;
                        lblMSB.Visible = false;
                        numMSB.Visible = false;
                        lblLSB.Visible = false;
                        numLSB.Visible = false;

                        lblBus2.Text = "Pin";
                        lstBus2.SelectionMode = SelectionMode.One;
                        lstBus2.BackColor = SystemColors.Window;
                        lstBus2.Items.Clear();
                        // The exact type is compared, so a subclass of OOPatChannels takes the
                        // else branch. The byte read from OOControl.dinstinfo sets how many pins
                        // are listed.
                        if(channels.GetType() == typeof(OOPatChannels))
                            cChannel = *((byte*)OOControl.dinstinfo + 2135);
                        else
                            cChannel = *((byte*)OOControl.dinstinfo + 2136);
                        for (iPos = cChannel - 1; iPos >= 0; iPos--)
                        {
                            szPin3 = string.Format("DIO {0} ", iPos);
                            // A pin is marked used if two or more channels hold it, or if one
                            // channel holds it and that is not this channel's own pin.
                            if (channels.FreePins[iPos] > 1 || (channels.FreePins[iPos] == 1 && chnl.Pin != iPos))
                                szPin3 += " (used)";
                            lstBus2.Items.Add(szPin3);
                        }
                        lstBus2.Items.Add("none");
                        if (chnl.Pin < 0)
                            lstBus2.SelectedIndex = lstBus2.Items.Count - 1;
                        else if( chnl.Pin < (lstBus2.Items.Count-1))
                            lstBus2.SelectedIndex = lstBus2.Items.Count - chnl.Pin -2;
                        // Integer arithmetic, so a width of 250 becomes 187.
                        Width = Width * 3 / 4;
                    }
                }
                else
                {
                    // A new bus gets a free name based on "Bus", format index 1 ("Decimal") and
                    // endianness index 0 ("LSB").
                    txtName.Text = channels.GetFreeName("Bus");
                    cboFormat.SelectedIndex = 1;
                    cboEndian.SelectedIndex = 0;
                }

                BuildBusList2();

                fInited = true;
            }
            finally
            {
                // If any step above throws, the form is disposed before the exception leaves the
                // constructor.
                if (!fInited)
                    Dispose(true);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmPatGroup));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.cboFormat = new System.Windows.Forms.ComboBox();
            this.lblFormat = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.tlp = new System.Windows.Forms.TableLayoutPanel();
            this.lstBus = new System.Windows.Forms.ListBox();
            this.tls = new System.Windows.Forms.ToolStrip();
            this.btnBusAdd = new System.Windows.Forms.ToolStripButton();
            this.btnBusRem = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnBusUp = new System.Windows.Forms.ToolStripButton();
            this.btnBusDown = new System.Windows.Forms.ToolStripButton();
            this.lstBus2 = new System.Windows.Forms.ListBox();
            this.lblBus2 = new System.Windows.Forms.Label();
            this.lblBus = new System.Windows.Forms.Label();
            this.tlpm = new System.Windows.Forms.TableLayoutPanel();
            this.cboEndian = new System.Windows.Forms.ComboBox();
            this.lblEndian = new System.Windows.Forms.Label();
            this.lblMSB = new System.Windows.Forms.Label();
            this.lblLSB = new System.Windows.Forms.Label();
            this.numMSB = new System.Windows.Forms.NumericUpDown();
            this.numLSB = new System.Windows.Forms.NumericUpDown();
            this.chkAnalog = new System.Windows.Forms.CheckBox();
            this.tlp.SuspendLayout();
            this.tls.SuspendLayout();
            this.tlpm.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMSB)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLSB)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(130, 309);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 3, 15, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(70, 23);
            this.btnCancel.TabIndex = 21;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOk.Location = new System.Drawing.Point(0, 309);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(70, 23);
            this.btnOk.TabIndex = 20;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.button2_Click);
            // 
            // cboFormat
            // 
            this.cboFormat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cboFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboFormat.FormattingEnabled = true;
            this.cboFormat.Items.AddRange(new object[] {
            "Binary",
            "Decimal",
            "Hexadecimal",
            "Vector",
            "Sign and Magnitude",
            "Ones complement",
            "Two\'s complement"});
            this.cboFormat.Location = new System.Drawing.Point(71, 200);
            this.cboFormat.Name = "cboFormat";
            this.cboFormat.Size = new System.Drawing.Size(118, 21);
            this.cboFormat.TabIndex = 24;
            this.cboFormat.SelectedIndexChanged += new System.EventHandler(this.cboFormat_SelectedIndexChanged);
            // 
            // lblFormat
            // 
            this.lblFormat.AutoSize = true;
            this.lblFormat.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblFormat.Location = new System.Drawing.Point(3, 197);
            this.lblFormat.Name = "lblFormat";
            this.lblFormat.Size = new System.Drawing.Size(42, 27);
            this.lblFormat.TabIndex = 25;
            this.lblFormat.Text = "Format:";
            this.lblFormat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(71, 3);
            this.txtName.MaxLength = 16;
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(122, 20);
            this.txtName.TabIndex = 24;
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblName.Location = new System.Drawing.Point(3, 0);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(38, 26);
            this.lblName.TabIndex = 23;
            this.lblName.Text = "Name:";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tlp
            // 
            this.tlp.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlp.ColumnCount = 3;
            this.tlpm.SetColumnSpan(this.tlp, 2);
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tlp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tlp.Controls.Add(this.lstBus, 2, 1);
            this.tlp.Controls.Add(this.tls, 1, 1);
            this.tlp.Controls.Add(this.lstBus2, 0, 1);
            this.tlp.Controls.Add(this.lblBus2, 0, 0);
            this.tlp.Controls.Add(this.lblBus, 2, 0);
            this.tlp.Location = new System.Drawing.Point(3, 29);
            this.tlp.Name = "tlp";
            this.tlp.RowCount = 2;
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlp.Size = new System.Drawing.Size(216, 142);
            this.tlp.TabIndex = 26;
            // 
            // lstBus
            // 
            this.lstBus.AllowDrop = true;
            this.lstBus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstBus.FormattingEnabled = true;
            this.lstBus.IntegralHeight = false;
            this.lstBus.Location = new System.Drawing.Point(123, 13);
            this.lstBus.Margin = new System.Windows.Forms.Padding(0);
            this.lstBus.Name = "lstBus";
            this.lstBus.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstBus.Size = new System.Drawing.Size(93, 129);
            this.lstBus.TabIndex = 0;
            this.lstBus.DragOver += new System.Windows.Forms.DragEventHandler(this.lstBus_DragOver);
            this.lstBus.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstBus_DragDrop);
            this.lstBus.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.lstBus_PreviewKeyDown);
            this.lstBus.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstBus_MouseDown);
            // 
            // tls
            // 
            this.tls.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tls.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnBusAdd,
            this.btnBusRem,
            this.toolStripSeparator2,
            this.btnBusUp,
            this.btnBusDown});
            this.tls.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.tls.Location = new System.Drawing.Point(93, 13);
            this.tls.Name = "tls";
            this.tls.Size = new System.Drawing.Size(30, 100);
            this.tls.TabIndex = 2;
            this.tls.Text = "toolStrip2";
            // 
            // btnBusAdd
            // 
            this.btnBusAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBusAdd.Image = ((System.Drawing.Image)(resources.GetObject("btnBusAdd.Image")));
            this.btnBusAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBusAdd.Name = "btnBusAdd";
            this.btnBusAdd.Size = new System.Drawing.Size(28, 20);
            this.btnBusAdd.Text = ">>";
            this.btnBusAdd.ToolTipText = "Add selected signals (Insert)";
            this.btnBusAdd.Click += new System.EventHandler(this.btnBusAdd_Click);
            // 
            // btnBusRem
            // 
            this.btnBusRem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBusRem.Image = ((System.Drawing.Image)(resources.GetObject("btnBusRem.Image")));
            this.btnBusRem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBusRem.Name = "btnBusRem";
            this.btnBusRem.Size = new System.Drawing.Size(28, 20);
            this.btnBusRem.Text = "<<";
            this.btnBusRem.ToolTipText = "Remove selected signals (Del)";
            this.btnBusRem.Click += new System.EventHandler(this.btnBusRem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(28, 6);
            // 
            // btnBusUp
            // 
            this.btnBusUp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBusUp.Image = ((System.Drawing.Image)(resources.GetObject("btnBusUp.Image")));
            this.btnBusUp.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBusUp.Name = "btnBusUp";
            this.btnBusUp.Size = new System.Drawing.Size(28, 20);
            this.btnBusUp.Text = "^";
            this.btnBusUp.ToolTipText = "Move selected signals up (Right mouse button drag)";
            this.btnBusUp.Click += new System.EventHandler(this.btnBusUp_Click);
            // 
            // btnBusDown
            // 
            this.btnBusDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBusDown.Image = ((System.Drawing.Image)(resources.GetObject("btnBusDown.Image")));
            this.btnBusDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBusDown.Name = "btnBusDown";
            this.btnBusDown.Size = new System.Drawing.Size(28, 20);
            this.btnBusDown.Text = "v";
            this.btnBusDown.ToolTipText = "Move selected signals up (Right mouse button drag)";
            this.btnBusDown.Click += new System.EventHandler(this.btnBusDown_Click);
            // 
            // lstBus2
            // 
            this.lstBus2.AllowDrop = true;
            this.lstBus2.BackColor = System.Drawing.SystemColors.Control;
            this.lstBus2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstBus2.FormattingEnabled = true;
            this.lstBus2.IntegralHeight = false;
            this.lstBus2.Location = new System.Drawing.Point(0, 13);
            this.lstBus2.Margin = new System.Windows.Forms.Padding(0);
            this.lstBus2.Name = "lstBus2";
            this.lstBus2.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstBus2.Size = new System.Drawing.Size(93, 129);
            this.lstBus2.TabIndex = 1;
            this.lstBus2.DragOver += new System.Windows.Forms.DragEventHandler(this.lstBus2_DragOver);
            this.lstBus2.SelectedIndexChanged += new System.EventHandler(this.lstBus2_SelectedIndexChanged);
            this.lstBus2.DragDrop += new System.Windows.Forms.DragEventHandler(this.lstBus2_DragDrop);
            this.lstBus2.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.lstBus2_PreviewKeyDown);
            this.lstBus2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstBus2_MouseDown);
            // 
            // lblBus2
            // 
            this.lblBus2.AutoSize = true;
            this.lblBus2.Location = new System.Drawing.Point(0, 0);
            this.lblBus2.Margin = new System.Windows.Forms.Padding(0);
            this.lblBus2.Name = "lblBus2";
            this.lblBus2.Size = new System.Drawing.Size(53, 13);
            this.lblBus2.TabIndex = 4;
            this.lblBus2.Text = "Available:";
            // 
            // lblBus
            // 
            this.lblBus.AutoSize = true;
            this.lblBus.Location = new System.Drawing.Point(123, 0);
            this.lblBus.Margin = new System.Windows.Forms.Padding(0);
            this.lblBus.Name = "lblBus";
            this.lblBus.Size = new System.Drawing.Size(52, 13);
            this.lblBus.TabIndex = 0;
            this.lblBus.Text = "Selected:";
            // 
            // tlpm
            // 
            this.tlpm.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpm.ColumnCount = 2;
            this.tlpm.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpm.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpm.Controls.Add(this.cboEndian, 1, 4);
            this.tlpm.Controls.Add(this.cboFormat, 1, 3);
            this.tlpm.Controls.Add(this.tlp, 0, 1);
            this.tlpm.Controls.Add(this.txtName, 1, 0);
            this.tlpm.Controls.Add(this.lblFormat, 0, 3);
            this.tlpm.Controls.Add(this.lblName, 0, 0);
            this.tlpm.Controls.Add(this.lblEndian, 0, 4);
            this.tlpm.Controls.Add(this.lblMSB, 0, 5);
            this.tlpm.Controls.Add(this.lblLSB, 0, 6);
            this.tlpm.Controls.Add(this.numMSB, 1, 5);
            this.tlpm.Controls.Add(this.numLSB, 1, 6);
            this.tlpm.Controls.Add(this.chkAnalog, 0, 2);
            this.tlpm.Location = new System.Drawing.Point(0, 0);
            this.tlpm.Name = "tlpm";
            this.tlpm.RowCount = 7;
            this.tlpm.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpm.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpm.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpm.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpm.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpm.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpm.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpm.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpm.Size = new System.Drawing.Size(222, 303);
            this.tlpm.TabIndex = 27;
            // 
            // cboEndian
            // 
            this.cboEndian.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cboEndian.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboEndian.FormattingEnabled = true;
            this.cboEndian.Items.AddRange(new object[] {
            "LSB",
            "MSB"});
            this.cboEndian.Location = new System.Drawing.Point(71, 227);
            this.cboEndian.Name = "cboEndian";
            this.cboEndian.Size = new System.Drawing.Size(118, 21);
            this.cboEndian.TabIndex = 30;
            this.cboEndian.SelectedIndexChanged += new System.EventHandler(this.cboEndian_SelectedIndexChanged);
            // 
            // lblEndian
            // 
            this.lblEndian.AutoSize = true;
            this.lblEndian.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblEndian.Location = new System.Drawing.Point(3, 224);
            this.lblEndian.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblEndian.Name = "lblEndian";
            this.lblEndian.Size = new System.Drawing.Size(65, 27);
            this.lblEndian.TabIndex = 27;
            this.lblEndian.Text = "Endianness:";
            this.lblEndian.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMSB
            // 
            this.lblMSB.AutoSize = true;
            this.lblMSB.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblMSB.Location = new System.Drawing.Point(3, 251);
            this.lblMSB.Name = "lblMSB";
            this.lblMSB.Size = new System.Drawing.Size(33, 26);
            this.lblMSB.TabIndex = 28;
            this.lblMSB.Text = "MSB:";
            this.lblMSB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblLSB
            // 
            this.lblLSB.AutoSize = true;
            this.lblLSB.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblLSB.Location = new System.Drawing.Point(3, 277);
            this.lblLSB.Name = "lblLSB";
            this.lblLSB.Size = new System.Drawing.Size(30, 26);
            this.lblLSB.TabIndex = 29;
            this.lblLSB.Text = "LSB:";
            this.lblLSB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numMSB
            // 
            this.numMSB.Location = new System.Drawing.Point(71, 254);
            this.numMSB.Maximum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this.numMSB.Minimum = new decimal(new int[] {
            31,
            0,
            0,
            -2147483648});
            this.numMSB.Name = "numMSB";
            this.numMSB.Size = new System.Drawing.Size(120, 20);
            this.numMSB.TabIndex = 34;
            this.numMSB.ValueChanged += new System.EventHandler(this.numMSB_ValueChanged);
            this.numMSB.LostFocus += new System.EventHandler(Utils.NumTyped);
            // 
            // numLSB
            // 
            this.numLSB.Location = new System.Drawing.Point(71, 280);
            this.numLSB.Maximum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this.numLSB.Minimum = new decimal(new int[] {
            31,
            0,
            0,
            -2147483648});
            this.numLSB.Name = "numLSB";
            this.numLSB.Size = new System.Drawing.Size(120, 20);
            this.numLSB.TabIndex = 35;
            this.numLSB.ValueChanged += new System.EventHandler(this.numLSB_ValueChanged);
            this.numLSB.LostFocus += new System.EventHandler(Utils.NumTyped);
            // 
            // chkAnalog
            // 
            this.chkAnalog.AutoSize = true;
            this.tlpm.SetColumnSpan(this.chkAnalog, 2);
            this.chkAnalog.Location = new System.Drawing.Point(3, 177);
            this.chkAnalog.Name = "chkAnalog";
            this.chkAnalog.Size = new System.Drawing.Size(158, 17);
            this.chkAnalog.TabIndex = 36;
            this.chkAnalog.Text = "Show analog representation";
            this.chkAnalog.UseVisualStyleBackColor = true;
            // 
            // FrmPatGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(224, 344);
            this.Controls.Add(this.tlpm);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "FrmPatGroup";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Bus";
            this.Shown += new System.EventHandler(this.FrmPatGroup_Shown);
            this.tlp.ResumeLayout(false);
            this.tlp.PerformLayout();
            this.tls.ResumeLayout(false);
            this.tls.PerformLayout();
            this.tlpm.ResumeLayout(false);
            this.tlpm.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numMSB)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLSB)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Prefix match. Because items end in a space, a prefix such as "DIO 1 " does not match
        /// "DIO 10 ".
        /// </summary>
        bool BusContains(string sz)
        {
            int iBus;

            for (iBus = 0; iBus < lstBus.Items.Count; iBus++)
            {
                if (lstBus.Items[iBus].ToString().StartsWith(sz))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// An out-of-range idx gives false. Both operands are typed object, so == compares
        /// references, not text.
        /// </summary>
        bool IsBusSelected(int idx)
        {
            int iSel;

            if (idx >= 0 && idx < lstBus.Items.Count)
            {
                for (iSel = 0; iSel < lstBus.SelectedItems.Count; iSel++)
                {
                    if (lstBus.Items[idx] == lstBus.SelectedItems[iSel])
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing in single-bit mode. The key code is masked, so A with any modifier selects
        /// every item.
        /// </summary>
        private void lstBus_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            int iSel;

            if (chnl != null && chnl.Pins == null)
                return;

            if ((e.KeyCode & Keys.KeyCode) == Keys.A)
            {
                for (iSel = 0; iSel < lstBus.Items.Count; iSel++)
                    lstBus.SetSelected(iSel, true);
            }
            else if (e.KeyCode == Keys.Insert || e.KeyCode == Keys.Delete)
            {
                // Insert and Delete both remove the selected pins from the bus.
                btnBusRem_Click(null, null);
            }
        }

        private void lstBus2_PreviewKeyDown(object sender, System.Windows.Forms.PreviewKeyDownEventArgs e)
        {
            int iSel;

            if (chnl != null && chnl.Pins == null)
                return;

            if ((e.KeyCode & Keys.KeyCode) == Keys.A)
            {
                for (iSel = 0; iSel < lstBus2.Items.Count; iSel++)
                    lstBus2.SetSelected(iSel, true);
            }
            else if (e.KeyCode == Keys.Insert || e.KeyCode == Keys.Delete)
            {
                // Insert and Delete both add the selected available pins to the bus.
                btnBusAdd_Click(null, null);
            }
        }

        private void FrmPatGroup_Shown(object sender, System.EventArgs e)
        {

        }
    }
}
