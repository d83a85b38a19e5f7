using System;
using System.Collections.Generic;
using TagLib.Ogg;
using TagLib;

namespace TagLib.Flac
{
	/// <summary>
	///    Contains the metadata blocks from the Flac metadata header.
	/// </summary>
	public class Metadata : CombinedTag
	{
		#region Private Fields
		
		/// <summary>
		///    Contains a collection of all the other picture blocks.
		/// </summary>
		private List<IPicture> pictures = new List<IPicture> ();
		
		#endregion
		
		
		
		#region Contructors
		
		/// <summary>
		///    Constructs and initializes a new instances of 
		///    <see cref="Metadata" /> for an existing set of
		///    Flac blocks.
		/// </summary>
		/// <param name="blocks">
		///    A <see cref="List&lt;Block&gt;" /> containing
		///    the existing blocks.
		/// </param>
		/// <exception cref="ArgumentNullException">
		///    <paramref name="blocks" /> is <see langword="null" />.
		/// </exception>
		[Obsolete("Use Metadata(IEnumerable<Block>)")]
		public Metadata (List<Block> blocks)
			: this ((IEnumerable<Block>) blocks)
		{}

		/// <summary>
		///    Constructs and initializes a new instances of 
		///    <see cref="Metadata" /> for an existing set of
		///    Flac blocks.
		/// </summary>
		/// <param name="blocks">
		///    A <see cref="IEnumerable&lt;Block&gt;" /> containing
		///    the existing blocks.
		/// </param>
		/// <exception cref="ArgumentNullException">
		///    <paramref name="blocks" /> is <see langword="null" />.
		/// </exception>
		public Metadata (IEnumerable<Block> blocks)
		{
			if (blocks == null)
				throw new ArgumentNullException ("blocks");
			
			// Blocks with no data are skipped. Only XiphComment and Picture blocks are kept, and
			// every other block type is dropped.
			foreach (Block block in blocks)
				if (block.Data.Count > 0) {
					// Each non-empty comment block becomes its own tag, so several XiphComments
					// can coexist.
					if (block.Type == BlockType.XiphComment)
						AddTag (new XiphComment (block.Data));
					else if (block.Type == BlockType.Picture)
						pictures.Add (new Picture (block.Data));
				}
		}
		
		#endregion
		
		#region Public Methods
		
		/// <summary>
		///    Gets the Xiph comment represented in the current instance.
		/// </summary>
		/// <param name="create">
		///    A <see cref="bool" /> value specifying whether or not to
		///    create a comment if one is not found.
		/// </param>
		/// <param name="copy">
		///    A <see cref="Tag" /> containing values to copy to the
		///    retreived or created tag if there is one.
		/// </param>
		/// <returns>
		///    A <see cref="XiphComment" /> instance containing the Xiph
		///    comment in the current instance or <see langword="null" />
		///    if none exist and <paramref name="create" /> is
		///    <see langword="false" />.
		/// </returns>
		public XiphComment GetComment (bool create, Tag copy)
		{
			// The first XiphComment in Tags order wins.
			foreach (Tag tag in Tags)
				if (tag is XiphComment)
					return tag as XiphComment;
			
			if (!create)
				return null;
			
			XiphComment comment = new XiphComment ();
			// Values from copy are applied only to a newly created comment. An existing comment is
			// returned unchanged.
			if (copy != null)
				copy.CopyTo (comment, true);
			
			AddTag (comment);
			
			return comment;
		}
		
		/// <summary>
		///    Removes any Xiph comments from the current instance.
		/// </summary>
		public void RemoveComment ()
		{
			XiphComment comment;
			// This loops because several comments may exist. Each pass removes the first one found
			// until GetComment returns null.
			while ((comment = GetComment (false, null)) != null)
				RemoveTag (comment);
		}
		
		#endregion
		
		#region TagLib.Tag
		
		/// <summary>
		///    Gets the types of <see cref="Tag" /> that are stored in
		///    the current instance.
		/// </summary>
		/// <value>
		///    A <see cref="TagTypes" /> value containing a set of
		///    flags indicating the tags contained in the current
		///    instance.
		/// </value>
		public override TagTypes TagTypes {
			// The FlacMetadata flag is added to the flags of the contained tags.
			get {return TagTypes.FlacMetadata | base.TagTypes; }
		}
		
		/// <summary>
		///    Gets a collection of pictures stored in the current
		///    instance.
		/// </summary>
		/// <value>
		///    A <see cref="T:IPicture[]" /> containing the pictures
		///    stored in the current instance, or an empty array if
		///    none are stored.
		/// </value>
		public override IPicture [] Pictures {
			// Each call returns a new array, so editing it does not change the stored pictures.
			// Assign Pictures to do that.
			get {return pictures.ToArray ();}
			set {
				// Assigning null leaves no pictures.
				pictures.Clear ();
				
				if (value != null)
					pictures.AddRange (value);
			}
		}
		
		/// <summary>
		///    Clears all values stored in the current instance.
		/// </summary>
		public override void Clear ()
		{
			// Only pictures are removed here. Xiph comment tags stay in place.
			pictures.Clear ();
		}
		
		#endregion
	}
}
