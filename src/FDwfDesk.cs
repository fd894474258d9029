namespace Instrumentation
{
    using System.Windows.Forms;
	using Microsoft.VisualC;
}
