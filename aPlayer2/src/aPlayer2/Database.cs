using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;

namespace aPlayer2
{
    /// <summary>
    /// The collection's SQLite database, one connection shared by the UI thread and the background
    /// workers, and Files, the cache of every track's details.
    /// </summary>
    public static class Database
    {
        // Integer-declared columns are read as int by RecordSet, the others as string. Track is
        // INTEGER so numeric track numbers keep their numeric type and ORDER BY Track sorts 2
        // before 10; a text track such as "3/12" stays text and sorts after the numbers.
        private const string Schema =
            "CREATE TABLE IF NOT EXISTS tabArtists (ID INTEGER PRIMARY KEY, Artist TEXT);" +
            "CREATE TABLE IF NOT EXISTS tabAlbums (ID INTEGER PRIMARY KEY, Album TEXT);" +
            "CREATE TABLE IF NOT EXISTS tabArtistAlbums (ID INTEGER PRIMARY KEY, Artist INTEGER, Album INTEGER);" +
            "CREATE TABLE IF NOT EXISTS tabGenres (ID INTEGER PRIMARY KEY, Genre TEXT);" +
            "CREATE TABLE IF NOT EXISTS tabFolders (ID INTEGER PRIMARY KEY, Path TEXT, Parent INTEGER, Name TEXT);" +
            "CREATE TABLE IF NOT EXISTS tabTracks (ID INTEGER PRIMARY KEY, Artist INTEGER, Album INTEGER, Title TEXT, Track INTEGER, Genre INTEGER, Length INTEGER, Path TEXT, Folder INTEGER);" +
            "CREATE TABLE IF NOT EXISTS tabPlaylists (ID INTEGER PRIMARY KEY, Name TEXT);" +
            "CREATE TABLE IF NOT EXISTS tabPlaylistItems (ID INTEGER PRIMARY KEY, Playlist INTEGER, [Index] INTEGER, Path TEXT);";

        /// <summary>The folder that holds the database file.</summary>
        public static string DbPath;
        public static SQLiteConnection Connection;
        /// <summary>Path to { track, artist, album, title, length in ms }, all strings.</summary>
        public static Dictionary<string, string[]> Files;

        /// <summary>
        /// Opens the database file in DbPath, creating it and its tables when missing, then fills
        /// Files.
        /// </summary>
        public static void Open()
        {
            SQLiteConnectionStringBuilder Builder = new SQLiteConnectionStringBuilder();
            Builder.DataSource = Path.Combine(DbPath, "aPlayer2.db");
            Connection = new SQLiteConnection(Builder.ConnectionString);
            Connection.Open();
            SqlCommand.Exec(Schema);
            CacheFiles();
        }

        /// <summary>
        /// Reloads Files from tabTracks, and the artist browser's list. A new dictionary replaces the
        /// old one, so a worker still enumerating the old one is not disturbed.
        /// </summary>
        public static void CacheFiles()
        {
            Dictionary<string, string[]> NewFiles = new Dictionary<string, string[]>();
            // The casts make RecordSet read Track and Length as strings whether they are stored as
            // numbers or as text.
            RecordSet rs = new RecordSet("SELECT tabTracks.Path, CAST(tabTracks.Track AS TEXT), tabArtists.Artist, tabAlbums.Album, tabTracks.Title, CAST(tabTracks.Length AS TEXT)" +
                " FROM tabTracks INNER JOIN tabArtists ON tabTracks.Artist = tabArtists.ID INNER JOIN tabAlbums ON tabTracks.Album = tabAlbums.ID" +
                " ORDER BY tabArtists.Artist, tabAlbums.Album, tabTracks.Track, tabTracks.Path");
            while (!rs.EOF)
            {
                NewFiles[(string)rs.FieldValue(0)] = new string[] { (string)rs.FieldValue(1), (string)rs.FieldValue(2), (string)rs.FieldValue(3), (string)rs.FieldValue(4), (string)rs.FieldValue(5) };
                rs.MoveNext();
            }
            Files = NewFiles;
            if (frmMain.ArtistsBrowser != null) frmMain.ArtistsBrowser.Update();
        }

        /// <summary>Every cached track, for the "All Music" node.</summary>
        public static FileCollection.CollectionTrack[] AllFiles()
        {
            Dictionary<string, string[]> CurrentFiles = Files;
            FileCollection.CollectionTrack[] Tracks = new FileCollection.CollectionTrack[CurrentFiles.Count];
            int i = 0;
            foreach (KeyValuePair<string, string[]> File in CurrentFiles)
            {
                Tracks[i] = new FileCollection.CollectionTrack() { FileName = File.Key, Details = File.Value };
                i++;
            }
            return Tracks;
        }

        /// <summary>Doubles single quotes, for values inside the given SQL's quoted literals.</summary>
        public static string SqlSafe(string Text)
        {
            return Text.Replace("'", "''");
        }

        /// <summary>
        /// The select list without its " AS alias" parts: "'Artist' AS Type, tabArtists.ID" gives
        /// "'Artist', tabArtists.ID".
        /// </summary>
        public static string RemoveAlias(string SelectList)
        {
            return Regex.Replace(SelectList, @"\s+AS\s+\w+", string.Empty, RegexOptions.IgnoreCase);
        }
    }
}
