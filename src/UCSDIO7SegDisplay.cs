/*
 * Builds a seven-segment digit with a decimal point from the segment controls. The constructor
 * adds eight child controls at fixed pixel positions over a background image, and SetValue takes a
 * byte and lights or darkens one child for each of its eight bits. DisplaySegment maps a bit index
 * to a child index and casts that child to its segment type. For that to work, the children must
 * be present in exactly the order PositionSegmentControls adds them before any value is set.
 */
namespace Instrumentation
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Threading;

    public partial class UCSDIO7SegDisplay : global::System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Last byte passed to SetValue; each of its eight bits drives one segment.
        /// </summary>
        private byte m_bValue;
        private global::System.ComponentModel.IContainer components;
        public void SetValue(byte bValue)
        {
            this.m_bValue = bValue;
            for (int lIdxSegment = 0; lIdxSegment < 8; lIdxSegment++)
            {
                // Bit i drives segment index i, including bit 7 for the decimal point, and a
                // nonzero result from Utils.LGetBit counts as lit. Each segment repaints only when
                // its own state changes, so resending the same byte is cheap.
                bool fValue = Utils.LGetBit(this.m_bValue, lIdxSegment) != 0;
                this.DisplaySegment(lIdxSegment, fValue);
            }
        }

        public void DisplaySegment(int lIdxSegment, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool fValue)
        {
            int lControlIndex;
            global::Instrumentation.UCSDIO7SegDisplayVSegment ctlSegment_V = null;
            global::Instrumentation.UCSDIO7SegDisplayHSegment ctlSegment_H = null;
            global::Instrumentation.UCSDIO7SegDisplayDecimalPoint ctlDecimalPoint = null;
            // Index 7 is the decimal point and indexes 0, 3 and 6 are horizontal bars; every other
            // index is a vertical bar.
            bool fDecimal = lIdxSegment == 7;
            bool fHorizontal;
            switch (lIdxSegment)
            {
                case 0:
                case 6:
                case 3:
                    fHorizontal = true;
                    break;
                default:
                    fHorizontal = false;
                    break;
            }
            lControlIndex = lIdxSegment;
            // Bits 5 and 6 swap children. Bit 6, a horizontal bar, reads child 5, and bit 5, a
            // vertical bar, reads child 6. Every other bit reads the child with its own index; for
            // example, bit 4 reads child 4.
            if (lIdxSegment == 6)
            {
                lControlIndex = lControlIndex - 1;
            }

            if (lIdxSegment == 5)
            {
                lControlIndex = lControlIndex + 1;
            }

            if (fDecimal)
            {
                // The cast expects the child at this index to be of the matching type; a different
                // child order would make it throw InvalidCastException.
                ctlDecimalPoint = (global::Instrumentation.UCSDIO7SegDisplayDecimalPoint)this.Controls[lControlIndex];
                if (ctlDecimalPoint != null)
                {
                    ctlDecimalPoint.SetValue(fValue);
                }

            }
            else
            {
                if (fHorizontal)
                {
                    ctlSegment_H = (global::Instrumentation.UCSDIO7SegDisplayHSegment)this.Controls[lControlIndex];
                    if (ctlSegment_H != null)
                    {
                        ctlSegment_H.SetValue(fValue);
                    }

                }
                else
                {
                    ctlSegment_V = (global::Instrumentation.UCSDIO7SegDisplayVSegment)this.Controls[lControlIndex];
                    if (ctlSegment_V != null)
                    {
                        ctlSegment_V.SetValue(fValue);
                    }

                }

            }

        }

        public UCSDIO7SegDisplay()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                // Must run after InitializeComponent and before SetValue, because SetValue indexes
                // into the children it adds. InitializeComponent adds no children, so these take
                // indexes 0 to 7.
                this.PositionSegmentControls();
                this.SetValue(0);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    // Releases the partly built control if construction throws.
                    base.Dispose(true);
                }

            }

        }

        /// <summary>
        /// Builds the segments in the order DisplaySegment reads them: a (top), b and c (right), d
        /// (bottom), e (lower left), g (middle) at index 5, f (upper left) at index 6, then the
        /// decimal point.
        /// </summary>
        private void PositionSegmentControls()
        {
            // Pixel offsets over the background image, one per child, in the order the children
            // are added.
            global::System.Drawing.Point[] rgpt = {
                new global::System.Drawing.Point(15, 6), new global::System.Drawing.Point(38, 11),
                new global::System.Drawing.Point(38, 38), new global::System.Drawing.Point(15, 61),
                new global::System.Drawing.Point(7, 38), new global::System.Drawing.Point(15, 34),
                new global::System.Drawing.Point(7, 11), new global::System.Drawing.Point(48, 58) };
            for (int i = 0; i < rgpt.Length; i++)
            {
                global::System.Windows.Forms.Control ctl;
                // Types follow the same split DisplaySegment expects: index 7 is the decimal
                // point, 0, 3 and 5 are horizontal bars, and the rest are vertical.
                if (i == 7)
                    ctl = new global::Instrumentation.UCSDIO7SegDisplayDecimalPoint();
                else if (i == 0 || i == 3 || i == 5)
                    ctl = new global::Instrumentation.UCSDIO7SegDisplayHSegment();
                else
                    ctl = new global::Instrumentation.UCSDIO7SegDisplayVSegment();
                ctl.Location = rgpt[i];
                this.Controls.Add(ctl);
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
        /// <summary>
        /// AutoScaleMode None keeps the 59 by 72 face and the fixed child offsets from being
        /// rescaled.
        /// </summary>
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(UCSDIO7SegDisplay));
            this.SuspendLayout();
            // 
            // UCSDIO7SegDisplay
            // 
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            this.BackgroundImage = ((global::System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.DoubleBuffered = true;
            this.Margin = new global::System.Windows.Forms.Padding(0);
            this.Name = "UCSDIO7SegDisplay";
            this.Size = new global::System.Drawing.Size(59, 72);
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
                    // Base disposal runs even when disposing the container throws.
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
