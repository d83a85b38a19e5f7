namespace TagLib.Id3v2
{
    /// <summary>
    /// The frame identifiers that the frames in this folder name; the package keeps its own list
    /// internal.
    /// </summary>
    internal static class FrameType
    {
        public static readonly ReadOnlyByteVector MCDI = "MCDI";
        public static readonly ReadOnlyByteVector TXXX = "TXXX";
    }
}
