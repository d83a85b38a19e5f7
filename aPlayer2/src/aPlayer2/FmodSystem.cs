using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Timers;

using FMOD;

namespace aPlayer2
{
    /// <summary>
    /// A class designed to wrap up the FMOD.System object and provide a more user friendly interface.
    /// </summary>
    public static class FmodSystem
    {
        #region Audio Decoder Class
        /// <summary>
        /// Uses FAAD to convert M4A/AAC files to WAV, so FMOD can play them.
        /// </summary>
        private class AudioDecoder
        {
            private Process Decoder;

            public string Message = "Decoding";
            public string InputFileName;
            public string OutputFileName;

            public void Decode()
            {
                Decoder = new Process();
                Decoder.StartInfo.UseShellExecute = false;
                Decoder.StartInfo.WorkingDirectory = Application.StartupPath;
                // Mono looks for a bare name only in the current directory and the PATH, not beside
                // the program as Windows does, so the decoder is named by its full path.
                Decoder.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "faad.exe");
                Decoder.StartInfo.Arguments = "-o \"" + OutputFileName + "\" \"" + InputFileName + "\"";
                Decoder.StartInfo.CreateNoWindow = true;
                Decoder.Start();

                // The inner loop reports progress 0 to 99 about every 10 ms and wraps around until
                // the decoder exits; -1 afterwards signals the end.
                do
                {
                    for (int i = 0; i < 100; i++)
                    {
                        // Status is invoked without a null check, so at least one handler must be
                        // subscribed before decoding starts.
                        Status.Invoke(Message, i);

                        if (Decoder.HasExited) { break; }
                        Thread.Sleep(10);
                    }
                }
                while (!Decoder.HasExited);
                Decoder.Close();
                Status.Invoke(Message, -1);
            }
        }
        #endregion

        #region Event Declarations
        public static event Action<string, int> Status;
        public static event frmMain.NoArgsHandler CrossfadeLoaded;
        public static event frmMain.NoArgsHandler EndOfTrack;
        public static event frmMain.NoArgsHandler EqualizerLoaded;
        public static event frmMain.NoArgsHandler FiltersLoaded;
        public static event frmMain.NoArgsHandler LoadedTrack;
        public static event frmMain.NoArgsHandler QueuedTrack;
        public static event frmMain.NoArgsHandler NormalizeLoaded;
        public static event frmMain.NoArgsHandler PausedTrack;
        public static event frmMain.NoArgsHandler ReverbLoaded;
        public static event frmMain.NoArgsHandler StoppedTrack;
        public static event frmMain.NoArgsHandler VolumeChanged;
        public static event frmMain.NoArgsHandler MutedTrack;
        #endregion

        #region Global Variables
        private static Dictionary<int, DSP> EqualizerBands;

        private static System.Timers.Timer FadeTimer;
        private static readonly object FadeLock = new object();

        private static RESULT Result;

        /// <summary>
        /// Keeps track of our preferred volume level, the Volume property for FmodSystem always displays 0 when muted.
        /// </summary>
        private static float _Volume = Properties.Settings.Default.Volume;
        private static float VolumeBeforeMute = 0;

        public static string LastDecode = String.Empty;

        public static bool CrossfadeEnabled = false;
        public static bool EqualizerEnabled = false;
        public static bool FiltersEnabled = false;
        public static bool IsPlaying = false;
        public static bool NormalizeEnabled = false;
        public static bool ReverbEnabled = false;

        public static FMOD.System Fmod = null;

        private static DSPConnection Connection = new DSPConnection();

        private static DSP EqualizerBand_1 = null;
        private static DSP EqualizerBand_2 = null;
        private static DSP EqualizerBand_3 = null;
        private static DSP EqualizerBand_4 = null;
        private static DSP EqualizerBand_5 = null;
        private static DSP HighPass = null;
        private static DSP LowPass = null;
        private static DSP Normalize = null;
        private static DSP Reverb = null;

        private static CHANNEL_CALLBACK CallBack = new CHANNEL_CALLBACK(EndOfTrackCallback);

        private static int ChannelMix = -1;
        private static int ChannelPlaying = -1;
        private static int ChannelQueue = -1;
        #endregion

        /// <summary>
        /// A Bool indicating whether the audio has been muted.
        /// </summary>
        public static bool Mute
        {
            set
            {
                // The getter derives mute from the volume being zero, so setting the state it
                // already has changes nothing; otherwise the state is toggled.
                if (value == Mute) { return; }
                if (Mute)
                {
                    Volume = VolumeBeforeMute;
                }
                else
                {
                    // VolumeBeforeMute holds the level to restore on unmute; muting at zero volume
                    // saves zero and unmuting stays silent.
                    VolumeBeforeMute = Volume;
                    Volume = 0;
                }

                if (MutedTrack != null) { MutedTrack(); }
            }

            // A volume set to 0 by hand also reads as muted.
            get { return (Volume == 0); }
        }

