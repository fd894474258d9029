namespace Instrumentation
{
    using System;
    using System.Windows.Forms;

    public partial class OOCboLbl
    {
        /// <summary>
        /// Binds the pair to v: the label shows v's display name and the box edits v. Passing null
        /// unbinds both.
        /// </summary>
        public void SetValue(OOValue v)
        {
            if (pValue != null && pEventEnabled != null)
            {
                pValue.EventEnabled -= pEventEnabled;
            }
            pValue = v;
            cbo.SetValue(v);
            if (pValue == null)
            {
                lbl.Text = "";
                return;
            }
            lbl.Text = pValue.Alias0;
            pValue.Tip(lbl);
            pValue.EventEnabled += pEventEnabled;
            DoEventEnabled();
        }

        private void DoEventEnabled()
        {
            if (pValue != null)
            {
                lbl.Enabled = pValue.Enabled;
            }
        }

        private void OnEventDrawStyle()
        {
            if (DrawStyle != null && DrawStyle.Font != null)
            {
                Font = DrawStyle.Font;
            }
            DoResize(this, EventArgs.Empty);
        }

        /// <summary>
        /// The label takes the width divided by lblratio and the box the rest.
        /// </summary>
        private void DoResize(object sender, EventArgs e)
        {
            if (Width <= SplitterWidth)
            {
                return;
            }
            int w = (int)(Width / lblratio);
            w = Math.Max(0, Math.Min(w, Width - SplitterWidth));
            if (SplitterDistance != w)
            {
                SplitterDistance = w;
            }
        }

        /// <summary>
        /// Mono's menu shortcut check, reached through ContainerControl, takes the top level as a
        /// Form; in a drop-down menu it is the drop-down, so there the keys go straight to the box.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return TopLevelControl is Form && base.ProcessCmdKey(ref msg, keyData);
        }

        private void Destroy()
        {
            this.Resize -= DoResize;
            if (DrawStyle != null && EventDrawStyle != null)
            {
                DrawStyle.EventStyle -= EventDrawStyle;
            }
            SetValue(null);
            DrawStyle = null;
        }
    }
}
