/*
 * Entry point that stores the first command-line argument as GlobalVariables.ImgDirectory. Without
 * an argument it prints a message and Main returns before any form is created. Otherwise it runs
 * the IconFinder form on the STA thread that WinForms requires.
 */
using System;
using System.Windows.Forms;
using IconFinder.Common;

namespace FilesDetailsFinder
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                GlobalVariables.ImgDirectory = args[0];
            }
            else
            {
                Console.WriteLine("Please pass Icon Directory as Arguement");
                Application.Exit();
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new IconFinder());
        }
    }
}
