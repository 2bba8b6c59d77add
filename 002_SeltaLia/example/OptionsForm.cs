/*
 * A small host for the graphics and audio option pages: it puts each page on its own tab, loads
 * both from the INI file given on the command line, and writes both back to that same file when OK
 * is clicked. Cancel, or closing the window, saves nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ApplicationFramework.Helpers;
using SeltaLia.Helpers;

namespace SeltaLia.Example
{
    /// <summary>
    /// Does the game launcher's part for SeltaLia's option pages, and no more: hosts both pages on
    /// tabs, loads them from the INI file named on the command line and saves them there on OK.
    /// </summary>
    public class OptionsForm : Form
    {
        readonly IniFile m_iniFile;
        readonly GraphicsOptionsControl m_graphicsPage = new GraphicsOptionsControl();
        readonly AudioOptionsControl m_audioPage = new AudioOptionsControl();

        public OptionsForm(string iniPath)
        {
            m_iniFile = new IniFile(iniPath);
            Text = "Options";
            ClientSize = new Size(816, 580);

            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            tabs.TabPages.Add(Page("Graphics", m_graphicsPage));
            tabs.TabPages.Add(Page("Audio", m_audioPage));

            Button ok = new Button();
            ok.Text = "OK";
            ok.Click += delegate
            {
                // Graphics is saved before audio, and the form closes only after both saves.
                m_graphicsPage.SaveSettingsToIni(m_iniFile);
                m_audioPage.SaveSettingsToIni(m_iniFile);
                Close();
            };
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.Click += delegate { Close(); };
            AcceptButton = ok;
            CancelButton = cancel;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            // In a right-to-left flow the first control added sits at the right edge, so Cancel is
            // added first and ends up to the right of OK.
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Height = 34;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);

            // WinForms docks later-added controls first, so the bottom button strip is laid out
            // before the tabs, and the tabs fill the space left over.
            Controls.Add(tabs);
            Controls.Add(buttons);

            // Subscribed before the pages load. The cast assumes the page raises this event with
            // ShaderCapabilityEventArgs; any other type throws.
            m_graphicsPage.InsufficientCapabilityDetected += delegate(object sender, EventArgs e)
            {
                MessageBox.Show(string.Format("This graphics card has vertex shader {0}; the game needs shader 2.0 or later.",
                                              ((ShaderCapabilityEventArgs)e).ExistingShaderVersion), Text);
            };
            m_graphicsPage.LoadSettingsFromIni(m_iniFile);
            m_audioPage.LoadSettingsFromIni(m_iniFile);
        }

        static TabPage Page(string title, Control page)
        {
            TabPage tabPage = new TabPage(title);
            tabPage.Controls.Add(page);
            return tabPage;
        }

        [STAThread]
        static void Main(string[] args)
        {
            // Comes before the argument check, so a second instance for the same user exits after
            // its message without printing the usage line.
            if (!RuntimeHelper.InitialiseRuntime(true))
                return;
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono SeltaLiaExample.exe SETTINGS.ini");
                return;
            }
            Application.EnableVisualStyles();
            Application.Run(new OptionsForm(args[0]));
        }
    }
}
