/*
 * Arranges UCDock2 docks inside a panel as a tree of SplitContainers whose leaves are FrmDock3
 * frames holding docks as tabs, plus floating FrmDock3 windows owned by frmParent. Add registers a
 * dock in rgPnl and places it by name and side, and Split, MoveTo and Tidy rebuild the tree around
 * it. Every registered dock's disposal runs Tidy, so frames left empty and splits left one-sided
 * are removed. Mouse drags are polled by tmrDrag from BeginDrag until the button is released, and
 * DoDragDrop events feed the same DragOverAt and DropAt path, both sharing ctrlDragged, ctrlAbove
 * and dStyleHelp. SaveSettings writes the tree in pre-order under numbered keys, and LoadSettings
 * checks those keys in a dry run before it rebuilds anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

namespace Instrumentation
{
    public partial class UCDockManager : Panel
    {
        /// <summary>
        /// Raised after TopUCDock changes to a different dock.
        /// </summary>
        public event SimpleEvent EventTopDock;
        /// <summary>
        /// The dock being dragged, set by BeginDrag or DMDragOver and cleared by EndDrag.
        /// </summary>
        private Control ctrlDragged;
        /// <summary>
        /// The drop target found by DragOverAt: a FrmDock3, this manager for the whole area, or
        /// null for none.
        /// </summary>
        private Control ctrlAbove;
        private Form frmHelpFill;
        private Form frmHelpTop;
        private Form frmHelpBottom;
        private Form frmHelpLeft;
        private Form frmHelpRight;
        /// <summary>
        /// Static, so one value is shared by every manager: true once a mouse drag has passed the
        /// drag threshold.
        /// </summary>
        public static bool HotDrag = false;
        public Form frmParent;
        /// <summary>
        /// The side of ctrlAbove the drop goes to, or Fill for a tab (or for the whole area of an
        /// empty manager).
        /// </summary>
        public DockStyle dStyleHelp;
        /// <summary>
        /// True when ctrlAbove stands for the whole area rather than one frame.
        /// </summary>
        public bool fStyleMain;
        /// <summary>
        /// The last polled mouse position of a drag, in screen coordinates.
        /// </summary>
        public Point pDragPos;
        /// <summary>
        /// Screen point of the mouse-down; movement is measured from it against the drag threshold.
        /// </summary>
        public Point pDownPos;
        /// <summary>
        /// Previews where a drop would land; DragOverAt sets its bounds and shows or hides it.
        /// </summary>
        public Form frmShadow;
        /// <summary>
        /// Follows the cursor during a drag, titled with the dragged dock.
        /// </summary>
        public Form frmShadowDrag;
        /// <summary>
        /// From the constructor's fDoc: lets the first frame made for a Fill placement be a
        /// document frame (fDock), which takes no tabs.
        /// </summary>
        public bool pnlCenter;
        /// <summary>
        /// Polls the mouse during a mouse drag (see DragTick).
        /// </summary>
        public System.Windows.Forms.Timer tmrDrag;
        /// <summary>
        /// Handlers kept in fields so that the same instances can be unsubscribed in
        /// UCDockDisposed.
        /// </summary>
        public SimpleEventObject pEventEnter;
        public SimpleEventObject pEventClose;
        /// <summary>
        /// A dock whose Site.Container is rgPnl belongs to this manager; Add, DMDragOver and
        /// UCDockDisposed test exactly that.
        /// </summary>
        public System.ComponentModel.Container rgPnl;
        /// <summary>
        /// The dock last entered, or null once that dock is disposed.
        /// </summary>
        public UCDock2 TopUCDock;
        /// <summary>
        /// On a failure part way, the panel is disposed and the exception rethrown; the shadow
        /// forms are owned by frmParent so they stay above it.
        /// </summary>
        public UCDockManager(Form frmParent, bool fDoc)
        {
            try
            {
                this.frmParent = frmParent;

                this.pnlCenter = fDoc;

                this.frmParent.IsMdiContainer = false;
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
                // Lets DMDragOver and DMDragDrop receive docks dragged with DoDragDrop.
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
        /// <summary>
        /// Number of registered docks, floating ones included.
        /// </summary>
        public int Count
        {
            get
            {
                int count = this.rgPnl.Components.Count;

                return count;
            }
        }

        /// <summary>
        /// Writes pnl and its subtree in pre-order; *plevel is shared by the whole recursion, so
        /// each node takes the next number. For a split holding two frames the keys are
        /// szKey.dock.1 (split), .dock.2 (first frame) and .dock.3 (second frame), and the public
        /// SaveSettings then writes 3. A split also saves orientation, fixed panel, splitter
        /// distance and its length along the split axis so the distance can be rescaled; a frame
        /// saves the array from Docks(), read back as dock szCfg names, its fDock flag and TopDock.
        /// </summary>
        unsafe void SaveSettings(AppSettings cfg, string szKey, Control pnl, int* plevel)
        {
            SplitContainer split = null;
            FrmDock3 frm = null;

            *plevel = *plevel + 1;

            if (pnl.GetType() == typeof(SplitContainer))
            {
                split = (SplitContainer)pnl;

                cfg.Set(szKey + ".dock." + *plevel, "split");
                cfg.Set(szKey + ".dock." + *plevel + ".orientation", (int)split.Orientation);
                cfg.Set(szKey + ".dock." + *plevel + ".fixedpanel", (int)split.FixedPanel);
                cfg.Set(szKey + ".dock." + *plevel + ".splitterdistance", split.SplitterDistance);

                int lenght;
                // Height is the length for a Horizontal split (panels stacked), Width for a
                // Vertical one.
                if (split.Orientation == Orientation.Horizontal)
                    lenght = split.Height;
                else
                    lenght = split.Width;

                cfg.Set(szKey + ".dock." + *plevel + ".length", lenght);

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
                szKey = "";
            }
        }

        /// <summary>
        /// Reads the node numbered by the next *plevel and, for a split, its two subtrees after it,
        /// mirroring SaveSettings. With pnl null it only checks: nothing is built, each dock name
        /// must still be in rguc and is removed from it, so a name listed twice fails and rguc ends
        /// holding the docks the layout leaves out. With pnl set it builds splits and frames into
        /// pnl and adds the docks to them. Returns false for a negative max, numbering past max, a
        /// missing node or a name that is no dock.
        /// </summary>
        unsafe bool LoadSettings(AppSettings cfg, string szKey, Panel pnl, int* plevel, int max, Form mdiparent, BindingList<string> rguc)
        {
            SplitContainer split;
            FrmDock3    cascade;
            string[]    parms;
            bool      fRes;

            split = null;
            cascade = null;

            if (max < 0)
                fRes = false;
            else
            if (max == 0)
                fRes = true;
            else
            {
                *plevel = *plevel + 1;

                // The saved tree ended before this subtree, so the stored layout does not hold
                // together.
                if (*plevel > max)
                    fRes = false;
                else
                {
                    parms = cfg.GetArray(szKey + ".dock." + *plevel);
                    if (parms == null || 0 == parms.Length)
                        fRes = false;
                    else
                    {
                        // A one-element array reading split marks a split node; any other array is
                        // a frame's list of dock names.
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

                                // A missing length key defaults to the current length, which makes
                                // the scaling below a no-op.
                                int oldlength = cfg.Get(szKey + ".dock." + *plevel + ".length", lenght);

                                // The saved distance is scaled to the new length when no panel is
                                // fixed, or when it is within 50 pixels of the end. Saved 300 of
                                // 900 and now 600 long with no fixed panel gives 300*600/900 =
                                // 200; with Panel1 fixed, 300 of a 600 split is not above 550, so
                                // 300 is kept.
                                if (oldlength > 0 && (split.FixedPanel == FixedPanel.None || (distance > lenght - 50)))
                                    distance = distance * lenght / oldlength;

                                SetDistance(split, distance);
                            }

                            // Panel1's subtree comes first, then Panel2's, in the order
                            // SaveSettings wrote them; in the dry run both are walked with a null
                            // panel.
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
                                // The frame's fDock comes from the saved .dock flag.
                                cascade = new FrmDock3(this, false, cfg.Get(szKey + ".dock." + *plevel + ".dock", false));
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

                                // Building: the dock goes into the new frame. Dry run: the name is
                                // ticked off rguc, and a second listing of it fails.
                                if (cascade != null)
                                    cascade.Add(uco);
                                else
                                if (rguc.Contains(uco.szCfg))
                                    rguc.Remove(uco.szCfg);
                                else
                                    return false;
                            }

                            if (cascade != null)
                                cascade.TopDock = cfg.Get(szKey + ".dock." + *plevel + ".topdock", "");
                        }

                        fRes = true;
                    }
                }
            }

            return fRes;
        }

        /* ---------------------------------------------------------------- */
        // The layout: the manager holds one control, a FrmDock3 or a SplitContainer; each panel
        // of a split holds one FrmDock3 or SplitContainer in turn. Floating FrmDock3 windows are
        // owned by frmParent. rgPnl holds every dock of the manager, docked or floating.

        private bool fCleanup;

        /// <summary>
        /// No names to search, so the dock goes on the dockStyle side of the whole area, or as a
        /// tab for Fill.
        /// </summary>
        public void Add(UCDock2 uc, DockStyle dockStyle)
        {
            Add(uc, "", "", dockStyle, dockStyle);
        }

        /// <summary>
        /// Adds the dock and places it: as a tab beside a dock named in szDockStyle, else on the
        /// dockStyle2 side of a dock named in szDockStyle2, else on the dockStyle side of the whole
        /// area. The names are space separated and match any part of a dock's szCfg, ignoring case.
        /// </summary>
        public void Add(UCDock2 uc, string szDockStyle, string szDockStyle2, DockStyle dockStyle, DockStyle dockStyle2)
        {
            // The request is stored on the dock so Place can repeat it later, as LoadSettings does
            // for docks a saved layout leaves out.
            uc.szDockStyle = szDockStyle;
            uc.szDockStyle2 = szDockStyle2;
            uc.dockStyle = dockStyle;
            uc.dockStyle2 = dockStyle2;

            // Registration and the event subscriptions happen once per dock; adding a registered
            // dock again only places it anew.
            if (uc.Site == null || uc.Site.Container != this.rgPnl)
            {
                this.rgPnl.Add(uc);
                uc.EventEnter += this.pEventEnter;
                uc.EventClose += this.pEventClose;
                uc.Disposed += new EventHandler(this.UCDockDisposed);
            }

            Place(uc);
            uc.DoEnter();
        }

        /// <summary>
        /// Example: szDockStyle "scope" finds a docked dock whose szCfg contains scope; if that
        /// dock's frame takes tabs, uc becomes a tab there. A match sitting in the document frame
        /// counts as no match for this step, and then a match for szDockStyle2 gets uc on its
        /// dockStyle2 side; with no match at all uc goes on the dockStyle side of the whole area.
        /// </summary>
        private void Place(UCDock2 uc)
        {
            UCDock2 ucNear;

            ucNear = FindNear(uc.szDockStyle, uc);
            if (ucNear != null && !FrameOf(ucNear).fDock)
            {
                FrameOf(ucNear).Add(uc);
                return;
            }

            ucNear = FindNear(uc.szDockStyle2, uc);
            if (ucNear != null)
                DockTo(FrameOf(ucNear), uc, uc.dockStyle2);
            else
                DockTo(null, uc, uc.dockStyle);
        }

        // Puts the dock on the ds side of frm (of the whole area when frm is null); Fill and None
        // make it a tab of frm, or of the first frame that takes tabs.
        private void DockTo(FrmDock3 frm, UCDock2 uc, DockStyle ds)
        {
            if (ds == DockStyle.Fill || ds == DockStyle.None)
            {
                if (frm == null)
                {
                    foreach (FrmDock3 f in Frames())
                        if (!f.fDock)
                        {
                            frm = f;
                            break;
                        }
                }

                // Without a tab-taking frame, a manager that already has a layout puts the dock to
                // the Right of frm, or of the whole area when frm is null.
                if (frm != null && !frm.fDock)
                {
                    frm.Add(uc);
                    return;
                }

                // The document frame takes no tabs: the dock goes beside it.
                if (this.Controls.Count != 0)
                    ds = DockStyle.Right;
            }

            // In an empty manager Split makes the dock's frame the root, and a Fill there may make
            // it the document frame.
            Split(frm, uc, ds);
        }

        // A new frame holding uc goes on the ds side of target, or of the whole area.
        private void Split(Control target, UCDock2 uc, DockStyle ds)
        {
            FrmDock3 frm;
            SplitContainer split;
            Control parent;
            bool fFirst;
            int length, distance;

            // The whole area: an empty manager takes the new frame as its only child; otherwise
            // the root becomes the target, so the new frame sits beside everything.
            if (target == null || target == this)
            {
                if (this.Controls.Count == 0)
                {
                    // The root frame is a document frame only for a Fill placement with pnlCenter
                    // set.
                    frm = NewFrame(this.pnlCenter && ds == DockStyle.Fill && !HasDocFrame());
                    this.Controls.Add(frm);
                    frm.Show();
                    frm.Add(uc);
                    return;
                }
                target = this.Controls[0];
            }

            frm = NewFrame(false);
            parent = target.Parent;
            split = NewSplit();
            // The split takes target's place in its parent before target moves into one of its
            // panels, so the split is sized by that parent when its length is read below.
            parent.Controls.Remove(target);
            parent.Controls.Add(split);

            // Left and Right need side-by-side panels, which a Vertical split gives; fFirst puts
            // the new frame in Panel1 for Left and Top.
            split.Orientation = (ds == DockStyle.Left || ds == DockStyle.Right) ? Orientation.Vertical : Orientation.Horizontal;
            fFirst = (ds == DockStyle.Left || ds == DockStyle.Top);

            MoveTo(target, fFirst ? split.Panel2 : split.Panel1);
            (fFirst ? split.Panel1 : split.Panel2).Controls.Add(frm);
            frm.Show();
            frm.Add(uc);

            // The new frame gets a third of the room and keeps its size when the window grows.
            split.FixedPanel = fFirst ? FixedPanel.Panel1 : FixedPanel.Panel2;
            // Example with length 900 and the 4-pixel splitter: a Left frame gets distance 300; a
            // Right frame gets 900 - 300 - 4 = 596, leaving Panel2 300 wide.
            length = split.Orientation == Orientation.Horizontal ? split.Height : split.Width;
            distance = fFirst ? length / 3 : length - length / 3 - split.SplitterWidth;
            SetDistance(split, distance);
        }

        // Mono paints no tab row in a Form that has changed parents, so a frame is not moved: a
        // new frame in the new place takes over its docks and the old one goes.
        private void MoveTo(Control ctl, Control parent)
        {
            FrmDock3 frmOld = ctl as FrmDock3;
            FrmDock3 frm;
            string szTop;

            // A split is moved as it is; adding it to parent takes it out of its old parent.
            if (frmOld == null)
            {
                parent.Controls.Add(ctl);
                return;
            }

            // The new frame keeps the old one's document flag, its docks in the same order and its
            // top dock; the old frame leaves its parent before it is disposed.
            szTop = frmOld.TopDock;
            frm = NewFrame(frmOld.fDock);
            parent.Controls.Add(frm);
            frm.Show();
            foreach (UCDock2 uc in frmOld.GetDocks())
                frm.Add(uc);
            frm.TopDock = szTop;
            if (frmOld.Parent != null)
                frmOld.Parent.Controls.Remove(frmOld);
            frmOld.Dispose();
        }

        /// <summary>
        /// Frames made here are child controls, not windows: no owner and TopLevel false.
        /// </summary>
        private FrmDock3 NewFrame(bool fDock)
        {
            FrmDock3 frm = new FrmDock3(this, false, fDock);

            frm.Owner = null;
            frm.TopLevel = false;
            return frm;
        }

        /// <summary>
        /// Minimum sizes of 0 let SetDistance put the splitter anywhere from 0 to the length minus
        /// the splitter width.
        /// </summary>
        private SplitContainer NewSplit()
        {
            SplitContainer split = new SplitContainer();

            split.Dock = DockStyle.Fill;
            split.SplitterWidth = 4;
            split.Panel1MinSize = 0;
            split.Panel2MinSize = 0;
            split.TabStop = false;
            return split;
        }

        private static void SetDistance(SplitContainer split, int distance)
        {
            int length = split.Orientation == Orientation.Horizontal ? split.Height : split.Width;

            // A split too small to lay out keeps its distance until it has room.
            if (length <= split.SplitterWidth)
                return;
            // Example: length 300 with a 4-pixel splitter clamps a distance of 500 to 296 and one
            // of -20 to 0.
            split.SplitterDistance = Math.Max(0, Math.Min(distance, length - split.SplitterWidth));
        }

        /// <summary>
        /// Only docked frames are looked at; a floating frame never counts.
        /// </summary>
        private bool HasDocFrame()
        {
            foreach (FrmDock3 frm in Frames())
                if (frm.fDock)
                    return true;
            return false;
        }

        // The docked frames, in layout (pre-)order.
        private List<FrmDock3> Frames()
        {
            List<FrmDock3> rgfrm = new List<FrmDock3>();

            if (this.Controls.Count != 0)
                Frames(this.Controls[0], rgfrm);
            return rgfrm;
        }

        /// <summary>
        /// Panel1's subtree is visited before Panel2's, so the first frame found is the top- or
        /// left-most one.
        /// </summary>
        private static void Frames(Control ctl, List<FrmDock3> rgfrm)
        {
            if (ctl is FrmDock3)
                rgfrm.Add((FrmDock3)ctl);
            else if (ctl is SplitContainer)
            {
                SplitContainer split = (SplitContainer)ctl;

                if (split.Panel1.Controls.Count != 0) Frames(split.Panel1.Controls[0], rgfrm);
                if (split.Panel2.Controls.Count != 0) Frames(split.Panel2.Controls[0], rgfrm);
            }
        }

        // The floating frames of this manager.
        private List<FrmDock3> Floats()
        {
            List<FrmDock3> rgfrm = new List<FrmDock3>();

            // Owned forms are filtered by mgr, so other owned forms and floating frames of other
            // managers are left out.
            foreach (Form frm in this.frmParent.OwnedForms)
                if (frm is FrmDock3 && ((FrmDock3)frm).mgr == this)
                    rgfrm.Add((FrmDock3)frm);
            return rgfrm;
        }

        /// <summary>
        /// Returns the nearest FrmDock3 at or above ctl, or null when ctl is in none yet.
        /// </summary>
        private static FrmDock3 FrameOf(Control ctl)
        {
            while (ctl != null && !(ctl is FrmDock3))
                ctl = ctl.Parent;
            return (FrmDock3)ctl;
        }

        /// <summary>
        /// First dock whose szCfg equals szCfg exactly, case included; null when none does.
        /// </summary>
        public UCDock2 FindDock(string szCfg)
        {
            foreach (IComponent cmp in this.rgPnl.Components)
                if (cmp is UCDock2 && ((UCDock2)cmp).szCfg == szCfg)
                    return (UCDock2)cmp;
            return null;
        }

        // A docked dock, other than ucExcept, whose szCfg holds one of the names in szNames.
        private UCDock2 FindNear(string szNames, UCDock2 ucExcept)
        {
            FrmDock3 frm;

            if (String.IsNullOrEmpty(szNames))
                return null;

            // Docks are tried in the order rgPnl holds them, each against every name, so the first
            // matching dock wins, not the first name. Example: with names "scope meas", a dock
            // "osc.measure" registered before "osc.scope" is returned. Empty names from doubled
            // spaces are skipped.
            foreach (IComponent cmp in this.rgPnl.Components)
            {
                UCDock2 uc = cmp as UCDock2;

                if (uc == null || uc == ucExcept || uc.szCfg == null)
                    continue;
                frm = FrameOf(uc);
                // Floating frames are not children of this panel, so this.Contains leaves their
                // docks out.
                if (frm == null || !this.Contains(frm))
                    continue;
                foreach (string sz in szNames.Split(' '))
                    if (sz.Length != 0 && uc.szCfg.IndexOf(sz, StringComparison.OrdinalIgnoreCase) >= 0)
                        return uc;
            }
            return null;
        }

        // Drops the frames left without docks and the splits left with one side.
        private void Tidy()
        {
            // Skipped during Cleanup or disposal, where disposing docks calls back into Tidy
            // through UCDockDisposed.
            if (this.fCleanup || this.IsDisposed || this.Disposing)
                return;

            foreach (FrmDock3 frm in Floats())
                if (frm.GetDocks().Count == 0)
                    frm.CloseEmpty();

            if (this.Controls.Count != 0)
                Tidy(this.Controls[0]);
        }

        /// <summary>
        /// Post-order: a split's children are tidied first, so a child split that collapsed has
        /// already been replaced before this split counts its panels. Example: a split holding an
        /// empty frame and frame X is removed, and X is remade in the split's old place (see
        /// MoveTo); a split with both panels empty goes with nothing put back.
        /// </summary>
        private void Tidy(Control ctl)
        {
            if (ctl is SplitContainer)
            {
                SplitContainer split = (SplitContainer)ctl;
                Control parent = split.Parent;
                Control keep;

                if (split.Panel1.Controls.Count != 0) Tidy(split.Panel1.Controls[0]);
                if (split.Panel2.Controls.Count != 0) Tidy(split.Panel2.Controls[0]);

                if (split.Panel1.Controls.Count != 0 && split.Panel2.Controls.Count != 0)
                    return;

                keep = split.Panel1.Controls.Count != 0 ? split.Panel1.Controls[0] : (split.Panel2.Controls.Count != 0 ? split.Panel2.Controls[0] : null);
                // keep is moved out before split.Dispose, which would otherwise dispose it along
                // with the split's other children.
                parent.Controls.Remove(split);
                if (keep != null)
                    MoveTo(keep, parent);
                split.Dispose();
            }
            else if (ctl is FrmDock3 && ((FrmDock3)ctl).GetDocks().Count == 0)
            {
                ctl.Parent.Controls.Remove(ctl);
                ctl.Dispose();
            }
        }

        /* ---------------------------------------------------------------- */

        public unsafe void SaveSettings(AppSettings cfg, string szKey)
        {
            int level = 0;

            // For an empty manager nothing is written per node and the count saved below is 0.
            if (this.Controls.Count != 0)
                SaveSettings(cfg, szKey, this.Controls[0], &level);

            // The number of levels written; LoadSettings reads this many.
            cfg.Set(szKey + ".dock", level);
        }

        /// <summary>
        /// Nothing changes when no layout is saved or the dry run fails. Otherwise the current tree
        /// is detached, a new one is built into this panel from the saved keys, and the old tree is
        /// disposed after the docks the layout leaves out have been placed again.
        /// </summary>
        public unsafe void LoadSettings(AppSettings cfg, string szKey)
        {
            int level = 0;
            int max = cfg.Get(szKey + ".dock", 0);
            BindingList<string> rguc = new BindingList<string>();
            Control root;

            // rguc starts as every registered name; the dry run removes those the saved layout
            // uses.
            foreach (IComponent cmp in this.rgPnl.Components)
                rguc.Add(((UCDock2)cmp).szCfg);

            // A dry run first: the layout is rebuilt only when every saved name is a dock here.
            if (max <= 0 || !LoadSettings(cfg, szKey, null, &level, max, this.frmParent, rguc))
                return;

            // Detaching the old tree lets the new root be this panel's only child, and FindNear,
            // which looks only inside this panel, cannot pick docks still left in it.
            root = this.Controls.Count != 0 ? this.Controls[0] : null;
            if (root != null)
                this.Controls.Remove(root);

            // The numbering restarts for the building pass, which needs no rguc.
            level = 0;
            LoadSettings(cfg, szKey, this, &level, max, this.frmParent, null);

            // Docks the saved layout leaves out go where they were first asked to go; floating
            // ones stay floating.
            foreach (string sz in rguc)
            {
                UCDock2 uc = FindDock(sz);

                if (uc != null && root != null && root.Contains(uc))
                    Place(uc);
            }

            // Disposed only after Place has given the left-out docks new frames; Tidy then closes
            // floating windows the rebuild emptied.
            if (root != null)
                root.Dispose();
            Tidy();
        }

        /* ---------------------------------------------------------------- */

        private void UCDockEnter(object o)
        {
            UCDock2 uc = o as UCDock2;
            UCDock2 ucLeave = this.TopUCDock;

            if (uc == ucLeave)
                return;

            this.TopUCDock = uc;
            if (ucLeave != null)
                ucLeave.DoLeave();
            if (this.EventTopDock != null)
                this.EventTopDock();
        }

        // A closed dock is done with: disposing it tells its owner (see UCDockDisposed).
        private void UCDockClose(object o)
        {
            UCDock2 uc = (UCDock2)o;

            // The check keeps a dock already being disposed from being disposed again.
            if (!uc.IsDisposed && !uc.Disposing)
                uc.Dispose();
        }

        /// <summary>
        /// Undoes Add's registration for a dock that goes away by any path, clears TopUCDock if it
        /// was this dock and tidies the frame it left. Removing with a new EventHandler works
        /// because delegates with the same target and method are equal.
        /// </summary>
        private void UCDockDisposed(object sender, EventArgs e)
        {
            UCDock2 uc = (UCDock2)sender;

            uc.EventEnter -= this.pEventEnter;
            uc.EventClose -= this.pEventClose;
            uc.Disposed -= new EventHandler(this.UCDockDisposed);
            if (uc.Site != null && uc.Site.Container == this.rgPnl)
                this.rgPnl.Remove(uc);
            if (this.TopUCDock == uc)
                this.TopUCDock = null;
            Tidy();
        }

        /* ---------------------------------------------------------------- */
        // Dragging: a mouse-down on a frame's header or tab calls BeginDrag; DragTick follows the
        // mouse until the button is released. Past the drag threshold frmShadowDrag follows the
        // cursor and frmShadow shows where the dock would land: a tab of the frame under the
        // cursor (its middle), a side of that frame (near its edge), or a side of the whole area
        // (near the manager's edge). Released outside the manager, the dock floats in a window.

        public void BeginDrag(UCDock2 uc)
        {
            // Only the start is recorded; nothing is shown until DragTick sees the mouse pass the
            // drag threshold.
            this.ctrlDragged = uc;
            this.pDownPos = Control.MousePosition;
            this.pDragPos = this.pDownPos;
            this.tmrDrag.Interval = 40;
            this.tmrDrag.Start();
        }

        /// <summary>
        /// Resets all drag state after a drop or a drag given up; HotDrag is cleared for every
        /// manager since it is static.
        /// </summary>
        public void EndDrag()
        {
            this.tmrDrag.Stop();
            HotDrag = false;
            this.ctrlDragged = null;
            this.ctrlAbove = null;
            this.frmShadow.Hide();
            this.frmShadowDrag.Hide();
        }

        private void DragTick(object sender, EventArgs e)
        {
            Point pt = Control.MousePosition;

            // Button released: the drop happens only if the drag had started, so a plain click
            // just ends the tracking.
            if ((Control.MouseButtons & MouseButtons.Left) == 0)
            {
                this.tmrDrag.Stop();
                if (HotDrag)
                    DropAt(pt);
                EndDrag();
                return;
            }

            if (!HotDrag)
            {
                Size size = SystemInformation.DragSize;

                // Example with a 4x4 drag size: from (100,100), reaching (103,104) keeps waiting,
                // while (105,100) starts the drag.
                if (Math.Abs(pt.X - this.pDownPos.X) <= size.Width && Math.Abs(pt.Y - this.pDownPos.Y) <= size.Height)
                    return;
                HotDrag = true;
                this.frmShadowDrag.Text = ((UCDock2)this.ctrlDragged).Title;
            }

            this.pDragPos = pt;
            DragOverAt(pt);
        }

        // Works out ctrlAbove (a frame, or the manager for the whole area), dStyleHelp and
        // fStyleMain for the screen point, and shows the shadows.
        private void DragOverAt(Point pt)
        {
            UCDock2 uc = this.ctrlDragged as UCDock2;
            FrmDock3 frmFrom = FrameOf(uc);
            // The dragged dock is the only one in its frame, so moving it beside its own frame
            // would change nothing.
            bool fAlone = frmFrom != null && frmFrom.GetDocks().Count == 1;
            Rectangle rcMgr = RectangleToScreen(this.ClientRectangle);
            Rectangle rc = Rectangle.Empty;

            this.ctrlAbove = null;
            this.dStyleHelp = DockStyle.None;
            this.fStyleMain = false;

            if (uc != null && rcMgr.Contains(pt))
            {
                // Within 16 pixels of the manager's edge a side of the whole area is chosen before
                // any frame is looked at.
                DockStyle ds = EdgeOf(rcMgr, pt, 16);

                // An empty manager can only take the dock as its whole area.
                if (this.Controls.Count == 0)
                {
                    this.ctrlAbove = this;
                    this.fStyleMain = true;
                    this.dStyleHelp = DockStyle.Fill;
                    rc = rcMgr;
                }
                else if (ds != DockStyle.None)
                {
                    // A lone dock in the root frame gets no whole-area target, since the layout
                    // would come out the same.
                    if (!(fAlone && this.Controls[0] == frmFrom))
                    {
                        this.ctrlAbove = this;
                        this.fStyleMain = true;
                        this.dStyleHelp = ds;
                        rc = SideOf(rcMgr, ds);
                    }
                }
                else
                {
                    foreach (FrmDock3 frm in Frames())
                    {
                        // Bounds are in the parent's coordinates, so the parent converts them to
                        // screen ones.
                        Rectangle rcFrm = frm.Parent.RectangleToScreen(frm.Bounds);

                        if (!rcFrm.Contains(pt))
                            continue;

                        // Only tab-taking frames offer Fill; a document frame offers only its
                        // sides.
                        ds = ZoneOf(rcFrm, pt, !frm.fDock);
                        // No target on the dock's own frame for a tab, nor anywhere on it when the
                        // dock is alone there.
                        if (frm == frmFrom && (fAlone || ds == DockStyle.Fill))
                            break;
                        this.ctrlAbove = frm;
                        this.dStyleHelp = ds;
                        rc = ds == DockStyle.Fill ? rcFrm : SideOf(rcFrm, ds);
                        break;
                    }
                }
            }

            if (this.ctrlAbove != null)
            {
                this.frmShadow.Bounds = rc;
                if (!this.frmShadow.Visible)
                    this.frmShadow.Show();
            }
            else if (this.frmShadow.Visible)
                this.frmShadow.Hide();

            // The drag shadow sits 12 pixels below and right of the cursor whether or not there is
            // a target.
            this.frmShadowDrag.Location = new Point(pt.X + 12, pt.Y + 12);
            if (!this.frmShadowDrag.Visible)
                this.frmShadowDrag.Show();
        }

        private void DropAt(Point pt)
        {
            UCDock2 uc = this.ctrlDragged as UCDock2;

            if (uc == null || uc.IsDisposed)
                return;

            // The target is worked out again at the release point, not taken from the last tick.
            DragOverAt(pt);

            if (this.ctrlAbove is FrmDock3 && this.dStyleHelp == DockStyle.Fill)
                ((FrmDock3)this.ctrlAbove).Add(uc);
            else if (this.ctrlAbove != null)
                Split(this.ctrlAbove, uc, this.dStyleHelp);
            else if (!RectangleToScreen(this.ClientRectangle).Contains(pt))
                Float(uc, pt);
            else
                return;

            // Tidy removes the frame the dock left if it is now empty.
            Tidy();
            uc.DoFocus();
        }

        // The dock goes to a floating window of its own at the screen point.
        private void Float(UCDock2 uc, Point pt)
        {
            FrmDock3 frm = FrameOf(uc);

            // A dock alone in a floating window just stays there.
            if (frm != null && frm.Parent == null && frm.GetDocks().Count == 1)
                return;

            frm = new FrmDock3(this, true, false);
            frm.Owner = this.frmParent;
            frm.StartPosition = FormStartPosition.Manual;
            // Example: a 300x100 dock gets a 316x180 window, a 100x50 dock the 200x150 minimum;
            // the window opens 20 pixels left of and 10 above the point.
            frm.Size = new Size(Math.Max(200, uc.Width + 16), Math.Max(150, uc.Height + 80));
            frm.Location = new Point(pt.X - 20, pt.Y - 10);
            frm.Add(uc);
            frm.Show();
        }

        // The side of rc whose edge is within n pixels of pt, or None.
        private static DockStyle EdgeOf(Rectangle rc, Point pt, int n)
        {
            // Sides are tested Left, Right, Top, Bottom, so in a corner Left or Right wins.
            if (pt.X - rc.Left < n) return DockStyle.Left;
            if (rc.Right - pt.X < n) return DockStyle.Right;
            if (pt.Y - rc.Top < n) return DockStyle.Top;
            if (rc.Bottom - pt.Y < n) return DockStyle.Bottom;
            return DockStyle.None;
        }

        // Fill in the middle half of rc (when fFill), else the side nearest to pt.
        private static DockStyle ZoneOf(Rectangle rc, Point pt, bool fFill)
        {
            // Example for a 400x200 rect at the origin: (200,100) is over 100 from both sides and
            // over 50 from top and bottom, so Fill; (30,100) is nearest the left, so Left. Ties go
            // Left, Right, Top, then Bottom.
            int left = pt.X - rc.Left, right = rc.Right - pt.X, top = pt.Y - rc.Top, bottom = rc.Bottom - pt.Y;
            int min = Math.Min(Math.Min(left, right), Math.Min(top, bottom));

            if (fFill && left > rc.Width / 4 && right > rc.Width / 4 && top > rc.Height / 4 && bottom > rc.Height / 4)
                return DockStyle.Fill;
            if (min == left) return DockStyle.Left;
            if (min == right) return DockStyle.Right;
            if (min == top) return DockStyle.Top;
            return DockStyle.Bottom;
        }

        // The third of rc on side ds, as Split gives it to a new frame.
        private static Rectangle SideOf(Rectangle rc, DockStyle ds)
        {
            // Example: a 300-wide rect gives Left the 100 pixels at its left edge; Fill and None
            // get the whole rect.
            switch (ds)
            {
                case DockStyle.Left: return new Rectangle(rc.Left, rc.Top, rc.Width / 3, rc.Height);
                case DockStyle.Right: return new Rectangle(rc.Right - rc.Width / 3, rc.Top, rc.Width / 3, rc.Height);
                case DockStyle.Top: return new Rectangle(rc.Left, rc.Top, rc.Width, rc.Height / 3);
                case DockStyle.Bottom: return new Rectangle(rc.Left, rc.Bottom - rc.Height / 3, rc.Width, rc.Height / 3);
            }
            return rc;
        }

        // A dock dragged with DoDragDrop (a UCDock2 of this manager as the data) is handled as the
        // mouse drag is.
        public void DMDragOver(object sender, DragEventArgs e)
        {
            // Looked up by type first, then under each format the data offers.
            UCDock2 uc = e.Data.GetData(typeof(UCDock2)) as UCDock2;

            if (uc == null)
            {
                foreach (string sz in e.Data.GetFormats())
                    if ((uc = e.Data.GetData(sz) as UCDock2) != null)
                        break;
            }
            // Data with no dock, or a dock of another manager, is refused.
            if (uc == null || uc.Site == null || uc.Site.Container != this.rgPnl)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            this.ctrlDragged = uc;
            // DragEventArgs X and Y are screen coordinates, as DragOverAt expects.
            DragOverAt(new Point(e.X, e.Y));
            // Move only over a target, so a drop through these events never floats a dock.
            e.Effect = this.ctrlAbove != null ? DragDropEffects.Move : DragDropEffects.None;
        }

        public void DMDragDrop(object sender, DragEventArgs e)
        {
            // DMDragOver runs again to set ctrlDragged and the target for this point; EndDrag then
            // clears them and hides the shadows.
            DMDragOver(sender, e);
            if (e.Effect == DragDropEffects.Move)
                DropAt(new Point(e.X, e.Y));
            EndDrag();
        }

        private void Cleanup()
        {
            // Set first so the Tidy calls from docks disposed below do nothing.
            this.fCleanup = true;

            this.tmrDrag.Stop();
            this.tmrDrag.Dispose();
            // HotDrag is shared by all managers, so it is cleared only if this one was dragging.
            if (this.ctrlDragged != null)
                HotDrag = false;
            this.frmShadow.Dispose();
            this.frmShadowDrag.Dispose();

            // Floating windows go with the manager, and so do the docks still held.
            foreach (FrmDock3 frm in Floats())
                frm.Dispose();
            // Disposing the container disposes the docks it still holds, each of them passing
            // through UCDockDisposed.
            this.rgPnl.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            // Cleanup runs inside try so the panel itself is disposed even when Cleanup throws.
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
