/*
 * Entry point of the installer. It turns command-line switches into a dictionary and picks the
 * install folder. It then either runs a silent install that writes progress to the console and
 * returns an exit code, or builds the Asistente wizard, which it shows normally or hands to
 * Capturas when a screenshot folder is given.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

// Aplicación del asistente: elige dónde va el juego y lo instala.

static class Programa
{
    public const string App = "Fletes del Más Allá";
    public const string Exe = "FletesDelMasAlla.exe";
    public const string Studio = "Estudio Ficticio (EF)";
    public const string Owner = "Ficticio Corp.";
    public const string UninstallKey =
        @"Software\Microsoft\Windows\CurrentVersion\Uninstall\FletesDelMasAlla";

    [STAThread]
    static int Main(string[] args)
    {
        // Uso: Instalar_....exe  /silencioso [/destino:C:\ruta] [/capturas:C:\carpeta]
        var opts = new Dictionary<string, string>();
        foreach (var a in args)
        {
            // The key loses its leading '/' or '-' and is lowercased, while the value keeps its
            // case because it is cut from the original argument. "/Destino:D:\Juegos" gives key
            // "destino" and value "D:\Juegos". A switch without ':' gets "", and a repeated switch
            // keeps its last value.
            var k = a.TrimStart('/', '-').ToLowerInvariant();
            string v = "";
            int i = k.IndexOf(':');
            if (i > 0) { v = a.Substring(a.IndexOf(':') + 1); k = k.Substring(0, i); }
            opts[k] = v;
        }
        // An empty /destino: falls back to %LOCALAPPDATA%\Programs\Fletes del Mas Alla.
        string dest = opts.ContainsKey("destino") && opts["destino"] != ""
            ? opts["destino"]
            : Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData), "Programs\\Fletes del Mas Alla");

        if (opts.ContainsKey("silencioso"))
        {
            try
            {
                // Each part is on by default and turned off by /sinescritorio, /sininicio or
                // /sinregistro. /noabrir skips launching the game.
                Instalacion.Instalar(dest,
                    !opts.ContainsKey("sinescritorio"),
                    !opts.ContainsKey("sininicio"),
                    !opts.ContainsKey("sinregistro"),
                    (p, t) => Console.WriteLine("[" + p + "%] " + t));
                if (!opts.ContainsKey("noabrir")) Instalacion.Abrir(dest);
                return 0;
            }
            catch (Exception e) { Console.WriteLine("ERROR: " + e.Message); return 1; }
        }

        Application.EnableVisualStyles();
        var asistente = new Asistente(dest);
        // Para las capturas: salta directo a la pantalla que se quiera.
        if (opts.ContainsKey("capturas"))
            asistente.Capturas(opts["capturas"]);
        else
            Application.Run(asistente);
        return 0;
    }
}
