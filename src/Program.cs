/*
 * Runs either the interactive window or one windowless job. With no arguments it starts
 * FormPrincipal. Otherwise the first argument picks a WithoutFOrm job, and Main blocks on the
 * returned task before the process exits.
 */
using System;
using System.Windows.Forms;

namespace PelvaRix
{
    static class Program
    {
        /// <summary>
        ///  Sans argument : la fenêtre. Avec synchro, import, ged ou maj : la tâche sans fenêtre.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Application.EnableVisualStyles();
                Application.Run(new FormPrincipal());
                return;
            }
            WithoutFOrm withoutForm = new WithoutFOrm();
            // A first argument that matches no case runs nothing, and the program exits at once.
            switch (args[0])
            {
                case "synchro": withoutForm.synchroData(false).Wait(); break;
                case "import": withoutForm.GenerateExport(false).Wait(); break;
                case "ged": withoutForm.SendEukles(false).Wait(); break;
                case "maj": withoutForm.AutoMAJ(false); break;
            }
        }
    }
}
