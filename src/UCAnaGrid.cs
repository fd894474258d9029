/*
 * Hosts a read-only virtual DataGridView whose cell values come from the derived class through
 * dgv_CellValueNeeded. Every change source that affects rows feeds one handler, OnView. Colour and
 * style changes skip the timer and reach the grid at once through DoEventColor. Dispose detaches
 * every handler before the base control is torn down.
 */
using System;
using System.Windows.Forms;

namespace Instrumentation
{
    /// <summary>
    /// The grid a data or events view of a digital view is shown in. It follows the view's data,
    /// configuration, zoom, time base and position and its channels' list, colours and font;
    /// changes are collected by a short timer so a burst of events builds the rows (DoRows) once.
    /// </summary>
    public abstract class UCAnaGrid : UserControl
    {
        public DataGridView dgv;
        private System.Windows.Forms.Timer tmrView;
        private System.ComponentModel.IContainer components;
        protected OODigView view;
        protected OODigChannels channels;
        /// <summary>
        /// Non-null only when the channels are analog; only then is their data event followed.
        /// </summary>
        OOAnaChannels anaChannels;
        /// <summary>
        /// Kept so release detaches from exactly the objects the constructor attached to.
        /// </summary>
        OOValue timeBase, timePosition;
        /// <summary>
        /// Held so the same handlers added in the constructor can be removed in ReleaseResources.
        /// </summary>
        SimpleEvent pEventView, pEventColor;
        SimpleEventInt2 pEventAdd, pEventRem;

        #region Constructor

        /// <summary>
        /// The rows are built by the derived view's constructor, once its columns stand.
        /// </summary>
        protected UCAnaGrid(OODigView view)
        {
            // If any step throws, the finally disposes the base control, and the exception still
            // reaches the caller.
            bool fConstructed = false;
            try
            {
                this.view = view;
                this.channels = view.channels;
                this.anaChannels = this.channels as OOAnaChannels;

                InitializeComponent();

                // new data, a changed configuration and a zoom all change the rows shown
                pEventView = new SimpleEvent(OnView);
                // One handler serves all of these sources, so each of them only restarts the
                // timer.
                channels.EventView += pEventView;
                channels.EventConfig += pEventView;
                view.EventZoom += pEventView;
                // the time base and position move the samples a view shows
                timeBase = channels.TimeBase;
                timePosition = channels.TimePosition;
                if (timeBase != null)
                    timeBase.Event += pEventView;
                if (timePosition != null)
                    timePosition.Event += pEventView;
                if (anaChannels != null)
                    anaChannels.EventData += pEventView;
                pEventAdd = new SimpleEventInt2(OnChannelAddRem);
                channels.EventAdd += pEventAdd;
                pEventRem = new SimpleEventInt2(OnChannelAddRem);
                channels.EventRem += pEventRem;

                pEventColor = new SimpleEvent(DoEventColor);
                channels.EventColor += pEventColor;
                if (channels.DrawStyle != null)
                    channels.DrawStyle.EventStyle += pEventColor;

                Dock = DockStyle.Fill;

                // Applies the channels' colours and font at once, before any colour event arrives.
                DoEventColor();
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.tmrView = new System.Windows.Forms.Timer(this.components);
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
            this.dgv.ReadOnly = true;
            this.dgv.RowHeadersVisible = false;
            this.dgv.RowTemplate.ReadOnly = true;
            this.dgv.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgv.Size = new System.Drawing.Size(232, 254);
            this.dgv.TabIndex = 0;
            this.dgv.VirtualMode = true;
            this.dgv.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.dgv_CellValueNeeded);
            // 
            // tmrView
            // 
            this.tmrView.Interval = 50;
            this.tmrView.Tick += new System.EventHandler(this.tmrView_Tick);
            // 
            // UCAnaGrid
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgv);
            this.Name = "UCAnaGrid";
            this.Size = new System.Drawing.Size(232, 254);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        /* ---------------------------------------------------------------- */

        /// <summary>
        /// Builds the columns and rows from the samples the view shows.
        /// </summary>
        protected abstract void DoRows();

        protected abstract void dgv_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e);

        /// <summary>
        /// Each call restarts the 50 ms timer: ten events 10 ms apart give one DoRows, about 50 ms
        /// after the last. After release the timer is null and calls do nothing.
        /// </summary>
        void OnView()
        {
            if (tmrView == null)
                return;
            tmrView.Stop();
            tmrView.Start();
        }

        /// <summary>
        /// Which channel or pin changed does not matter; the whole table is rebuilt.
        /// </summary>
        void OnChannelAddRem(int ch, int pin)
        {
            OnView();
        }

        private void tmrView_Tick(object sender, EventArgs e)
        {
            // The timer is stopped first so DoRows runs once per burst and the timer stays idle
            // until the next event.
            tmrView.Stop();
            DoRows();
        }

        void DoEventColor()
        {
            if (channels == null)
                return;
            if (channels.DrawBack != null)
            {
                dgv.BackgroundColor = channels.DrawBack.color;
                dgv.DefaultCellStyle.BackColor = channels.DrawBack.color;
            }
            if (channels.DrawFore != null)
                dgv.DefaultCellStyle.ForeColor = channels.DrawFore.color;
            if (channels.DrawGrid != null)
                dgv.GridColor = channels.DrawGrid.color;
            // Selection colours are always copied. The other colours are copied only when their
            // objects exist; otherwise the grid keeps its present colour.
            dgv.DefaultCellStyle.SelectionBackColor = channels.SelectionBackColor;
            dgv.DefaultCellStyle.SelectionForeColor = channels.SelectionForeColor;
            if (channels.DrawStyle != null)
                dgv.Font = channels.DrawStyle.Font;
            // Repaints with the new colours without rebuilding the rows.
            dgv.Invalidate();
        }

        #region Destructor

        void ReleaseResources()
        {
            // The timer is stopped and nulled first, so OnView can no longer restart it during
            // teardown.
            if (tmrView != null)
            {
                tmrView.Stop();
                tmrView = null;
            }
            if (channels != null)
            {
                channels.EventView -= pEventView;
                channels.EventConfig -= pEventView;
                channels.EventAdd -= pEventAdd;
                channels.EventRem -= pEventRem;
                channels.EventColor -= pEventColor;
                if (channels.DrawStyle != null)
                    channels.DrawStyle.EventStyle -= pEventColor;
            }
            if (anaChannels != null)
                anaChannels.EventData -= pEventView;
            if (timeBase != null)
                timeBase.Event -= pEventView;
            if (timePosition != null)
                timePosition.Event -= pEventView;
            if (view != null)
                view.EventZoom -= pEventView;
            // Disposing the container also disposes the timer created in it.
            if (components != null)
                components.Dispose();
            view = null;
            channels = null;
            anaChannels = null;
            timeBase = null;
            timePosition = null;
        }

        protected override void Dispose(bool disposing)
        {
            // ReleaseResources runs only on explicit disposal, and the finally makes sure base
            // disposal still happens if detaching throws.
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        #endregion
    }
}
