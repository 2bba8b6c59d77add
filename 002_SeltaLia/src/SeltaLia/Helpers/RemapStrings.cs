/*
 * Loads the translations for one language from SeltaLia.lang_raw, found beside the executable,
 * into a table from resource id to text. The table is built lazily as a singleton, and setting
 * CultureName drops it. RemapObject walks a form or control tree and replaces each caption it
 * knows with RemapString's result: the translation, "UNTRANSLATED: " followed by the key, or an
 * empty string. Because captions are overwritten, a second pass over the same controls looks up
 * already translated text as keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using System.Xml;

using ApplicationFramework.Controls.LabelledControls;
using SeltaLia.LabelledControls;

namespace SeltaLia.Helpers
{
    /// <summary>
    /// Translated string table for one culture, loaded from SeltaLia.lang_raw and cached as a
    /// singleton until CultureName is set.
    /// </summary>
    class RemapStrings
    {
        /// <summary>
        /// Filled only by the constructor. A duplicate resource id for the language makes Add
        /// throw, and the catch-all then stops the load, keeping only the entries added before it.
        /// </summary>
        Dictionary<string, string> m_remapTable = new Dictionary<string, string>();

        private static RemapStrings s_instance = null;
        private static string s_cultureName = string.Empty;

        public static string CultureName
        {
            set
            {
                s_cultureName = value;
                // The next read of Instance builds a table for the new name. A null or empty name
                // makes Instance take the name from the thread's culture again.
                s_instance = null;
            }
        }

        #region public static RemapStrings Instance
        /// <summary>
        /// Gets singleton instance.
        /// </summary>
        public static RemapStrings Instance
        {
            get
            {
                if (s_instance == null)
                {
                    // The derived name is stored in s_cultureName, so later changes to the
                    // thread's culture are ignored until CultureName is set.
                    if (string.IsNullOrEmpty(s_cultureName))
                    {
                        // A neutral culture such as "fr" is used as is, while a specific one such
                        // as "fr-FR" falls back to its parent, "fr". The file is matched on these
                        // neutral names.
                        if (Thread.CurrentThread.CurrentCulture.IsNeutralCulture)
                        {
                            s_cultureName = Thread.CurrentThread.CurrentCulture.Name;
                        }
                        else
                        {
                            s_cultureName = Thread.CurrentThread.CurrentCulture.Parent.Name;
                        }
                    }
                    s_instance = new RemapStrings(s_cultureName);
                }
                return s_instance;
            }
        }

        #endregion
        
        public RemapStrings(string language)
        {
            // Import the strings

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string exePath = Path.GetDirectoryName(Application.ExecutablePath);
            string strDataPath = Path.Combine(exePath, "SeltaLia.lang_raw");

            // Any failure while loading is swallowed, so the constructor does not throw. A missing
            // or malformed file leaves the table empty or partial, and every lookup that finds
            // nothing yields the UNTRANSLATED form.
            try
            {
                doc.Load(strDataPath);
                // Position-based: the root element must be the document's second child, so a file
                // without a node before the root, such as the XML declaration, fails here.
                XmlNode root = doc.ChildNodes[1];
                if (root == null || root.Name != "languagestringmap")
                {
                    throw new XmlException();
                }
                // The rawxml attribute is what marks a lang_raw file.
                if (root.Attributes["rawxml"] == null)
                {
                    throw new XmlException("This is a lang file not a lang_raw file");
                }
                // The string resources must be the root's second child node, since the first child
                // is skipped.
                XmlNode resourceNode = root.ChildNodes[1];
                if (resourceNode == null || resourceNode.Name != "stringresources")
                {
                    throw new XmlException();
                }
                foreach (XmlNode resourceItem in resourceNode.ChildNodes)
                {
                    if (resourceItem.Name != "stringresource")
                    {
                        continue;
                    }
                    string strKey = resourceItem.Attributes["resourceid"].Value;
                    foreach (XmlNode dataNode in resourceItem.ChildNodes)
                    {
                        if (dataNode.Name != "translatedstring")
                        {
                            continue;
                        }
                        if (dataNode.Attributes["language"].Value != language)
                        {
                            continue;
                        }
                        string strValue = dataNode.FirstChild.LastChild.Attributes["value"].Value;
                        m_remapTable.Add(strKey, strValue);
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recursively passes along a controls collection remapping values
        /// </summary>
        /// <param name="controls"></param>
        public void RemapObject(object control)
        {
            // Only the first branch whose type matches runs, so the order of these checks decides
            // how a control that matches several types is handled.
            if (control is Control.ControlCollection)
            {
                foreach (Control subControl in control as Control.ControlCollection)
                {
                    RemapObject(subControl);
                }
            }
            else if (control is TabControl)
            {
                // Remap the tab itself and then its children
                TabControl tabControl = control as TabControl;
                foreach (TabPage tabPage in tabControl.TabPages)
                {
                    // Each page's title is translated before its own controls are walked.
                    tabPage.Text = RemapString(tabPage.Text);
                    RemapObject(tabPage.Controls);
                }

            }
            else if (control is Label)
            {
                Label label = control as Label;
                label.Text = RemapString(label.Text);
            }
            else if (control is GroupBox)
            {
                GroupBox groupBox = control as GroupBox;
                groupBox.Text = RemapString(groupBox.Text);
                RemapObject(groupBox.Controls);
            }
            else if (control is ComboBox)
            {
                ComboBox comboBox = control as ComboBox;
                comboBox.Text = RemapString(comboBox.Text);
                foreach (object item in comboBox.Items)
                {
                    // Only items that are themselves controls are changed. String items match no
                    // branch and stay as they are.
                    RemapObject(item);
                }
            }
            else if (control is LabelledComboBox)
            {
                LabelledComboBox comboBox = control as LabelledComboBox;
                // Only the caption and the tooltip are translated. The selected text and the error
                // message are left alone.
                comboBox.Label = RemapString(comboBox.Label);
                comboBox.ToolTip = RemapString(comboBox.ToolTip);
                foreach (object item in comboBox.Items)
                {
                    RemapObject(item);
                }
            }
            else if (control is LabelledTrackBar)
            {
                LabelledTrackBar trackBar = control as LabelledTrackBar;
                trackBar.Label = RemapString(trackBar.Label);
                trackBar.ToolTip = RemapString(trackBar.ToolTip);
            }
            else if (control is LabelledLabel)
            {
                LabelledLabel labelledLabel = control as LabelledLabel;
                // The displayed LabelText is not translated, only the caption and the tooltip.
                labelledLabel.Label = RemapString(labelledLabel.Label);
                labelledLabel.ToolTip = RemapString(labelledLabel.ToolTip);
            }
            else if ( control is RadioButton)
            {
                RadioButton radioButton = control as RadioButton;
                radioButton.Text = RemapString(radioButton.Text);
            }
            else if (control is Button)
            {
                Button button = control as Button;
                button.Text = RemapString(button.Text);
            }
            else if (control is TrackBar)
            {

            }
            else if (control is ProgressBar)
            {

            }
            else if (control is CheckBox)
            {
                CheckBox checkBox = control as CheckBox;
                checkBox.Text = RemapString(checkBox.Text);
            }
            else if (control is Form)
            {
                Form form = control as Form;
                form.Text = RemapString(form.Text);
                RemapObject(form.Controls);
            }
            else if (control is Panel)
            {
                // Since a parent, process next
                RemapObject((control as Panel).Controls);
            }
            else if (control is UserControl)
            {
                RemapObject((control as UserControl).Controls);
            }
        }

        public string RemapString(string input)
        {
            // Null and empty strings both become empty, so they are never looked up.
            if (!string.IsNullOrEmpty(input))
            {
                if (m_remapTable.ContainsKey(input))
                {
                    return m_remapTable[input];
                }
                else
                {
                    return "UNTRANSLATED: "+input;
                }
            }
            return string.Empty;
        }

    }
}
