/*
 * A Panel whose empty OnPaint override stops Paint handlers from being raised.
 */
namespace Instrumentation
{
    using System.Windows.Forms;

    public class PnlNoFlick : Panel
    {
        public PnlNoFlick() : base() { }
        protected override void OnPaint(PaintEventArgs e) { }
    }
}
