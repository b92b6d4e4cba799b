/*
 * Tests the installer end to end: each test makes a fresh temporary HOME with Ayuda.Temporal, runs
 * the built installer (or Pruebas.exe) under mono with Ayuda.Ejecutar, and then inspects what was
 * left on disk. The checked results are the game folder and its archivos.txt list, the .lnk
 * shortcuts as Name=value lines, the uninstall key that Mono's registry stores as values.xml, and
 * the game's ajustes.cfg. Failed runs show the program's whole output as the assertion message.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class PruebasInstalador
{
    // As in Instalar_FletesDelMasAlla/paquete/version.txt.
    const string Version = "0.1.0", Terminos = "terminos=\"beta-2026-1\"";
    /// <summary>
    /// Kept in the order OrderBy produces, because the tests compare it element by element with
    /// sorted listings.
    /// </summary>
    static readonly string[] DelPaquete = { "Desinstalar.exe", "FletesDelMasAlla.exe", "TERMINOS_BETA.txt", "version.txt", "WScript.dll" };

    static string Ajustes(string home)
    {
        return Path.Combine(home, ".config/Godot/app_userdata/Fletes del Más Allá/ajustes.cfg");
    }

    static string Destino(string lnk)
    {
        // Single throws if the shortcut has no TargetPath line or more than one, so a malformed
        // .lnk fails the test.
        return File.ReadAllLines(lnk).Single(l => l.StartsWith("TargetPath=")).Substring("TargetPath=".Length);
    }

    [Fact]
    public void InstalacionSilenciosa()
    {
        string home = Ayuda.Temporal(), destino = Path.Combine(home, "Juego"), salida;
        int codigo = Ayuda.Ejecutar(home, Ayuda.Instalador, "/silencioso \"/destino:" + destino + "\" /noabrir", out salida);
        Assert.True(codigo == 0, salida);
        Assert.Contains("[100%] ¡Listo!", salida);

        var listados = File.ReadAllLines(Path.Combine(destino, "archivos.txt")).OrderBy(a => a).ToArray();
        Assert.Equal(DelPaquete, listados);
        // The folder holds archivos.txt as well, but archivos.txt does not list itself.
        Assert.Equal(DelPaquete.Concat(new[] { "archivos.txt" }).OrderBy(a => a),
            Directory.GetFiles(destino).Select(Path.GetFileName).OrderBy(a => a));

        string juego = Path.Combine(destino, "FletesDelMasAlla.exe");
        Assert.Equal(juego, Destino(Path.Combine(home, "Desktop/Fletes del Más Allá.lnk")));
        Assert.Equal(juego, Destino(Path.Combine(home, "Fletes del Más Allá/Fletes del Más Allá.lnk")));
        Assert.Equal(Path.Combine(destino, "Desinstalar.exe"),
            Destino(Path.Combine(home, "Fletes del Más Allá/Desinstalar Fletes del Más Allá.lnk")));

        var valores = XDocument.Load(Path.Combine(home,
            ".mono/registry/CurrentUser/software/microsoft/windows/currentversion/uninstall/fletesdelmasalla/values.xml"));
        // Mono keeps each registry value as a child element of values.xml with a name attribute.
        Assert.Equal(Version, valores.Root.Elements().Single(v => (string)v.Attribute("name") == "DisplayVersion").Value);
        Assert.Contains(Terminos, File.ReadAllText(Ajustes(home)));
    }

    [Fact]
    public void InstalacionSilenciosaEnUnaCarpetaImposible()
    {
        string home = Ayuda.Temporal(), archivo = Path.Combine(home, "archivo"), salida;
        File.WriteAllText(archivo, "");
        // The destination lies beneath a regular file, so its folder cannot be created, and the
        // installer must exit with 1 and an output starting with "ERROR: ".
        int codigo = Ayuda.Ejecutar(home, Ayuda.Instalador, "/silencioso \"/destino:" + archivo + "/Juego\" /noabrir", out salida);
        Assert.Equal(1, codigo);
        Assert.StartsWith("ERROR: ", salida);
    }

    // ajustes.cfg before the install (null: none) and after it.
    [Theory]
    [InlineData(null, "[ajustes]\n\n" + Terminos + "\n")]
    [InlineData("[ajustes]\nvolumen=5\nterminos=\"viejo\"\nidioma=es\n", "[ajustes]\nvolumen=5\n" + Terminos + "\nidioma=es\n")]
    [InlineData("[ajustes]\nvolumen=5\n", "[ajustes]\n" + Terminos + "\nvolumen=5\n")]
    [InlineData("[video]\nancho=800\n", "[video]\nancho=800\n\n[ajustes]\n\n" + Terminos + "\n")]
    public void AjustesDelJuego(string antes, string despues)
    {
        // The expected results show the rule: an old terminos line is replaced in place, a missing
        // one goes straight after the [ajustes] header, and a missing section is appended after a
        // blank line.
        string home = Ayuda.Temporal(), salida;
        if (antes != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Ajustes(home)));
            File.WriteAllText(Ajustes(home), antes);
        }
        // The other switches are given so that this run checks only ajustes.cfg.
        int codigo = Ayuda.Ejecutar(home, Ayuda.Instalador, "/silencioso \"/destino:" + home + "/Juego\" /sinescritorio /sininicio /sinregistro /noabrir", out salida);
        Assert.True(codigo == 0, salida);
        Assert.Equal(despues, File.ReadAllText(Ajustes(home)));
    }

    [Fact]
    public void Asistente()
    {
        string home = Ayuda.Temporal(), destino = Path.Combine(home, "Juego"), salida;
        int codigo = Ayuda.Ejecutar(home, Path.Combine(Ayuda.Carpeta, "Pruebas.exe"), "\"" + destino + "\"", out salida);
        Assert.True(codigo == 0, salida);
        Assert.Equal(DelPaquete, File.ReadAllLines(Path.Combine(destino, "archivos.txt")).OrderBy(a => a));
        Assert.True(File.Exists(Path.Combine(destino, "FletesDelMasAlla.exe")));
    }

    [Fact]
    public void Capturas()
    {
        string home = Ayuda.Temporal(), salida;
        // The relative folder is resolved against the working directory, which is home, and six
        // screenshots numbered 0 to 5 are expected there.
        int codigo = Ayuda.Ejecutar(home, Ayuda.Instalador, "/capturas:capturas", out salida);
        Assert.True(codigo == 0, salida);
        Assert.Equal(Enumerable.Range(0, 6).Select(i => "instalador_" + i + ".png"),
            Directory.GetFiles(Path.Combine(home, "capturas")).Select(Path.GetFileName).OrderBy(a => a));
    }
}
