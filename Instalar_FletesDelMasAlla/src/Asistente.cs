/*
 * A six-page Windows Forms install wizard with welcome, terms, folder, options, progress and
 * finish pages. The constructor builds every page once into an array of panels. Mostrar swaps the
 * chosen panel into the content area and sets the title and button states from the page index,
 * while Siguiente decides what Next does on each page. Instalar calls Instalacion.Instalar on the
 * UI thread, keeps the window responsive through its progress callback, and goes back to the
 * folder page if it fails. Capturas shows each page with sample values and saves it as a PNG.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

internal class Asistente : Form
{
    Panel content = new Panel();
    Label title = new Label();
    Button back, next, cancel;
    /// <summary>
    /// Current page index, 0 to 5, which picks the entry in both pages and titles; the accept
    /// handler and Siguiente read it to decide what to do.
    /// </summary>
    int page = 0;
    RadioButton accept, reject;
    TextBox path;
    CheckBox optDesk, optStart, optRun;
    Label status, doneText;
    ProgressBar bar;
    /// <summary>
    /// Parallel to titles: Mostrar indexes both arrays with the same n, so they must keep the same
    /// length and order.
    /// </summary>
    Panel[] pages = new Panel[6];
    string[] titles = new[]
    {
        "Bienvenido", "Términos y condiciones", "Carpeta de instalación",
        "Opciones", "Instalando…", "¡Instalación terminada!"
    };
    string version;

    public Asistente(string dest)
    {
        version = Instalacion.Info()["version"];
        Text = "Instalar Fletes del Más Allá";
        ClientSize = new Size(720, 480);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        BackColor = Color.White;
        Font = new Font("Segoe UI", 10F);
        // If icon extraction throws, the error is ignored and the form keeps its default icon.
        try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }

        // Columna izquierda: banner oscuro con el logo.
        var banner = new PictureBox();
        banner.Location = new Point(0, 0);
        banner.Size = new Size(220, 420);
        banner.BackColor = Color.FromArgb(20, 13, 28);
        banner.SizeMode = PictureBoxSizeMode.Zoom;
        // A missing package, missing entry or unreadable image is ignored, leaving the banner as a
        // plain dark block.
        try
        {
            using (var z = Instalacion.Paquete())
            {
                var entry = z.GetEntry("banner.png");
                if (entry != null)
                {
                    using (var s = entry.Open())
                    {
                        // The stream is copied to memory because Image.FromStream needs its stream
                        // alive for the image's whole life, and the zip entry stream is disposed
                        // at the end of this block; it is rewound after the copy so the image is
                        // read from its first byte.
                        var ms = new MemoryStream();
                        s.CopyTo(ms);
                        ms.Position = 0;
                        banner.Image = Image.FromStream(ms);
                    }
                }
            }
        }
        catch { }
        Controls.Add(banner);

        // Zona de contenido y la barra de botones.
        title.Location = new Point(240, 18);
        title.Size = new Size(460, 34);
        title.Font = new Font("Georgia", 16F, FontStyle.Bold);
        title.ForeColor = Color.FromArgb(160, 80, 10);
        Controls.Add(title);

        content.Location = new Point(240, 60);
        content.Size = new Size(460, 350);
        Controls.Add(content);

        var bottom = new Panel();
        bottom.Location = new Point(0, 420);
        bottom.Size = new Size(720, 60);
        bottom.BackColor = Color.FromArgb(240, 236, 230);
        Controls.Add(bottom);
        // The three buttons sit at x 360, 476 and 596 on the bottom bar, each 110 wide, leaving
        // gaps of 6 and 10.
        back = Boton(bottom, "< Atrás", 360);
        next = Boton(bottom, "Siguiente >", 476);
        cancel = Boton(bottom, "Cancelar", 596);

        // Página 0: Bienvenido.
        pages[0] = Pagina();
        pages[0].Controls.Add(Texto(
            "Estudio Ejemplo Video Games (EEVG) presenta:\n\n"
            + "Este asistente instala Fletes del Más Allá (versión " + version + ") en tu computadora.\n\n"
            + "Es una beta cerrada: una versión de prueba, gratis y solo para personas invitadas.\n\n"
            + "Da clic en Siguiente para continuar o en Cancelar para salir sin instalar nada.",
            0, 230));
        var legal = Texto("© 2026 Estudio Ejemplo Inc. · Estudio Ejemplo Video Games (EEVG). Todos los derechos reservados.", 320, 30);
        legal.ForeColor = Color.Gray;
        legal.Font = new Font("Segoe UI", 8F);
        pages[0].Controls.Add(legal);

        // Página 1: los términos y condiciones.
        pages[1] = Pagina();
        pages[1].Controls.Add(Texto("Lee los términos de uso y distribución de la beta. Para instalar tienes que aceptarlos.", 0, 40));
        var terms = new TextBox();
        terms.Multiline = true;
        terms.ScrollBars = ScrollBars.Vertical;
        terms.ReadOnly = true;
        terms.BackColor = Color.White;
        terms.Location = new Point(0, 42);
        terms.Size = new Size(460, 240);
        terms.Font = new Font("Segoe UI", 9F);
        var contenido = Instalacion.Texto("TERMINOS_BETA.txt");
        // Empty text becomes a fallback message. Line endings are first reduced to \n and then
        // expanded to \r\n so the multiline box shows breaks without doubling \r: "a\r\nb" becomes
        // "a\nb" and then "a\r\nb" again, and "a\nb" becomes "a\r\nb".
        terms.Text = (contenido == "" ? "No se encontraron los términos." : contenido).Replace("\r\n", "\n").Replace("\n", "\r\n");
        pages[1].Controls.Add(terms);
        accept = new RadioButton();
        accept.Text = "Acepto los términos y condiciones";
        accept.Location = new Point(0, 290);
        accept.Size = new Size(460, 26);
        // Only acts while page 1 is shown. Since reject starts checked, Next stays disabled until
        // the user accepts, and Mostrar re-reads accept.Checked whenever page 1 is shown again.
        accept.CheckedChanged += delegate { if (page == 1) next.Enabled = accept.Checked; };
        pages[1].Controls.Add(accept);
        reject = new RadioButton();
        reject.Text = "No acepto";
        reject.Location = new Point(0, 316);
        reject.Size = new Size(460, 26);
        reject.Checked = true;
        pages[1].Controls.Add(reject);

        // Página 2: carpeta.
        pages[2] = Pagina();
        pages[2].Controls.Add(Texto("¿Dónde lo quieres instalar? Puedes dejar la carpeta que viene o elegir otra.", 0, 40));
        path = new TextBox();
        path.Location = new Point(0, 50);
        path.Size = new Size(340, 26);
        path.Text = dest;
        pages[2].Controls.Add(path);
        var examinar = new Button();
        examinar.Text = "Examinar…";
        examinar.Location = new Point(350, 48);
        examinar.Size = new Size(110, 30);
        examinar.Click += delegate
        {
            var dlg = new FolderBrowserDialog();
            dlg.Description = "Elige dónde instalar Fletes del Más Allá";
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // A subfolder name is appended to the chosen folder, so picking D:\Juegos gives
                // D:\Juegos\Fletes del Mas Alla.
                path.Text = Path.Combine(dlg.SelectedPath, "Fletes del Mas Alla");
            }
        };
        pages[2].Controls.Add(examinar);
        // Bytes converted to MB and rounded up: 157,286,400 bytes is exactly 150 MB, and one byte
        // more shows 151. The figure is computed once, when the form is built.
        pages[2].Controls.Add(Texto("Se necesitan unos " + Math.Ceiling(Instalacion.Tamano() / (1024.0 * 1024.0)) + " MB.", 90, 30));

        // Página 3: qué extra poner.
        pages[3] = Pagina();
        pages[3].Controls.Add(Texto("Elige qué más quieres:", 0, 30));
        optDesk = Casilla(pages[3], "Crear un acceso directo en el escritorio", 40);
        optStart = Casilla(pages[3], "Agregarlo al menú Inicio (con su desinstalador)", 72);
        pages[3].Controls.Add(Texto("Da clic en Instalar para empezar.", 120, 30));

        // Página 4: progreso.
        pages[4] = Pagina();
        status = Texto("Preparando…", 0, 30);
        pages[4].Controls.Add(status);
        bar = new ProgressBar();
        bar.Location = new Point(0, 40);
        bar.Size = new Size(460, 26);
        pages[4].Controls.Add(bar);

        // Página 5: fin.
        pages[5] = Pagina();
        // Left empty here; Instalar fills it in before showing page 5.
        doneText = Texto("", 0, 120);
        pages[5].Controls.Add(doneText);
        optRun = Casilla(pages[5], "Abrir Fletes del Más Allá ahora", 130);

        next.Click += delegate { Siguiente(); };
        // Mostrar also disables Back outside pages 1 to 3, so this guard only matters for page 0.
        back.Click += delegate { if (page > 0) Mostrar(page - 1); };
        cancel.Click += delegate
        {
            if (MessageBox.Show(this, "¿Salir sin instalar?", Text, MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes) Close();
        };
        Mostrar(0);
    }

    Button Boton(Panel parent, string text, int x)
    {
        var b = new Button();
        b.Text = text;
        b.Location = new Point(x, 14);
        b.Size = new Size(110, 32);
        parent.Controls.Add(b);
        return b;
    }

    Panel Pagina()
    {
        return new Panel { Dock = DockStyle.Fill };
    }

    Label Texto(string text, int y, int h)
    {
        return new Label { Text = text, Location = new Point(0, y), Size = new Size(460, h) };
    }

    CheckBox Casilla(Panel parent, string text, int y)
    {
        var c = new CheckBox();
        c.Text = text;
        c.Location = new Point(0, y);
        c.Size = new Size(460, 28);
        // Every option starts checked, so the desktop shortcut, the Start menu entry and opening
        // the game at the end are on by default.
        c.Checked = true;
        parent.Controls.Add(c);
        return c;
    }

    void Mostrar(int n)
    {
        page = n;
        // Clearing only detaches the previous page panel from content, so each page keeps its
        // control values when the user comes back to it.
        content.Controls.Clear();
        content.Controls.Add(pages[n]);
        title.Text = titles[n];
        // Back is disabled on page 0 and hidden with Cancel once installing starts, so pages 4 and
        // 5 cannot be left except through Next.
        back.Enabled = n >= 1 && n <= 3;
        back.Visible = n < 4;
        cancel.Visible = n < 4;
        next.Text = (n == 3 ? "Instalar" : (n == 5 ? "Terminar" : "Siguiente >"));
        // Next is off on page 1 until the terms are accepted, and always off on page 4 while the
        // install runs.
        next.Enabled = !(n == 1 && !accept.Checked) && n != 4;
    }

    void Siguiente()
    {
        // On page 3 Next starts the install instead of advancing, on page 5 it finishes, and on
        // any other page it moves forward by one.
        if (page == 3)
        {
            Instalar();
        }
        else if (page == 5)
        {
            if (optRun.Checked)
            {
                // If opening the game fails, the error is shown but the wizard still closes.
                try { Instalacion.Abrir(path.Text); }
                catch (Exception e) { MessageBox.Show(this, e.Message, Text); }
            }
            Close();
        }
        else
        {
            Mostrar(page + 1);
        }
    }

    void Instalar()
    {
        Mostrar(4);
        try
        {
            string destino = path.Text;
            bool desk = optDesk.Checked;
            bool start = optStart.Checked;
            // Always passed as true; no page offers a choice for it.
            bool registro = true;
            Action<int, string> progreso = delegate(int p, string t)
            {
                // The value is clamped because ProgressBar throws if Value falls outside its
                // default range of 0 to 100; for example 120 shows as 100 and -5 as 0. DoEvents
                // repaints the bar and label, since the install blocks the UI thread.
                bar.Value = Math.Min(100, Math.Max(0, p));
                status.Text = t;
                Application.DoEvents();
            };
            Instalacion.Instalar(destino, desk, start, registro, progreso);
            // The finish text mentions the desktop shortcut only if that option was checked.
            doneText.Text = "Fletes del Más Allá quedó instalado en:\n" + path.Text
                + "\n\n" + (optDesk.Checked ? "Lo puedes abrir con el acceso directo del escritorio."
                    : "Lo puedes abrir desde el menú Inicio o la carpeta de instalación.");
            Mostrar(5);
        }
        catch (Exception e)
        {
            MessageBox.Show(this, "No se pudo instalar:\n" + e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // After a failed install the error is shown and the wizard returns to the folder page,
            // so the user can change the path and run the install again through the options page.
            Mostrar(2);
        }
    }

    // Tomar capturas de cada página.
    public void Capturas(string dir)
    {
        Directory.CreateDirectory(dir);
        Show();
        for (int i = 0; i < pages.Length; i++)
        {
            // Sample state is set before Mostrar so each capture shows a filled-in page. Checking
            // accept also enables Next on the terms page, and these values stay set afterwards.
            if (i == 1)
            {
                accept.Checked = true;
            }
            if (i == 4)
            {
                bar.Value = 60;
                status.Text = "Copiando FletesDelMasAlla.exe…";
            }
            if (i == 5)
            {
                doneText.Text = "Fletes del Más Allá quedó instalado en:\n" + path.Text
                    + "\n\nLo puedes abrir con el acceso directo del escritorio.";
            }
            Mostrar(i);
            // Processes pending layout and paint so the captured image matches the page just
            // shown; the files are named instalador_0.png through instalador_5.png.
            Application.DoEvents();
            using (var bmp = new Bitmap(Width, Height))
            {
                DrawToBitmap(bmp, new Rectangle(0, 0, Width, Height));
                bmp.Save(Path.Combine(dir, "instalador_" + i + ".png"), System.Drawing.Imaging.ImageFormat.Png);
            }
        }
        // The form closes once the last page has been captured.
        Close();
    }
}
