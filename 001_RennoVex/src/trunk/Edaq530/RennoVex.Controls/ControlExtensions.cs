using System.Windows.Forms;

namespace RennoVex.Controls
{
    public static class ControlExtensions
    {
        public static void ThreadSafeRefresh(this Control control)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new MethodInvoker(() => { control.ThreadSafeRefresh(); }));
            }
            else
            {
                control.Refresh();
            }
        }
    }
}
