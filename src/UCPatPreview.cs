/*
 * Builds a stretched, grip-less toolbar for the pattern generator with three labelled combo boxes,
 * Scale, Show and from. They are bound to the controller's time mode and to the channels' time
 * base and time position. Each label is registered with Utils.Helper using the tip text of the
 * setting it labels, and each combo is built with the channels' draw style.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Instrumentation
{
	public class UCPatPreview : OOTsAutoHideLabels
	{
		public UCPatPreview(OOPatCtrl ctrl)
		{
			bool fDone = false;
			try
			{
				Stretch = true;
				GripStyle = ToolStripGripStyle.Hidden;

				// pattern generator toolbar combo boxes
				ToolStripLabel lblTimeMode = new ToolStripLabel("Scale:");
				Utils.Helper.Add(lblTimeMode, ctrl.TimeMode.szTip);
				Items.Add(lblTimeMode);
				Items.Add(new OOTSCombo(ctrl.TimeMode, ctrl.Channels.DrawStyle, 100));
				ToolStripLabel lblTimeBase = new ToolStripLabel("Show:");
				Utils.Helper.Add(lblTimeBase, ctrl.Channels.TimeBase.szTip);
				Items.Add(lblTimeBase);
				Items.Add(new OOTSCombo(ctrl.Channels.TimeBase, ctrl.Channels.DrawStyle, 100));
				ToolStripLabel lblTimePosition = new ToolStripLabel("from:");
				Utils.Helper.Add(lblTimePosition, ctrl.Channels.TimePosition.szTip);
				Items.Add(lblTimePosition);
				Items.Add(new OOTSCombo(ctrl.Channels.TimePosition, ctrl.Channels.DrawStyle, 100));
				fDone = true;
			}
			finally
			{
				if (!fDone)
					base.Dispose(true);
			}
		}
	}
}
