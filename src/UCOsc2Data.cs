/*
 * Shows scope channel data in a DataGridView running in virtual mode, so cells are filled on
 * demand through CellValueNeeded instead of being stored in the grid. The constructor hooks the
 * view's channel events and adds the fixed Sample and Time columns. It then runs the channel-add
 * handler for each channel that already exists, so those channels get columns too. Finally it
 * calls the color, data, config and view handlers once, so the grid starts filled before any model
 * event arrives. Moving the mouse into or out of the grid toggles a highlight through DoHL.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCOsc2Data : UserControl
    {
        /// <summary>
        /// The three timers are created with Enabled left at its default of false, so their Tick
        /// handlers run only after something starts them.
        /// </summary>
        private System.Windows.Forms.Timer tmrView;
        private System.Windows.Forms.Timer tmrData;
        private System.Windows.Forms.Timer tmrHL;
        public DataGridView dgv;
        private System.ComponentModel.IContainer components;
        OOScopeControl Ctrl;
        OOScopeViewMode View;
        // css stuff
        DataGridViewCellStyle css;
        // events
        SimpleEvent pEventData, pEventView, pEventConfig;
        SimpleEventObject pEventAdd, pEventRemove;
        SimpleEvent pEventColor;

        #region Constructor

        public UCOsc2Data(OOScopeControl Ctrl, OOScopeViewMode View)
        {
            // Stays false until every step has run; if anything throws, the finally block disposes
            // the partly built control.
            bool fConstructed = false;
            try
            {
                this.Ctrl = Ctrl;
                this.View = View;

                InitializeComponent();

                // so we can modify css column colors
                css = new DataGridViewCellStyle(dgv.DefaultCellStyle);

                // the next 4 we use to update our cells
                View.pChannels.EventData += pEventData = new SimpleEvent(OnData);
                View.ViewOn.EventView += pEventView = new SimpleEvent(OnView);
                View.pChannels.EventConfig += pEventConfig = new SimpleEvent(OnConfig);
                // One delegate serves both config and plot changes, so either event refreshes the
                // grid through OnConfig.
                View.pChannels.EventPlot += pEventConfig;

                // channel events for dynamic columns
                View.pChannels.EventChannelAdd += pEventAdd = new SimpleEventObject(DoEventChannelAdd);
                View.pChannels.EventChannelRemove += pEventRemove = new SimpleEventObject(DoEventChannelRemove);

                // color change for column colors
                View.pChannels.EventColor += pEventColor = new SimpleEvent(DoEventColor);

                // static columns
                dgv.Columns.Add("Sample", "Sample");
                dgv.Columns.Add("Time", "Time (s)");

                // Sorting is turned off on the fixed columns so a header click can't reorder the
                // rows.
                dgv.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
                dgv.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;

                // so we can get help, different prefix for exporting locally
                Utils.Helper.Add(dgv, "osc.view.data");

                //  So get events for any channels that were already instantiated.
                for (int i = 0; i < View.pChannels.Count; i++)
                    DoEventChannelAdd(View.pChannels[i]);

                // tell us how big to be
                Dock = DockStyle.Fill;

                // first color and data event
                DoEventColor();
                // Color runs after every existing channel has its column, so each column picks up
                // its color; the data, config and view handlers then fill the grid once.
                OnData();
                OnConfig();
                OnView();
                fConstructed = true;
            }
            finally
            {
                if (!fConstructed)
                    base.Dispose(true);
            }
        }

        #endregion
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.tmrView = new System.Windows.Forms.Timer(this.components);
            this.tmrData = new System.Windows.Forms.Timer(this.components);
            this.tmrHL = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeRows = false;
            this.dgv.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv.Location = new System.Drawing.Point(0, 0);
            this.dgv.Name = "dgv";
            this.dgv.RowHeadersVisible = false;
            this.dgv.RowHeadersWidth = 60;
            this.dgv.RowTemplate.ReadOnly = true;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.Size = new System.Drawing.Size(232, 254);
            this.dgv.TabIndex = 0;
            this.dgv.VirtualMode = true;
            this.dgv.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.dataGridView1_CellValueNeeded);
            this.dgv.MouseLeave += new System.EventHandler(this.dataGridView1_MouseLeave);
            this.dgv.SelectionChanged += new System.EventHandler(this.dataGridView1_SelectionChanged);
            this.dgv.MouseEnter += new System.EventHandler(this.dataGridView1_MouseEnter);
            // 
            // tmrView
            // 
            this.tmrView.Tick += new System.EventHandler(this.tmrView_Tick);
            // 
            // tmrData
            // 
            this.tmrData.Tick += new System.EventHandler(this.tmrData_Tick);
            // 
            // tmrHL
            // 
            this.tmrHL.Tick += new System.EventHandler(this.tmrHL_Tick);
            // 
            // UCOsc2Data
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgv);
            this.Name = "UCOsc2Data";
            this.Size = new System.Drawing.Size(232, 254);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private void dataGridView1_MouseEnter(object sender, EventArgs e)
        {
            // Entering the grid turns the highlight on, and leaving it turns the highlight off
            // again.
            DoHL(true);
        }

        private void dataGridView1_MouseLeave(object sender, EventArgs e)
        {
            DoHL(false);
        }

        #region Destructor

        protected override void Dispose(bool disposing)
        {
            // do our destruction stuff here
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    // call the base destructor
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        #endregion
    }
}
