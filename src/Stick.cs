/*
 * Snaps registered forms to the edges of their screen, or failing that to the edges of other
 * registered top-level forms, when they are dragged or resized to within MinStick pixels. Add
 * hooks each form's events. Move or Resize records the form in frmStick, sets fstickmoved or
 * sizedir and starts a 500 ms timer. tmrStickTick does the snapping on each tick while the left
 * button is held, or at once on MouseUp or ResizeEnd while the timer runs. All state is static, so
 * only one form is tracked at a time.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation {
    partial class Stick {

        public static Form frmMain;
        static Timer tmrStick;
        static Form frmStick;
        /// <summary>
        /// Chooses what the next tick does: true snaps the position after a Move, false snaps the
        /// size by sizedir after a Resize; whichever event came last decides.
        /// </summary>
        static bool fstickmoved;
        /// <summary>
        /// Bit set of the dragged edges: 1 bottom, 2 right, 4 top, 8 left. Corners combine two
        /// bits, e.g. 12 for top-left; 0 means no direction was recognised.
        /// </summary>
        static int sizedir;

        /// <summary>
        /// Shared delegate instances that Add attaches to every form and FrmDisposed detaches
        /// again.
        /// </summary>
        static EventHandler     emove = new EventHandler(FrmMove);
        static EventHandler     esize = new EventHandler(FrmSize);
        static EventHandler     esizeend = new EventHandler(FrmSizeEnd);
        static EventHandler     edisposed = new EventHandler(FrmDisposed);
        static MouseEventHandler emouseup = new MouseEventHandler(FrmMouseUp);
        static EventHandler eactivate = new EventHandler(FrmActivated);

        /// <summary>
        /// Forms taking part; snap targets are searched in this list, and disposed forms remove
        /// themselves.
        /// </summary>
        private static System.ComponentModel.BindingList<Form> rgfrm = new System.ComponentModel.BindingList<Form>();
        private static bool fEnabled;
        /// <summary>
        /// Snap distance in pixels. It also marks "nothing found" for mingap in tmrStickTick, so a
        /// gap exactly equal to it does not snap.
        /// </summary>
        private static int MinStick = 20;

        /// <summary>
        /// Runs on first use of Stick; the initial state comes from Utils.cfgLast, with sticking on
        /// when the key is missing.
        /// </summary>
        static Stick() {

            tmrStick          = new Timer();
            tmrStick.Interval = 500;
            tmrStick.Tick    += new EventHandler(tmrStickTick);
            Enabled           = Utils.cfgLast.Get("main.sticky", true);

        }
        /// <summary>
        /// When false, Move and Resize start no snap; a timer already running is not stopped here.
        /// </summary>
        public static bool Enabled {
            get {
                return fEnabled;
            }
            set {
                fEnabled = value;
            }
        }
        /// <summary>
        /// Registers a form both as one that can be snapped and as a target for the others.
        /// </summary>
        public static void Add(Form frm) {

            rgfrm.Add(frm);

            frm.Move      += emove;
            frm.MouseUp   += emouseup;
            frm.Resize    += esize;
            frm.ResizeEnd += esizeend;
            frm.Activated += eactivate;
            frm.Disposed  += edisposed;
        }

        /// <summary>
        /// Each Move makes the sender the tracked form; the snap itself happens later in
        /// tmrStickTick.
        /// </summary>
        static void FrmMove(Object sender, EventArgs e) {

            if (!fEnabled)
                return;

            fstickmoved = true;
            frmStick  = (Form) sender;
            tmrStick.Start();
        }
        /// <summary>
        /// Releasing the mouse snaps at once instead of waiting for the next tick; nothing happens
        /// unless a move or resize started the timer.
        /// </summary>
        static void FrmMouseUp(Object sender, MouseEventArgs e) {

            if (!fEnabled || !tmrStick.Enabled)
                return;

            tmrStickTick(null, null);
        }
        static void FrmSizeEnd(Object sender, EventArgs e) {

            // Same early snap when a resize ends.
            if (!fEnabled || !tmrStick.Enabled)
                return;

            tmrStickTick(null, null);
        }
        static void FrmSize(Object sender, EventArgs e) {

            if (!fEnabled)
                return;

            fstickmoved = false;
            frmStick = (Form) sender;

            // The dragged edges are worked out from the resize cursor shape and which half of the
            // form the mouse is in.
            Point mouse = Control.MousePosition;
            Point	location =	frmStick.Location;
			Size	size	 =	frmStick.Size;

            // Example: a SizeNS cursor with the mouse above the form's middle gives 4 (top), below
            // it gives 1 (bottom).
            if (Cursor.Current == Cursors.SizeNS)         sizedir = (mouse.Y < location.Y + size.Height / 2 ? 4 : 1);   // top or bottom
            else if (Cursor.Current == Cursors.SizeWE)    sizedir = (mouse.X < location.X + size.Width / 2 ? 8 : 2);   // left or right
            else if (Cursor.Current == Cursors.SizeNWSE)  sizedir =  (mouse.Y < location.Y + size.Height / 2 ? 12 : 3);  // one corner moved
            else if (Cursor.Current == Cursors.SizeNESW)  sizedir =  (mouse.Y < location.Y + size.Height / 2 ? 6 : 9);  // other corner moved
            else sizedir = 0;

            // Without a sizing cursor no edge is known, so no snap is started.
            if (sizedir != 0)
                tmrStick.Start();
        }

        /// <summary>
        /// A disposed form leaves the list and loses the handlers Add gave it; a snap still
        /// pending for it is dropped.
        /// </summary>
        static void FrmDisposed(Object sender, EventArgs e) {

            Form frm = (Form) sender;

            rgfrm.Remove(frm);

            frm.Move      -= emove;
            frm.MouseUp   -= emouseup;
            frm.Resize    -= esize;
            frm.ResizeEnd -= esizeend;
            frm.Activated -= eactivate;
            frm.Disposed  -= edisposed;

            // Stopping the timer keeps the next tick from using a form that is gone.
            if (frmStick == frm) {
                tmrStick.Stop();
                frmStick = null;
            }
        }
        /// <summary>
        /// Another form coming to the front ends a snap still pending for the previous one.
        /// </summary>
        static void FrmActivated(Object sender, EventArgs e) {

            if (frmStick != null && frmStick != sender && tmrStick.Enabled) {
                tmrStick.Stop();
            }
        }

        /// <summary>
        /// Snaps frmStick, either its position or the edges named by sizedir. Screen edges are
        /// tried first, and other forms only if no screen edge was within MinStick. The result is
        /// applied only when mingap dropped below MinStick.
        /// </summary>
        static void tmrStickTick(Object sender, EventArgs e) {

            Form        frmMainBest = null;
            Screen      screenBest  = null;

            Form        frmMainMatch = null;
            Point       location;
            Size        size;

            // Once the left button is up this call is the last one: the timer stops, but the snap
            // below still runs.
            if (Control.MouseButtons != MouseButtons.Left) {
                tmrStick.Stop();
            }

            Point       anchor = frmStick.Location;

            int left   = anchor.X;
            int top    = anchor.Y;

            int width  = frmStick.Size.Width;
            int height = frmStick.Size.Height;


            if (fstickmoved) {

                int gap = 0;
                int mingap = MinStick;

                Point   newAnchor = frmStick.Location;
                Point   newBest   = newAnchor;

                // The screen is the one holding the form's top-left corner, and its full Bounds
                // are used.
                screenBest  = Screen.FromPoint(frmStick.Location);
                
                Rectangle       screenRect = screenBest.Bounds;
                int workingLeft   = screenRect.X;
                int workingTop    = screenRect.Y;
                int workingWidth  = screenRect.Width;
                int workingHeight = screenRect.Height;


                // Tests eight candidates, four edges and four corners. A corner's gap is the sum
                // of both edge distances divided by 3, which favours corners; e.g. 10 px from the
                // right and 12 px from the top gives (10+12)/3 = 7.
                for (int i = 0; i < 8; i++) {

                    switch (i) {
                        
                        case 0  : gap = Math.Abs(workingLeft   + workingWidth  - left   - width    ); break; // right 
                        case 1  : gap = Math.Abs(left   - workingLeft                              ); break; // left
                        case 2  : gap = Math.Abs(workingTop    + workingHeight - top    - height   ); break; // bottom
                        case 3  : gap = Math.Abs(top    - workingTop                               ); break; // top
                        case 4  : gap = (Math.Abs(workingLeft   + workingWidth  - left   - width    ) + Math.Abs(top    - workingTop       )) / 3; break; // top right
                        case 5  : gap = (Math.Abs(left   - workingLeft                             ) + Math.Abs(top    - workingTop       )) / 3; break; // top left
                        case 6  : gap = (Math.Abs(workingLeft   + workingWidth  - left   - width    ) + Math.Abs(workingTop    + workingHeight - top    - height   )) / 3; break; // bottom right
                        case 7  : gap = (Math.Abs(left   - workingLeft                             ) + Math.Abs(workingTop    + workingHeight - top    - height   )) / 3; break; // bottom left
                    }

                    // With <= a later candidate wins ties. An accepted edge sets only its own
                    // coordinate, so X from one candidate and Y from a later, closer one can both
                    // apply.
                    if (gap <= mingap) {

                        mingap = gap;

                        switch (i) {
                            // Example: screen at 0,0 of 1920x1080 and a form with left 5 and width
                            // 400: case 1 gives gap 5, so X becomes 0 and the form sits flush on
                            // the left edge.
                            case 0 : newBest.X = workingLeft   + workingWidth  - width;    break; // right 
                            case 1 : newBest.X = workingLeft;                break; // left
                            case 2 : newBest.Y = workingTop    + workingHeight - height;   break; // bottom
                            case 3 : newBest.Y = workingTop;                break; // top
                            case 4 : newBest.X = workingLeft + workingWidth - width; newBest.Y = workingTop;                break; // top right
                            case 5 : newBest.X = workingLeft;                newBest.Y = workingTop;                break; // top left
                            case 6 : newBest.X = workingLeft + workingWidth - width; newBest.Y = workingTop + workingHeight - height; break; // bottom right
                            case 7 : newBest.X = workingLeft;                newBest.Y = workingTop + workingHeight - height; break; // bottom left
                        }
                    }
                }


                // Other forms are tried only when no screen edge matched. mingap carries across
                // all forms, so the nearest candidate overall wins.
                if (mingap == MinStick) {

                    for (int j = 0; j < rgfrm.Count; j++) {

                        frmMainMatch = rgfrm[j];

                        if (frmMainMatch == frmStick)
                            continue;

                        if (frmMainMatch.Parent != null)    // Sticking to subcomponents is not allowed
                            continue;

                        location = frmMainMatch.Location;
                        int mleft = location.X;
                        int mtop = location.Y;

                        size = frmMainMatch.Size;
                        // mright and mbottom hold the other form's width and height, not
                        // coordinates.
                        int mright = size.Width;
                        int mbottom = size.Height;



                        // Edge candidates measure along one axis only: case 0 puts this form's
                        // left against the other's right, and case 3 puts its bottom on the
                        // other's top. Corners 4 and 5 also align the tops, and 6 and 7 align the
                        // left edges, with the sum divided by 3.
                        for (int i = 0; i < 8; i++) {

                            switch (i) {

                                case 0: gap = Math.Abs(mleft   + mright  - left); break; // right 
                                case 1: gap = Math.Abs(left + width - mleft); break; // left
                                case 2: gap = Math.Abs(mtop + mbottom - top); break; // bottom
                                case 3: gap = Math.Abs(top + height - mtop); break; // top
                                case 4: gap = (Math.Abs(mleft + mright - left) + Math.Abs(top - mtop)) / 3; break; // top right
                                case 5: gap = (Math.Abs(left + width - mleft) + Math.Abs(top - mtop)) / 3; break; // top left
                                case 6: gap = (Math.Abs(left - mleft) + Math.Abs(mtop + mbottom - top)) / 3; break; // bottom right
                                case 7: gap = (Math.Abs(left - mleft) + Math.Abs(top + height - mtop)) / 3; break; // bottom left
                            }

                            if (gap <= mingap) {
                                mingap = gap;
                                switch (i) {
                                    case 0: newBest.X = mleft + mright; break; // right 
                                    case 1: newBest.X = mleft - width;    break; // left
                                    case 2: newBest.Y = mtop + mbottom;   break; // bottom
                                    case 3: newBest.Y = mtop - height;   break; // top
                                    case 4: newBest.X = mleft + mright; newBest.Y = mtop;                break; // top right
                                    case 5: newBest.X = mleft - width; newBest.Y = mtop;                break; // top left
                                    case 6: newBest.Y = mtop + mbottom; newBest.X = mleft; break; // bottom right
                                    case 7: newBest.Y = mtop - height; newBest.X = mleft; break; // bottom left
                                }
                            }
                        }
                    }
                }

                // mingap still equal to MinStick means nothing closer was found, so the form stays
                // where it is.
                if (mingap != MinStick) {
                    frmStick.Location = newBest;
                }


            } else {

                // Resize branch: each dragged edge within MinStick of the matching screen edge is
                // moved onto it. Pulling the top or left edge also moves the location, and the
                // size grows by the same amount so the opposite edge stays put.
                int mingap = MinStick;
                Size newSize = frmStick.Size;
                Point newLocation = frmStick.Location;
                Rectangle rectNew;

                Point cursor = Control.MousePosition;

                frmMainBest = null;
                screenBest = Screen.FromPoint(frmStick.Location);

                Rectangle       screenRect  = screenBest.Bounds;

                int workingLeft   = screenRect.X;
                int workingTop    = screenRect.Y;
                int workingWidth  = screenRect.Width;
                int workingHeight = screenRect.Height;

                // Example: screen at y 0 with height 1080, top 100 and height 965: the bottom is
                // 15 px from the screen bottom, so the height becomes 980.
                if (((sizedir & 1) != 0) && Math.Abs(workingTop + workingHeight - top - height) < MinStick) {
                    newSize.Height = workingTop + workingHeight - top;
                    // mingap 0 records that a screen edge snapped, which skips the form search and
                    // makes the new bounds apply.
                    mingap = 0;
                }
                if ((sizedir & 2) != 0 && Math.Abs(workingLeft + workingWidth - left - width) < MinStick) {
                    newSize.Width = workingLeft + workingWidth - left;
                    mingap = 0;
                }
                if ((sizedir & 4) != 0 && Math.Abs(workingTop - top) < MinStick) {
                    newSize.Height += top - workingTop;
                    newLocation.Y = workingTop;
                    mingap = 0;
                }
                if ((sizedir & 8) != 0 && Math.Abs(workingLeft - left) < MinStick) {
                    newSize.Width  += left - workingLeft;
                    newLocation.X   = workingLeft;
                    mingap = 0;
                }

                if (mingap == MinStick) {

                    Rectangle r;

                    // Finds the other form whose outline is nearest the cursor: r shrinks and
                    // rectNew grows by one pixel per step, so the test holds once the cursor lies
                    // in the band between them.
                    for (int j = 0; j < rgfrm.Count; j++) {

                        frmMainMatch = rgfrm[j];

                        if (frmMainMatch == frmStick)
                            continue;

                        if (frmMainMatch.Parent != null)    // Sticking to subcomponents is not allowed
                            continue;

                        size = frmMainMatch.Size;
                        location = frmMainMatch.Location;

                        r = new Rectangle(location, size);
                        Rectangle r2 = r;
                        rectNew = r2;

                        // The loop stops once this form is chosen, and mingap shrinks to i, so a
                        // later form must be strictly nearer. Example: a form at 100,100 of
                        // 200x200 with the cursor at x 305: rectNew first reaches x 305 at i 5, so
                        // mingap becomes 5.
                        for (int i = 0; i < mingap && frmMainBest != frmMainMatch; i++) {

                            r.Inflate(-1, -1);
                            rectNew.Inflate(+1, +1);

                            if (!r.Contains(cursor) && rectNew.Contains(cursor)) {
                                mingap = i;
                                frmMainBest = frmMainMatch;
                            }
                        }
                    }

                    // For each dragged edge the target is whichever of the chosen form's two
                    // parallel edges is nearer, and the snap is taken only within MinStick.
                    if (frmMainBest != null) {

                        size = frmMainBest.Size;
                        location = frmMainBest.Location;

                        if ((sizedir & 1) != 0) {
                            // Bottom edge: it either meets the other's top or lines up with its
                            // bottom. Example: top 100, height 395 and the other's top at 500: 495
                            // is 5 from 500, so the height becomes 400.
                            if (Math.Abs(top + height - location.Y) < Math.Abs(top + height - location.Y - size.Height)) {
                                if (Math.Abs(newSize.Height - (location.Y - top)) < MinStick) {
                                    newSize.Height = location.Y - top;
                                }
                            }
                            else if (Math.Abs(newSize.Height - (location.Y - top + size.Height)) < MinStick) {
                                newSize.Height = location.Y - top + size.Height;
                            }
                        }
                        if ((sizedir & 2) != 0) {
                            if (Math.Abs(left + width - location.X) < Math.Abs(left + width - location.X - size.Width)) {
                                if (Math.Abs(newSize.Width - (location.X - left)) < MinStick) {
                                    newSize.Width = location.X - left;
                                }
                            }
                            else if (Math.Abs(newSize.Width - (location.X - left + size.Width)) < MinStick) {
                                newSize.Width = location.X - left + size.Width;
                            }
                        }
                        // Top edge: it snaps to the other's top or bottom, and Height changes by
                        // however far the top moves, so the bottom stays fixed.
                        if ((sizedir & 4) != 0) {
                            if (Math.Abs(top - location.Y) < Math.Abs(top - location.Y - size.Height)) {
                                if (Math.Abs(newLocation.Y - location.Y) < MinStick) {
                                    newSize.Height += top - location.Y;
                                    newLocation.Y = location.Y;
                                }
                            }
                            else if (Math.Abs(newLocation.Y - (location.Y + size.Height)) < MinStick) {
                                newSize.Height += top - location.Y - size.Height;
                                newLocation.Y = location.Y + size.Height;
                            }
                        }
                        // Left edge works the same way on X and Width.
                        if ((sizedir & 8) != 0) {
                            if (Math.Abs(left - location.X) < Math.Abs(left - location.X - size.Width)) {
                                if (Math.Abs(newLocation.X - location.X) < MinStick) {
                                    newSize.Width  += left - location.X;
                                    newLocation.X   = location.X;
                                }
                            }
                            else if (Math.Abs(newLocation.X - (location.X + size.Width)) < MinStick) {
                                newSize.Width  += left - location.X - size.Width;
                                newLocation.X   = location.X + size.Width;
                            }
                        }
                    }
                }

                // mingap below MinStick means a screen edge matched or a form near the cursor was
                // chosen; size and location are then set together.
                if (mingap != MinStick) {
                    frmStick.SuspendLayout();
                    frmStick.Size = newSize;
                    frmStick.Location = newLocation;
                    frmStick.ResumeLayout();
                }
            }

        }
        public static void SaveSettings(AppSettings cfg) {
            // Stores whether sticking is on under main.sticky.
            cfg.Set("main.sticky", Enabled);
        }
        public static void LoadSettings(AppSettings cfg) {
            // Here a missing key means off, while the static constructor treats a missing key as
            // on.
            Enabled = cfg.Get("main.sticky", false);
        }
    }
}
