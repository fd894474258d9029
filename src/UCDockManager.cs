using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Instrumentation
{
    public partial class UCDockManager : Panel
    {
        public event SimpleEvent EventTopDock;
        private Control ctrlDragged;
        private Control ctrlAbove;
        private Form frmHelpFill;
        private Form frmHelpTop;
        private Form frmHelpBottom;
        private Form frmHelpLeft;
        private Form frmHelpRight;
        public static bool HotDrag = false;
        public Form frmParent;
        public DockStyle dStyleHelp;
        public bool fStyleMain;
        public Point pDragPos;
        public Point pDownPos;
        public Form frmShadow;
        public Form frmShadowDrag;
        public bool pnlCenter;
        public System.Windows.Forms.Timer tmrDrag;
        public SimpleEventObject pEventEnter;
        public SimpleEventObject pEventClose;
        public System.ComponentModel.Container rgPnl;
        public UCDock2 TopUCDock;
        public UCDockManager(Form frmParent, bool fDoc)
        {
            try
            {
                // The parent is set to non-MDI because docking places forms as child controls.
                this.frmParent = frmParent;

                this.pnlCenter = fDoc;

                this.frmParent.IsMdiContainer = false;
                // Two shadow forms are used, one for the drop preview and one for the dragged
                // panel. Both are owned by the parent so they stay above it.
                this.frmShadow = new FrmDragShadow(this)
                {
                    Owner = this.frmParent
                };
                this.frmShadowDrag = new FrmDragShadow(this)
                {
                    Owner = this.frmParent
                };

                this.pEventEnter = new SimpleEventObject(this.UCDockEnter);
                this.pEventClose = new SimpleEventObject(this.UCDockClose);

                base.Dock = DockStyle.Fill;
                base.AllowDrop = true;

                this.rgPnl = new System.ComponentModel.Container();
                this.tmrDrag = new System.Windows.Forms.Timer();
                this.tmrDrag.Tick += new EventHandler(this.DragTick);
                base.DragOver += new DragEventHandler(this.DMDragOver);
                base.DragDrop += new DragEventHandler(this.DMDragDrop);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public int Count
        {
            get
            {
                int count = this.rgPnl.Components.Count;

                return count;
            }
        }

        unsafe void SaveSettings(AppSettings cfg, string szKey, Control pnl, int* plevel)
        {
            SplitContainer split = null;
            FrmDock3 frm = null;

            *plevel = *plevel + 1;

            // Each call advances the shared level counter before writing, so keys are numbered in
            // pre-order: a split, then its whole Panel1 subtree, then its Panel2 subtree.
            // LoadSettings must read in exactly this order.
            if (pnl.GetType() == typeof(SplitContainer))
            {
                split = (SplitContainer)pnl;

                cfg.Set(szKey + ".dock." + *plevel, "split");
                cfg.Set(szKey + ".dock." + *plevel + ".orientation", (int)split.Orientation);
                cfg.Set(szKey + ".dock." + *plevel + ".fixedpanel", (int)split.FixedPanel);
                cfg.Set(szKey + ".dock." + *plevel + ".splitterdistance", split.SplitterDistance);

                int lenght;
                if (split.Orientation == Orientation.Horizontal)
                    lenght = split.Height;
                else
                    lenght = split.Width;

                // The length along the split axis is stored so a restore into a differently sized
                // container can rescale the splitter distance.
                cfg.Set(szKey + ".dock." + *plevel + ".length", lenght);

                // Only the first child of each split panel is saved; any further controls in a
                // panel are not written.
                if (split.Panel1.Controls.Count != 0)
                    SaveSettings(cfg, szKey, split.Panel1.Controls[0], plevel);

                if (split.Panel2.Controls.Count != 0)
                    SaveSettings(cfg, szKey, split.Panel2.Controls[0], plevel);
            }
            else
            if (pnl.GetType() == typeof(FrmDock3))
            {
                frm = (FrmDock3)pnl;

                cfg.SetArray(szKey + ".dock." + *plevel, frm.Docks());
                cfg.Set(szKey + ".dock." + *plevel + ".dock", frm.fDock);
                cfg.Set(szKey + ".dock." + *plevel + ".topdock", frm.TopDock);
            }
            else
            {
                // Controls that are neither a SplitContainer nor a FrmDock3 write nothing, but the
                // level counter was still advanced, so a gap is left in the numbering.
                szKey = "";
            }
        }

        /// <summary>
        /// Rebuilds the layout saved by SaveSettings, reading levels 1 to max in the same
        /// pre-order. With a null panel it only walks the keys and strikes each named dock out of
        /// rguc, acting as a dry-run check. Returns false when a level is missing, past max, or
        /// names an unknown or already used dock.
        /// </summary>
        unsafe bool LoadSettings(AppSettings cfg, string szKey, Panel pnl, int* plevel, int max, Form mdiparent, BindingList<string> rguc)
        {
            SplitContainer split;
            FrmDock3    cascade;
            string[]    parms;
            bool      fRes;

            split = null;
            cascade = null;

            // A negative max is invalid; zero means nothing was saved, which counts as success.
            if (max < 0)
                fRes = false;
            else
            if (max == 0)
                fRes = true;
            else
            {
                *plevel = *plevel + 1;

                if (*plevel > max)
                    fRes = false;
                else
                {
                    parms = cfg.GetArray(szKey + ".dock." + *plevel);
                    if (parms == null || 0 == parms.Length)
                        fRes = false;
                    else
                    {
                        // A split entry is stored as a single-element array holding "split"; any
                        // other array is a list of dock names.
                        if (parms.Length == 1 && parms[0] == "split")
                        {
                            split = null;

                            if (pnl != null)
                            {
                                //split collapses if it has no children, add it immediately to the parent so that
                                //it would get the first child asap. Set FixedPanel and SplitterDistance after the children are in.

                                split = NewSplit();
                                pnl.Controls.Add(split);

                                split.Orientation = (Orientation)cfg.Get(szKey + ".dock." + *plevel + ".orientation", (int)Orientation.Horizontal);
                                //set the fixed panel, so that growing up and down the tree would keep
                                //the sizes of most panels intact
                                split.FixedPanel = (FixedPanel)cfg.Get(szKey + ".dock." + *plevel + ".fixedpanel", (int)FixedPanel.None);

                                int distance = cfg.Get(szKey + ".dock." + *plevel + ".splitterdistance", 0);

                                int lenght;
                                if (split.Orientation == Orientation.Horizontal)
                                    lenght = split.Height;
                                else
                                    lenght = split.Width;

                                int oldlength = cfg.Get(szKey + ".dock." + *plevel + ".length", lenght);

                                // Rescales the distance by the new length, e.g. a saved 300 of 600
                                // becomes 200 at a length of 400. This is done when no panel is
                                // fixed or the saved distance would leave under 50 pixels for the
                                // other side. With a fixed panel and room to spare, the absolute
                                // distance is kept.
                                if (split.FixedPanel == FixedPanel.None || (distance > lenght - 50))
                                    distance = distance * lenght / oldlength;

                                split.SplitterDistance = distance;
                            }

                            // Both children are always read, even in dry-run mode, so the level
                            // counter stays aligned with the saved numbering.
                            if (!LoadSettings(cfg, szKey, split!=null?split.Panel1:null, plevel, max, mdiparent, rguc))
                                return false;

                            if (!LoadSettings(cfg, szKey, split!=null?split.Panel2:null, plevel, max, mdiparent, rguc))
                                return false;
                        }
                        else
                        {
                            cascade = null;

                            if (pnl != null)
                            {
                                cascade = new FrmDock3(this, false, cfg.Get(szKey + ".dock." + *plevel + ".dock", false));
                                // Hosted as a non-top-level child inside the split panel, not as
                                // an owned floating window.
                                cascade.Owner = null;
                                cascade.TopLevel = false;

                                pnl.Controls.Add(cascade);
                                cascade.Show();
                            }

                            for (int i = 0; i < parms.Length; i++)
                            {
                                UCDock2   uco;

                                uco = FindDock(parms[i]);
                                if (uco == null)
                                    return false;

                                if (cascade != null)
                                    cascade.Add(uco);
                                else
                                if (rguc.Contains(uco.szCfg))
                                    rguc.Remove(uco.szCfg);
                                else
                                    return false;
                            }

                            // TopDock is restored only after every dock has been added, so the
                            // name can refer to any of them.
                            if (cascade != null)
                                cascade.TopDock = cfg.Get(szKey + ".dock." + *plevel + ".topdock", "");
                        }

                        fRes = true;
                    }
                }
            }

            return fRes;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.Cleanup();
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
    }
}
