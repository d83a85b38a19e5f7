using System;

namespace aPlayer2
{
    /// <summary>
    /// A file's tags read with TagLib#. Text fields are never null (empty when the tag has none);
    /// Error is set, and nothing is thrown, when TagLib can't read the file.
    /// </summary>
    public class TagLibWrapper
    {
        public string Artist = string.Empty;
        public string Album = string.Empty;
        public string Title = string.Empty;
        public string Genre = string.Empty;
        /// <summary>The track number as text, empty when the tag has none.</summary>
        public string Track = string.Empty;
        /// <summary>Length in milliseconds.</summary>
        public int Length;
        public bool Error;

        public TagLibWrapper(string Path)
        {
            try
            {
                using (TagLib.File File = TagLib.File.Create(Path))
                {
                    // Length is read first: when it throws, every field keeps its empty value.
                    Length = (int)File.Properties.Duration.TotalMilliseconds;
                    Artist = File.Tag.JoinedPerformers ?? string.Empty;
                    Album = File.Tag.Album ?? string.Empty;
                    Title = File.Tag.Title ?? string.Empty;
                    Genre = File.Tag.FirstGenre ?? string.Empty;
                    Track = File.Tag.Track == 0 ? string.Empty : File.Tag.Track.ToString();
                }
            }
            catch (Exception)
            {
                Error = true;
            }
        }
    }
}
