/*
 * Four small controls show one of two pictures from an ImageList loaded out of the resources: a
 * horizontal bar, a vertical bar, a decimal point and a small LED. Each keeps one boolean and
 * swaps its BackgroundImage only when a set call changes that boolean, using image 0 for false and
 * image 1 for true. Each constructor builds the ImageList in InitializeComponent first and then
 * forces the false image onto the control, so the set call depends on InitializeComponent having
 * run. Disposing a control disposes the designer container, which owns the ImageList.
 */
namespace Instrumentation
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Reflection;
    using global::System.Threading;

    /// <summary>
    /// Horizontal bar, 23 by 5 pixels, with a transparent back colour and no margin so it can sit
    /// directly over a parent's background image.
    /// </summary>
    public class UCSDIO7SegDisplayHSegment : global::System.Windows.Forms.UserControl
    {
        /// <summary>
        /// State currently shown; SetValue compares against it so an unchanged state leaves the
        /// image alone.
        /// </summary>
        private bool m_fValue;
        private global::System.Windows.Forms.ImageList imageList1;
        private global::System.ComponentModel.IContainer components;
        public void SetValue([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool fValue)
        {
            // Returns at once when the state is unchanged, so repeated calls with the same value
            // cause no repaint.
            if (fValue != this.m_fValue)
            {
                this.m_fValue = fValue;
                int imageIndex;
                // True picks index 1 and false index 0; InitializeComponent keys those two entries
                // as the lit and unlit bar.
                if (this.m_fValue)
                {
                    imageIndex = 1;
                }
                else
                {
                    imageIndex = 0;
                }
                this.BackgroundImage = this.imageList1.Images[imageIndex];
            }
        }

        public UCSDIO7SegDisplayHSegment()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // The field defaults to false, so SetValue(false) alone would hit the equality
                // check and assign no image; presetting it to true makes the call set the unlit
                // image.
                this.m_fValue = true;
                this.SetValue(false);
                initialized = true;
            }
            finally
            {
                // If InitializeComponent or the first SetValue throws, the half-built control is
                // disposed here before the exception leaves the constructor.
                if (!initialized)
                {
                    base.Dispose(true);
                }

            }

        }

        /// <summary>
        /// Disposes the container, and with it the ImageList that InitializeComponent created into
        /// it.
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }

        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = null;
            resources = new global::System.ComponentModel.ComponentResourceManager(typeof(UCSDIO7SegDisplayHSegment));
            this.imageList1 = new global::System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = global::System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "SSD-Unlit Segment-light-horizontalR.gif");
            this.imageList1.Images.SetKeyName(1, "SSD-Lit Segment-horizontalF.gif");
            // 
            // UCSDIO7SegDisplayHSegment
            // 
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = global::System.Drawing.Color.Transparent;
            this.DoubleBuffered = true;
            this.Margin = new global::System.Windows.Forms.Padding(0);
            this.Name = "UCSDIO7SegDisplayHSegment";
            this.Size = new global::System.Drawing.Size(23, 5);
            this.ResumeLayout(false);
        }
        #endregion

        protected override void Dispose(
            [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    // In finally so the base control is still released when disposing the
                    // container throws.
                    base.Dispose(true);
                }

            }
            else
            {
                // Finalizer path: the managed container is not touched, only the base cleanup
                // runs.
                base.Dispose(false);
            }

        }
    }
    /// <summary>
    /// Vertical bar, 8 by 23 pixels; same state and image switching as the horizontal bar, with its
    /// own ImageList resource and images keyed for the vertical shape.
    /// </summary>
    public class UCSDIO7SegDisplayVSegment : global::System.Windows.Forms.UserControl
    {
        private bool m_fValue;
        private global::System.Windows.Forms.ImageList imageList1;
        private global::System.ComponentModel.IContainer components;
        public void SetValue([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool fValue)
        {
            if (fValue != this.m_fValue)
            {
                this.m_fValue = fValue;
                int imageIndex;
                if (this.m_fValue)
                {
                    imageIndex = 1;
                }
                else
                {
                    imageIndex = 0;
                }
                this.BackgroundImage = this.imageList1.Images[imageIndex];
            }

        }

        public UCSDIO7SegDisplayVSegment()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // Preset to true so SetValue(false) differs from the field and assigns the unlit
                // image.
                this.m_fValue = true;
                this.SetValue(false);
                initialized = true;
            }
            finally
            {
                // Releases the partly built control when construction fails.
                if (!initialized)
                {
                    base.Dispose(true);
                }

            }

        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }

        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = null;
            resources = new global::System.ComponentModel.ComponentResourceManager(typeof(UCSDIO7SegDisplayVSegment));
            this.imageList1 = new global::System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = global::System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "SSD-Unlit Segment-light-verticalR.gif");
            this.imageList1.Images.SetKeyName(1, "SSD-Lit Segment-verticalF.gif");
            // 
            // UCSDIO7SegDisplayVSegment
            // 
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = global::System.Drawing.Color.Transparent;
            this.DoubleBuffered = true;
            this.Margin = new global::System.Windows.Forms.Padding(0);
            this.Name = "UCSDIO7SegDisplayVSegment";
            this.Size = new global::System.Drawing.Size(8, 23);
            this.ResumeLayout(false);
        }
        #endregion

        protected override void Dispose(
            [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    // Base disposal runs even if the container's disposal throws.
                    base.Dispose(true);
                }

            }
            else
            {
                base.Dispose(false);
            }

        }
    }
    /// <summary>
    /// Decimal point, 7 by 8 pixels, using the same two-image switch; its ImageList entries are
    /// keyed as unlit and lit decimal point images.
    /// </summary>
    public class UCSDIO7SegDisplayDecimalPoint : global::System.Windows.Forms.UserControl
    {
        private global::System.Windows.Forms.ImageList imageList1;
        private bool m_fValue;
        private global::System.ComponentModel.IContainer components;
        public UCSDIO7SegDisplayDecimalPoint()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // Forces the first SetValue(false) past the equality check so the unlit image is
                // set.
                this.m_fValue = true;
                this.SetValue(false);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }

            }

        }

        public void SetValue([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool fValue)
        {
            if (fValue != this.m_fValue)
            {
                this.m_fValue = fValue;
                int imageIndex;
                if (this.m_fValue)
                {
                    imageIndex = 1;
                }
                else
                {
                    imageIndex = 0;
                }
                // Index 1 when lit, 0 when unlit.
                this.BackgroundImage = this.imageList1.Images[imageIndex];
            }

        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }

        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = null;
            resources = new global::System.ComponentModel.ComponentResourceManager(typeof(UCSDIO7SegDisplayDecimalPoint));
            this.imageList1 = new global::System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = global::System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "SSD-decimal-unlit.jpg");
            this.imageList1.Images.SetKeyName(1, "SSD-decimal-lit.jpg");
            // 
            // UCSDIO7SegDisplayDecimalPoint
            // 
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = global::System.Drawing.Color.Transparent;
            this.DoubleBuffered = true;
            this.Margin = new global::System.Windows.Forms.Padding(0);
            this.Name = "UCSDIO7SegDisplayDecimalPoint";
            this.Size = new global::System.Drawing.Size(7, 8);
            this.ResumeLayout(false);
        }
        #endregion

        protected override void Dispose(
            [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    // Runs even if disposing the container fails.
                    base.Dispose(true);
                }

            }
            else
            {
                base.Dispose(false);
            }

        }
    }
    /// <summary>
    /// Small LED, 15 by 15 pixels; unlike the segment classes it sets no transparent back colour.
    /// Its state lives in m_fIValue and is changed through SetIValue.
    /// </summary>
    public class UCSDIOSmallLed : global::System.Windows.Forms.UserControl
    {
        private bool m_fIValue;
        private global::System.Windows.Forms.ImageList imageList1;
        private global::System.ComponentModel.IContainer components;
        public void SetIValue([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool fIValue)
        {
            // Skips the image assignment when the state is unchanged.
            if (fIValue != this.m_fIValue)
            {
                this.m_fIValue = fIValue;
                int imageIndex;
                if (this.m_fIValue)
                {
                    imageIndex = 1;
                }
                else
                {
                    imageIndex = 0;
                }
                this.BackgroundImage = this.imageList1.Images[imageIndex];
            }
        }

        public UCSDIOSmallLed()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // Preset to true so SetIValue(false) assigns the unlit image.
                this.m_fIValue = true;
                this.SetIValue(false);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }

            }

        }

        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }

        }
        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = null;
            resources = new global::System.ComponentModel.ComponentResourceManager(typeof(UCSDIOSmallLed));
            this.imageList1 = new global::System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = global::System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "DIGITAL-Output-LED-Small-UnlitB.jpg");
            this.imageList1.Images.SetKeyName(1, "DIGITAL-Output-LED-Small-LitB.jpg");
            // 
            // UCSDIOSmallLed
            // 
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            this.DoubleBuffered = true;
            this.Margin = new global::System.Windows.Forms.Padding(0);
            this.Name = "UCSDIOSmallLed";
            this.Size = new global::System.Drawing.Size(15, 15);
            this.ResumeLayout(false);
        }
        #endregion

        protected override void Dispose(
            [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    // Base disposal still runs if the container's disposal throws.
                    base.Dispose(true);
                }

            }
            else
            {
                base.Dispose(false);
            }

        }
    }
}
