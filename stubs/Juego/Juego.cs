// Stand-in for the game FletesDelMasAlla.exe, which is not in this repository: it only says that it
// started, and where, so that the installer's "open the game" step can be seen to work.
using System;
using System.IO;

static class Juego
{
    static void Main()
    {
        Console.WriteLine("Fletes del Más Allá (sustituto del juego) arrancó en: " + Directory.GetCurrentDirectory());
    }
}
