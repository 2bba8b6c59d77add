using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
#if SELTALIA
using SeltaLia.LabelledControls;
#else
using ObsaRo.LabelledControls;
#endif
using Xunit;

namespace ApplicationFramework.Controls.LabelledControls.Tests
{
    /// <summary>
    /// The labelled controls as the pages use them. SeltaLia's tests compile this file too, with
    /// SELTALIA defined, for that part's own copy of the controls.
    /// </summary>
    public class LabelledControlsTests
    {
        internal static T Part<T>(Control control, string name)
        {
            for (Type type = control.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(control);
            }
        }

        [Fact]
        public void AComboBoxCarriesItsCaptionToolTipErrorAndItems()
        {
            LabelledComboBox box = new LabelledComboBox();
            box.Label = "Resolution";
            box.ToolTip = "The size of the picture";
            box.ErrorMessage = "Not supported";
            box.Items.AddRange(new object[] { "640 x 480", "800 x 600" });
            box.SelectedIndex = 1;
            box.ReadOnly = true;

            ComboBox comboBox = Part<ComboBox>(box, "m_comboBox");
            Label caption = Part<Label>(box, "m_label");
            Assert.Equal("Resolution", caption.Text);
            Assert.Equal("The size of the picture", Part<ToolTip>(box, "m_toolTip").GetToolTip(caption));
            Assert.Equal("The size of the picture", Part<ToolTip>(box, "m_toolTip").GetToolTip(comboBox));
            Assert.Equal("Not supported", Part<ErrorProvider>(box, "m_errorProvider").GetError(comboBox));
            Assert.Equal("800 x 600", box.SelectedItem);
            Assert.Equal("800 x 600", box.SelectedText);
            Assert.False(comboBox.Enabled);
        }

        [Theory]
        [InlineData(DockStyle.Left, ContentAlignment.MiddleRight)]
        [InlineData(DockStyle.Top, ContentAlignment.BottomCenter)]
        [InlineData(DockStyle.Right, ContentAlignment.MiddleLeft)]
        public void TheCaptionLeansTowardTheInput(DockStyle dock, ContentAlignment alignment)
        {
            LabelledComboBox box = new LabelledComboBox();
            box.LabelDock = dock;

            Assert.Equal(dock, Part<Panel>(box, "m_labelPanel").Dock);
            Assert.Equal(alignment, box.LabelAlign);
        }

        [Fact]
        public void ChoosingAnIndexRaisesTheIndexEventAndChoosingAnItemOneValueEvent()
        {
            LabelledComboBox box = new LabelledComboBox();
            box.Items.AddRange(new object[] { "Low", "High" });
            int indexEvents = 0, valueEvents = 0;
            box.SelectedIndexChanged += delegate { indexEvents++; };
            box.SelectedValueChanged += delegate { valueEvents++; };

            box.SelectedIndex = 0;
            Assert.Equal(1, indexEvents);

            indexEvents = valueEvents = 0;
            box.SelectedItem = "High";
            Assert.Equal(1, box.SelectedIndex);
            Assert.Equal(0, indexEvents);
            Assert.Equal(1, valueEvents);

            box.SelectedItem = "High";
            Assert.Equal(1, valueEvents);
        }

        [Fact]
        public void AComboBoxBoundByTextKeysIsChosenByValueAndStillReportsLaterChoices()
        {
            LabelledComboBox box = new LabelledComboBox();
            box.BindingContext = new BindingContext();
            box.SetDataBinding(new[] { new KeyValuePair<string, string>("low", "Low"), new KeyValuePair<string, string>("high", "High") }, "Value", "Key");
            int valueEvents = 0;
            box.SelectedValueChanged += delegate { valueEvents++; };

            box.SelectedValue = "high";
            Assert.Equal("High", box.SelectedText);
            Assert.Equal(1, valueEvents);

            Part<ComboBox>(box, "m_comboBox").SelectedIndex = 0;
            Assert.Equal("low", box.SelectedValue);
            Assert.Equal(2, valueEvents);
        }

        [Fact]
        public void ALabelledLabelShowsItsTextAndMarksItsPanel()
        {
            LabelledLabel label = new LabelledLabel();
            label.Label = "Audio device";
            label.LabelText = "Connected";
            label.ToolTip = "Whether the device answers";
            label.ErrorMessage = "Unplugged";

            Panel panel = Part<Panel>(label, "m_panel");
            Assert.Equal("Audio device", Part<Label>(label, "m_label").Text);
            Assert.Equal("Connected", Part<Label>(label, "m_displayLabel").Text);
            Assert.Equal("Whether the device answers", Part<ToolTip>(label, "m_toolTip").GetToolTip(panel));
            Assert.Equal("Unplugged", Part<ErrorProvider>(label, "m_errorProvider").GetError(panel));
        }

        [Fact]
        public void ATrackBarDescribesItsPositionAndReportsOnlyTheUsersMoves()
        {
            LabelledTrackBar trackBar = new LabelledTrackBar();
            trackBar.Label = "Shadows";
            trackBar.ToolTip = "Shadow detail";
            trackBar.DescriptionLabels = new[] { "Off", "Normal", "High" };
            int scrolls = 0;
            trackBar.TrackBarScroll += delegate { scrolls++; };

            TrackBar bar = Part<TrackBar>(trackBar, "m_trackBar");
            Label description = Part<Label>(trackBar, "m_descriptionLabel");
            trackBar.Value = 1;
            Assert.Equal(2, bar.Maximum);
            Assert.Equal("Normal", description.Text);
            Assert.Equal("Shadows", trackBar.Label);
            Assert.Equal("Shadow detail", Part<ToolTip>(trackBar, "m_toolTip").GetToolTip(bar));
            Assert.Equal(0, scrolls);

            bar.Value = 2;
            typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { EventArgs.Empty });
            Assert.Equal(1, scrolls);
            Assert.Equal(2, trackBar.Value);
            Assert.Equal("High", description.Text);
        }
    }
}
