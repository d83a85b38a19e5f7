// Stand-in for the FMOD Ex audio engine and its C# wrapper (namespace FMOD), with no sound output:
// only what FmodSystem and FmodVisualization call. Sounds are read from their files (length, and
// PCM samples of WAV files for the spectrum and scope) as streams, which keep their file open from
// createSound to release as the engine's do and read the samples through it; channel positions run
// with a clock, update() raises the channel callbacks, and DSPs only keep the values they are given.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace FMOD
{
    /// <summary>
    /// Only six results are defined here, while the engine's enum has many more members, so the
    /// numbers behind these names differ from the engine's.
    /// </summary>
    public enum RESULT { OK, ERR_FILE_BAD, ERR_FILE_NOTFOUND, ERR_FORMAT, ERR_INVALID_HANDLE, ERR_INVALID_PARAM }
    public enum TIMEUNIT : uint { MS = 0x1, RAWBYTES = 0x8 }
    [Flags]
    public enum MODE : uint { SOFTWARE = 0x40, CREATESTREAM = 0x80 }
    public enum OPENSTATE { READY }
    public enum CHANNELINDEX { FREE = -1 }
    public enum INITFLAG { NORMAL }
    public enum DSP_TYPE { LOWPASS = 3, HIGHPASS = 5, NORMALIZE = 9, PARAMEQ = 10, SFXREVERB = 18 }
    public enum DSP_FFT_WINDOW { TRIANGLE = 1 }
    public enum CHANNEL_CALLBACKTYPE { END = 0, SYNCPOINT = 2 }
    public enum FMOD_DSP_PARAMEQ { CENTER, BANDWIDTH, GAIN }
    public enum FMOD_DSP_HIGHPASS { CUTOFF, RESONANCE }
    public enum FMOD_DSP_LOWPASS { CUTOFF, RESONANCE }
    public enum FMOD_DSP_SFXREVERB
    {
        ROOM = 1, ROOMHF, ROOMROLLOFFFACTOR, DECAYTIME, DECAYHFRATIO, REFLECTIONS, REFLECTIONSDELAY,
        REVERB, REVERBDELAY, DIFFUSION, DENSITY, HFREFERENCE, ROOMLF, LFREFERENCE
    }

    public delegate RESULT CHANNEL_CALLBACK(IntPtr channelraw, CHANNEL_CALLBACKTYPE type, int command, uint commanddata1, uint commanddata2);

    public class Factory
    {
        public static RESULT System_Create(ref System System)
        {
            System = new System();
            return RESULT.OK;
        }
    }

    public class System
    {
        /// <summary>Guards every channel, sound and DSP: calls come from worker threads and the UI thread.</summary>
        internal static readonly object SyncRoot = new object();
        internal Channel[] Channels = new Channel[0];
        /// <summary>The sounds created and not yet released, which close releases.</summary>
        internal List<Sound> Sounds = new List<Sound>();
        private long Started;

        public RESULT init(int MaxChannels, INITFLAG Flags, IntPtr ExtraDriverData)
        {
            lock (SyncRoot)
            {
                Channels = new Channel[MaxChannels];
                for (int i = 0; i < MaxChannels; i++)
                {
                    Channels[i] = new Channel { Owner = this, Index = i };
                }
            }
            return RESULT.OK;
        }

        /// <summary>
        /// Opens the file, held open until release, and reads its length. A WAV whose header does
        /// not match the bytes on disk yet (a decoder still writing it) gives ERR_FILE_BAD.
        /// </summary>
        public RESULT createSound(string Name, MODE Mode, ref Sound Sound)
        {
            if (!File.Exists(Name)) { return RESULT.ERR_FILE_NOTFOUND; }

            Sound Opened = new Sound { Owner = this, FileName = Name };
            // Mode is not read: every sound is opened as a stream of its file whatever flags are
            // passed, where the engine honours them.
            RESULT Result = Path.GetExtension(Name).ToLowerInvariant().StartsWith(".wav") ? Opened.ReadWaveHeader() : Opened.ReadTags();
            if (Result == RESULT.OK)
            {
                // Not shared for delete, as the engine's stream on Windows; Mono deletes it all the same.
                Opened.Stream = new FileStream(Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                lock (SyncRoot) { Sounds.Add(Opened); }
                Sound = Opened;
            }
            return Result;
        }

        /// <summary>Puts the sound on the lowest free channel, or else on the one started longest ago.</summary>
        public RESULT playSound(CHANNELINDEX ChannelId, Sound Sound, bool Paused, ref Channel Channel)
        {
            lock (SyncRoot)
            {
                if (Sound == null || Sound.Owner != this) { return RESULT.ERR_INVALID_PARAM; }

                Channel Chosen = null;
                foreach (Channel Slot in Channels)
                {
                    Slot.Refresh();
                    if (Chosen == null || (Chosen.Playing && (!Slot.Playing || Slot.Started < Chosen.Started))) { Chosen = Slot; }
                }

                Chosen.Start(Sound, Paused, ++Started);
                Channel = Chosen;
            }
            return RESULT.OK;
        }

        /// <summary>The channel at the index; outside the range a channel whose calls all fail.</summary>
        public RESULT getChannel(int ChannelId, ref Channel Channel)
        {
            lock (SyncRoot)
            {
                if (ChannelId < 0 || ChannelId >= Channels.Length)
                {
                    Channel = new Channel();
                    return RESULT.ERR_INVALID_PARAM;
                }
                Channel = Channels[ChannelId];
            }
            return RESULT.OK;
        }

        /// <summary>
        /// Type is not read: every DSP is the same parameter store, where the engine builds an
        /// effect of the type asked for.
        /// </summary>
        public RESULT createDSPByType(DSP_TYPE Type, ref DSP Dsp)
        {
            Dsp = new DSP { Owner = this };
            return RESULT.OK;
        }

        /// <summary>Raises SYNCPOINT for each sync point a channel has passed and END for each channel that ended.</summary>
        public RESULT update()
        {
            List<Action> Calls = new List<Action>();
            lock (SyncRoot)
            {
                foreach (Channel Slot in Channels)
                {
                    Slot.Refresh();
                    IntPtr Raw = new IntPtr(Slot.Index);
                    CHANNEL_CALLBACK SyncCallback, EndCallback;
                    long Position = Slot.Position;

                    if (Slot.CurrentSound != null && Slot.Callbacks.TryGetValue(CHANNEL_CALLBACKTYPE.SYNCPOINT, out SyncCallback))
                    {
                        for (int i = 0; i < Slot.CurrentSound.SyncPoints.Count; i++)
                        {
                            uint Point = (uint)i;
                            long Offset = Slot.CurrentSound.SyncPoints[i];
                            if (Offset >= Slot.LastPosition && Offset < Position)
                            {
                                Calls.Add(() => SyncCallback(Raw, CHANNEL_CALLBACKTYPE.SYNCPOINT, 0, Point, 0));
                            }
                        }
                    }
                    Slot.LastPosition = Position;

                    if (Slot.EndPending && Slot.Callbacks.TryGetValue(CHANNEL_CALLBACKTYPE.END, out EndCallback))
                    {
                        Calls.Add(() => EndCallback(Raw, CHANNEL_CALLBACKTYPE.END, 0, 0, 0));
                    }
                    Slot.EndPending = false;
                }
            }

            // Outside the lock: the END callback leads FmodSystem to queue the next track.
            foreach (Action Call in Calls) { Call(); }
            return RESULT.OK;
        }

        /// <summary>Samples of the playing WAVs at their positions, mixed at their channels' volumes.</summary>
        public RESULT getWaveData(float[] WaveArray, int NumValues, int ChannelOffset)
        {
            Array.Clear(WaveArray, 0, NumValues);
            Mix(WaveArray, NumValues, ChannelOffset);
            return RESULT.OK;
        }

        /// <summary>Magnitude spectrum (0 to 1 for a full-scale sine) of 2 x NumValues mixed samples, triangle window.</summary>
        public RESULT getSpectrum(float[] SpectrumArray, int NumValues, int ChannelOffset, DSP_FFT_WINDOW WindowType)
        {
            // WindowType is not read: the window is always the triangle, where the engine applies
            // the window it is given.
            int Count = NumValues * 2;
            float[] Samples = new float[Count];
            double[] Real = new double[Count];
            double[] Imaginary = new double[Count];
            double WindowSum = 0;

            Mix(Samples, Count, ChannelOffset);
            for (int i = 0; i < Count; i++)
            {
                double Weight = 1 - Math.Abs(2.0 * i / Count - 1);
                Real[i] = Samples[i] * Weight;
                WindowSum += Weight;
            }

            Transform(Real, Imaginary);
            for (int k = 0; k < NumValues; k++)
            {
                SpectrumArray[k] = (float)(2 * Math.Sqrt(Real[k] * Real[k] + Imaginary[k] * Imaginary[k]) / WindowSum);
            }
            return RESULT.OK;
        }

        /// <summary>Stops every channel and releases every sound, as the engine's sounds end with it.</summary>
        public RESULT close()
        {
            lock (SyncRoot)
            {
                foreach (Channel Slot in Channels) { Slot.Stop(); }
                foreach (Sound Open in Sounds.ToArray()) { Open.release(); }
            }
            return RESULT.OK;
        }

        public RESULT release()
        {
            return close();
        }

        /// <summary>Adds Count frames of one channel (0 left, 1 right) of each playing, unpaused PCM WAV to Into.</summary>
        private void Mix(float[] Into, int Count, int ChannelOffset)
        {
            lock (SyncRoot)
            {
                foreach (Channel Slot in Channels)
                {
                    Slot.Refresh();
                    Sound Source = Slot.CurrentSound;
                    if (!Slot.Playing || Slot.Paused || (Source.Format != 1 && Source.Format != 0xFFFE) || (Source.Bits != 8 && Source.Bits != 16)) { continue; }

                    long Frame = Slot.Position * Source.SampleRate / 1000;
                    int Frames = (int)Math.Max(0, Math.Min(Count, Source.RawBytes / Source.BlockAlign - Frame));
                    byte[] Buffer = new byte[Frames * Source.BlockAlign];
                    try
                    {
                        Source.Stream.Position = Source.DataOffset + Frame * Source.BlockAlign;
                        Frames = Source.Stream.Read(Buffer, 0, Buffer.Length) / Source.BlockAlign;
                    }
                    catch (IOException) { continue; }

                    int Offset = Math.Min(ChannelOffset, Source.Channels - 1) * Source.Bits / 8;
                    for (int i = 0; i < Frames; i++)
                    {
                        int At = i * Source.BlockAlign + Offset;
                        Into[i] += Slot.Volume * (Source.Bits == 8 ? (Buffer[At] - 128) / 128f : BitConverter.ToInt16(Buffer, At) / 32768f);
                    }
                }
            }
        }

        /// <summary>In-place radix-2 FFT; the length must be a power of two.</summary>
        private static void Transform(double[] Real, double[] Imaginary)
        {
            int Count = Real.Length;
            for (int i = 1, j = 0; i < Count; i++)
            {
                int Bit = Count >> 1;
                for (; (j & Bit) != 0; Bit >>= 1) { j ^= Bit; }
                j ^= Bit;
                if (i < j)
                {
                    double Swap = Real[i]; Real[i] = Real[j]; Real[j] = Swap;
                    Swap = Imaginary[i]; Imaginary[i] = Imaginary[j]; Imaginary[j] = Swap;
                }
            }

            for (int Length = 2; Length <= Count; Length <<= 1)
            {
                double Angle = -2 * Math.PI / Length;
                for (int i = 0; i < Count; i += Length)
                {
                    for (int k = 0; k < Length / 2; k++)
                    {
                        int A = i + k, B = i + k + Length / 2;
                        double Cos = Math.Cos(Angle * k), Sin = Math.Sin(Angle * k);
                        double TempReal = Real[B] * Cos - Imaginary[B] * Sin;
                        double TempImaginary = Real[B] * Sin + Imaginary[B] * Cos;
                        Real[B] = Real[A] - TempReal;
                        Imaginary[B] = Imaginary[A] - TempImaginary;
                        Real[A] += TempReal;
                        Imaginary[A] += TempImaginary;
                    }
                }
            }
        }
    }

    public class Sound
    {
        internal System Owner;
        internal string FileName;
        internal FileStream Stream;
        internal long LengthMs;
        internal long RawBytes;
        internal long DataOffset;
        internal int Format, Channels, SampleRate, BlockAlign = 1, Bits;
        internal readonly List<long> SyncPoints = new List<long>();

        /// <summary>Reads the fmt and data chunks of a RIFF WAV.</summary>
        internal RESULT ReadWaveHeader()
        {
            using (FileStream Stream = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (BinaryReader Reader = new BinaryReader(Stream))
            {
                if (Stream.Length < 12) { return RESULT.ERR_FILE_BAD; }
                string Riff = Encoding.ASCII.GetString(Reader.ReadBytes(4));
                Reader.ReadUInt32();
                if (Riff != "RIFF" || Encoding.ASCII.GetString(Reader.ReadBytes(4)) != "WAVE") { return RESULT.ERR_FORMAT; }

                int ByteRate = 0;
                while (Stream.Position + 8 <= Stream.Length)
                {
                    string Id = Encoding.ASCII.GetString(Reader.ReadBytes(4));
                    uint Size = Reader.ReadUInt32();
                    long Start = Stream.Position;
                    if (Id == "fmt ")
                    {
                        Format = Reader.ReadUInt16();
                        Channels = Reader.ReadUInt16();
                        SampleRate = Reader.ReadInt32();
                        ByteRate = Reader.ReadInt32();
                        BlockAlign = Math.Max((int)Reader.ReadUInt16(), 1);
                        Bits = Reader.ReadUInt16();
                    }
                    else if (Id == "data")
                    {
                        // A writer that fixes the sizes at the end (faad) leaves a data size of 0
                        // while it writes; one that writes them first leaves data short of its size.
                        if (ByteRate == 0 || (Size == 0 ? Stream.Length > Start : Start + Size > Stream.Length)) { return RESULT.ERR_FILE_BAD; }
                        DataOffset = Start;
                        RawBytes = Size;
                        LengthMs = Size * 1000L / ByteRate;
                        return RESULT.OK;
                    }
                    Stream.Position = Start + Size + (Size & 1);
                }
            }
            return RESULT.ERR_FILE_BAD;
        }

        /// <summary>Reads the length through TagLib#; the raw bytes are the audio between the tags.</summary>
        internal RESULT ReadTags()
        {
            try
            {
                using (TagLib.File Tags = TagLib.File.Create(FileName))
                {
                    LengthMs = (long)Tags.Properties.Duration.TotalMilliseconds;
                    RawBytes = Tags.InvariantEndPosition - Tags.InvariantStartPosition;
                }
                return RESULT.OK;
            }
            catch (Exception)
            {
                return RESULT.ERR_FORMAT;
            }
        }

        public RESULT getOpenState(ref OPENSTATE OpenState, ref uint PercentBuffered, ref bool Starving)
        {
            if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
            OpenState = OPENSTATE.READY;
            PercentBuffered = 100;
            Starving = false;
            return RESULT.OK;
        }

        public RESULT getLength(ref uint Length, TIMEUNIT LengthType)
        {
            if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
            Length = (uint)(LengthType == TIMEUNIT.RAWBYTES ? RawBytes : LengthMs);
            return RESULT.OK;
        }

        /// <summary>Adds a sync point Offset ms into the sound; a negative offset is refused.</summary>
        public RESULT addSyncPoint(int Offset, TIMEUNIT OffsetType, string Name, ref IntPtr Point)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                if (Offset < 0) { return RESULT.ERR_INVALID_PARAM; }
                // OffsetType and Name are not read: the offset is always taken as milliseconds and
                // no name is kept, where the engine converts the offset from the unit given.
                SyncPoints.Add(Offset);
                Point = new IntPtr(SyncPoints.Count - 1);
            }
            return RESULT.OK;
        }

        /// <summary>Stops the channels playing this sound and closes its file; later calls on it fail.</summary>
        public RESULT release()
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                foreach (Channel Slot in Owner.Channels)
                {
                    if (Slot.CurrentSound == this) { Slot.Stop(); }
                }
                Stream.Dispose();
                Owner.Sounds.Remove(this);
                Owner = null;
            }
            return RESULT.OK;
        }
    }

    public class Channel
    {
        internal System Owner;
        internal int Index;
        internal Sound CurrentSound;
        internal bool Playing, Paused, EndPending;
        internal float Volume = 1;
        internal long Started, StartPosition, LastPosition;
        internal readonly Stopwatch Clock = new Stopwatch();
        internal readonly Dictionary<CHANNEL_CALLBACKTYPE, CHANNEL_CALLBACK> Callbacks = new Dictionary<CHANNEL_CALLBACKTYPE, CHANNEL_CALLBACK>();
        internal readonly List<DSP> Dsps = new List<DSP>();

        /// <summary>Milliseconds into the sound: the clock runs while the channel plays unpaused.</summary>
        internal long Position
        {
            get { return StartPosition + Clock.ElapsedMilliseconds; }
        }

        /// <summary>Starts the sound afresh on this channel: no callbacks, no DSPs, full volume.</summary>
        internal void Start(Sound Sound, bool Paused, long Started)
        {
            Stop();
            CurrentSound = Sound;
            Playing = true;
            this.Paused = Paused;
            this.Started = Started;
            Volume = 1;
            Callbacks.Clear();
            Dsps.Clear();
            if (!Paused) { Clock.Start(); }
        }

        internal void Stop()
        {
            CurrentSound = null;
            Playing = EndPending = false;
            StartPosition = LastPosition = 0;
            Clock.Reset();
        }

        /// <summary>Ends the channel once its position reaches the end of its sound.</summary>
        internal void Refresh()
        {
            if (Playing && Position >= CurrentSound.LengthMs)
            {
                Playing = false;
                EndPending = true;
                StartPosition = CurrentSound.LengthMs;
                Clock.Reset();
            }
        }

        public RESULT setPaused(bool Paused)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                Refresh();
                this.Paused = Paused;
                if (Playing && !Paused) { Clock.Start(); } else { Clock.Stop(); }
            }
            return RESULT.OK;
        }

        public RESULT getPaused(ref bool Paused)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                Paused = this.Paused;
            }
            return RESULT.OK;
        }

        public RESULT setVolume(float Volume)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                this.Volume = Math.Max(0f, Math.Min(1f, Volume));
            }
            return RESULT.OK;
        }

        public RESULT getVolume(ref float Volume)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                Volume = this.Volume;
            }
            return RESULT.OK;
        }

        public RESULT getIndex(ref int Index)
        {
            if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
            Index = this.Index;
            return RESULT.OK;
        }

        public RESULT isPlaying(ref bool IsPlaying)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                Refresh();
                IsPlaying = Playing;
            }
            return RESULT.OK;
        }

        /// <summary>Moves to Position ms; sync points skipped over are not raised.</summary>
        public RESULT setPosition(uint Position, TIMEUNIT PositionType)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                // PositionType is not read: Position is always taken as milliseconds, where the
                // engine takes it in the unit given.
                StartPosition = LastPosition = Position;
                if (Clock.IsRunning) { Clock.Restart(); } else { Clock.Reset(); }
                Refresh();
            }
            return RESULT.OK;
        }

        /// <summary>The position in ms.</summary>
        public RESULT getPosition(ref uint Position, TIMEUNIT PositionType)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                Refresh();
                // PositionType is not read: the position is always reported in milliseconds, where
                // the engine reports it in the unit asked for.
                Position = (uint)this.Position;
            }
            return RESULT.OK;
        }

        /// <summary>Sets or, given null, clears the callback that update() raises for the type.</summary>
        public RESULT setCallback(CHANNEL_CALLBACKTYPE Type, CHANNEL_CALLBACK Callback, int Command)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                if (Callback == null) { Callbacks.Remove(Type); } else { Callbacks[Type] = Callback; }
            }
            return RESULT.OK;
        }

        public RESULT getCurrentSound(ref Sound Sound)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null || CurrentSound == null) { return RESULT.ERR_INVALID_HANDLE; }
                Sound = CurrentSound;
            }
            return RESULT.OK;
        }

        public RESULT addDSP(DSP Dsp, ref DSPConnection Connection)
        {
            lock (System.SyncRoot)
            {
                if (Owner == null) { return RESULT.ERR_INVALID_HANDLE; }
                Dsps.Add(Dsp);
                Connection = new DSPConnection();
            }
            return RESULT.OK;
        }
    }

    /// <summary>An effect that keeps its parameters and bypass; it does not change the samples.</summary>
    public class DSP
    {
        internal System Owner;
        internal bool Bypass;
        private readonly Dictionary<int, float> Parameters = new Dictionary<int, float>();

        public RESULT setParameter(int Index, float Value)
        {
            lock (System.SyncRoot) { Parameters[Index] = Value; }
            return RESULT.OK;
        }

        /// <summary>The value setParameter stored, 0 for one never set.</summary>
        public RESULT getParameter(int Index, ref float Value, StringBuilder ValueString, int ValueStringLength)
        {
            lock (System.SyncRoot)
            {
                float Stored;
                // ValueString and ValueStringLength are not touched, where the engine writes the
                // value as text into ValueString.
                Value = Parameters.TryGetValue(Index, out Stored) ? Stored : 0;
            }
            return RESULT.OK;
        }

        public RESULT setBypass(bool Bypass)
        {
            lock (System.SyncRoot) { this.Bypass = Bypass; }
            return RESULT.OK;
        }

        /// <summary>Takes the DSP off every channel it was added to.</summary>
        public RESULT remove()
        {
            lock (System.SyncRoot)
            {
                foreach (Channel Slot in Owner.Channels) { Slot.Dsps.RemoveAll(Item => Item == this); }
            }
            return RESULT.OK;
        }

        public RESULT release()
        {
            return remove();
        }
    }

    public class DSPConnection
    {
    }

    /// <summary>Reverb settings in FMOD Ex's units: levels in millibels (int), times in seconds.</summary>
    public struct REVERB_PROPERTIES
    {
        public int Room, RoomHF, RoomLF;
        public float DecayTime, DecayHFRatio;
        public int Reflections;
        public float ReflectionsDelay;
        public int Reverb;
        public float ReverbDelay, HFReference, LFReference, RoomRolloffFactor, Diffusion, Density;
    }

    /// <summary>The standard I3DL2/EAX environment presets.</summary>
    public class PRESET
    {
        public REVERB_PROPERTIES ALLEY() { return Create(-270, 1.49f, 0.86f, -1204, 0.007f, -4, 0.011f, 30, 100); }
        public REVERB_PROPERTIES ARENA() { return Create(-698, 7.24f, 0.33f, -1166, 0.020f, 16, 0.030f, 100, 100); }
        public REVERB_PROPERTIES AUDITORIUM() { return Create(-476, 4.32f, 0.59f, -789, 0.020f, -289, 0.030f, 100, 100); }
        public REVERB_PROPERTIES BATHROOM() { return Create(-1200, 1.49f, 0.54f, -370, 0.007f, 1030, 0.011f, 100, 60); }
        public REVERB_PROPERTIES CARPETTEDHALLWAY() { return Create(-4000, 0.30f, 0.10f, -1831, 0.002f, -1630, 0.030f, 100, 100); }
        public REVERB_PROPERTIES CAVE() { return Create(0, 2.91f, 1.30f, -602, 0.015f, -302, 0.022f, 100, 100); }
        public REVERB_PROPERTIES CITY() { return Create(-800, 1.49f, 0.67f, -2273, 0.007f, -1691, 0.011f, 50, 100); }
        public REVERB_PROPERTIES CONCERTHALL() { return Create(-500, 3.92f, 0.70f, -1230, 0.020f, -2, 0.029f, 100, 100); }
        public REVERB_PROPERTIES DIZZY() { return Create(-400, 17.23f, 0.56f, -1713, 0.020f, -613, 0.030f, 60, 100); }
        public REVERB_PROPERTIES DRUGGED() { return Create(0, 8.39f, 1.39f, -115, 0.002f, 985, 0.030f, 50, 100); }
        public REVERB_PROPERTIES FOREST() { return Create(-3300, 1.49f, 0.54f, -2560, 0.162f, -613, 0.088f, 79, 100); }
        public REVERB_PROPERTIES HALLWAY() { return Create(-300, 1.49f, 0.59f, -1219, 0.007f, 441, 0.011f, 100, 100); }
        public REVERB_PROPERTIES HANGAR() { return Create(-1000, 10.05f, 0.23f, -602, 0.020f, 198, 0.030f, 100, 100); }
        public REVERB_PROPERTIES LIVINGROOM() { return Create(-6000, 0.50f, 0.10f, -1376, 0.003f, -1104, 0.004f, 100, 100); }
        public REVERB_PROPERTIES MOUNTAINS() { return Create(-2500, 1.49f, 0.21f, -2780, 0.300f, -2014, 0.100f, 27, 100); }
        public REVERB_PROPERTIES PADDEDCELL() { return Create(-6000, 0.17f, 0.10f, -1204, 0.001f, 207, 0.002f, 100, 100); }
        public REVERB_PROPERTIES PARKINGLOT() { return Create(0, 1.65f, 1.50f, -1363, 0.008f, -1153, 0.012f, 100, 100); }
        public REVERB_PROPERTIES PLAIN() { return Create(-2000, 1.49f, 0.50f, -2466, 0.179f, -2514, 0.100f, 21, 100); }
        public REVERB_PROPERTIES PSYCHOTIC() { return Create(-151, 7.56f, 0.91f, -626, 0.020f, 774, 0.030f, 50, 100); }
        public REVERB_PROPERTIES QUARRY() { return Create(-1000, 1.49f, 0.83f, -10000, 0.061f, 500, 0.025f, 100, 100); }
        public REVERB_PROPERTIES ROOM() { return Create(-454, 0.40f, 0.83f, -1646, 0.002f, 53, 0.003f, 100, 100); }
        public REVERB_PROPERTIES SEWERPIPE() { return Create(-1000, 2.81f, 0.14f, 429, 0.014f, 648, 0.021f, 80, 60); }
        public REVERB_PROPERTIES STONECORRIDOR() { return Create(-237, 2.70f, 0.79f, -1214, 0.013f, 395, 0.020f, 100, 100); }
        public REVERB_PROPERTIES STONEROOM() { return Create(-300, 2.31f, 0.64f, -711, 0.012f, 83, 0.017f, 100, 100); }
        public REVERB_PROPERTIES UNDERWATER() { return Create(-4000, 1.49f, 0.10f, -449, 0.007f, 1700, 0.011f, 100, 100); }

        /// <summary>Room -1000 mB, RoomLF 0, references 5000 Hz and 250 Hz, no rolloff, as in every preset.</summary>
        private static REVERB_PROPERTIES Create(int RoomHF, float DecayTime, float DecayHFRatio, int Reflections, float ReflectionsDelay, int Reverb, float ReverbDelay, float Diffusion, float Density)
        {
            return new REVERB_PROPERTIES
            {
                Room = -1000, RoomHF = RoomHF, RoomLF = 0, DecayTime = DecayTime, DecayHFRatio = DecayHFRatio,
                Reflections = Reflections, ReflectionsDelay = ReflectionsDelay, Reverb = Reverb, ReverbDelay = ReverbDelay,
                HFReference = 5000, LFReference = 250, RoomRolloffFactor = 0, Diffusion = Diffusion, Density = Density
            };
        }
    }
}
