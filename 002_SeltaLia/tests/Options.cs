/*
 * Test driver for the example's OptionsForm. Use saves a hardware description to one fixed temp
 * file and points an environment variable at it. The constructor then builds and shows the form
 * while DialogAnswerer records its dialogs. The helpers find page controls by private field name,
 * set them as a user would, press OK and parse the INI file. That shared file, the process-wide
 * variable and the static constructor's change of current directory are state that parallel tests
 * would race on, and the assembly attribute turns parallel runs off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using ApplicationFramework.Controls.LabelledControls;
using ApplicationFramework.Controls.LabelledControls.Tests;
using ApplicationFramework.Helpers;
using ApplicationFramework.Tests;
using SeltaLia.Example;
using SeltaLia.LabelledControls;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SeltaLia.Tests
{
    /// <summary>
    /// The example's options form on hardware that a test describes, with the pages' controls
    /// handled as a user would handle them.
    /// </summary>
    public sealed class Options : IDisposable
    {
        static Options()
        {
            // As the example starts from another folder: the pages read their string table beside
            // the program.
            ProgramPath.Set(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeltaLiaExample.exe"));
            Environment.CurrentDirectory = Path.GetTempPath();
            RuntimeHelper.InitialiseRuntime(false);
        }

        /// <summary>The description of the hardware that the DirectX stand-in ships with.</summary>
        public static XElement DefaultHardware()
        {
            return XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DirectXStandIn.xml"));
        }

        /// <summary>Makes the DirectX stand-in answer from this description from now on.</summary>
        public static void Use(XElement hardware)
        {
            // Every instance writes this same path, so a later Use replaces the description that
            // earlier forms were given.
            string path = Path.Combine(Path.GetTempPath(), "seltalia-hardware.xml");
            hardware.Save(path);
            Environment.SetEnvironmentVariable("DIRECTX_STANDIN", path);
        }

        public readonly string IniPath;
        public readonly OptionsForm Form;
        public readonly GraphicsOptionsControl Graphics;
        public readonly AudioOptionsControl Audio;
        /// <summary>The dialogs shown while the form was made, as "caption|text".</summary>
        public readonly string[] Dialogs;

        /// <summary>
        /// GetTempFileName creates an empty file, so the form loads an empty INI and Dispose later
        /// deletes it.
        /// </summary>
        public Options(XElement hardware) : this(hardware, Path.GetTempFileName())
        {
        }

        /// <summary>Opens the form on the hardware, loading the INI file (none when it is empty).</summary>
        public Options(XElement hardware, string iniPath)
        {
            Use(hardware);
            IniPath = iniPath;
            OptionsForm form = null;
            // Building the form inside the delegate lets DialogAnswerer see the dialogs its
            // constructor raises; the captured local carries the form out of the delegate.
            Dialogs = DialogAnswerer.Answer(delegate { form = new OptionsForm(iniPath); });
            Form = form;
            Form.Show();
            Graphics = LabelledControlsTests.Part<GraphicsOptionsControl>(Form, "m_graphicsPage");
            Audio = LabelledControlsTests.Part<AudioOptionsControl>(Form, "m_audioPage");
        }

        /// <summary>
        /// Searches the private instance fields declared on GraphicsOptionsControl, then those on
        /// AudioOptionsControl, and reads the field from the page that declares the name; a name on
        /// neither leaves field null, and the next line then throws NullReferenceException.
        /// </summary>
        public T Part<T>(string name)
        {
            FieldInfo field = typeof(GraphicsOptionsControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)
                           ?? typeof(AudioOptionsControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            return (T)field.GetValue(field.DeclaringType == typeof(GraphicsOptionsControl) ? (object)Graphics : Audio);
        }

        public string[] Items(string comboBox)
        {
            return Part<LabelledComboBox>(comboBox).Items.Cast<object>().Select(item => item.ToString()).ToArray();
        }

        public string Selected(string comboBox)
        {
            object item = Part<LabelledComboBox>(comboBox).SelectedItem;
            return item == null ? null : item.ToString();
        }

        /// <summary>Picks the item with this text from the combo box's list.</summary>
        public void Choose(string comboBox, string text)
        {
            // Matches the items' exact ToString text, e.g. "85 Hz"; a text that is not in the list
            // throws InvalidOperationException, not an xUnit failure.
            int index = Array.IndexOf(Items(comboBox), text);
            Assert(index >= 0, text + " is not in " + comboBox);
            // Setting the inner ComboBox's SelectedIndex raises SelectedIndexChanged, so the page
            // reacts as it would to a user's pick.
            LabelledControlsTests.Part<ComboBox>(Part<LabelledComboBox>(comboBox), "m_comboBox").SelectedIndex = index;
        }

        public void Slide(string trackBar, int position)
        {
            TrackBar bar = LabelledControlsTests.Part<TrackBar>(Part<LabelledTrackBar>(trackBar), "m_trackBar");
            bar.Value = position;
            // Setting Value raises ValueChanged but not Scroll, which WinForms raises only on user
            // input, so OnScroll is called by reflection to reach Scroll handlers.
            typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { EventArgs.Empty });
        }

        public int Position(string trackBar)
        {
            return Part<LabelledTrackBar>(trackBar).Value;
        }

        public void Check(string checkBox, bool value)
        {
            Part<CheckBox>(checkBox).Checked = value;
        }

        public void Ok()
        {
            Form.AcceptButton.PerformClick();
        }

        /// <summary>
        /// Scans line by line. A line starting with "[" turns inSection on only when it is exactly
        /// "[section]". Key=value lines split at the first "=", so "LastRun=yesterday" maps LastRun
        /// to yesterday. A repeated key keeps its last value, nothing is trimmed, and a missing
        /// section gives an empty dictionary.
        /// </summary>
        public Dictionary<string, string> Section(string section)
        {
            Dictionary<string, string> keys = new Dictionary<string, string>();
            bool inSection = false;
            foreach (string line in File.ReadAllLines(IniPath))
            {
                if (line.StartsWith("["))
                    inSection = line == "[" + section + "]";
                else if (inSection && line.Contains("="))
                    keys[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            }
            return keys;
        }

        static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new InvalidOperationException(message);
        }

        public void Dispose()
        {
            Form.Dispose();
            // When two instances share a path, as in the load test, the second File.Delete finds
            // no file, which File.Delete accepts without throwing.
            File.Delete(IniPath);
        }
    }
}
