// Stand-in for WScript.Shell, Windows' COM shell object, which Mono does not have: only the members
// that the installer and the uninstaller call. Save writes the shortcut's properties into the .lnk
// as "Name=value" text lines, and CreateShortcut of an existing .lnk reads them back.
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace WScript
{
    [ProgId("WScript.Shell")]
    public class Shell
    {
        public Atajo CreateShortcut(string lnk)
        {
            return new Atajo(lnk);
        }
    }

    public class Atajo
    {
        readonly string lnk;
        public string TargetPath = "", Arguments = "", WorkingDirectory = "", Description = "", IconLocation = "";

        public Atajo(string lnk)
        {
            this.lnk = lnk;
            if (!File.Exists(lnk)) return;
            foreach (string l in File.ReadAllLines(lnk))
            {
                int i = l.IndexOf('=');
                var campo = i > 0 ? GetType().GetField(l.Substring(0, i)) : null;
                if (campo != null) campo.SetValue(this, l.Substring(i + 1));
            }
        }

        public void Save()
        {
            // The desktop folder may not exist on this machine yet.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(lnk)));
            File.WriteAllLines(lnk, GetType().GetFields().Select(f => f.Name + "=" + f.GetValue(this)));
        }
    }
}
