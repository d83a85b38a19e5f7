namespace TagLib.Id3v2
{
    /// <summary>
    ///    This class extends <see cref="Frame" /> to implement the ID3v2
    ///    Music CD Identifier Frame.
    /// </summary>
    public class MusicCdIdentifierFrame : Frame
    {
        #region Private Properties

        /// <summary>
        ///    Contains a binary dump of the TOC of the CD.
        /// </summary>
        private ByteVector field_data;

        #endregion

        #region Constructors

        /// <summary>
        ///    Constructs and initializes a new instance of
        ///    <see cref="MusicCdIdentifierFrame" /> for blank frame creation.
        /// </summary>
        public MusicCdIdentifierFrame ()
            : base (FrameType.MCDI, 4)
        {
        }

        /// <summary>
        ///    Constructs and initializes a new instance of
        ///    <see cref="MusicCdIdentifierFrame" /> for rendering as an
        ///    independent frame.
        /// </summary>
        /// <param name="data">
        ///    A <see cref="ByteVector" /> object to parse containing
        ///    raw binary data in ID3v2.4 format for a frame whose data
        ///    is at <see cref="ByteVector.Size" /> zero.
        /// </param>
        /// <param name="version">
        ///    A <see cref="byte" /> value specifying the ID3v2.4 binary
        ///    format to parse <paramref name="data" /> as.  This must
        ///    be <c>3</c> or <c>4</c>.
        /// </param>
        public MusicCdIdentifierFrame (ByteVector data, byte version)
            : base (data, version)
        {
            // The header is parsed by base(data, version), so the field data starts at offset 0 of
            // the same bytes. Unlike the nested constructor, this one passes true.
            SetData (data, 0, version, true);
        }

        /// <summary>
        ///    Constructs and initializes a new instance of
        ///    <see cref="MusicCdIdentifierFrame" /> for rendering as a
        ///    part of a larger frame.
        /// </summary>
        /// <param name="data">
        ///    A <see cref="ByteVector" /> object starting with the
        ///    field data to parse.
        /// </param>
        /// <param name="offset">
        ///    A <see cref="int" /> value specify at what offset to
        ///    start parsing the field data.
        /// </param>
        /// <param name="header">
        ///    A <see cref="FrameHeader" /> object containing the
        ///    header that preceeded the field data.
        /// </param>
        /// <param name="version">
        ///    A <see cref="byte" /> value specifying the ID3v2.4 binary
        ///    format to parse <paramref name="data" /> as.  This must
        ///    be <c>3</c> or <c>4</c>.
        /// </param>
        protected internal MusicCdIdentifierFrame (ByteVector data, int offset,
                                                   FrameHeader header, byte version)
            : base (header)
        {
            // The header arrives already parsed and is handed to base, so only the field bytes at
            // the caller's offset are read here, with false.
            SetData (data, offset, version, false);
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///    Gets and sets the TOC of the CD.
        /// </summary>
        /// <value>
        ///    A <see cref="ByteVector" /> object contianing the TOC
        ///    of the CD.
        /// </value>
        public ByteVector Data {
            // The setter accepts null. RenderFields then writes an empty field.
            get {return field_data; }
            set {field_data = value; }
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        ///    Gets the CD TOC implementation object specified by a
        ///    specified tag, optionally creating it if it is not
        ///    already present.
        /// </summary>
        /// <param name="tag">
        ///    A <see cref="Tag" /> object containing the frames to
        ///    search.
        /// </param>
        /// <param name="create">
        ///    A <see cref="bool" /> specifying whether or not to
        ///    create a new instance of the frame if it is not
        ///    found.
        /// </param>
        /// <returns>
        ///    A <see cref="MusicCdIdentifierFrame" /> object
        ///    containing the CD TOC that was found or created.
        /// </returns>
        public static MusicCdIdentifierFrame Get (Tag tag, bool create)
        {
            // Only the first MCDI frame in the tag is returned. Any later ones are never reached.
            foreach (Frame frame in tag) {
                MusicCdIdentifierFrame cd = frame as MusicCdIdentifierFrame;
                if (cd != null)
                    return cd;
            }

            if (!create)
                return null;

            // A created frame has no TOC. It renders as a zero-length field until Data is
            // assigned.
            MusicCdIdentifierFrame c = new MusicCdIdentifierFrame ();
            tag.AddFrame (c);
            return c;
        }

        #endregion

        #region Protected Methods

        protected override void ParseFields (ByteVector data, byte version)
        {
            // The whole field is kept as raw TOC bytes, with no interpretation and no
            // version-specific handling.
            field_data = data;
        }

        protected override ByteVector RenderFields (byte version)
        {
            // A null TOC renders as an empty ByteVector rather than failing.
            return field_data == null ? new ByteVector () : field_data;
        }

        public override Frame Clone ()
        {
            // Only the TOC is carried over. Everything else comes from the blank constructor. A
            // non-null TOC gets its own ByteVector instead of sharing the original reference.
            var frame = new MusicCdIdentifierFrame ();
            if (field_data != null)
                frame.field_data = new ByteVector (field_data);
            return frame;
        }

        #endregion
    }
}
