using System;
using System.Windows.Forms;

namespace SimpleSerial
{
    static class Program
    {
        /// <summary>
        /// PDFsharp finds no font on its own outside Windows, so its failsafe resolver is set once
        /// before any report is written.
        /// </summary>
        [STAThread]
        static void Main()
        {
            PdfSharp.Fonts.GlobalFontSettings.FallbackFontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
            Application.EnableVisualStyles();
            Application.Run(new Form1());
        }
    }
}
