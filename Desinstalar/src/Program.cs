/*
 * Removes a per-user install of the program that sits in the same folder as this uninstaller.
 * Unless the silencioso flag is given, it asks for confirmation first and shows message boxes. It
 * then removes shortcuts, the HKCU uninstall key and the files listed in archivos.txt. It hands
 * deletion of its own executable and folder to a hidden cmd process. It returns 0 on success or
 * cancel and 1 on failure.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
internal static class Desinstalador
{
    const string App = "Fletes del Más Allá";
    /// <summary>
    /// Reads a shortcut's target through the WScript.Shell COM object. Any failure yields "", which
    /// never equals a real path, so the shortcut is kept.
    /// </summary>
    static string Destino(string lnk)
    {
        try
        {
            dynamic s = Microsoft.VisualBasic.Interaction.CreateObject("WScript.Shell");
            return Path.GetFullPath((string)s.CreateShortcut(lnk).TargetPath);
        }
        catch { return ""; }
    }

    [STAThread]
    static int Main(string[] args)
    {
        // Matches "/silencioso", "-silencioso" or "silencioso" in any case, since leading slashes
        // and dashes are trimmed first.
        bool silencioso = Array.Exists(args, a => a.TrimStart('/', '-').ToLowerInvariant() == "silencioso");
        string carpeta = Path.GetDirectoryName(Application.ExecutablePath);
        if (!silencioso && MessageBox.Show("¿Quitar Fletes del Más Allá de esta computadora?", "Desinstalar " + App, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return 0;
        try
        {
            string atajo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), App + ".lnk");
            // The desktop shortcut is deleted only when it points at the executable beside this
            // uninstaller.
            if (File.Exists(atajo) && Destino(atajo).Equals(Path.Combine(carpeta, "FletesDelMasAlla.exe"), StringComparison.OrdinalIgnoreCase)) File.Delete(atajo);
            string menu = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), App);
            if (Directory.Exists(menu))
            {
                foreach (string archivo in new[] { App + ".lnk", "Desinstalar " + App + ".lnk" })
                {
                    string ruta = Path.Combine(menu, archivo);
                    if (File.Exists(ruta)) File.Delete(ruta);
                }
                // The Start menu folder goes only if nothing else remains in it.
                if (Directory.GetFileSystemEntries(menu).Length == 0) Directory.Delete(menu);
            }
            // Passing false means a missing key raises no exception.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\FletesDelMasAlla", false);
            string lista = Path.Combine(carpeta, "archivos.txt");
            if (File.Exists(lista))
            {
                foreach (string relativo in File.ReadAllLines(lista))
                {
                    string ruta = Path.Combine(carpeta, relativo.Trim());
                    // Skips blank lines and the running uninstaller, which is removed later by
                    // cmd.
                    if (relativo.Trim() != "" && relativo.Trim() != "Desinstalar.exe" && File.Exists(ruta)) File.Delete(ruta);
                }
                File.Delete(lista);
            }
        }
        catch (Exception ex)
        {
            if (!silencioso) MessageBox.Show("No se pudo quitar todo:\n" + ex.Message, "Desinstalar " + App);
            // Returning here skips the self-cleanup, so the uninstaller and its folder stay in
            // place.
            return 1;
        }
        // ping -n 3 waits about two seconds so this process can exit before del runs. rmdir
        // without /s removes the folder only if it is empty.
        ProcessStartInfo limpiar = new ProcessStartInfo("cmd.exe", "/c ping 127.0.0.1 -n 3 > nul & del /q \"" + Application.ExecutablePath + "\" & rmdir \"" + carpeta + "\"");
        limpiar.WindowStyle = ProcessWindowStyle.Hidden;
        limpiar.CreateNoWindow = true;
        Process.Start(limpiar);
        if (!silencioso) MessageBox.Show("Fletes del Más Allá se quitó de tu computadora.", "Desinstalar " + App, MessageBoxButtons.OK, MessageBoxIcon.Information);
        return 0;
    }
}
