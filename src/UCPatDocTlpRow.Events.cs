using System.Windows.Forms;

namespace Instrumentation
{
	public partial class UCPatDocTlpRow
	{
		/// <summary>
		/// The three boxes show the parameters of the channel's pattern type (Param 0..2), and
		/// each one is shown only while its "Parameter n" column is shown. The top row, which has
		/// no channel, has nothing to update.
		/// </summary>
		void OnEventType()
		{
			if (rgParam == null || channel == null || channel.Param == null)
				return;
			OOLogic[] rgShow = ctrl.Channels.Show.Show;
			for (int i = 0; i < rgParam.Length; i++)
			{
				rgParam[i].SetValue(channel.Param[i]);
				rgParam[i].Visible = (channel.Param[i] != null) && (rgShow[5 + i].Checked);
			}
		}

		/// <summary>
		/// A click or focus in the row makes its channel the selected one, so the grid and the
		/// parameter editor follow the row being edited.
		/// </summary>
		void OnParamFocus(object o, System.EventArgs e)
		{
			if (ctrl == null || channel == null)
				return;
			if (channel.Selected)
				return;
			ctrl.Channels.ClearSelection();
			channel.Selected = true;
		}

		/// <summary>
		/// Unhooks the row from the channel, the column flags and its own boxes, and unbinds the
		/// boxes from the channel's values.
		/// </summary>
		void UnhookRow()
		{
			if (pEventType != null)
			{
				if (ctrl != null && ctrl.Channels != null && ctrl.Channels.Show != null)
					ctrl.Channels.Show.EventShow -= pEventType;
				if (channel != null && channel.PatType != null)
					channel.PatType.Event -= pEventType;
				pEventType = null;
			}
			if (rgParam != null)
			{
				for (int i = 0; i < rgParam.Length; i++)
				{
					if (rgParam[i] == null)
						continue;
					rgParam[i].cbo.GotFocus -= pEventParamFocus;
					rgParam[i].track.GotFocus -= pEventParamFocus;
					rgParam[i].Panel1.Click -= pEventParamFocus;
					rgParam[i].Panel2.Click -= pEventParamFocus;
					rgParam[i].SetValue(null);
				}
				rgParam = null;
			}
			pEventParamFocus = null;
			ctrl = null;
			channel = null;
		}
	}
}
