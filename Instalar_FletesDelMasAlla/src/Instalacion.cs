/*
 * Installs the game from a zip archive embedded in the running assembly as the resource
 * "payload.zip". Paquete opens a fresh archive on each call, so Texto, Info and Tamano each reopen
 * and dispose their own copy. Instalar extracts every entry under the destination and records the
 * relative file paths in Archivos and in archivos.txt. It then optionally creates shortcuts and a
 * per-user uninstall registry entry, and finally records acceptance of the terms in the game's
 * settings file, reporting 0–80% while copying and fixed steps after that.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;

static class Instalacion
{
    // La lista queda anotada para poder desinstalar quitando solo esos archivos,
    // sin tocar lo que el juego haya guardado en la misma carpeta.
    public static List<string> Archivos = new List<string>();

    public static ZipArchive Paquete()
    {
        // A null stream means the resource is absent, which stops every other method here.
        Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("payload.zip");
        if (s == null) throw new Exception("El instalador está incompleto (no trae el juego).");
        // Without a leaveOpen argument, disposing the ZipArchive also closes the resource stream,
        // so callers must dispose what they receive.
        return new ZipArchive(s, ZipArchiveMode.Read);
    }

    public static string Texto(string name)
    {
        using (var z = Paquete())
        {
            var e = z.GetEntry(name);
            // A missing entry gives an empty string, which leaves Info with its defaults.
            if (e == null) return "";
            using (var sr = new StreamReader(e.Open(), Encoding.UTF8)) return sr.ReadToEnd();
        }
    }

    // Datos del paquete: versión y los términos que hay que aceptar.
    public static Dictionary<string, string> Info()
    {
        var d = new Dictionary<string, string>();
        d["version"] = "beta"; d["terminos"] = "";
        // Each key=value line is trimmed, which also drops a trailing '\r', so "version=1.2\r"
        // gives "1.2". Lines without '=' or starting with '=' are skipped, and a repeated key
        // keeps its last value.
        foreach (string l in Texto("version.txt").Split('\n'))
        {
            int i = l.IndexOf('=');
            if (i > 0) d[l.Substring(0, i).Trim()] = l.Substring(i + 1).Trim();
        }
        return d;
    }

    public static long Tamano()
    {
        // This sums the uncompressed entry lengths, not the size of the archive.
        long total = 0;
        using (var z = Paquete())
            foreach (var e in z.Entries) total += e.Length;
        return total;
    }

    // Copia todo, crea los accesos y registra el desinstalador.
    public static void Instalar(string dest, bool desk, bool start, bool reg, Action<int, string> progress)
    {
        Directory.CreateDirectory(dest);
        Archivos.Clear();
        using (ZipArchive z = Paquete())
        {
            long total = 0, hecho = 0;
            // The total is computed before copying so progress has a fixed scale.
            foreach (var e in z.Entries) total += e.Length;

            byte[] buf = new byte[1024 * 1024];
            foreach (var e in z.Entries)
            {
                string ruta = Path.Combine(dest, e.FullName);
                // Directory entries have an empty Name because their FullName ends in '/'.
                if (e.Name == "") { Directory.CreateDirectory(ruta); continue; }
                Directory.CreateDirectory(Path.GetDirectoryName(ruta));
                // Paths are recorded relative to dest, exactly as they appear in the archive.
                Archivos.Add(e.FullName);
                using (Stream entrada = e.Open())
                using (FileStream f = File.Create(ruta))
                {
                    int n;
                    while ((n = entrada.Read(buf, 0, buf.Length)) > 0)
                    {
                        f.Write(buf, 0, n);
                        hecho += n;
                        // Copying covers 0–80%, updated once per 1 MB chunk: with 200 MB in total
                        // and 50 MB written, it reports 20. Math.Max keeps an all-empty archive
                        // from dividing by zero.
                        progress((int)(80 * hecho / Math.Max(1, total)), "Copiando " + e.FullName + "…");
                    }
                }
            }
        }
        // The list is written after extraction and does not include archivos.txt itself.
        File.WriteAllLines(Path.Combine(dest, "archivos.txt"), Archivos.ToArray());

        string exe = Path.Combine(dest, Programa.Exe);
        string ico = Path.Combine(dest, "fletes.ico");

        if (desk)
        {
            progress(85, "Creando el acceso directo en el escritorio…");
            Atajo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                "Fletes del Más Allá.lnk"), exe, "", dest, ico);
        }
        if (start)
        {
            progress(90, "Agregándolo al menú Inicio…");
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs),
                Programa.App);
            Directory.CreateDirectory(dir);
            Atajo(Path.Combine(dir, "Fletes del Más Allá.lnk"), exe, "", dest, ico);
            Atajo(Path.Combine(dir, "Desinstalar Fletes del Más Allá.lnk"),
                Path.Combine(dest, "Desinstalar.exe"), "", dest, ico);
        }
        if (reg)
        {
            progress(95, "Registrándolo en Agregar o quitar programas…");
            var info = Info();
            // This is the per-user uninstall key under HKCU, and CreateSubKey opens it if it
            // already exists.
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Programa.UninstallKey))
            {
                k.SetValue("DisplayName", Programa.App + " (beta)");
                k.SetValue("DisplayVersion", info["version"]);
                k.SetValue("Publisher", Programa.Studio); // lo que muestra Windows
                k.SetValue("Comments", "Propiedad de " + Programa.Owner);
                k.SetValue("InstallLocation", dest);
                k.SetValue("DisplayIcon", ico);
                // The uninstaller path is quoted so a dest containing spaces still parses as one
                // command.
                k.SetValue("UninstallString", "\"" + Path.Combine(dest, "Desinstalar.exe") + "\"");
                k.SetValue("NoModify", 1, RegistryValueKind.DWord);
                k.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                // EstimatedSize is in kilobytes, so 150,000,000 bytes becomes 146484.
                k.SetValue("EstimatedSize", (int)(Tamano() / 1024), RegistryValueKind.DWord);
            }
        }

        // Marca la aceptación de términos: que el juego no lo vuelva a preguntar.
        string terminos = Info()["terminos"];
        // If the package has no terms value, the settings file is left untouched.
        if (terminos != "")
        {
            string carpeta = Path.Combine(Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData), "Godot\\app_userdata", Programa.App);
            string ajustes = Path.Combine(carpeta, "ajustes.cfg");
            string linea = "terminos=\"" + terminos + "\"";
            string txt;
            if (!File.Exists(ajustes))
            {
                Directory.CreateDirectory(carpeta);
                txt = "[ajustes]\n\n" + linea + "\n";
            }
            else
            {
                txt = File.ReadAllText(ajustes);
                // Three cases are handled. An existing terminos line is overwritten, and [^\r\n]
                // keeps any CRLF ending. Otherwise the line is inserted after every "[ajustes]"
                // header, or a new section is appended.
                if (Regex.IsMatch(txt, @"(?m)^terminos=.*$"))
                    txt = Regex.Replace(txt, @"(?m)^terminos=[^\r\n]*", linea);
                else if (txt.Contains("[ajustes]"))
                    txt = txt.Replace("[ajustes]", "[ajustes]\n" + linea);
                else
                    txt = txt + "\n[ajustes]\n\n" + linea + "\n";
            }
            // The file is written as UTF-8 without a byte order mark.
            File.WriteAllText(ajustes, txt, new UTF8Encoding(false));
        }

        progress(100, "¡Listo!");
    }

    static void Atajo(string lnk, string target, string args, string dir, string icon)
    {
        // Shortcuts go through the WScript.Shell COM object, created by its ProgID and used by late
        // binding via dynamic, so no interop assembly is needed.
        dynamic shell = Microsoft.VisualBasic.Interaction.CreateObject("WScript.Shell");
        dynamic sc = shell.CreateShortcut(lnk);
        sc.TargetPath = target;
        sc.Arguments = args;
        sc.WorkingDirectory = dir;
        sc.Description = Programa.App;
        // ",0" selects the first icon in the file. If the icon file is missing, the shortcut keeps
        // the target's own icon.
        if (File.Exists(icon)) sc.IconLocation = icon + ",0";
        sc.Save();
    }

    public static void Abrir(string dest)
    {
        // UseShellExecute launches the game as a separate process, with the install folder as its
        // working directory.
        Process.Start(new ProcessStartInfo(Path.Combine(dest, Programa.Exe))
        {
            WorkingDirectory = dest, UseShellExecute = true
        });
    }
}
