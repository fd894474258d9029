/*
 * A small, owner-painted marker sits in the scope view, and its type chooses which scope settings
 * it follows. Time markers follow the time offset and range, trigger markers follow the trigger
 * level, hysteresis markers follow level and hysteresis, length markers follow time base and
 * position, and channel markers follow one channel's offset and range. Position changes run
 * UCMove, changes that also need a repaint run UCMoveDraw, enable changes run UCEnabledChange, and
 * channel order changes run UCZetOrder. Every marker also listens for channel colour and draw
 * style changes. At the end, the constructor applies the style and the enabled state once.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {
    /// <summary>
    /// OOOsc2Arrow is a control hosted in the scope display.
    /// If type is Channel, it belongs to a channel and follows the channel offset and range.
    /// If type is Trig, it belongs to the trigger and follows the trigger value
    /// If type is Time, it belongs to the trigger offset and follows the trigger offset time
    /// </summary>
	public partial class OOOsc2Arrow : UserControl {
        /// <summary>
        /// pChannel is subscribed to only when the type matches none of the time or trigger
        /// branches; it may be null.
        /// </summary>
        public OOScopeChannel pChannel;
        public OOOsc2ArrowType type;
        OOScopeView pView;

        DockStyle dOri = DockStyle.None;

        SimpleEvent pEventMove;
        SimpleEvent pEventMoveDraw;
        SimpleEvent pEventEnabled;
        SimpleEvent pEventOrder;
        SimpleEvent pEventStyle;

        /// <summary>
        /// A three-point array, allocated once in the constructor.
        /// </summary>
        PointF[] rgp;

        double tOffset;
        int py;

        public OOOsc2Arrow(OOScopeView pView, OOOsc2ArrowType type, OOScopeChannel pChannel) {
            this.type = type;
            this.pView = pView;
            this.pChannel = pChannel;
            this.rgp = new PointF[3];

            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "OOOsc2Arrow";
            // The marker is 16 px at 96 dpi and scales with Utils.dpi. For example, at 144 dpi it
            // is 144*16/96 = 24 px square.
            this.Size = new Size(Utils.dpi * 16 / 96, Utils.dpi * 16 / 96);
            this.MouseMove += new MouseEventHandler(OOOsc2Arrow_MouseMove);
            this.MouseLeave += new EventHandler(OOOsc2Arrow_MouseLeave);
            this.ParentChanged += new EventHandler(OOOsc2Arrow_ParentChanged);
            this.MouseDown += new MouseEventHandler(OOOsc2Arrow_MouseDown);
            this.MouseUp += new MouseEventHandler(OOOsc2Arrow_MouseUp);
            this.TabStop = true;
            // With user painting, transparent back colour support and optimized double buffering,
            // the control draws itself over the view. Because ResizeRedraw is off, a resize does
            // not by itself force a repaint.
            this.SetStyle(ControlStyles.ResizeRedraw, false);
            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.DoubleBuffer, false);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.Selectable, true);

            // The delegates are stored once so the same instances are what get added to each
            // event.
            pEventMove = UCMove;
            pEventMoveDraw = UCMoveDraw;
            pEventEnabled = UCEnabledChange;
            pEventOrder = UCZetOrder;

            // Only one branch runs. The type checks come before the pChannel test, so a channel
            // subscription happens only when the type is none of those listed and pChannel is
            // non-null. If nothing matches, only the colour and style subscriptions below apply.
            if (type == OOOsc2ArrowType.Time)
            {
                
                pView.pChannels.ChannelTime.Offset.Event += pEventMove;
                pView.pChannels.ChannelTime.Range.Event += pEventMove;
                // A change of trigger mode takes the move-and-redraw path, not just the move path.
                pView.pChannels.TriggerMode.Event += pEventMoveDraw;
                this.Cursor = Cursors.SizeWE;
                Utils.Helper.Add(this, "osc.view.main.arrow.time");
            }
            else if(type == OOOsc2ArrowType.Trig) {
                pView.pChannels.TriggerLevel.Event += pEventMove;
                // A change of trigger channel redraws the marker as well as moving it, while a
                // change of level only moves it.
                pView.pChannels.TriggerChannel.Event += pEventMoveDraw;
                pView.pChannels.TriggerLevel.EventEnabled += pEventEnabled;
                this.Cursor = Cursors.SizeNS;
                Utils.Helper.Add(this, "osc.view.main.arrow.trig");
            }
            else if (type == OOOsc2ArrowType.TrigLow || type == OOOsc2ArrowType.TrigHigh)
            {
                pView.pChannels.TriggerLevel.Event += pEventMove;
                pView.pChannels.TriggerHyst.Event += pEventMove;
                pView.pChannels.TriggerChannel.Event += pEventMoveDraw;
                pView.pChannels.TriggerHyst.EventEnabled += pEventEnabled;
                if (type == OOOsc2ArrowType.TrigHigh) this.Cursor = Cursors.PanNorth;
                else this.Cursor = Cursors.PanSouth;
                Utils.Helper.Add(this, "osc.view.main.arrow.hyst");
            }
            else if (type == OOOsc2ArrowType.TrigLength)
            {
                pView.pChannels.ChannelTime.TimeBase.Event += pEventMove;
                pView.pChannels.ChannelTime.TimePosition.Event += pEventMove;
                pView.pChannels.TriggerLength.Event += pEventMoveDraw;
                pView.pChannels.TriggerLength.EventEnabled += pEventEnabled;
                this.Cursor = Cursors.NoMoveHoriz;
                Utils.Helper.Add(this, "osc.view.main.arrow.trigger.length");
            }
            else if (pChannel != null) {
                // Channel markers are widened to 9/4 of the base width. Multiplying before
                // dividing keeps integer precision: 18 gives 18*9/4 = 40, whereas 18/4*9 would
                // give 36.
                this.Width *= 9; this.Width /= 4;
                    pChannel.Offset.Event += pEventMove;
                    pChannel.Range.Event += pEventMove;
                    pChannel.EventEnabled += pEventEnabled;
                    pChannel.EventOrder += pEventOrder;
                    this.Cursor = Cursors.SizeNS;
                    Utils.Helper.Add(this, "osc.view.main.arrow.channel");
                }

            // Every marker type redraws on channel colour changes.
            pView.pChannels.EventColor += pEventMoveDraw;

            pEventStyle = OnEventStyle;
            pView.pChannels.DrawStyle.EventStyle += pEventStyle;
            // The style handler is called once so the current style applies before any style event
            // fires.
            OnEventStyle();

            // The initial enabled state is set here, because no enable event has fired yet.
            UCEnabledChange();
        }

        void OOOsc2Arrow_MouseUp(object sender, MouseEventArgs e)
        {
        }

        void Parent_Resize(object sender, EventArgs e)
        {
            // A resize of the parent reuses the same positioning handler as a settings change.
            UCMove();
        }

        protected override void Dispose(bool disposing)
        {
            // The same dispose pattern applies: DestroyStuff runs only when disposing, and base
            // disposal is guaranteed by the finally block.
            if (disposing)
            {
                try
                {
                    DestroyStuff();
                }
                finally {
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
