using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Drives the installer's wizard as a user does, in a process of its own so that its HOME is the
// test's: Pruebas.exe DESTINO. A failed check ends it with an exception.
static class Conductor
{
    static Control Buscar(Control raiz, string texto)
    {
        if (raiz.Text == texto) return raiz;
        return raiz.Controls.Cast<Control>().Select(c => Buscar(c, texto)).FirstOrDefault(c => c != null);
    }

    static void Clic(Form asistente, string texto)
    {
        var control = Buscar(asistente, texto);
        Assert.True(control != null && control.Enabled, "\"" + texto + "\" no se puede pulsar");
        // OnClick is what a mouse click calls: it clicks a button and checks a radio button or a box.
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
    }

    static void Main(string[] args)
    {
        var asistente = (Form)Activator.CreateInstance(Type.GetType("Asistente, Instalar_FletesDelMasAlla", true), args[0]);
        asistente.Show();
        Clic(asistente, "Siguiente >");
        Assert.NotNull(Buscar(asistente, "Términos y condiciones"));
        Assert.False(Buscar(asistente, "Siguiente >").Enabled);
        Clic(asistente, "Acepto los términos y condiciones");
        Clic(asistente, "Siguiente >");
        Assert.NotNull(Buscar(asistente, args[0]));
        Clic(asistente, "Siguiente >");
        Clic(asistente, "Instalar");
        Clic(asistente, "Abrir Fletes del Más Allá ahora");
        Assert.False(((CheckBox)Buscar(asistente, "Abrir Fletes del Más Allá ahora")).Checked);
        Clic(asistente, "Terminar");
        Assert.True(asistente.IsDisposed);
    }
}
