using System;
using System.Windows;

namespace CefAdapterHost
{
    public static class Program
    {
        /// <summary>
        /// Starts the example host on the URL given on the command line.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            new Application().Run(new HostWindow(args.Length > 0 ? args[0] : "about:blank"));
        }
    }
}
