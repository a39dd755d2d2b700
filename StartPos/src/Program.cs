/*
 * Starts the Windows Forms message loop with FrmStartPos as main window.
 */
using System.Windows.Forms;

namespace StartPos
{
    public class Program
    {
        static void Main(string[] args)
        {
            Application.Run(new FrmStartPos());
        }
    }
}