        public static void ApplyReverbPreset(REVERB_PROPERTIES Preset)
        {
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.ROOM, Preset.Room);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.ROOMHF, Preset.RoomHF);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.ROOMROLLOFFFACTOR, Preset.RoomRolloffFactor);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.DECAYTIME, Preset.DecayTime);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.DECAYHFRATIO, Preset.DecayHFRatio);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.REFLECTIONS, Preset.Reflections);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.REFLECTIONSDELAY, Preset.ReflectionsDelay);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.REVERB, Preset.Reverb);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.REVERBDELAY, Preset.ReverbDelay);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.DIFFUSION, Preset.Diffusion);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.DENSITY, Preset.Density);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.HFREFERENCE, Preset.HFReference);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.ROOMLF, Preset.RoomLF);
            FmodSystem.Reverb.setParameter((int)FMOD_DSP_SFXREVERB.LFREFERENCE, Preset.LFReference);
            FmodCheck();
        }

        public static void DecodeTrack(object FileName)
        {
            string FN = (string)FileName;
            DecodeTrack(ref FN, true);
        }
        private static void DecodeTrack(ref string FileName, bool Buffering)
        {
            // The temp file name is built from the input's file name and a hash of its full path,
            // so two tracks with the same name in different folders get a WAV each.
            LastDecode = Environment.GetEnvironmentVariable("Temp") + "\\" + (new FileInfo(FileName).Name) + "-" + FileName.GetHashCode().ToString("X8") + "-aPlayerOut.wav";
            // An existing WAV is reused as is, which skips decoding for a track that was queued
            // before.
            if (!File.Exists(LastDecode))
            {
                AudioDecoder Decoder = new AudioDecoder();
                Decoder.InputFileName = FileName;
                Decoder.OutputFileName = LastDecode;

                if (Buffering) { Decoder.Message = "Buffering"; }
                Decoder.Decode();
            }

            FileName = LastDecode;
        }

        private static Channel CreateChannel(string FileName)
        {
            Channel NewChannel = new Channel();
            Sound Stream = new Sound();
            OPENSTATE OpenState = OPENSTATE.READY;
            uint Percent = 0;
            bool Starving = false;

            if ((FileName.EndsWith("m4a")) || (FileName.EndsWith("aac")))
            {
                DecodeTrack(ref FileName, false);
            }

            // A decoded WAV may still be incomplete while the decoder writes it, so opening is
            // retried every second while FMOD reports a bad file, for at most ten seconds: a file
            // that is bad for good then fails to play like any file FMOD can't open.
            for (int Tries = 0; Fmod.createSound(FileName, (MODE.SOFTWARE | MODE.CREATESTREAM), ref Stream) == RESULT.ERR_FILE_BAD && Tries < 10; Tries++)
            {
                System.Threading.Thread.Sleep(1000);
            }

            // Busy-waits until the stream is fully opened; there is no timeout, so a stream that
            // never becomes READY blocks this thread.
            do
            {
                Stream.getOpenState(ref OpenState, ref Percent, ref Starving);
            }
            while (OpenState != OPENSTATE.READY);

            if (CrossfadeEnabled)
            {
                uint Length = 0;
                IntPtr SyncPoint = new IntPtr();

                Stream.getLength(ref Length, TIMEUNIT.MS);
                // The sync point sits 2000 ms before the end, so the crossfade callback fires with
                // two seconds left; on a track shorter than that it sits at the start.
                Stream.addSyncPoint(Math.Max((int)Length - 2000, 0), TIMEUNIT.MS, "FadeOut", ref SyncPoint);
            }

            // The sound starts paused on any free channel, so queueing never makes it audible;
            // PlayTrack unpauses it later.
            Result = Fmod.playSound(CHANNELINDEX.FREE, Stream, true, ref NewChannel);
            FmodCheck();

            return NewChannel;
        }

        private static void CleanupTempFiles()
        {
            string TempDirectory = Environment.GetEnvironmentVariable("Temp");
            DirectoryInfo Files = new DirectoryInfo(TempDirectory);

            foreach (FileInfo f in Files.GetFiles("*-aPlayerOut.wav"))
            {
                // The most recent decode is kept because it may still be open as the queued or
                // playing stream.
                if (TempDirectory + "\\" + f.Name != LastDecode)
                {
                    try { File.Delete(f.FullName); }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Create a new equalizer band.
        /// </summary>
        /// <returns>An integer representing the equalizer band.</returns>
        public static int CreateEqualizerBand()
        {
            DSP Band = new DSP();
            Fmod.createDSPByType(DSP_TYPE.PARAMEQ, ref Band);

            // If we are already playing, apply immediately, otherwise wait until a track is loaded.
            if (IsPlaying) { GetChannel().addDSP(Band, ref Connection); }

            // A band's ID is the count at insertion time, or the next free one after it once
            // FreeEqualizerBand has removed a key.
            if (EqualizerBands == null) { EqualizerBands = new Dictionary<int, DSP>(); }
            int ID = EqualizerBands.Count;
            while (EqualizerBands.ContainsKey(ID)) { ID++; }
            EqualizerBands.Add(ID, Band);

            return ID;
        }

        private static void DoneLoad()
        {
            Channel Playing = GetChannel(ChannelPlaying);

            // With crossfade on, the callback fires at the sync point two seconds before the end;
            // otherwise it fires at the end of the track.
            if (CrossfadeEnabled) { Playing.setCallback(CHANNEL_CALLBACKTYPE.SYNCPOINT, CallBack, 0); }
            else { Playing.setCallback(CHANNEL_CALLBACKTYPE.END, CallBack, 0); }

            Update();
            LoadedTrack();
        }

        /// <summary>
        /// Enable or disable crossfading.
        /// </summary>
        /// <param name="Enabled">A Bool indicating whether to enable crossfading</param>
        public static void EnableCrossfade(bool Enabled)
        {
            if (Enabled)
            {
                // 100 steps of 20 ms fill the two seconds after the sync point; a 1 ms timer ran
                // them in a tenth of a second on a system whose timers are that fine.
                FadeTimer = new System.Timers.Timer(20);
                FadeTimer.Elapsed += new ElapsedEventHandler(FadeTimer_Elapsed);
                FadeTimer.AutoReset = true;

                if (IsPlaying)
                {
                    Sound Playing = GetSound();
                    uint Length = 0;
                    IntPtr SyncPoint = new IntPtr();
                    Playing.getLength(ref Length, TIMEUNIT.MS);
                    Playing.addSyncPoint(Math.Max((int)Length - 2000, 0), TIMEUNIT.MS, "FadeOut", ref SyncPoint);

                    // The end callback is cleared so EndOfTrack is not raised twice, once at the
                    // sync point and again at the end.
                    Channel PlayingChannel = GetChannel();
                    PlayingChannel.setCallback(CHANNEL_CALLBACKTYPE.SYNCPOINT, CallBack, 0);
                    PlayingChannel.setCallback(CHANNEL_CALLBACKTYPE.END, null, 0);
                }
            }
            else
            {
                // A fade still running ends at once, as at its last tick: the incoming track plays
                // on at full volume, and the stopped timer no longer fades the tracks after it.
                if (FadeTimer.Enabled)
                {
                    FadeTimer.Stop();
                    GetChannel(ChannelMix).setVolume(_Volume);
                    FreeChannel(ref ChannelPlaying);
                    ChannelPlaying = ChannelMix;
                    DoneLoad();
                }
                FadeTimer.Dispose();
                FadeTimer = null;

                if (IsPlaying)
                {
                    Channel PlayingChannel = GetChannel();
                    PlayingChannel.setCallback(CHANNEL_CALLBACKTYPE.SYNCPOINT, null, 0);
                    PlayingChannel.setCallback(CHANNEL_CALLBACKTYPE.END, CallBack, 0);
                }
            }

            CrossfadeEnabled = Enabled;
            Properties.Settings.Default.CrossfadeEnabled = Enabled;

            CrossfadeLoaded();
        }

        /// <summary>
        /// Enable or disable the 5-band equalizer.
        /// </summary>
        /// <param name="Enabled">A Bool indicating whether to enable the 5-band equalizer.</param>
        public static void EnableEqualizer(bool Enabled)
        {
            // Repeated calls with the same state do nothing and raise no event.
            if (Enabled != EqualizerEnabled)
            {
                // The five DSPs are built once, on the first enable, at 1, 2, 4, 8 and 16 kHz with
                // one-octave width and the saved gains; later toggles only change bypass.
                if ((Enabled) && (EqualizerBand_1 == null))
                {
                    EqualizerBand_1 = new DSP();
                    Result = Fmod.createDSPByType(DSP_TYPE.PARAMEQ, ref EqualizerBand_1);
                    EqualizerBand_1.setParameter((int)FMOD_DSP_PARAMEQ.CENTER, 1000);
                    EqualizerBand_1.setParameter((int)FMOD_DSP_PARAMEQ.BANDWIDTH, 1.0f);
                    EqualizerBand_1.setParameter((int)FMOD_DSP_PARAMEQ.GAIN, Properties.Settings.Default.EqualizerBand1);

                    EqualizerBand_2 = new DSP();
                    Result = Fmod.createDSPByType(DSP_TYPE.PARAMEQ, ref EqualizerBand_2);
                    EqualizerBand_2.setParameter((int)FMOD_DSP_PARAMEQ.CENTER, 2000);
                    EqualizerBand_2.setParameter((int)FMOD_DSP_PARAMEQ.BANDWIDTH, 1.0f);
                    EqualizerBand_2.setParameter((int)FMOD_DSP_PARAMEQ.GAIN, Properties.Settings.Default.EqualizerBand2);

                    EqualizerBand_3 = new DSP();
                    Result = Fmod.createDSPByType(DSP_TYPE.PARAMEQ, ref EqualizerBand_3);
                    EqualizerBand_3.setParameter((int)FMOD_DSP_PARAMEQ.CENTER, 4000);
                    EqualizerBand_3.setParameter((int)FMOD_DSP_PARAMEQ.BANDWIDTH, 1.0f);
                    EqualizerBand_3.setParameter((int)FMOD_DSP_PARAMEQ.GAIN, Properties.Settings.Default.EqualizerBand3);

                    EqualizerBand_4 = new DSP();
                    Result = Fmod.createDSPByType(DSP_TYPE.PARAMEQ, ref EqualizerBand_4);
                    EqualizerBand_4.setParameter((int)FMOD_DSP_PARAMEQ.CENTER, 8000);
                    EqualizerBand_4.setParameter((int)FMOD_DSP_PARAMEQ.BANDWIDTH, 1.0f);
                    EqualizerBand_4.setParameter((int)FMOD_DSP_PARAMEQ.GAIN, Properties.Settings.Default.EqualizerBand4);

                    EqualizerBand_5 = new DSP();
                    Result = Fmod.createDSPByType(DSP_TYPE.PARAMEQ, ref EqualizerBand_5);
                    EqualizerBand_5.setParameter((int)FMOD_DSP_PARAMEQ.CENTER, 16000);
                    EqualizerBand_5.setParameter((int)FMOD_DSP_PARAMEQ.BANDWIDTH, 1.0f);
                    EqualizerBand_5.setParameter((int)FMOD_DSP_PARAMEQ.GAIN, Properties.Settings.Default.EqualizerBand5);

                    FmodCheck();

                    if (IsPlaying)
                    {
                        Channel Playing = GetChannel();
                        Playing.addDSP(EqualizerBand_1, ref Connection);
                        Playing.addDSP(EqualizerBand_2, ref Connection);
                        Playing.addDSP(EqualizerBand_3, ref Connection);
                        Playing.addDSP(EqualizerBand_4, ref Connection);
                        Playing.addDSP(EqualizerBand_5, ref Connection);
                    }
                }

                // Disabling bypasses the bands rather than removing them, so they stay attached
                // and keep their gains.
                EqualizerBand_1.setBypass(!Enabled);
                EqualizerBand_2.setBypass(!Enabled);
                EqualizerBand_3.setBypass(!Enabled);
                EqualizerBand_4.setBypass(!Enabled);
                EqualizerBand_5.setBypass(!Enabled);

                EqualizerEnabled = Enabled;
                Properties.Settings.Default.EqualizerEnabled = Enabled;

                EqualizerLoaded();
            }
        }

        /// <summary>
        /// Enable or disable filtering.
        /// </summary>
        /// <param name="Enabled">A Bool indicating whether to enable filtering.</param>
        public static void EnableFilters(bool Enabled)
        {
            // Filters are created only on the first enable; a disable before any enable has none
            // to bypass.
            if ((Enabled) && (HighPass == null))
            {
                HighPass = new DSP();
                LowPass = new DSP();

                Fmod.createDSPByType(DSP_TYPE.HIGHPASS, ref HighPass);
                Fmod.createDSPByType(DSP_TYPE.LOWPASS, ref LowPass);

                // Saved cutoff and resonance are applied before the DSPs are attached, so playback
                // never hears default filter values.
                SetFilters();

                if (IsPlaying)
                {
                    Channel Playing = GetChannel();
                    Playing.addDSP(HighPass, ref Connection);
                    Playing.addDSP(LowPass, ref Connection);
                }
            }

            HighPass?.setBypass(!Enabled);
            LowPass?.setBypass(!Enabled);

            FiltersEnabled = Enabled;
            Properties.Settings.Default.FiltersEnabled = Enabled;

            FiltersLoaded();
        }

        /// <summary>
        /// Enable or disable normalizing.
        /// </summary>
        /// <param name="Enabled">A Bool indicating whether to enable normalizing.</param>
        public static void EnableNormalize(bool Enabled)
        {
            if ((Enabled) && (Normalize == null))
            {
                Normalize = new DSP();
                Fmod.createDSPByType(DSP_TYPE.NORMALIZE, ref Normalize);

                if (IsPlaying) { GetChannel().addDSP(Normalize, ref Connection); }
            }

            Normalize?.setBypass(!Enabled);

            NormalizeEnabled = Enabled;
            Properties.Settings.Default.NormalizeEnabled = Enabled;

            NormalizeLoaded();
        }

        /// <summary>
        /// Enable or disable the Reverb DSP.
        /// </summary>
        /// <param name="Enabled">A Bool indicating whether to enable the reverb DSP.</param>
        public static void EnableReverb(bool Enabled)
        {
            if ((Enabled) && (Reverb == null))
            {
                Reverb = new DSP();
                Fmod.createDSPByType(DSP_TYPE.SFXREVERB, ref Reverb);

                // A saved preset index of -1 means none was chosen, and FMOD's default reverb
                // parameters are kept.
                if (Properties.Settings.Default.Reverb > -1)
                {
                    ApplyReverbPreset(GetReverbPreset(Properties.Settings.Default.Reverb));
                }

                if (IsPlaying) { GetChannel().addDSP(Reverb, ref Connection); }
            }

            Reverb?.setBypass(!Enabled);

            ReverbEnabled = Enabled;
            Properties.Settings.Default.ReverbEnabled = Enabled;

            ReverbLoaded();
        }

        private static RESULT EndOfTrackCallback(IntPtr rawchannel, CHANNEL_CALLBACKTYPE type, int command, uint commanddata1, uint commanddata2)
        {
            EndOfTrack();
            return RESULT.OK;
        }

        /// <summary>
        /// Fades the playing channel volume smoothly to 0...
        /// </summary>
        private static void FadeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Channel PlayingChannel = GetChannel(ChannelPlaying);
            Channel MixingChannel = GetChannel(ChannelMix);
            float PlayVolume = 0;

            PlayingChannel.getVolume(ref PlayVolume);
            // Each 20 ms tick lowers the outgoing channel by 0.01, so a fade from 1.0 takes about
            // 100 ticks; the incoming channel gets the remaining share of _Volume.
            if (PlayVolume > 0)
            {
                PlayingChannel.setVolume(PlayVolume - 0.01f);
                MixingChannel.setVolume(_Volume - PlayVolume);
                return;
            }
            else
            {
                // The incoming channel is pinned to the full preferred volume once the outgoing
                // one reaches zero, whatever rounding the steps left behind.
                MixingChannel.setVolume(_Volume);

                // The swap happens once: the old channel is freed, the mix channel becomes the
                // playing one, and DoneLoad registers the end or sync-point callback on it. Ticks
                // that overlap near the end take the swap in turn, so only the first makes it.
                lock (FadeLock)
                {
                    if (ChannelMix != ChannelPlaying)
                    {
                        FreeChannel(ref ChannelPlaying);
                        ChannelPlaying = ChannelMix;
                        // The ticking timer stops itself: FadeTimer may have been dropped or
                        // replaced by EnableCrossfade meanwhile.
                        ((System.Timers.Timer)sender).Stop();
                        DoneLoad();
                    }
                }
            }
            FmodCheck();
        }

        /// <summary>
        /// Check the last FMOD result code.
        /// </summary>
        private static void FmodCheck()
        {
            // Only the shared Result is checked, so calls that do not assign Result are never
            // reported here.
            if (Result != RESULT.OK)
            {
                if (MessageBox.Show("An error has occured and aPlayer should be shut down.\nOr you could ignore it.\n\nContinue?", "Fail: " + Result.ToString(), MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    Environment.Exit(-1);
                }
            }
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        public static void FmodShutdown()
        {
            FreeChannels();

            if (Fmod != null)
            {
                Fmod.close();
                Fmod.release();
            }
        }

        /// <summary>
        /// Free up resources from possibly damaging channels.
        /// </summary>
        /// <param name="ChannelIndex"></param>
        private static void FreeChannel(ref int ChannelIndex)
        {
            if (ChannelIndex > -1)
            {
                Console.WriteLine("Destroyed FMOD.Channel: " + ChannelIndex.ToString());

                Channel Chan = GetChannel(ChannelIndex);
                Sound Stream = new Sound();

                // Callbacks are cleared before the sound is released so a freed channel cannot
                // raise EndOfTrack.
                Chan.setCallback(CHANNEL_CALLBACKTYPE.END, null, 0);
                Chan.setCallback(CHANNEL_CALLBACKTYPE.SYNCPOINT, null, 0);

                Chan.getCurrentSound(ref Stream);
                Stream.release();
                ChannelIndex = -1;
            }
        }

        /// <summary>
        /// Destroy used audio channels.
        /// </summary>
        public static void FreeChannels()
        {
            FreeChannel(ref ChannelMix);
            FreeChannel(ref ChannelPlaying);
            FreeChannel(ref ChannelQueue);

            StoppedTrack();
        }

        /// <summary>
        /// Release an equalizer band.
        /// </summary>
        /// <param name="Band">An integer representing the equalizer band.</param>
        public static void FreeEqualizerBand(int Band)
        {
            DSP Remove = EqualizerBands[Band];
            Remove.remove();
            Remove.release();

            EqualizerBands.Remove(Band);
        }

        /// <summary>
        /// Get the current bitrate.
        /// </summary>
        /// <returns></returns>
        public static uint GetBitrate()
        {
            uint RawData = GetLength(TIMEUNIT.RAWBYTES);

            if (RawData > 0)
            {
                uint Seconds = GetLength(TIMEUNIT.MS) / 1000;
                // Tracks under one second round down to zero seconds and report no bitrate rather
                // than divide by zero.
                if (Seconds == 0) { return 0; }

                // Bytes over whole seconds, scaled to kilobits: 5,000,000 bytes over 125 s gives
                // 40000 / 1000 * 8 = 320. Integer division drops fractions at each step.
                return (uint)(RawData / Seconds / 1000 * 8);
            }

            return 0;
        }

        /// <summary>
        /// Gets the current channel.
        /// </summary>
        /// <returns>An FMOD.Channel object representing the current channel.</returns>
        private static Channel GetChannel()
        {
            return GetChannel(ChannelPlaying);
        }

        /// <summary>
        /// Gets an FMOD.Channel based on the given channel index.
        /// </summary>
        /// <param name="ChannelIndex"></param>
        /// <returns>An FMOD.Channel object.</returns>
        private static Channel GetChannel(int ChannelIndex)
        {
            Channel Chan = new Channel();
            // The ref result is discarded, so an index that FMOD has already reused or freed
            // yields whatever channel now sits there.
            Fmod.getChannel(ChannelIndex, ref Chan);

            return Chan;
        }

        /// <summary>
        /// Get the Gain property for the equalizer band.
        /// </summary>
        /// <param name="Band">The index of the equalizer band.</param>
        /// <returns>The value of the property.</returns>
        public static float GetEqualizerBand(int Band)
        {
            float Value = 0;
            // Before the equalizer is first enabled the bands do not exist, so the saved gain that
            // its first enable will apply is reported.
            if (EqualizerBand_1 == null) { return (float)Properties.Settings.Default["EqualizerBand" + Band.ToString()]; }

            switch (Band)
            {
                case 1:
                    Result = EqualizerBand_1.getParameter((int)FMOD_DSP_PARAMEQ.GAIN, ref Value, new StringBuilder(), 0);
                    break;
                case 2:
                    Result = EqualizerBand_2.getParameter((int)FMOD_DSP_PARAMEQ.GAIN, ref Value, new StringBuilder(), 0);
                    break;
                case 3:
                    Result = EqualizerBand_3.getParameter((int)FMOD_DSP_PARAMEQ.GAIN, ref Value, new StringBuilder(), 0);
                    break;
                case 4:
                    Result = EqualizerBand_4.getParameter((int)FMOD_DSP_PARAMEQ.GAIN, ref Value, new StringBuilder(), 0);
                    break;
                case 5:
                    Result = EqualizerBand_5.getParameter((int)FMOD_DSP_PARAMEQ.GAIN, ref Value, new StringBuilder(), 0);
                    break;
            }

            FmodCheck();
            return Value;
        }

        /// <summary>
        /// Get the bandwidth for the equalizer band.
        /// </summary>
        /// <param name="Band">The index of the equalizer band.</param>
        /// <param name="Param">Takes FMOD_DSP_PARAMEQ.BANDWIDTH or FMOD_DSP_PARAMEQ.GAIN.</param>
        /// <returns>The value of the property.</returns>
        public static float GetEqualizerBandProperty(int Band, int Param)
        {
            float Value = 0;
            EqualizerBands[Band].getParameter(Param, ref Value, new StringBuilder(), 0);

            return Value;
        }

        /// <summary>
        /// The five equalizer bands.
        /// </summary>
        /// <returns>An array containing the gain properties for each equalizer band.</returns>
        public static float[] GetEqualizerBands()
        {
            float[] Bands = new float[5];

            for (int i = 0; i < 5; i++)
            {
                Bands[i] = GetEqualizerBand(i + 1);
            }
            return Bands;
        }

        /// <summary>
        /// Gets the length of the current track.
        /// </summary>
        /// <param name="Unit">An FMOD_TIMEUNIT constant.</param>
        /// <returns>The length in the given time units.</returns>
        public static uint GetLength(FMOD.TIMEUNIT Unit)
        {
            uint Length = 0;

            Sound Stream = new Sound();
            GetChannel().getCurrentSound(ref Stream);
            Stream.getLength(ref Length, Unit);

            return Length;
        }

        /// <summary>
        /// Returns a REVERB_PROPERTIES object based on the given ID.
        /// </summary>
        /// <param name="ID">An integer representing the index of the preset.</param>
        /// <returns>A REVERB_PROPERTIES struct.</returns>
        public static REVERB_PROPERTIES GetReverbPreset(int ID)
        {
            // Looking up a preset also stores its ID as the saved reverb setting, so reading a
            // preset changes the settings.
            Properties.Settings.Default.Reverb = ID;

            PRESET Presets = new PRESET();
            switch (ID)
            {
                case 0 : { return Presets.ALLEY();              }
                case 1 : { return Presets.ARENA();              }
                case 2 : { return Presets.AUDITORIUM();         }
                case 3 : { return Presets.BATHROOM();           }
                case 4 : { return Presets.CARPETTEDHALLWAY();   }
                case 5 : { return Presets.CAVE();               }
                case 6 : { return Presets.CITY();               }
                case 7 : { return Presets.CONCERTHALL();        }
                case 8 : { return Presets.DIZZY();              }
                case 9 : { return Presets.DRUGGED();            }
                case 10: { return Presets.FOREST();             }
                case 11: { return Presets.HALLWAY();            }
                case 12: { return Presets.HANGAR();             }
                case 13: { return Presets.LIVINGROOM();         }
                case 14: { return Presets.MOUNTAINS();          }
                case 15: { return Presets.PADDEDCELL();         }
                case 16: { return Presets.PARKINGLOT();         }
                case 17: { return Presets.PLAIN();              }
                case 18: { return Presets.PSYCHOTIC();          }
                case 19: { return Presets.QUARRY();             }
                case 20: { return Presets.ROOM();               }
                case 21: { return Presets.SEWERPIPE();          }
                case 22: { return Presets.STONECORRIDOR();      }
                case 23: { return Presets.STONEROOM();          }
                case 24: { return Presets.UNDERWATER();         }
                // Any ID outside 0 to 24 falls back to the plain preset.
                default: { return Presets.PLAIN();              }
            }
        }

        /// <summary>
        /// Gets the active sound.
        /// </summary>
        /// <returns>An FMOD.Sound object.</returns>
        private static Sound GetSound()
        {
            return GetSound(ChannelPlaying);
        }

        /// <summary>
        /// Gets the active sound based on channel index.
        /// </summary>
        /// <param name="ChannelIndex"></param>
        /// <returns>An FMOD.Sound object.</returns>
        private static Sound GetSound(int ChannelIndex)
        {
            Sound Stream = new Sound();
            GetChannel(ChannelIndex).getCurrentSound(ref Stream);

            return Stream;
        }

        /// <summary>
        /// Initialize FMOD.System.
        /// </summary>
        public static void Init()
        {
            Result = Factory.System_Create(ref Fmod);
            FmodCheck();

            // Two channels are enough for one playing track and one queued or fading track.
            Result = Fmod.init(2, INITFLAG.NORMAL, IntPtr.Zero);
            FmodCheck();

            Volume = Properties.Settings.Default.Volume;
        }

        /// <summary>
        /// Activate or deactivate an equalizer band.
        /// </summary>
        /// <param name="Band">The index of the equalizer band.</param>
        /// <param name="Enabled">A boolean value.</param>
        public static void ModifyEqualizerBand(int Band, bool Enabled)
        {
            EqualizerBands[Band].setBypass(!Enabled);
        }

        /// <summary>
        /// Modifies a property of the given equalizer band.
        /// </summary>
        /// <param name="Band"></param>
        /// <param name="Param"></param>
        /// <param name="Value"></param>
        public static void ModifyEqualizerBand(int Band, int Param, float Value)
        {
            EqualizerBands[Band].setParameter(Param, Value);
        }

        /// <summary>
        /// Plays the loaded track, if crossfading is enabled the new or resumed track will overlap the playing track.
        /// </summary>
        public static void PlayTrack()
        {
            int nextChannel = -1;
            Channel ToPlay = GetChannel(ChannelQueue);

            if (EqualizerEnabled)
            {
                ToPlay.addDSP(EqualizerBand_1, ref Connection);
                ToPlay.addDSP(EqualizerBand_2, ref Connection);
                ToPlay.addDSP(EqualizerBand_3, ref Connection);
                ToPlay.addDSP(EqualizerBand_4, ref Connection);
                ToPlay.addDSP(EqualizerBand_5, ref Connection);
            }
            if (FiltersEnabled)
            {
                ToPlay.addDSP(HighPass, ref Connection);
                ToPlay.addDSP(LowPass, ref Connection);
            }
            if (NormalizeEnabled) { ToPlay.addDSP(Normalize, ref Connection); }
            if (ReverbEnabled) { ToPlay.addDSP(Reverb, ref Connection); }

            // Without crossfade, or when nothing has played yet, the queued channel simply
            // replaces the playing one at full volume.
            if ((!CrossfadeEnabled) || (ChannelPlaying == -1))
            {
                ToPlay.getIndex(ref nextChannel);

                // A resumed track has the same index as the playing channel, so freeing it here
                // would release the sound about to be unpaused.
                if (nextChannel != ChannelPlaying)
                {
                    FreeChannel(ref ChannelPlaying);
                    ChannelPlaying = nextChannel;
                }
                
                Result = ToPlay.setPaused(false);
                FmodCheck();

                Result = ToPlay.setVolume(_Volume);
                FmodCheck();

                DoneLoad();
            }
            else
            {
                // The fade timer re-arms itself through DoneLoad's callback, so stopping it before
                // starting a new mix keeps two fades from driving the same channels.
                if (FadeTimer.Enabled)
                {
                    FadeTimer.Stop(); //It's recursive, so it will start a new timer later if needed.
                }
                ToPlay.setVolume(0);
                ToPlay.setPaused(false);

                if (IsPlaying)
                {
                    // ChannelMix must hold the new index before the timer runs, because
                    // FadeTimer_Elapsed reads both channels by index on each tick.
                    ToPlay.getIndex(ref ChannelMix); // Currently loaded, so setCallback works properly.

                    // Equal indices mean the queued channel is the one already playing, so it is
                    // resumed at full volume with no fade.
                    if (ChannelPlaying == ChannelMix) // Resumed
                    {
                        ToPlay.setVolume(_Volume);
                        DoneLoad();
                    }
                    else // New
                    {
                        ToPlay.setVolume(0);
                        FadeTimer.Start();
                    }
                }
                else
                {
                    ToPlay.setVolume(_Volume);

                    // When nothing is playing there is nothing to fade from, so the old channel is
                    // dropped unless it is the queued one itself.
                    if (ChannelPlaying != ChannelQueue)
                    {
                        FreeChannel(ref ChannelPlaying);
                    }

                    ToPlay.getIndex(ref ChannelPlaying);
                    DoneLoad();
                }
            }

            FmodCheck();
        }

        /// <summary>
        /// Create a new channel for the given track (loads but doesn't play).
        /// </summary>
        /// <param name="FileName"></param>
        public static void QueueTrack(string FileName)
        {
            Thread Decoding = new Thread(new ParameterizedThreadStart(QueueTrack_Work));
            Decoding.Start(FileName);
        }

        public static void QueueTrack_Work(object FileName)
        {
            Channel NewChannel = CreateChannel((string)FileName);

            if (NewChannel != null)
            {
                // The queue slot is released unless it is the playing channel, which must survive
                // until PlayTrack swaps it out.
                if (ChannelQueue != ChannelPlaying) { FreeChannel(ref ChannelQueue); }
                NewChannel.getIndex(ref ChannelQueue);

                QueuedTrack();
            }

            // Need to offload cleanup to separate thread otherwise it will block, ChannelPlaying etc can't be released when still in use.
            Thread Cleanup = new Thread(new ThreadStart(CleanupTempFiles));
            Cleanup.Start();
        }

        /// <summary>
        /// Allows you to set an equalizer band directly.
        /// </summary>
        /// <param name="Band"></param>
        /// <param name="Value"></param>
        public static void SetEqualizerBand(int Band, float Value)
        {
            switch (Band)
            {
                case 1:
                    Result = EqualizerBand_1.setParameter((int)FMOD_DSP_PARAMEQ.GAIN, Value);
                    break;
                case 2:
                    Result = EqualizerBand_2.setParameter((int)FMOD_DSP_PARAMEQ.GAIN, Value);
                    break;
                case 3:
                    Result = EqualizerBand_3.setParameter((int)FMOD_DSP_PARAMEQ.GAIN, Value);
                    break;
                case 4:
                    Result = EqualizerBand_4.setParameter((int)FMOD_DSP_PARAMEQ.GAIN, Value);
                    break;
                case 5:
                    Result = EqualizerBand_5.setParameter((int)FMOD_DSP_PARAMEQ.GAIN, Value);
                    break;
            }

            FmodCheck();
            // The settings key is built from the band number, so only 1 to 5 match the stored
            // EqualizerBand settings.
            Properties.Settings.Default["EqualizerBand" + Band.ToString()] = Value;
        }

        /// <summary>
        /// Modifies a single filter parameter.
        /// </summary>
        /// <param name="Filter"></param>
        /// <param name="Property"></param>
        /// <param name="Value"></param>
        public static void SetFilter(int Filter, int Property, float Value)
        {
            switch (Filter)
            {
                case 0:
                    HighPass.setParameter(Property, Value);
                    switch (Property)
                    {
                        case (int)FMOD_DSP_HIGHPASS.CUTOFF:
                            Properties.Settings.Default.HighPassCut = Value;
                            break;
                        case (int)FMOD_DSP_HIGHPASS.RESONANCE:
                            Properties.Settings.Default.HighPassRes = Value;
                            break;
                    }
                    break;
                case 1:
                    LowPass.setParameter(Property, Value);
                    switch (Property)
                    {
                        case (int)FMOD_DSP_LOWPASS.CUTOFF:
                            Properties.Settings.Default.LowPassCut = Value;
                            break;
                        case (int)FMOD_DSP_LOWPASS.RESONANCE:
                            Properties.Settings.Default.LowPassRes = Value;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets all the modified filter settings.
        /// </summary>
        private static void SetFilters()
        {
            SetFilter(0, (int)FMOD_DSP_HIGHPASS.CUTOFF, Properties.Settings.Default.HighPassCut);
            SetFilter(0, (int)FMOD_DSP_HIGHPASS.RESONANCE, Properties.Settings.Default.HighPassRes);
            SetFilter(1, (int)FMOD_DSP_LOWPASS.CUTOFF, Properties.Settings.Default.LowPassCut);
            SetFilter(1, (int)FMOD_DSP_LOWPASS.RESONANCE, Properties.Settings.Default.LowPassRes);
        }

        public static void Update()
        {
            if (ChannelPlaying > -1)
            {
                Channel PlayChannel = GetChannel();
                if (PlayChannel != null) { PlayChannel.isPlaying(ref IsPlaying); }
            }
            else { IsPlaying = false; }

            // Keeps the callback delegate reachable so the collector cannot free it while native
            // FMOD still holds a pointer to it.
            System.GC.KeepAlive(CallBack);

            Fmod.update();
        }

        #region Properties

        /// <summary>
        /// Whether or not the active track is paused.
        /// </summary>
        public static bool Pause
        {
            set
            {
                Channel Playing = GetChannel();
                if (Playing != null) { Result = Playing.setPaused(value); }

                PausedTrack();
            }

            get
            {
                Channel Playing = GetChannel();
                bool Paused = false;
                if (Playing != null) { Result = Playing.getPaused(ref Paused); }

                return Paused;
            }
        }

        /// <summary>
        /// Gets and sets the position of the playing track.
        /// </summary>
        public static int Position
        {
            set
            {
                // Seeking is ignored while nothing is playing, so a position set before playback
                // starts is lost.
                if (IsPlaying) { GetChannel().setPosition((uint)value, TIMEUNIT.MS); }
            }

            get
            {
                uint Position = 0;
                if (IsPlaying) { GetChannel().getPosition(ref Position, TIMEUNIT.MS); }

                return (int)Position;
            }
        }

        /// <summary>
        /// Sets and gets the volume.
        /// </summary>
        public static float Volume
        {
            set
            {
                // Values outside 0 to 1 are ignored without error, leaving volume, setting and
                // event unchanged.
                if ((value <= 1.0f) && (value >= 0.0f))
                {
                    _Volume = value;

                    Channel Playing = GetChannel();
                    if (Playing != null) { Playing.setVolume(_Volume); }

                    // Parameter 1 of the normalize DSP is fed the same 0 to 1 volume whenever
                    // volume changes.
                    if (NormalizeEnabled) { Normalize.setParameter(1, _Volume); }

                    Properties.Settings.Default.Volume = _Volume;
                    if (VolumeChanged != null) { VolumeChanged(); } 
                }
            }

            get
            {
                return _Volume;
            }
        }

        #endregion
    }
}
