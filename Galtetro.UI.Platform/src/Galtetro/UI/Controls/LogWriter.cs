using System;
using System.IO;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Writes errors the program caught and went on from to Galtetro.log next to the program.
    /// </summary>
    public static class LogWriter
    {
        public static void Log(Exception ex, string message = null)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Galtetro.log");
            File.AppendAllText(path, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}{3}{2}", DateTime.Now, message, Environment.NewLine, ex));
        }
    }
}
