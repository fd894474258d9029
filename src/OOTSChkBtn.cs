/*
 * Hosts a Button on a ToolStrip through ToolStripControlHost, optionally following an OODrawStyle,
 * with its image placed before its text and aligned middle-left.
 */
namespace Instrumentation
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    public partial class OOTSChkBtn : ToolStripControlHost
    {
        public Button btn;
        private OODrawStyle DrawStyle;
        private SimpleEvent pEventDrawStyle;

        public OOTSChkBtn(OODrawStyle DrawStyle) : base(new Button())
        {
            try
            {
                // The Button passed to the base constructor comes back through Control, so btn is
                // the hosted instance itself.
                btn = (Button)Control;
                this.DrawStyle = DrawStyle;

                if (DrawStyle != null)
                {
                    pEventDrawStyle = new SimpleEvent(OnEventDrawStyle);
                    DrawStyle.EventStyle += pEventDrawStyle;
                }

                btn.Dock = DockStyle.Fill;
                btn.AutoSize = true;
                btn.TextImageRelation = TextImageRelation.ImageBeforeText;
                btn.ImageAlign = ContentAlignment.MiddleLeft;
                // The style handler runs once here whether or not a style was given.
                OnEventDrawStyle();
            }
            catch(System.Exception ex)
            {
                base.Dispose(true);          
                throw;
            }
        }

        protected override void Dispose(bool _disposing)
        {
            // The base disposal runs in finally even when Destroy throws.
            if (_disposing)
            {
                try
                {
                    Destroy();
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
