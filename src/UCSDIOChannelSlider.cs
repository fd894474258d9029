/*
 * Hosts a UCSDIOSlider in a panel beside a 0–255 numeric box for the output value or, in
 * non-slider mode, a label for the input value that sits in the box's place. Output changes flow
 * both ways: the slider's event updates the numeric box and is raised again from this control, and
 * edits in the box are pushed back into the slider. SetIValue forwards input values to the slider
 * and refreshes the label. BOValue and BIValue read the slider's values back as bytes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Instrumentation
{
    public class UCSDIOChannelSlider : UserControl
    {
        /// <summary>
        /// Raised with this control, the new output value and -1 whenever the hosted slider reports
        /// an output change.
        /// </summary>
        public event SimpleEventObjectLongLong EventOValueChanged;
        /// <summary>
        /// Set once in the constructor; it decides whether the editable numeric box or the
        /// read-only label is shown.
        /// </summary>
        bool m_fSlider;
        /// <summary>
        /// Copying the handler first means a handler removed between the null check and the call
        /// cannot cause a null invocation.
        /// </summary>
        protected void raise_EventOValueChanged(object value0, int value1, int value2) { SimpleEventObjectLongLong handler = EventOValueChanged; if (handler != null) handler(value0, value1, value2); }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool FSlider()
        {
            return m_fSlider;
        }

		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "N/A")] 
        public UCSDIOChannelSlider([MarshalAs(UnmanagedType.U1)] bool fSlider)
        {
            try
            {
                m_fSlider = fSlider;

                InitializeComponent();

                numericUpDownOValue.Visible = fSlider;
                numericUpDownOValue.Enabled = fSlider;

                lblIValue.Visible = (!fSlider);

                // With the numeric box hidden, the label moves up to the box's position (427, 26)
                // so no gap is left.
                if (!fSlider)
                {
                    Point tmpLocation = numericUpDownOValue.Location;
                    lblIValue.Location = tmpLocation;
                }

                m_pUCSDIOSlider = new UCSDIOSlider(m_fSlider);

                if (m_pUCSDIOSlider != null)
                    m_pUCSDIOSlider.EventOValueChanged += new SimpleEventObjectLong(OnEventOValueChanged);

                panelSlider.Controls.Add(m_pUCSDIOSlider);

                // Starts the input display at 0 so the label shows a number instead of its
                // designer text "lbl".
                SetIValue(0);
            }
            catch
            {
                // The half-built control is never handed to a caller who could dispose it, so it
                // releases itself before rethrowing.
                base.Dispose(true);
                throw;
            }
        }

        void OnEventOValueChanged(object o, int lOValue)
        {
            // If the value differs, the box's ValueChanged handler passes the same value back into
            // the slider.
            numericUpDownOValue.Value = lOValue;  
            raise_EventOValueChanged(this, lOValue, -1);
        }

        public void SetIValue(int lIValue)
        {
            if (m_pUCSDIOSlider != null)
            {
                m_pUCSDIOSlider.SetIValue(lIValue);

                lblIValue.Text = lIValue.ToString();
                // Keeps the label as wide as the numeric box so both line up in the same column.
                lblIValue.Width = numericUpDownOValue.Width;
            }
        }

        public byte BIValue()
        {
            byte lIValue = 0;
            if (m_pUCSDIOSlider != null)
                lIValue = (byte)m_pUCSDIOSlider.LIValue();

            return lIValue;
        }

        public byte BOValue()
        {
            byte lOValue = 0;
            if (m_pUCSDIOSlider != null)
                lOValue = (byte)m_pUCSDIOSlider.LOValue();

            return lOValue;
        }

        public void SetOValue(byte bOValue)
        {
            if (m_pUCSDIOSlider != null)
                m_pUCSDIOSlider.SetOValue(bOValue);
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCSDIOChannelSlider));
            this.panelSlider = new System.Windows.Forms.Panel();
            this.numericUpDownOValue = new System.Windows.Forms.NumericUpDown();
            this.lblIValue = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOValue)).BeginInit();
            this.SuspendLayout();
            // 
            // panelSlider
            // 
            this.panelSlider.Location = new System.Drawing.Point(18, 17);
            this.panelSlider.Name = "panelSlider";
            this.panelSlider.Size = new System.Drawing.Size(403, 59);
            this.panelSlider.TabIndex = 0;
            // 
            // numericUpDownOValue
            // 
            this.numericUpDownOValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.numericUpDownOValue.Location = new System.Drawing.Point(427, 26);
            this.numericUpDownOValue.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownOValue.Name = "numericUpDownOValue";
            this.numericUpDownOValue.Size = new System.Drawing.Size(60, 29);
            this.numericUpDownOValue.TabIndex = 1;
            this.numericUpDownOValue.ValueChanged += new System.EventHandler(this.NumericUpDownOValue_ValueChanged);
            this.numericUpDownOValue.LostFocus += new System.EventHandler(Utils.NumTyped);
            // 
            // lblIValue
            // 
            this.lblIValue.BackColor = System.Drawing.Color.Transparent;
            this.lblIValue.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblIValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblIValue.Location = new System.Drawing.Point(427, 59);
            this.lblIValue.Name = "lblIValue";
            this.lblIValue.Size = new System.Drawing.Size(60, 24);
            this.lblIValue.TabIndex = 2;
            this.lblIValue.Text = "lbl";
            // 
            // UCSDIOChannelSlider
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.lblIValue);
            this.Controls.Add(this.numericUpDownOValue);
            this.Controls.Add(this.panelSlider);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "UCSDIOChannelSlider";
            this.Size = new System.Drawing.Size(490, 90);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOValue)).EndInit();
            this.ResumeLayout(false);
        }

        private void NumericUpDownOValue_ValueChanged(object sender, EventArgs e)
        {
            if (m_pUCSDIOSlider != null)
            {
                // The box keeps Value within 0..255, so converting it to int cannot overflow.
                int l = Decimal.ToInt32(numericUpDownOValue.Value);
                m_pUCSDIOSlider.SetOValue(l);
            }
        }

        /// <summary>
        /// Managed disposal releases the designer components first, and the finally block still
        /// lets the base class clean up if that throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        private System.Windows.Forms.NumericUpDown numericUpDownOValue;
        private System.Windows.Forms.Label lblIValue;
        private UCSDIOSlider m_pUCSDIOSlider;
        private System.Windows.Forms.Panel panelSlider;
        private System.ComponentModel.IContainer components;
    }
}
