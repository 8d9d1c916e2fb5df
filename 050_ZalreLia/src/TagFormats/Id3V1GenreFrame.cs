/*
 * Holds an ID3v1 genre as both a byte index and its name, keeping the two in step through lookups
 * in Id3V1GenreObject; 0xFF marks no genre.
 */
using System;

namespace ZalreLia.TagFormats
{
    public class Id3V1GenreFrame : Id3V1TextFrame
    {
        private byte genreIndex;
        protected override bool getExists()
        {
            return (genreIndex != 0xFF);
        }

        public byte GenreIndex
        {
            get { return genreIndex; }
            set
            {
                genreIndex = value;
                Id3V1GenreObject genre=new Id3V1GenreObject();
                // Calls the base setter so the index just assigned is kept as given rather than
                // recomputed from the looked-up name.
                base.SetContent(genre.Genre(genreIndex));

            }
        }

        public override void SetContent(string genre)
        {
            base.SetContent(genre);
            Id3V1GenreObject genres = new Id3V1GenreObject();
            genreIndex = genres.Index(genre);
        }
    }
}
