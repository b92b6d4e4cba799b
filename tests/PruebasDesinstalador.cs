using System.IO;
using System.Threading;
using Xunit;

public class PruebasDesinstalador
{
    // With otros, the game has saved a file in its folder and the desktop shortcut of the same name
    // points at another folder's game: both stay, and so does the folder.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void Desinstalacion(bool otros)
    {
        string home = Ayuda.Temporal(), destino = Path.Combine(home, "Juego"), salida;
        string escritorio = Path.Combine(home, "Desktop/Fletes del Más Allá.lnk"), menu = Path.Combine(home, "Fletes del Más Allá");
        string clave = Path.Combine(home, ".mono/registry/CurrentUser/software/microsoft/windows/currentversion/uninstall/fletesdelmasalla");
        int codigo = Ayuda.Ejecutar(home, Ayuda.Instalador, "/silencioso \"/destino:" + destino + "\" /noabrir", out salida);
        Assert.True(codigo == 0, salida);
        Assert.True(Directory.Exists(clave) && File.Exists(escritorio) && Directory.Exists(menu));
        if (otros)
        {
            File.WriteAllText(Path.Combine(destino, "partida.sav"), "");
            File.WriteAllText(escritorio, "TargetPath=" + home + "/Otro/FletesDelMasAlla.exe\n");
        }

        codigo = Ayuda.Ejecutar(home, Path.Combine(destino, "Desinstalar.exe"), "/silencioso", out salida);
        Assert.True(codigo == 0, salida);
        Assert.False(Directory.Exists(menu));
        Assert.False(Directory.Exists(clave));
        Assert.Equal(otros, File.Exists(escritorio));
        // What stays in the folder a few seconds later, when cmd.exe has removed the uninstaller.
        for (int i = 0; i < 50 && File.Exists(Path.Combine(destino, "Desinstalar.exe")); i++) Thread.Sleep(200);
        Assert.Equal(otros ? new[] { Path.Combine(destino, "partida.sav") } : new string[0],
            Directory.Exists(destino) ? Directory.GetFiles(destino) : new string[0]);
    }
}
