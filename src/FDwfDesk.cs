namespace Instrumentation
{
    using System.Windows.Forms;
}
