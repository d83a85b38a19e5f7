/*
 * Represents an MPEG-4 meta full box and the child boxes it holds. The children are read from the
 * file when the box is parsed, or built fresh with a single handler box when the box is created
 * from a handler type and name.
 */
using System.Collections.Generic;

namespace TagLib.Mpeg4
{
    public class IsoMetaBox : FullBox
    {
        IEnumerable<Box> children;

        public IsoMetaBox(BoxHeader header, TagLib.File file, IsoHandlerBox handler) : base (header, file, handler)
        {
            children = LoadChildren (file);
        }

        public IsoMetaBox(ByteVector handlerType, string handlerName) : base ("meta", 0, 0)
        {
            if (handlerType == null)
                throw new System.ArgumentNullException("handlerType");

            // Only a minimum of four bytes is checked here, so longer values pass.
            if (handlerType.Count < 4)
                throw new System.ArgumentException("The handler type must be four bytes long.",
                    "handlerType");
            children = new List<Box>();
            AddChild(new IsoHandlerBox(handlerType, handlerName));
        }

        public override IEnumerable<Box> Children {
            get { return children; }
        }
    }
}
