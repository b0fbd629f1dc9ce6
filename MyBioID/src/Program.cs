using System;
using System.Windows.Forms;

internal static class Program{
  /// <summary>
  /// Opens the capture window.
  /// </summary>
  [STAThread]
  private static void Main(){
    Application.EnableVisualStyles();
    Application.Run(new CaptureForm());
  }
}
