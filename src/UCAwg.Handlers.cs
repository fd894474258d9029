namespace Instrumentation
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;

	/*****************************
	 * 
	 * Awg instrument user control: model and designer handlers
	 *
	 *****************************/

	public partial class UCAwg
	{
		/// <summary>
		/// Set while a tab is selected from the model, so the tab handlers do not write back.
		/// </summary>
		private bool fmytabchange;

		/*****************************
		 * Model handlers
		 *****************************/

		/// <summary>
		/// Standard, Custom or Player: the matching page of the basic type tabs is shown.
		/// </summary>
		private void OnBasicTypeMode()
		{
			int i = AwgControl.Basic.TypeMode.Index;
			if (i >= 0 && i < tabBasicType.TabCount && tabBasicType.SelectedIndex != i)
			{
				fmytabchange = true;
				tabBasicType.SelectedIndex = i;
				fmytabchange = false;
			}
		}

		/// <summary>
		/// Selects the row of the selected custom waveform and refreshes the icons, which an edit
		/// may have changed.
		/// </summary>
		private void OnBasicCustom()
		{
			OOValueAwg Custom = AwgControl.Basic.Custom;
			if (Custom == null)
				return;
			bool f = dgvBasicCustomDummyEvent;
			dgvBasicCustomDummyEvent = true;
			for (int i = 0; i < dgvBscCustom.Rows.Count && i < Custom.Buffer.Count; i++)
			{
				dgvBscCustom.Rows[i].Cells[0].Value = Custom.Buffer[i].Ico;
				dgvBscCustom.Rows[i].Cells[0].ToolTipText = Custom.Buffer[i].Name;
			}
			SelectRow(dgvBscCustom, Custom.Index);
			dgvBasicCustomDummyEvent = f;
		}

		/// <summary>
		/// The list of custom waveforms changed: the grid is rebuilt from their icons.
		/// </summary>
		private void OnBasicCustomMinMax()
		{
			OOValueAwg Custom = AwgControl.Basic.Custom;
			if (Custom == null)
				return;
			bool f = dgvBasicCustomDummyEvent;
			dgvBasicCustomDummyEvent = true;
			fmybasiccustomchange = true;
			dgvBscCustom.Rows.Clear();
			for (int i = 0; i < Custom.Buffer.Count; i++)
			{
				dgvBscCustom.Rows.Add(Custom.Buffer[i].Ico);
				dgvBscCustom.Rows[i].Cells[0].ToolTipText = Custom.Buffer[i].Name;
			}
			fmybasiccustomchange = false;
			btnBscRem.Enabled = Custom.Buffer.Count != 0;
			btnBscSave.Enabled = Custom.Buffer.Count != 0;
			SelectRow(dgvBscCustom, Custom.Index);
			dgvBasicCustomDummyEvent = f;
		}

		/// <summary>
		/// The type box of a modulation node shows what its mode picks from: the standard shapes,
		/// the node's custom waveforms or the player's files. The file channel box keeps its row,
		/// which the labels beside it count on, and is enabled only in player mode.
		/// </summary>
		private void DoNodeType(OOAwgModNode Node, OOCbo cboType, OOCbo cboPlayer)
		{
			if (Node == null || cboType == null)
				return;
			OOValue v;
			if (Node.TypeMode.Index == 1)
				v = Node.Custom;
			else if (Node.TypeMode.Index == 2)
				v = AwgControl.Player;
			else
				v = Node.Type;
			if (cboType.Value != v)
				cboType.SetValue(v);
			if (cboPlayer != null)
				cboPlayer.Enabled = Node.TypeMode.Index == 2;
		}

		private void OnCarrierType()
		{
			if (AwgControl.Advanced != null)
				DoNodeType(AwgControl.Advanced.Carrier, AdvTypeCarrier, AdvPlayerChannel[0]);
		}

		private void OnFMType()
		{
			if (AwgControl.Advanced != null)
				DoNodeType(AwgControl.Advanced.FM, AdvTypeFM, AdvPlayerChannel[1]);
		}

		private void OnAMType()
		{
			if (AwgControl.Advanced != null)
				DoNodeType(AwgControl.Advanced.AM, AdvTypeAM, AdvPlayerChannel[2]);
		}

		/// <summary>
		/// Any change of the advanced settings: the mode buttons follow their nodes.
		/// </summary>
		private void OnAdvanced()
		{
			if (AdvNodes == null)
				return;
			for (int i = 0; i < AdvNodes.Length; i++)
				AdvNodes[i].OnTypeModeDo();
		}

		/// <summary>
		/// Shows or hides the preview half of the panel.
		/// </summary>
		private void OnPreview()
		{
			bool f = !AwgControl.IsPreview.Checked;
			if (splMain.Panel2Collapsed != f)
				splMain.Panel2Collapsed = f;
		}

		private void OnAdvancedAMChecked()
		{
			if (AwgControl.Advanced == null)
				return;
			if (chkModAM.Checked != AwgControl.Advanced.AM.Enabled.Checked)
				chkModAM.Checked = AwgControl.Advanced.AM.Enabled.Checked;
		}

		private void OnAdvancedFMChecked()
		{
			if (AwgControl.Advanced == null)
				return;
			if (chkModFM.Checked != AwgControl.Advanced.FM.Enabled.Checked)
				chkModFM.Checked = AwgControl.Advanced.FM.Enabled.Checked;
		}

		/// <summary>
		/// Selects the row of the standard shape. The rows are rebuilt when the shape list changed,
		/// e.g. when the Scope inputs were added for the connected device.
		/// </summary>
		private void OnBasicType()
		{
			OOValue Type = AwgControl.Basic.Type;
			bool f = dgvBasicTypeDummyEvent;
			dgvBasicTypeDummyEvent = true;
			if (dgvBasicType.Rows.Count != Type.Preset.Count)
			{
				dgvBasicType.Rows.Clear();
				for (int i = 0; i < Type.Preset.Count; i++)
				{
					dgvBasicType.Rows.Add(Utils.imgList[Type.Preset[i]]);
					dgvBasicType.Rows[i].Cells[0].ToolTipText = Type.Preset[i];
				}
			}
			SelectRow(dgvBasicType, Type.Index);
			dgvBasicTypeDummyEvent = f;
		}

		/// <summary>
		/// The run button shows Stop while the channel runs. A player error is shown on the player
		/// page.
		/// </summary>
		private void OnEventStatus()
		{
			bool fRun = AwgControl.Running;
			btnRun.btn.Text = fRun ? "Stop" : "Run";
			btnRun.btn.Image = Utils.imgList[fRun ? "stop16" : "run16"];
			if (!string.IsNullOrEmpty(AwgControl.PlayerError))
				txtBscPlayer.Text = AwgControl.PlayerError;
		}

		/// <summary>
		/// Basic, Sweep or Advanced: the matching tab is shown.
		/// </summary>
		private void OnEventMode()
		{
			TabPage tp;
			if (AwgControl.Mode.Index == 1)
				tp = tabSweep;
			else if (AwgControl.Mode.Index == 2)
				tp = tabAdvanced;
			else
				tp = tabBasic;
			if (tabModes.TabPages.Contains(tp) && tabModes.SelectedTab != tp)
			{
				fmytabchange = true;
				tabModes.SelectedTab = tp;
				fmytabchange = false;
			}
		}

		/// <summary>
		/// A channel the device does not have is shown disabled.
		/// </summary>
		private void OnEventEnabled()
		{
			splMain.Panel1.Enabled = AwgControl.Mode.Enabled;
			btnRun.Enabled = AwgControl.Mode.Enabled;
		}

		private void OnAdvPlayFileOpen()
		{
			btnBscPlayAdd_Click(null, null);
		}

		/// <summary>
		/// Shows what the selected player file holds. The sample rate of a WAV file becomes the
		/// frequency of the node that plays it.
		/// </summary>
		private void OnPlayerEvent()
		{
			OOAwgPlayer Player = AwgControl.Player;
			if (Player == null)
				return;
			btnBscRemove.Enabled = Player.Preset.Count != 0;
			if (Player.Preset.Count == 0 || Player.Index < 0)
			{
				txtBscPlayer.Text = "Add a WAV or CSV file to play.";
				return;
			}
			string sz = Path.GetFileName(Player.SzFile) + Environment.NewLine;
			if (Player.WavSamplesPerSec != 0)
			{
				sz += Player.WavChannels + " channel(s), " + Player.WavBitsPerSamples + " bit, " + Player.WavSamplesPerSec + " Hz, "
					+ Player.Samples + " samples";
				if (AwgControl.Basic.TypeMode.Index == 2)
					AwgControl.Basic.Frequency.Value.Value = Player.WavSamplesPerSec;
				for (int i = 0; AwgControl.Advanced != null && i < AwgControl.Advanced.Nodes.Length; i++)
				{
					if (AwgControl.Advanced.Nodes[i].TypeMode.Index == 2)
						AwgControl.Advanced.Nodes[i].Frequency.Value = Player.WavSamplesPerSec;
				}
			}
			else if (Player.Channel.Preset.Count != 0)
			{
				sz += Player.Channel.Preset.Count + " column(s), one sample per line";
			}
			else
			{
				sz += "The file cannot be played.";
			}
			txtBscPlayer.Text = sz;
		}

		private void OnEventConfig()
		{
			OnEventStatus();
		}

		private void OnEventStyle()
		{
			if (AwgControl.DrawStyle.Font != null)
				splMain.Font = AwgControl.DrawStyle.Font;
		}

		private void OnSaveCarrier(object sender, EventArgs e)
		{
			SaveCustom(AwgControl.Advanced.Carrier.Custom);
		}

		private void OnSaveFM(object sender, EventArgs e)
		{
			SaveCustom(AwgControl.Advanced.FM.Custom);
		}

		private void OnSaveAM(object sender, EventArgs e)
		{
			SaveCustom(AwgControl.Advanced.AM.Custom);
		}

		/*****************************
		 * Helpers
		 *****************************/

		private static void SelectRow(DataGridView dgv, int i)
		{
			dgv.ClearSelection();
			if (i >= 0 && i < dgv.Rows.Count)
				dgv.Rows[i].Selected = true;
		}

		/// <summary>
		/// Exports the selected custom waveform. The filter picks the separators: the first two
		/// follow the regional settings, the US ones use '.' and ','.
		/// </summary>
		private void SaveCustom(OOValueAwg Custom)
		{
			if (Custom == null || Custom.Index < 0 || Custom.Index >= Custom.Buffer.Count)
				return;
			dlgSave.Title = "AWG - Export custom waveform";
			dlgSave.FileName = Custom.Buffer[Custom.Index].RawName;
			if (dlgSave.ShowDialog(FindForm()) != DialogResult.OK)
				return;
			try
			{
				Custom.SaveFile(dlgSave.FileName, dlgSave.FilterIndex >= 3, dlgSave.FilterIndex % 2 == 0);
			}
			catch (Exception ex)
			{
				MessageBox.Show(FindForm(), ex.Message, "AWG - Export", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Reads a custom waveform from a file; a file that cannot be used is refused with a
		/// message.
		/// </summary>
		private void OpenCustom(OOValueAwg Custom)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = "Comma Separated Values (*.csv)|*.csv|Text files (*.txt)|*.txt|All files (*.*)|*.*";
				dlg.Title = "AWG - Open custom waveform";
				if (dlg.ShowDialog(FindForm()) != DialogResult.OK)
					return;
				string szErr = Custom.PresetAddFile(dlg.FileName);
				if (szErr != null)
					MessageBox.Show(FindForm(), szErr, "AWG - " + Path.GetFileName(dlg.FileName), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/*****************************
		 * Designer handlers
		 *****************************/

		private void chkModFM_CheckedChanged(object sender, EventArgs e)
		{
			if (AwgControl.Advanced != null)
				AwgControl.Advanced.FM.Enabled.Checked = chkModFM.Checked;
		}

		private void chkModAM_CheckedChanged(object sender, EventArgs e)
		{
			if (AwgControl.Advanced != null)
				AwgControl.Advanced.AM.Enabled.Checked = chkModAM.Checked;
		}

		private void chkCarrier_CheckedChanged(object sender, EventArgs e)
		{
			if (AwgControl.Advanced != null)
				AwgControl.Advanced.Carrier.Enabled.Checked = chkCarrier.Checked;
		}

		private void tabModes_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (fmytabchange || tabModes.SelectedTab == null)
				return;
			if (tabModes.SelectedTab == tabSweep)
				AwgControl.Mode.Index = 1;
			else if (tabModes.SelectedTab == tabAdvanced)
				AwgControl.Mode.Index = 2;
			else
				AwgControl.Mode.Index = 0;
		}

		private void tabBasicType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (fmytabchange || tabBasicType.SelectedIndex < 0)
				return;
			AwgControl.Basic.TypeMode.Index = tabBasicType.SelectedIndex;
		}

		private void dgvBasicType_SelectionChanged(object sender, EventArgs e)
		{
			if (dgvBasicTypeDummyEvent || dgvBasicType.SelectedRows.Count == 0)
				return;
			AwgControl.Basic.Type.Index = dgvBasicType.SelectedRows[0].Index;
		}

		/// <summary>
		/// A grid selects its first row by itself when it is shown. The model's selection is put
		/// back first, and only then do selection changes count as the user's.
		/// </summary>
		private void dgvBasicType_VisibleChanged(object sender, EventArgs e)
		{
			if (!dgvBasicType.Visible)
				return;
			dgvBasicTypeDummyEvent = true;
			OnBasicType();
			dgvBasicTypeDummyEvent = false;
		}

		private void dgvBscCustom_SelectionChanged(object sender, EventArgs e)
		{
			if (dgvBasicCustomDummyEvent || fmybasiccustomchange || dgvBscCustom.SelectedRows.Count == 0)
				return;
			AwgControl.Basic.Custom.Index = dgvBscCustom.SelectedRows[0].Index;
		}

		private void dgvBscCustom_VisibleChanged(object sender, EventArgs e)
		{
			if (!dgvBscCustom.Visible)
				return;
			dgvBasicCustomDummyEvent = true;
			OnBasicCustom();
			dgvBasicCustomDummyEvent = false;
		}

		private void btnBscEdit_Click(object sender, EventArgs e)
		{
			FrmAwgEdit.Edit(AwgControl, AwgControl.Basic.Custom);
		}

		private void btnBscFile_Click(object sender, EventArgs e)
		{
			OpenCustom(AwgControl.Basic.Custom);
		}

		private void btnBscRem_Click(object sender, EventArgs e)
		{
			OOValueAwg Custom = AwgControl.Basic.Custom;
			if (Custom.Index >= 0 && Custom.Index < Custom.Buffer.Count)
				Custom.PresetRemove(Custom.Index);
		}

		private void btnBscSave_Click(object sender, EventArgs e)
		{
			SaveCustom(AwgControl.Basic.Custom);
		}

		/// <summary>
		/// Adds a WAV or CSV file to the player list; a file without samples is refused.
		/// </summary>
		private void btnBscPlayAdd_Click(object sender, EventArgs e)
		{
			if (dlgOpen.ShowDialog(FindForm()) != DialogResult.OK)
				return;
			if (!AwgControl.Player.AddFile(dlgOpen.FileName))
				MessageBox.Show(FindForm(), "The file holds no samples that can be played.", "AWG - " + Path.GetFileName(dlgOpen.FileName), MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void btnBscRemove_Click(object sender, EventArgs e)
		{
			if (AwgControl.Player.Preset.Count != 0)
				AwgControl.Player.PresetRemove(AwgControl.Player.Text);
		}

		/// <summary>
		/// Detaches every model handler the constructor attached.
		/// </summary>
		private void ReleaseResources()
		{
			OOAwgControl c = AwgControl;
			if (c == null)
				return;
			c.Basic.TypeMode.Event -= pEventBasicTypeMode;
			if (c.Basic.Custom != null)
			{
				c.Basic.Custom.Event -= pEventBasicCustom;
				c.Basic.Custom.EventMinMax -= pEventBasicCustomMinMax;
			}
			if (c.Advanced != null)
			{
				c.Advanced.Carrier.TypeMode.Event -= pEventCarrierType;
				c.Advanced.FM.TypeMode.Event -= pEventFMType;
				c.Advanced.FM.Enabled.Event -= pEventFMType;
				c.Advanced.AM.TypeMode.Event -= pEventAMType;
				c.Advanced.AM.Enabled.Event -= pEventAMType;
				c.Advanced.EventConfig -= pEventAdvanced;
				c.Advanced.AM.Enabled.Event -= pEventAdvancedAMChecked;
				c.Advanced.FM.Enabled.Event -= pEventAdvancedFMChecked;
			}
			if (AdvNodes != null)
			{
				for (int i = 0; i < AdvNodes.Length; i++)
					AdvNodes[i].EventPlayFileOpen -= pEventAdvPlayFileOpen;
			}
			c.IsPreview.Event -= pEventPreview;
			c.Basic.Type.Event -= pEventBasicType;
			c.EventStatus -= pEventEventStatus;
			c.Mode.Event -= pEventEventMode;
			c.Mode.EventEnabled -= pEventEventEnabled;
			if (c.Player != null)
				c.Player.Event -= pEventPlayer;
			c.EventConfig -= pEventConfig;
			if (c.DrawStyle != null)
				c.DrawStyle.EventStyle -= pEventStyle;
			if (c.ucAwg == this)
				c.ucAwg = null;
			if (awgplot != null)
			{
				awgplot.Dispose();
				awgplot = null;
			}
			mnuOptions.DropDown.Dispose();
			if (components != null)
				components.Dispose();
			AwgControl = null;
		}
	}
}
