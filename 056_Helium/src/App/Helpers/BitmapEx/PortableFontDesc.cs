namespace Helium.App.Helpers.BitmapEx
{
    /// <summary>
    /// A simple class that just keeps the details needed to create a
    /// font based on System.Drawing.Font, in a portable form
    /// </summary>
    public class PortableFontDesc
    {
        /// <summary>
        /// Name of the font
        /// </summary>
        public readonly string FontName;

        

        /// <summary>
        /// The size of the font
        /// </summary>
        public readonly int EmSize;

        /// <summary>
        /// Whether the font should be bold
        /// </summary>
        public readonly bool IsBold;

        /// <summary>
        /// Whether the font should also be italic
        /// </summary>
        public readonly bool IsItalic;

        public readonly bool IsClearType;

        

        /// <summary>
        /// FontName must not be null, because GetHashCode calls it unguarded.
        /// </summary>
        public PortableFontDesc(string name = "Arial", int emsize = 12, bool isbold = false, bool isitalic = false,
            bool cleartype = true)
        {
            FontName = name;
            
            EmSize = emsize;
            IsBold = isbold;
            IsItalic = isitalic;
            IsClearType = cleartype;
        }

        /// <summary>
        /// Hashes the same five fields that Equals compares. They are readonly, so the hash stays
        /// stable as a dictionary key.
        /// </summary>
        public override int GetHashCode()
        {
            return FontName.GetHashCode() ^ EmSize.GetHashCode() ^ IsBold.GetHashCode() ^ IsItalic.GetHashCode() ^ IsClearType.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as PortableFontDesc;
            if (other == null) return false;
            // Font names compare case-sensitively, so "Arial" and "arial" differ.
            return FontName == other.FontName && EmSize == other.EmSize && IsBold == other.IsBold && IsItalic == other.IsItalic && IsClearType == other.IsClearType;
        }

    }
}
