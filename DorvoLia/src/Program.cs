using System;
using System.Windows.Forms;

namespace DorvoLia
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Password());
        }
    }
}
