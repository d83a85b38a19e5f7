/*
 * Tests the effects features by running the real app: the equalizer, reverb and filter windows,
 * the volume-normalize menu item and the visualization control. Each test runs its steps inside
 * Ui.Run and reaches private controls, fields and handlers by name through the App helpers. It
 * then checks the resulting DSP parameters or FmodSystem state. Most tests call App.Restart and
 * check again, to show that the setting was saved and is reapplied at startup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FMOD;
using Xunit;

namespace aPlayer2.Tests
{
    public class EffectsTests
    {
        /// <summary>
        /// Opens an effect window from its menu item.
        /// </summary>
        private static T Open<T>(string MenuItem) where T : Form
        {
            App.Click(MenuItem);
            // Last picks the most recently opened form of that type and throws if none is open, so
            // the menu click must open the window before this line runs.
            return Application.OpenForms.OfType<T>().Last();
        }

        /// <summary>
        /// A click on a window's Enabled box: it toggles, then raises Click.
        /// </summary>
        private static void ClickEnabled(Form Window)
        {
            // Calling OnClick runs the check box's own click handling, so Checked flips before the
            // window's Click handler reads it, the same as a user click.
            App.Call(App.Field<CheckBox>(Window, "checkEnabled"), "OnClick", EventArgs.Empty);
        }

        private static float Parameter(string Dsp, int Index)
        {
            // If getParameter leaves Value unchanged, -1 is returned, which no assertion here
            // expects.
            float Value = -1;
            // The DSP comes from a static FmodSystem field named by Dsp; a zero-length
            // StringBuilder asks for no text form of the value.
            App.Field<DSP>(typeof(FmodSystem), Dsp).getParameter(Index, ref Value, new StringBuilder(), 0);
            return Value;
        }

        [Fact]
        public void EqualizerGainsAreSetZeroedAndComeBackAtTheNextStart()
        {
            Ui.Run(() =>
            {
                PlaybackTests.Tracks(2);
                frmEqualizer Window = Open<frmEqualizer>("equalizerToolStripMenuItem");
                System.Windows.Forms.TrackBar Band1 = App.Field<System.Windows.Forms.TrackBar>(Window, "trackBar1");
                // The band stays disabled until the window's Enabled box is ticked.
                Assert.False(Band1.Enabled);

                ClickEnabled(Window);
                Assert.True(Band1.Enabled);
                Band1.Value = 80;
                // Setting Value does not raise Scroll, so OnScroll is called to run the window's
                // handler, which pushes the gain to FMOD.
                App.Call(Band1, "OnScroll", EventArgs.Empty);
                // trackBar1 drives band index 1, and a bar value of 80 reads back as a gain of
                // 1.6.
                Assert.Equal(1.6f, FmodSystem.GetEqualizerBand(1));
                Assert.True(App.Get<ToolStripMenuItem>("equalizerToolStripMenuItem").Checked);

                // The gains reach a track that starts.
                App.Get<CommandButton>("buttonPlay").PerformClick();
                PlaybackTests.WaitPlaying(0);
                // The second click turns the equalizer off again, and the menu item's check
                // follows it.
                ClickEnabled(Window);
                Assert.False(App.Get<ToolStripMenuItem>("equalizerToolStripMenuItem").Checked);
                Window.Close();

                // Saved while disabled, the gains show at the next start and apply once enabled.
                App.Restart();
                Window = Open<frmEqualizer>("equalizerToolStripMenuItem");
                Assert.Equal(80, App.Field<System.Windows.Forms.TrackBar>(Window, "trackBar1").Value);
                Assert.Equal("80", App.Field<Label>(Window, "label6").Text);
                ClickEnabled(Window);
                // Ticking Enabled after the restart applies the saved 80 without any scroll.
                Assert.Equal(1.6f, FmodSystem.GetEqualizerBand(1));

                App.Field<Button>(Window, "buttonZero").PerformClick();
                // Zeroing sets all five bands to 1, the neutral gain, and also writes 1 to the
                // saved setting.
                Assert.Equal(new[] { 1f, 1f, 1f, 1f, 1f }, FmodSystem.GetEqualizerBands());
                Assert.Equal(1f, Properties.Settings.Default.EqualizerBand1);
                Window.Close();
            });
        }

        [Fact]
        public void AChosenReverbPresetIsAppliedAndRemembered()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                frmReverb Window = Open<frmReverb>("reverbToolStripMenuItem");
                ListBox Presets = App.Field<ListBox>(Window, "listPresets");
                // The list holds 25 presets and is disabled until the window is enabled.
                Assert.Equal(25, Presets.Items.Count);
                Assert.False(Presets.Enabled);

                ClickEnabled(Window);
                // Setting SelectedIndex raises SelectedIndexChanged, and that handler applies the
                // preset; if "Cave" were missing, IndexOf would give -1 and clear the selection.
                Presets.SelectedIndex = Presets.Items.IndexOf("Cave");
                Assert.Equal(2.91f, Parameter("Reverb", (int)FMOD_DSP_SFXREVERB.DECAYTIME));
                Assert.True(App.Get<ToolStripMenuItem>("reverbToolStripMenuItem").Checked);
                Window.Close();

                App.Restart();
                // This is read before the window is opened, so the saved preset must already be
                // applied at startup.
                Assert.Equal(2.91f, Parameter("Reverb", (int)FMOD_DSP_SFXREVERB.DECAYTIME));
                Window = Open<frmReverb>("reverbToolStripMenuItem");
                Assert.Equal("Cave", App.Field<ListBox>(Window, "listPresets").SelectedItem);
                Assert.True(App.Field<CheckBox>(Window, "checkEnabled").Checked);
                Window.Close();
            });
        }

        /// <summary>
        /// Whether both filters are on the playing channel.
        /// </summary>
        private static bool Filtered()
        {
            Channel Playing = null;
            // ChannelPlaying holds the index of the current channel, and getChannel fills Playing
            // with that channel.
            FmodSystem.Fmod.getChannel(App.Field<int>(typeof(FmodSystem), "ChannelPlaying"), ref Playing);
            List<DSP> Dsps = App.Field<List<DSP>>(Playing, "Dsps");
            // Both DSPs must be in the channel's Dsps list; one filter alone gives false.
            return Dsps.Contains(App.Field<DSP>(typeof(FmodSystem), "HighPass")) && Dsps.Contains(App.Field<DSP>(typeof(FmodSystem), "LowPass"));
        }

        [Fact]
        public void FiltersAreEnabledAndSetReachTheNextTrackAndComeBackAtTheNextStart()
        {
            Ui.Run(() =>
            {
                PlaybackTests.Tracks(3, 3);
                PlaybackTests.Press("buttonPlay");
                PlaybackTests.WaitPlaying(0);
                frmFilters Window = Open<frmFilters>("highLowPassToolStripMenuItem");
                NumericUpDown HighPassCut = App.Field<NumericUpDown>(Window, "numericHighPassCut");
                Assert.False(HighPassCut.Enabled);

                ClickEnabled(Window);
                // Unlike the track bar, setting a NumericUpDown's Value raises ValueChanged
                // itself, so no handler needs calling.
                HighPassCut.Value = 500;
                App.Field<NumericUpDown>(Window, "numericLowPassRes").Value = 2.5m;
                Assert.Equal(500f, Parameter("HighPass", (int)FMOD_DSP_HIGHPASS.CUTOFF));
                Assert.Equal(2.5f, Parameter("LowPass", (int)FMOD_DSP_LOWPASS.RESONANCE));
                Assert.True(App.Get<ToolStripMenuItem>("highLowPassToolStripMenuItem").Checked);
                Assert.True(Filtered());
                // A new channel starts for the next track, and the filters must be attached to it
                // as well.
                PlaybackTests.Press("buttonNext");
                PlaybackTests.WaitPlaying(1);
                Assert.True(Filtered());
                Window.Close();

                App.Restart();
                // FiltersEnabled is already true before the window opens, because the saved state
                // is loaded at startup.
                Assert.True(FmodSystem.FiltersEnabled);
                Assert.Equal(500f, Parameter("HighPass", (int)FMOD_DSP_HIGHPASS.CUTOFF));
                Window = Open<frmFilters>("highLowPassToolStripMenuItem");
                Assert.Equal(500m, App.Field<NumericUpDown>(Window, "numericHighPassCut").Value);
                Window.Close();
                // PlayTrack is invoked directly, so the check covers a channel started after the
                // restart.
                App.Call("PlayTrack", App.Playlist.Items[0]);
                PlaybackTests.WaitPlaying(0);
                Assert.True(Filtered());
            });
        }

        [Fact]
        public void VolumeNormalizeIsToggledAndRemembered()
        {
            Ui.Run(() =>
            {
                App.Fresh();
                // A single menu click toggles normalizing; the second click after the restart
                // turns it back off.
                App.Click("volumeNormalizeToolStripMenuItem");
                Assert.True(FmodSystem.NormalizeEnabled);
                Assert.True(App.Get<ToolStripMenuItem>("volumeNormalizeToolStripMenuItem").Checked);

                App.Restart();
                Assert.True(FmodSystem.NormalizeEnabled);
                Assert.True(App.Get<ToolStripMenuItem>("volumeNormalizeToolStripMenuItem").Checked);
                App.Click("volumeNormalizeToolStripMenuItem");
                Assert.False(FmodSystem.NormalizeEnabled);
            });
        }

        [Fact]
        public void TheVisualizationDrawsAPlayingWavCyclesOnClickAndKeepsItsModeAndBandCount()
        {
            Ui.Run(() =>
            {
                PlaybackTests.Tracks(3);
                App.Get<CommandButton>("buttonPlay").PerformClick();
                PlaybackTests.WaitPlaying(0);

                FmodVisualization Visualization = App.Get<FmodVisualization>("fmodVisualization");
                // Made while nothing played, the peak marks still follow the levels.
                Assert.DoesNotContain(App.Field<float[]>(Visualization, "spectrum_max"), float.IsNaN);
                // Each left mouse-up at (5, 5) moves to the next mode, in the order SPECTRUM,
                // SCOPE, FIRE, NOTHING and back to SPECTRUM.
                Func<FmodVisualization.VisualizationTypes> Click = () =>
                {
                    App.Call(Visualization, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    return Visualization.VisualizationType;
                };
                Assert.Equal(FmodVisualization.VisualizationTypes.SPECTRUM, Visualization.VisualizationType);
                Assert.NotEqual(0, Drawn(Visualization));
                Assert.Equal(FmodVisualization.VisualizationTypes.SCOPE, Click());
                Assert.NotEqual(0, Drawn(Visualization));
                Assert.Equal(FmodVisualization.VisualizationTypes.FIRE, Click());
                Assert.Equal(FmodVisualization.VisualizationTypes.NOTHING, Click());
                // In NOTHING mode, OnPaint leaves the white canvas untouched.
                Assert.Equal(0, Drawn(Visualization));
                Assert.Equal(FmodVisualization.VisualizationTypes.SPECTRUM, Click());

                // The menu checks the band count in use, and a choice moves the check.
                Menu.MenuItemCollection Counts = Visualization.ContextMenu.MenuItems;
                // A fresh control has "64 bands" checked, and only one item may be checked, as
                // Single requires.
                Assert.Equal("64 bands", Counts.Cast<MenuItem>().Single(Item => Item.Checked).Text);
                Counts.Cast<MenuItem>().Single(Item => Item.Text == "16 bands").PerformClick();
                Assert.Equal("16 bands", Counts.Cast<MenuItem>().Single(Item => Item.Checked).Text);

                // Both come back at the next start, and the fire burns once a track plays.
                Click();
                Click();
                App.Restart();
                Visualization = App.Get<FmodVisualization>("fmodVisualization");
                Assert.Equal(FmodVisualization.VisualizationTypes.FIRE, Visualization.VisualizationType);
                Assert.Equal("16 bands", Visualization.ContextMenu.MenuItems.Cast<MenuItem>().Single(Item => Item.Checked).Text);
                App.Get<CommandButton>("buttonPlay").PerformClick();
                PlaybackTests.WaitPlaying(0);
                // The fire is polled until it paints something, for at most 3000, since it may
                // need frames of playback before anything shows.
                Ui.WaitFor(() => Drawn(Visualization) != 0, 3000);
            });
        }

        /// <summary>
        /// The number of pixels the visualization paints in its fore colour's hue, not background.
        /// </summary>
        private static int Drawn(Control Visualization)
        {
            // The control is painted into an offscreen bitmap by calling OnPaint directly, so
            // nothing depends on the window being visible; for example, a 100×50 control that
            // paints nothing returns 0.
            using (Bitmap Picture = new Bitmap(Visualization.Width, Visualization.Height))
            {
                using (Graphics Canvas = Graphics.FromImage(Picture))
                {
                    Canvas.Clear(Color.White);
                    App.Call(Visualization, "OnPaint", new PaintEventArgs(Canvas, Visualization.ClientRectangle));
                }
                int Count = 0;
                for (int x = 0; x < Picture.Width; x++)
                {
                    for (int y = 0; y < Picture.Height; y++)
                    {
                        // Colours are compared by ToArgb because GetPixel returns a plain ARGB
                        // colour, which never equals the named Color.White under Color equality.
                        if (Picture.GetPixel(x, y).ToArgb() != Color.White.ToArgb()) { Count++; }
                    }
                }
                return Count;
            }
        }
    }
}
