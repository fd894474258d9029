using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Instrumentation
{
    /// def OOInstItems
    /// <summary>
    /// The instruments of the main window. An Analog or Digital instrument gets a big button on its
    /// strip and an item in the tray menu; any other one an item under More Instruments, in the
    /// window and in the tray. Every instrument is also listed in the Instruments menu. A click
    /// opens a new window of that instrument, numbered from 1 ("Scope 1", "Scope 2"); a number is
    /// free again once its window is closed.
    /// </summary>
    public class OOInstItems
    {
        public class OOInstItem
        {
            public string szName;
            public string szImg;
            public Func<string, string, Form> fnNew;
            /// <summary>
            /// The open windows of this instrument and their numbers.
            /// </summary>
            public Dictionary<Form, int> rgfrm = new Dictionary<Form, int>();
        }

        ToolStrip tsAnalog, tsDigital;
        ToolStripDropDownItem btnMore;
        ToolStripMenuItem mnuInstruments, mnuTrayMore;
        ContextMenuStrip mnuTray;
        ToolStripItem sepTray;
        public List<OOInstItem> rgItem = new List<OOInstItem>();

        /// <summary>
        /// sepTray is the item of mnuTray before which the Analog and Digital instruments go.
        /// </summary>
        public OOInstItems(ToolStrip tsAnalog, ToolStrip tsDigital, ToolStripDropDownItem btnMore, ToolStripMenuItem mnuInstruments, ContextMenuStrip mnuTray, ToolStripItem sepTray, ToolStripMenuItem mnuTrayMore)
        {
            this.tsAnalog = tsAnalog;
            this.tsDigital = tsDigital;
            this.btnMore = btnMore;
            this.mnuInstruments = mnuInstruments;
            this.mnuTray = mnuTray;
            this.sepTray = sepTray;
            this.mnuTrayMore = mnuTrayMore;
        }

        /// <summary>
        /// szImg is the instrument's key in Utils.imgList without its ".png" ending, e.g.
        /// "inst.osc". ts is tsAnalog or tsDigital, or null for More Instruments. fnNew builds the
        /// window from a title prefix and the window's own name, as new FrmX(szPre, szText) does.
        /// </summary>
        public OOInstItem Add(string szName, string szImg, ToolStrip ts, Func<string, string, Form> fnNew)
        {
            OOInstItem item = new OOInstItem();
            item.szName = szName;
            item.szImg = szImg;
            item.fnNew = fnNew;
            rgItem.Add(item);

            Image img = (szImg != null) ? Utils.imgList[szImg + ".png"] : null;
            if (ts != null)
            {
                ToolStripButton btn = new ToolStripButton(szName, img, OnClick);
                btn.TextImageRelation = TextImageRelation.ImageAboveText;
                btn.ToolTipText = "Open " + szName;
                btn.Tag = item;
                ts.Items.Add(btn);
                // Lays the strip out again with the new button at its full size (under Mono the
                // last button added otherwise keeps a text-only height).
                ts.PerformLayout();

                ToolStripMenuItem mnuT = new ToolStripMenuItem(szName, img, OnClick);
                mnuT.Tag = item;
                mnuTray.Items.Insert(mnuTray.Items.IndexOf(sepTray), mnuT);
            }
            else
            {
                ToolStripMenuItem mnuM = new ToolStripMenuItem(szName, img, OnClick);
                mnuM.Tag = item;
                btnMore.DropDownItems.Add(mnuM);

                ToolStripMenuItem mnuT = new ToolStripMenuItem(szName, img, OnClick);
                mnuT.Tag = item;
                mnuTrayMore.DropDownItems.Add(mnuT);
            }

            ToolStripMenuItem mnu = new ToolStripMenuItem(szName, img, OnClick);
            mnu.Tag = item;
            mnuInstruments.DropDownItems.Add(mnu);
            return item;
        }

        void OnClick(object sender, EventArgs e)
        {
            New((OOInstItem)((ToolStripItem)sender).Tag);
        }

        /// <summary>
        /// Opens a new window of the instrument with the lowest free number.
        /// </summary>
        public Form New(OOInstItem item)
        {
            return New(item, null);
        }

        /// <summary>
        /// As New(item), and the window loads cfg (a workspace's store of that window) before it
        /// shows.
        /// </summary>
        public Form New(OOInstItem item, AppSettings cfg)
        {
            int n = 1;
            while (item.rgfrm.ContainsValue(n)) n++;

            Form frm = item.fnNew("", item.szName + " " + n);
            if (cfg != null)
                CallSettings(frm, "LoadSettings", cfg);
            item.rgfrm.Add(frm, n);
            frm.FormClosed += delegate { item.rgfrm.Remove(frm); };
            frm.Show();
            return frm;
        }

        /// <summary>
        /// Every instrument window has SaveSettings(AppSettings) and LoadSettings(AppSettings),
        /// which use the window's own key.
        /// </summary>
        static void CallSettings(Form frm, string szMethod, AppSettings cfg)
        {
            MethodInfo mi = frm.GetType().GetMethod(szMethod, new Type[] { typeof(AppSettings) });
            if (mi != null)
                mi.Invoke(frm, new object[] { cfg });
        }

        /// <summary>
        /// The open windows in the order they are listed: by instrument, then by number.
        /// </summary>
        List<KeyValuePair<OOInstItem, Form>> Windows()
        {
            List<KeyValuePair<OOInstItem, Form>> rg = new List<KeyValuePair<OOInstItem, Form>>();
            for (int i = 0; i < rgItem.Count; i++)
            {
                List<KeyValuePair<Form, int>> rgfrm = new List<KeyValuePair<Form, int>>(rgItem[i].rgfrm);
                rgfrm.Sort((a, b) => a.Value.CompareTo(b.Value));
                for (int j = 0; j < rgfrm.Count; j++)
                    rg.Add(new KeyValuePair<OOInstItem, Form>(rgItem[i], rgfrm[j].Key));
            }
            return rg;
        }

        /// <summary>
        /// Writes which windows are open under "main.windows" (instrument names). With fWindows
        /// each window also saves itself into a store of its own, "window1", "window2"..., inside
        /// cfg, as a workspace holds them; the last session leaves that to each window's close.
        /// </summary>
        public void SaveSettings(AppSettings cfg, bool fWindows)
        {
            List<KeyValuePair<OOInstItem, Form>> rg = Windows();
            string[] rgsz = new string[rg.Count];
            for (int i = 0; i < rg.Count; i++)
            {
                rgsz[i] = rg[i].Key.szName;
                if (!fWindows)
                    continue;
                AppSettings sub = cfg.OpenSub("window" + (i + 1), true);
                try
                {
                    CallSettings(rg[i].Value, "SaveSettings", sub);
                    sub.Save();
                }
                finally
                {
                    sub.Close();
                }
            }
            cfg.Set("main.windows", string.Join(",", rgsz));
        }

        /// <summary>
        /// Opens the windows listed under "main.windows", each loading its own store when fWindows
        /// (a workspace) or the last session otherwise. Each is logged in the loader window, whose
        /// Cancel stops the rest. Returns false when cfg lists no windows: it is no workspace.
        /// </summary>
        public bool LoadSettings(AppSettings cfg, bool fWindows)
        {
            string[] rgsz = cfg.GetArray("main.windows");
            if (rgsz == null)
                return false;
            for (int i = 0; i < rgsz.Length; i++)
            {
                OOInstItem item = rgItem.Find(it => it.szName == rgsz[i]);
                if (item == null || Utils.frmLoader.Cancel())
                    continue;
                Utils.frmLoader.AddLog(Environment.NewLine + item.szName);
                AppSettings sub = fWindows ? cfg.OpenSub("window" + (i + 1), false) : null;
                try
                {
                    New(item, sub);
                }
                finally
                {
                    if (sub != null) sub.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Closes every instrument window. Returns false when a window refused to close.
        /// </summary>
        public bool CloseAll()
        {
            for (int i = 0; i < rgItem.Count; i++)
            {
                List<Form> rgfrm = new List<Form>(rgItem[i].rgfrm.Keys);
                for (int j = 0; j < rgfrm.Count; j++)
                {
                    rgfrm[j].Close();
                    if (rgItem[i].rgfrm.ContainsKey(rgfrm[j])) return false;
                }
            }
            return true;
        }
    }
    /// end OOInstItems
}
