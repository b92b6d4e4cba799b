using System;
using System.Diagnostics;
using System.IO;
using System.Text;

// Runs the built programs with mono as a user does, each with a temporary HOME of its own.
static class Ayuda
{
    // CodeBase, as xunit runs a shadow copy of this assembly.
    public static readonly string Carpeta = Path.GetDirectoryName(new Uri(typeof(Ayuda).Assembly.CodeBase).LocalPath);
    public static readonly string Instalador = Path.Combine(Carpeta, "Instalar_FletesDelMasAlla.exe");

    public static string Temporal()
    {
        string dir = Path.Combine(Path.GetTempPath(), "pruebas_fletes_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // The current folder is home too, as Mono puts the Start-menu folder there; cmd.exe is found here.
    public static int Ejecutar(string home, string exe, string argumentos, out string salida)
    {
        var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + argumentos)
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = home
        };
        info.EnvironmentVariables["HOME"] = home;
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        info.EnvironmentVariables["PATH"] = Carpeta + ":" + Environment.GetEnvironmentVariable("PATH");
        var texto = new StringBuilder();
        using (var p = new Process { StartInfo = info })
        {
            DataReceivedEventHandler anotar = (s, e) => { lock (texto) texto.AppendLine(e.Data); };
            p.OutputDataReceived += anotar;
            p.ErrorDataReceived += anotar;
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            if (!p.WaitForExit(120000)) p.Kill();
            p.WaitForExit();
            salida = texto.ToString();
            return p.ExitCode;
        }
    }
}
