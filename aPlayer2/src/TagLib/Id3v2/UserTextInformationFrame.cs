/*
 * Wraps an ID3v2 TXXX frame whose first text field holds the description and whose remaining
 * fields hold the values. Description reads and writes field 0 of base.Text, and Text reads and
 * writes the fields after it. Each setter builds a new array and assigns it back through
 * base.Text. Get looks up a frame by exact description in a tag and can create and add one when
 * none matches.
 */
using System.Text;

namespace TagLib.Id3v2
{
    public class UserTextInformationFrame : TextInformationFrame
    {
        public UserTextInformationFrame (string description, StringType encoding) : base (
            FrameType.TXXX, encoding)
        {
            // The description becomes the only field, so Text reads as empty until values are set.
            base.Text = new string [] {description};
        }

        public UserTextInformationFrame (string description) : base (FrameType.TXXX)
        {
            base.Text = new string[] {description};
        }

        public UserTextInformationFrame (ByteVector data, byte version) : base (data, version)
        {
        }

        protected internal UserTextInformationFrame (ByteVector data, int offset,
            FrameHeader header, byte version) : base (data, offset, header,
            version)
        {
        }

        public string Description
        {
            get
            {
                string [] fields = base.Text;
                // A frame with no fields yields a null description.
                return fields.Length > 0 ? fields [0] : null;
            }
            set
            {
                string [] fields = base.Text;

                // Field 0 is replaced while the value fields are kept, or a one-field array is
                // made. The array is then written back through base.Text.
                if (fields.Length > 0)
                    fields [0] = value;
                else
                    fields = new string [] {value};

                base.Text = fields;
            }
        }

        public override string [] Text
        {
            get
            {
                string [] fields = base.Text;

                // Field 0 is the description, so {"desc","a","b"} gives {"a","b"}. One field or
                // none gives an empty array.
                if (fields.Length < 2)
                    return new string [0];

                string [] text = new string [fields.Length - 1];

                for (int i = 0; i < text.Length; i++)
                    text [i] = fields [i + 1];

                return text;
            }

            set
            {
                // A null value leaves only the description, and {"x"} with description "d" is
                // stored as {"d","x"}.
                string [] fields =
                    new string [value != null ? value.Length + 1 : 1];

                fields [0] = Description;

                for (int i = 1; i < fields.Length; i++)
                    fields [i] = value [i - 1];

                base.Text = fields;
            }
        }

        public override string ToString()
        {
            return new StringBuilder ().Append ("[").Append (Description)
                .Append ("] ").Append (base.ToString()).ToString();
        }

        public static UserTextInformationFrame Get (Tag tag,
            string description, StringType type, bool create)
        {
            if (tag == null)
                throw new System.ArgumentNullException ("tag");

            if (description == null)
                throw new System.ArgumentNullException ("description");

            if (description.Length == 0)
                throw new System.ArgumentException (
                    "Description must not be empty.", "description");

            // The match is an exact, case-sensitive string comparison, and the first matching
            // frame wins.
            foreach (UserTextInformationFrame frame in tag.GetFrames<UserTextInformationFrame> (FrameType.TXXX))
                if (description.Equals (frame.Description))
                    return frame;

            // With create false, a missing frame gives null and the tag is left unchanged.
            if (!create)
                return null;

            UserTextInformationFrame new_frame =
                new UserTextInformationFrame (description, type);

            tag.AddFrame (new_frame);

            return new_frame;
        }

        public static UserTextInformationFrame Get (Tag tag,
            string description, bool create)
        {
            // New frames made through this overload use Tag.DefaultEncoding.
            return Get (tag, description, Tag.DefaultEncoding, create);
        }

        [System.Obsolete ("Use UserTextInformationFrame.Get(Tag,string,bool)")]
        public static UserTextInformationFrame Get (Tag tag, string description)
        {
            // This form never creates a frame.
            return Get (tag, description, false);
        }
    }
}
