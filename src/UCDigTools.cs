/*
 * Builds a top-docked toolbar of four image-only drop-down buttons: Add, Remove, Edit and Show.
 * Their menu items are exposed as public fields for other code to wire up. fAna adds an
 * Interpreter entry under Add; without fAna, Edit gains Parameters and Clone Parameters instead,
 * so in each mode some of these fields stay null. The Show menu gets one item per entry of
 * channels.Show.Show. A failed build disposes the control in the finally block.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace Instrumentation
{
	/// <summary>
	/// UI component containing buttons to add, remove, and edit signals and busses
	/// </summary>
	public partial class UCDigTools : OOTsAutoHideLabels
	{
		/// <summary>
		/// The indentation of these fields does not match where the items end up: mnuEditClone is
		/// placed in the Edit menu and mnuCreateBus in the Add menu.
		/// </summary>
		public ToolStripDropDownButton mnuAdd;
			public ToolStripMenuItem mnuAddSignal;
			public ToolStripMenuItem mnuAddBus;
			public ToolStripMenuItem mnuAddInt;
			public ToolStripMenuItem mnuEditClone;
		public ToolStripDropDownButton mnuEdit;
			public ToolStripMenuItem mnuEditParam;
			public ToolStripMenuItem mnuEditGroup;
			public ToolStripMenuItem mnuColor;
				public ToolStripMenuItem mnuBackColor;
				public ToolStripMenuItem mnuForeColor;
				public ToolStripMenuItem mnuCreateBus;
			public ToolStripMenuItem mnuHide;
			public ToolStripMenuItem mnuUnhide;
			public ToolStripMenuItem mnuUnhideAll;
		public ToolStripDropDownButton mnuRem;
			public ToolStripMenuItem mnuRemove;
			public ToolStripMenuItem mnuClear;
		ToolStripDropDownButton mnuShow;

		public UCDigTools(bool fAna, OODigChannels channels)
		{
			bool fDone = false;
			try
			{
				this.Dock = DockStyle.Top;
				GripStyle = ToolStripGripStyle.Hidden;
				
				// add button
				mnuAdd = new ToolStripDropDownButton("Add", Utils.imgList["plus"]);
				Items.Add(mnuAdd);
				mnuAdd.DisplayStyle = ToolStripItemDisplayStyle.Image;
				mnuAddSignal = new ToolStripMenuItem("Signals", Utils.imgList["addsignal"]);
				mnuAdd.DropDownItems.Add(mnuAddSignal);
				mnuAddBus = new ToolStripMenuItem("Bus", Utils.imgList["addbus"]);
				mnuAdd.DropDownItems.Add(mnuAddBus);

				if (fAna)
				{
					mnuAddInt = new ToolStripMenuItem("Interpreter", Utils.imgList["addint"]);
					mnuAdd.DropDownItems.Add(mnuAddInt);
				}
				mnuCreateBus = new ToolStripMenuItem("Empty Bus");
				mnuAdd.DropDownItems.Add(mnuCreateBus);

				// remove button
				mnuRem = new ToolStripDropDownButton("Remove", Utils.imgList["delete"]);
				Items.Add(mnuRem);
				mnuRem.DisplayStyle = ToolStripItemDisplayStyle.Image;
				mnuRemove = new ToolStripMenuItem("Selected");
				mnuRem.DropDownItems.Add(mnuRemove);
				mnuClear = new ToolStripMenuItem("Clear List");
				mnuRem.DropDownItems.Add(mnuClear);
				// ShortcutKeyDisplayString only prints the key text beside the item and sets no
				// ShortcutKeys, so these items do not handle Del or Shift + Del themselves.
				mnuRemove.ShortcutKeyDisplayString = "Del";
				mnuClear.ShortcutKeyDisplayString = "Shift + Del";

				// edit button
				mnuEdit = new ToolStripDropDownButton("Edit", Utils.imgList["editinfo"]);
				Items.Add(mnuEdit);
				mnuEdit.DisplayStyle = ToolStripItemDisplayStyle.Image;

				// Parameters and Clone Parameters exist only when fAna is false; in analyzer mode,
				// Bus is the first Edit entry.
				if (!fAna)
				{
					mnuEditParam = new ToolStripMenuItem("Parameters", Utils.imgList["edit"]);
					mnuEdit.DropDownItems.Add(mnuEditParam);
				}

				mnuEditGroup = new ToolStripMenuItem("Bus");
				mnuEdit.DropDownItems.Add(mnuEditGroup);

				if (!fAna)
				{
					mnuEditClone = new ToolStripMenuItem("Clone Parameters");
					mnuEdit.DropDownItems.Add(mnuEditClone);
				}

				// color menu
				mnuColor = new ToolStripMenuItem("Color", Utils.imgList["color"]);
				mnuEdit.DropDownItems.Add(mnuColor);

				mnuBackColor = new ToolStripMenuItem("Background");
				mnuColor.DropDownItems.Add(mnuBackColor);

				mnuForeColor = new ToolStripMenuItem("Foreground");
				mnuColor.DropDownItems.Add(mnuForeColor);

				mnuEdit.DropDownItems.Add(new ToolStripSeparator());

				mnuHide = new ToolStripMenuItem("Hide");
				mnuEdit.DropDownItems.Add(mnuHide);
				mnuUnhide = new ToolStripMenuItem("Unhide");
				mnuEdit.DropDownItems.Add(mnuUnhide);
				mnuUnhideAll = new ToolStripMenuItem("Unhide All");
				mnuEdit.DropDownItems.Add(mnuUnhideAll);

				// show button
				mnuShow = new ToolStripDropDownButton("Show", Utils.imgList["edittable"]);
				Items.Add(mnuShow);
				mnuShow.DisplayStyle = ToolStripItemDisplayStyle.Image;
				// The Closing event arguments carry a Cancel flag, which OnShowClosing can use to
				// keep the drop-down open.
				mnuShow.DropDown.Closing += OnShowClosing;

				// Items follow the order of the Show array; an empty array leaves the Show menu
				// with no entries.
				for (int i = 0; i < channels.Show.Show.Length; i++)
				{
					mnuShow.DropDownItems.Add(new OOTSLogic(channels.Show.Show[i]));
				}
				fDone = true;
			}
			finally
			{
				if (!fDone)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// OnDispose runs first, and the finally still reaches the base disposal if it throws.
		/// </summary>
		protected override void Dispose(bool d)
		{
			if (d)
			{
				try
				{
					OnDispose();
				}
				finally
				{ base.Dispose(true); }
			}
			else
				base.Dispose(false);
		}
	}
}
