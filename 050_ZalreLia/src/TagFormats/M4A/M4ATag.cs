/*
 * Parses the metadata block of an M4A file into an ordered list of typed atoms, exposes tag fields
 * by looking atoms up by four-character key, edits them in place, and writes the block back out.
 * LoadFromStream walks the meta atom, skips the handler and an optional free atom, and turns each
 * child of the item list into an atom object in file order. It then derives ratingsList from the
 * "h2ra" text atom, so ratings are parsed only during a load. Getters and setters share atomList,
 * and most take the first atom whose key matches. SaveToStream rebuilds the headers from sizes
 * computed from the atoms, writing every atom that exists (and any "tmpo" atom) followed by a
 * zero-filled free atom. BindInterfaces supplies the custom-field mapping and the settings that
 * are passed to atom saving and rating lookup.
 */
namespace ZalreLia.TagFormats.M4A
{
    using Abstractions.Interfaces;
    using Abstractions.Models;
    using Abstractions.Structs;
    using Abstractions.Types;
    using AudioFormats.M4A;
    using ID3v2;
    using Interfaces;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Reads and writes the metadata atoms of an M4A file.
    /// </summary>
    public class M4ATag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
    {
        /// <summary>
        /// Atoms in the order they were read or added. Getters use the first match for a key, and
        /// SaveToStream writes atoms in this order, except that "----" atoms are written last.
        /// </summary>
        private readonly List<M4ABaseTagAtom> atomList = new List<M4ABaseTagAtom>();
        /// <summary>
        /// Rating frames parsed from the "h2ra" text atom. Only convertRatings fills this list, and
        /// it runs at the end of LoadFromStream, so SetRating does not change it until the next
        /// load.
        /// </summary>
        private readonly List<Id3V2POPMFrame> ratingsList = new List<Id3V2POPMFrame>();
        /// <summary>
        /// Byte size of the free atom written after the item list when no free atom was found on
        /// load. It includes the 8-byte atom header.
        /// </summary>
        private const int FREE_SIZE = 2048;
        /// <summary>
        /// Declared size of the first atom read by LoadFromStream. It is not recomputed after
        /// edits.
        /// </summary>
        private int tagSize;
        /// <summary>
        /// Size of the free atom that follows the item list in the loaded file, or 0 if there was
        /// none. SaveToStream and MetaDataSize reuse it so the padding keeps its original length.
        /// </summary>
        private int freeSize;
        /// <summary>
        /// True after a load that found at least one item-list atom.
        /// </summary>
        private bool exists;
        /// <summary>
        /// Stays null until BindInterfaces runs. The custom field members check it for null before
        /// reading a mapping.
        /// </summary>
        private ICustomFieldMapper customFieldMapper;
        private IIMTagSettings iimTagSettings;

        /// <summary>
        /// Stores both objects for later calls. The settings object is passed as is to each atom's
        /// SaveToStream and to the rating lookup, so whatever those calls need from it must be
        /// bound before they run.
        /// </summary>
        public void BindInterfaces(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
        {
            this.iimTagSettings = iimTagSettings;
            this.customFieldMapper = customFieldMapper;
        }

        /// <summary>
        /// Linear search for the first atom with this exact key. It returns its index, or -1 when
        /// there is none. The loader uses it to detect repeated text keys.
        /// </summary>
        private int findAtomIndex(string name)
        {
            for (int i = 0; i < atomList.Count; i++)
            {
                if (atomList[i].Key == name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Computes the byte length SaveToStream writes for the whole meta atom, and it must add up
        /// the same parts in the same way. For example, with no atoms and no free atom loaded: 8
        /// meta header + 4 version/flags + 34 handler + 8 item-list header + 2048 free = 2102.
        /// </summary>
        public int MetaDataSize
        {
            get
            {
                int size = 0;

                // meta atom
                size += 8;

                // header crap
                size += 4;

                // hdlr atom
                size += 8 + (4 * 6) + (1 * 2);

                // ilst atom
                size += 8;

                // Uses the same filter as SaveToStream, so every counted atom is written exactly
                // once. A "tmpo" atom is counted even when it does not exist, because the save
                // loop writes it unconditionally.
                foreach (M4ABaseTagAtom m4ABaseTagAtom in atomList)
                {
                    if (m4ABaseTagAtom.Exists || m4ABaseTagAtom.Key == "tmpo")
                        size += (int)m4ABaseTagAtom.FrameSize;
                }

                // A freeSize of 0 means no free atom was read, so the default padding size is
                // counted instead, matching what SaveToStream writes.
                if (freeSize == 0)
                    size += FREE_SIZE;
                else
                    size += freeSize;

                return size;
            }
        }

        /// <summary>
        /// Size written into the item-list header: its own 8-byte header plus the frame size of
        /// each atom that SaveToStream writes inside it. It leaves out the meta, handler and free
        /// parts that MetaDataSize adds.
        /// </summary>
        public int IlstSize
        {
            get
            {
                int size = 0;

                // ilst atom
                size += 8;

                foreach (M4ABaseTagAtom m4ABaseTagAtom in atomList)
                {
                    if (m4ABaseTagAtom.Exists || m4ABaseTagAtom.Key == "tmpo")
                        size += (int)m4ABaseTagAtom.FrameSize;
                }

                return size;
            }
        }

        /// <summary>
        /// Rebuilds ratingsList from the "h2ra" text, a semicolon-separated list of "email=rating"
        /// pairs or bare ratings. For example, "a=196;128" gives one frame with EMail "a" and
        /// Rating 196 and a second frame with an empty EMail and Rating 128.
        /// </summary>
        private void convertRatings()
        {
            ratingsList.Clear();
            // getString returns an empty string when "h2ra" is absent, so the list stays empty.
            string ratings = getString("h2ra");

            if (!string.IsNullOrEmpty(ratings))
            {
                List<string> ratingsSplit = ratings.Split(';').ToList();
                foreach (string rs in ratingsSplit)
                {
                    // Only the first '=' separates the email from the rating, so any later '='
                    // characters become part of the rating text.
                    int EqualPos = rs.IndexOf('=');
                    if (EqualPos != -1)
                    {
                        string email = rs.Substring(0, EqualPos);
                        string ratingText = rs.Substring(EqualPos + 1);
                        int rating = 0;
                        // A rating that does not parse leaves rating at 0, so the frame is still
                        // added, with Rating 0.
                        int.TryParse(ratingText, out rating);

                        Id3V2POPMFrame r = new Id3V2POPMFrame("POPM");
                        r.EMail = email;
                        // The cast to byte is unchecked, so values above 255 wrap around. For
                        // example, 300 becomes 44.
                        r.Rating = (byte)rating;
                        ratingsList.Add(r);
                    }
                    else
                    {
                        // An entry without '=' is read entirely as the rating, and the email is
                        // left empty. An empty entry, such as one between two semicolons,
                        // therefore gives a frame with Rating 0.
                        int rating = 0;
                        int.TryParse(rs, out rating);
                        Id3V2POPMFrame r = new Id3V2POPMFrame("POPM");
                        r.EMail = string.Empty;
                        r.Rating = (byte)rating;
                        ratingsList.Add(r);
                    }
                }
            }
        }

        /// <summary>
        /// Read the tag from a Stream. The Stream must be found at the
        /// beginning of the tag.
        /// </summary>
        /// <param name="stream">
        /// stream containing atom.
        /// </param>
        /// <param name="filename">
        /// The name of the file for the tag.
        /// </param>
        /// <param name="seekOrigin">
        /// A <see cref="SeekOrigin"/> value indicating where the last
        /// offset was.
        /// </param>
        /// <param name="offset">
        /// The offset of the tag found in <see cref="stream"/> after
        /// seeking to the last offset using <see cref="seekOrigin"/>.
        /// </param>
        public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0)
        {
            // Resets the parsed state first, so any early return below leaves an empty tag with
            // exists set to false.
            atomList.Clear();
            exists = false;

            // The offset points just past the 8-byte header of the meta atom, so the read begins 8
            // bytes earlier to take in that header.
            stream.Position = offset - 8;
            freeSize = 0;

            M4AAtom m4AAtom = new M4AAtom();
            m4AAtom.LoadFromStream(stream);
            // The meta atom's declared size becomes the value reported by Size.
            tagSize = m4AAtom.Size;
            // Skips the 4-byte version and flags field that precedes the meta atom's children.
            stream.Position += 4;
            m4AAtom.LoadFromStream(stream);
            // A declared size below 8 cannot cover its own header. Stopping here also prevents a
            // negative skip on the next line.
            if (m4AAtom.Size < 8)
                return;
            // Skips the body of the handler atom. Its header has already been read, so only Size -
            // 8 bytes remain.
            stream.Position += m4AAtom.Size - 8;
            m4AAtom.LoadFromStream(stream);

            // An optional free atom may sit between the handler and the item list. It is skipped,
            // and the item list must come next, otherwise loading stops with no atoms.
            if (m4AAtom.Name == "free")
            {
                if (m4AAtom.Size < 8)
                    return;
                stream.Position += m4AAtom.Size - 8;
                m4AAtom.LoadFromStream(stream);

                if (m4AAtom.Name != "ilst")
                    return;
            }

            if (m4AAtom.Size < 8)
                return;

            // End of the item list, clamped to the stream length so a declared size past the end
            // of the file cannot make the loop read beyond it.
            long endILstPos = Math.Min(stream.Position + m4AAtom.Size - 8, stream.Length);

            while (stream.Position < endILstPos)
            {
                m4AAtom.LoadFromStream(stream);

                // Each child's end is its header start (the current position minus 8) plus its
                // declared size. For example, a child header read at 1000 with size 40 ends at
                // 1040.
                long atomEndPos = stream.Position - 8 + (long)m4AAtom.Size;
                // Stops at the first child that is shorter than its header or runs past the end of
                // the list. Atoms parsed up to that point are kept.
                if (m4AAtom.Size < 8 || atomEndPos > endILstPos)
                {
                    break;
                }

                if (m4AAtom.Name.IsTextAtom())
                {
                    // Only the first text atom for a given key is added to the list, because the
                    // getters look up keys by first match. The body of a later one is skipped.
                    int index = findAtomIndex(m4AAtom.Name);
                    if (index == -1)
                    {
                        M4ATextTagAtom m4ATextTagAtom = new M4ATextTagAtom(m4AAtom.Name);
                        m4ATextTagAtom.Size = m4AAtom.Size;
                        m4ATextTagAtom.LoadFromStream(stream, false);

                        atomList.Add(m4ATextTagAtom);
                    }
                    else
                        stream.Position = atomEndPos;
                }
                else if (m4AAtom.Name.IsInt16Atom())
                {
                    // Unlike text atoms, repeated int16, track, boolean, picture, custom and
                    // unknown atoms are all added. Getters still return the first one, while
                    // Pictures and the custom lookups scan all of them.
                    M4AInt16TagAtom m4AInt16TagAtom = new M4AInt16TagAtom(m4AAtom.Name);
                    m4AInt16TagAtom.Size = m4AAtom.Size;
                    m4AInt16TagAtom.LoadFromStream(stream, false);

                    atomList.Add(m4AInt16TagAtom);
                }
                else if (m4AAtom.Name.IsTrackAtom())
                {
                    M4ATrackTagAtom m4ATrackTagAtom = new M4ATrackTagAtom(m4AAtom.Name);
                    m4ATrackTagAtom.Size = m4AAtom.Size;
                    m4ATrackTagAtom.LoadFromStream(stream, false);

                    atomList.Add(m4ATrackTagAtom);
                }
                else if (m4AAtom.Name.IsBoolAtom())
                {
                    M4ABooleanTagAtom m4ABooleanTagAtom = new M4ABooleanTagAtom(m4AAtom.Name);
                    m4ABooleanTagAtom.Size = m4AAtom.Size;
                    m4ABooleanTagAtom.LoadFromStream(stream, false);

                    atomList.Add(m4ABooleanTagAtom);
                }
                else if (m4AAtom.Name.IsPictureAtom())
                {
                    M4APictureContainerAtom m4APictureContainerAtom = new M4APictureContainerAtom(m4AAtom.Name);
                    m4APictureContainerAtom.Size = m4AAtom.Size;
                    m4APictureContainerAtom.LoadFromStream(stream, false);

                    atomList.Add(m4APictureContainerAtom);
                }
                else if (m4AAtom.Name.IsCustomAtom())
                {
                    M4ACustomTagAtom m4ACustomTagAtom = new M4ACustomTagAtom(m4AAtom.Name);
                    m4ACustomTagAtom.Size = m4AAtom.Size;
                    m4ACustomTagAtom.LoadFromStream(stream, false);

                    atomList.Add(m4ACustomTagAtom);
                }
                else
                {
                    // An unrecognised atom declaring more than 10,000,000 bytes ends the loop
                    // instead of being loaded into memory. The atoms read before it are kept.
                    if (m4AAtom.Size > 10000000)
                    {
                        break;
                    }
                    M4AUnknownTagAtom m4AUnknownTagAtom = new M4AUnknownTagAtom(m4AAtom.Name);
                    m4AUnknownTagAtom.Size = m4AAtom.Size;
                    m4AUnknownTagAtom.LoadFromStream(stream, false);

                    atomList.Add(m4AUnknownTagAtom);
                }
            }

            // Reads the header that follows the item list. If it is a free atom, its size is
            // remembered so a later save writes the same amount of padding.
            m4AAtom.LoadFromStream(stream);
            if (m4AAtom.Name == "free")
                freeSize = m4AAtom.Size;

            // The tag counts as present only when at least one item-list child was parsed, even if
            // the meta and handler atoms were valid.
            exists = atomList.Count > 0;

            // Runs last because it reads the "h2ra" atom from the list that was just built.
            convertRatings();
        }

        public void SaveToStream(Stream stream)
        {
            // Writes a complete meta atom whose declared size comes from MetaDataSize. Each
            // section written below must match the byte counts that property adds, or readers will
            // misplace the following atoms.
            M4AHelpers.WriteAtomHeader(stream, "meta", MetaDataSize);

            int data = 0;
            // Four zero bytes for the meta atom's version and flags, matching the 4 bytes
            // LoadFromStream skips.
            M4AHelpers.WriteBigEndian(stream, data);

            // hdlr atom
            M4AHelpers.WriteAtomHeader(stream, "hdlr", 8 + (4 * 6) + (1 * 2));

            // version(4) + component type(4)
            M4AHelpers.WriteBigEndian(stream, data);

            // component subtype(4)
            M4AHelpers.WriteBigEndian(stream, data);

            // component manufacturer (4)
            string mname = "mdirappl";
            // The handler atom's declared length of 8 + 24 + 2 must equal the total bytes written
            // by the calls from its header through the second trailing zero byte. Changing any
            // write here means updating that length here and in MetaDataSize.
            M4AHelpers.WriteString(stream, mname);

            // flags (4)
            M4AHelpers.WriteBigEndian(stream, data);

            // flags mask (4)
            M4AHelpers.WriteBigEndian(stream, data);

            // name (counted string, max 255)
            stream.WriteByte(0);

            // finish hdlr atom
            stream.WriteByte(0);

            // ilst atom
            M4AHelpers.WriteAtomHeader(stream, "ilst", IlstSize);

            // First pass writes all atoms except "----" in list order, using the same filter as
            // IlstSize.
            foreach (M4ABaseTagAtom m4ABaseTagAtom in atomList)
            {
                if (m4ABaseTagAtom.Exists || m4ABaseTagAtom.Key == "tmpo")
                {
                    // "----" atoms are held back so they are all written after the other atoms.
                    if (m4ABaseTagAtom.Key != "----")
                    {
                        m4ABaseTagAtom.SaveToStream(stream, iimTagSettings);
                    }
                }
            }

            // Second pass writes the existing "----" atoms. A non-existing "----" atom is neither
            // counted in IlstSize nor written here.
            foreach (M4ABaseTagAtom m4ABaseTagAtom in atomList)
            {
                if (m4ABaseTagAtom.Exists && m4ABaseTagAtom.Key == "----")
                {
                    m4ABaseTagAtom.SaveToStream(stream, iimTagSettings);
                }
            }

            // Uses the loaded padding size, or FREE_SIZE when none was found, to match
            // MetaDataSize.
            int size = 0;
            if (freeSize == 0)
                size = FREE_SIZE;
            else
                size = freeSize;

            M4AHelpers.WriteAtomHeader(stream, "free", size);

            // free space at the end
            byte[] freeData = new byte[size - 8];
            // The declared size includes the 8-byte header just written, so the zero-filled body
            // is size - 8 bytes. For example, 2048 gives 2040 zero bytes.
            stream.Write(freeData, 0, freeData.Length);
        }

        public long OffsetInStream
        {
            // A position in the stream is not tracked. The loader takes its position as an
            // argument instead.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// return true if the tag actually has data, false otherwise.
        /// </summary>
        public bool Exists
        {
            get { return exists; }
        }

        /// <summary>
        /// Gets the human-readable name of the tag.
        /// </summary>
        public string Name
        {
            get
            {
                return "M4A";
            }
        }

        /// <summary>
        /// Returns the human-readable version of the tag.
        /// </summary>
        public string Version
        {
            get { return "AAC"; }
        }

        /// <summary>
        /// Get's the size of the tag.
        /// </summary>
        public long Size
        {
            get
            {
                // Declared size of the meta atom as read by the last load, or 0 before any load.
                // It does not follow later edits. MetaDataSize gives the length a save would
                // write.
                return tagSize;
            }
        }

        /// <summary>
        /// Clears the tag of data.
        /// </summary>
        public void Clear()
        {
            // Only the atom list and the exists flag are reset. ratingsList, freeSize and tagSize
            // keep their values until the next load.
            exists = false;
            atomList.Clear();
        }

        private string getString(string key)
        {
            // Uses the first atom with the key and returns an empty string when there is none. The
            // cast requires that atom to be a text atom, so any other atom type under this key
            // would make it throw InvalidCastException.
            M4ABaseTagAtom m4ABaseTagAtom = atomList.FirstOrDefault(k => k.Key == key);
            if (m4ABaseTagAtom == null)
                return string.Empty;
            else
                return ((M4ATextTagAtom)m4ABaseTagAtom).Content;
        }

        private string getCustom(string key)
        {
            // Custom atoms all share the key "----" and differ by Description. The first one whose
            // Description matches exactly wins, and an empty string means no match.
            IEnumerable<M4ABaseTagAtom> customAtoms = atomList.Where(k => k.Key == "----");

            foreach (M4ABaseTagAtom m4ABaseTagAtom in customAtoms)
            {
                if (m4ABaseTagAtom is M4ACustomTagAtom)
                {
                    M4ACustomTagAtom m4ACustomTagAtom = (M4ACustomTagAtom)m4ABaseTagAtom;
                    if (m4ACustomTagAtom.Description == key)
                        return m4ACustomTagAtom.Content;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// An absent atom gives an empty string, which is passed to ImDate.Populate as is.
        /// </summary>
        private ImDate getDate(string key)
        {
            string date = getString(key);
            ImDate result = new ImDate();
            result.Populate(date);
            return result;
        }

        /// <summary>
        /// Reads the key mapped by the user first, as the setters write there. If it is empty,
        /// reads the fixed key. An empty or missing mapping means only the fixed key is read.
        /// </summary>
        private string getCustomField(string key, string key2)
        {
            string userActualField = string.IsNullOrEmpty(key2) ? string.Empty : getString(key2); // User actual field
            
            if (string.IsNullOrEmpty(userActualField))
                userActualField = getString(key);

            return userActualField;
        }

        /// <summary>
        /// Tags can contain track numbers: the current track and
        /// the total number of tracks.
        /// </summary>
        /// <param name="Key">
        /// identifier of the track atom.
        /// </param>
        /// <returns>
        /// current and total track numbers as an ImTrackNumber struct.
        /// </returns>
        private ImTrackNumber getTrack(string key)
        {
            // An absent atom gives -1 for both numbers, which callers can tell apart from a stored
            // 0. The cast requires that atom under this key to be a track atom.
            M4ABaseTagAtom m4ABaseTagAtom = atomList.FirstOrDefault(k => k.Key == key);
            if (m4ABaseTagAtom == null)
            {
                return new ImTrackNumber { Current = -1, Total = -1 };
            }
            else
            {
                ImTrackNumber track = new ImTrackNumber();
                M4ATrackTagAtom m4ATrackTagAtom = (M4ATrackTagAtom)m4ABaseTagAtom;
                track.Current = m4ATrackTagAtom.Current;
                track.Total = m4ATrackTagAtom.Total;
                return track;
            }
        }

        /// <summary>
        /// Returns a 16 bit integer value depending on the tag defined by key.
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> identifier of the int16 atom.
        /// </param>
        /// <returns>
        /// integer value of the tag if found. Returns -1 if not found.
        /// </returns>
        private int getInteger(string key)
        {
            // An absent atom gives -1. A stored negative value is returned unchanged, so -1 is
            // ambiguous. The cast requires the atom under this key to be an int16 atom.
            M4ABaseTagAtom m4ABaseTagAtom = atomList.FirstOrDefault(k => k.Key == key);
            if (m4ABaseTagAtom == null)
                return -1;
            else
                return ((M4AInt16TagAtom)m4ABaseTagAtom).Int16Value;
        }

        /// <summary>
        /// Returns a 16 bit integer value as a string depending on the tag defined by key.
        /// </summary>
        /// <param name="key">
        /// A <see cref="System.String"/> identifier of the int16 atom.
        /// </param>
        /// <returns>
        /// integer value of the tag if it is positive, an empty string otherwise.
        /// </returns>
        private string getIntegerAsString(string key)
        {
            int ans = getInteger(key);
            // Zero and negatives, including -1 for an absent atom, come back as an empty string.
            // For example, a stored tempo of 0 reads as "".
            if (ans <= 0)
                return string.Empty;
            else
                return ans.ToString();
        }

        /// <summary>
        /// This indicates the artist/musician/group responsible for making
        /// this track.
        /// </summary>
        public string Artist
        {
            get
            {
                return getString("©ART");
            }
        }

        /// <summary>
        /// This indicates the title of the track.
        /// </summary>
        public string Title
        {
            get
            {
                return getString("©nam");
            }
        }

        /// <summary>
        /// This indicates the album that this track comes from.
        /// </summary>
        public string Album
        {
            get
            {
                return getString("©alb");
            }
        }

        /// <summary>
        /// This indicates a free text field to be used at the
        /// discretion of the encoder.
        /// </summary>
        public string Comment
        {
            get
            {
                return getString("©cmt");
            }
        }

        /// <summary>
        /// A <see cref="System.String"/> indicating the type of music
        /// of this track.
        /// </summary>
        /// <remarks>
        /// Typical <see cref="Genre"/> types can be found in the
        /// ID3v1 specification, however user genres can be set as well
        /// using whatever a user can enter in a free text field.
        /// </remarks>
        public string Genre
        {
            get
            {
                return getString("©gen");
            }
        }

        public string ISRC
        {
            get
            {
                return getString("ISRC");
            }
        }

        public string Lyrics
        {
            get
            {
                return getString("©lyr");
            }
        }

        public string Subtitle
        {
            get
            {
                return getString("tit3");
            }
        }

        public string AlbumArtist
        {
            get
            {
                // "aART" takes priority, and "alba" is read only when it is empty. SetAlbumArtist
                // writes only "aART", so setting an empty album artist makes this getter return
                // any "alba" value still present.
                string shopAlbumArtist = getString("aART");

                if (string.IsNullOrEmpty(shopAlbumArtist))
                    shopAlbumArtist = getString("alba");

                return shopAlbumArtist;
            }
        }

        public string Remix
        {
            get
            {
                return getString("remx");
            }
        }

        public string ArtistSortOrder
        {
            get
            {
                // Reads the first key, falling back to the second when it is empty. The setter
                // writes only the first key, so clearing it exposes the second key's value.
                // AlbumSortOrder and TitleSortOrder work the same way.
                string value = getString("soar");

                if (string.IsNullOrEmpty(value))
                {
                    value = getString("arso");
                }

                return value;
            }
        }

        public string AlbumSortOrder
        {
            get
            {
                string value = getString("soal");

                if (string.IsNullOrEmpty(value))
                {
                    value = getString("also");
                }

                return value;
            }
        }

        public string TitleSortOrder
        {
            get
            {
                string value = getString("sonm");

                if (string.IsNullOrEmpty(value))
                {
                    value = getString("tiso");
                }

                return value;
            }
        }

        public string BandOrchestra
        {
            get
            {
                return getString("orch");
            }
        }

        public string Biography
        {
            get
            {
                return getString("biog");
            }
        }

        public string Bpm
        {
            get
            {
                // Stored as an int16 atom, not as text. An absent or zero tempo reads as an empty
                // string.
                return getIntegerAsString("tmpo");
            }
        }

        /// <summary>
        /// Composer
        /// </summary>
        public string Composer
        {
            get
            {
                return getString("©wrt");
            }
        }

        /// <summary>
        /// Conductor
        /// </summary>
        public string Conductor
        {
            get
            {
                return getString("cond");
            }
        }

        /// <summary>
        /// Copyright Message
        /// </summary>
        public string Copyright
        {
            get
            {
                return getString("©cpy");
            }
        }

        public string EncodedBy
        {
            get
            {
                return getString("©enc");
            }
        }

        public string Lyricist
        {
            get
            {
                return getString("lyrt");
            }
        }

        public string Mood
        {
            get
            {
                return getString("mood");
            }
        }

        public string OriginalFilename
        {
            get
            {
                return getString("orfn");
            }
        }

        public string Preference
        {
            get
            {
                return getString("pref");
            }
        }

        public string Publisher
        {
            get
            {
                return getString("labl");
            }
        }

        public string Situation
        {
            get
            {
                return getString("situ");
            }
        }

        public string Studio
        {
            get
            {
                return getString("stud");
            }
        }

        public string Tempo
        {
            get
            {
                return getString("temp");
            }
        }

        public string OriginalTitle
        {
            get
            {
                return getString("otit");
            }
        }

        public string OriginalArtist
        {
            get
            {
                return getString("©ope");
            }
        }

        public string ArtistUrl
        {
            get
            {
                return getString("aurl");
            }
        }

        public string AudioFileUrl
        {
            get
            {
                return getString("furl");
            }
        }

        public string OriginalLyricist
        {
            get
            {
                return getString("olyr");
            }
        }

        public string Language
        {
            get
            {
                return getString("mlng");
            }
        }

        public string PartOfSeries
        {
            get
            {
                return getString("pose");
            }
        }

        public string Subtracks
        {
            get
            {
                return getString("sutr");
            }
        }

        public int CurrentTrack
        {
            get
            {
                // Reads the "trkn" atom again on each call and gives -1 when it is absent. The
                // other track and disc properties work the same way.
                return getTrack("trkn").Current;
            }
        }

        public int TotalTracks
        {
            get
            {
                return getTrack("trkn").Total;
            }
        }

        public int CurrentCd
        {
            get
            {
                return getTrack("disk").Current;
            }
        }

        public int TotalCds
        {
            get
            {
                return getTrack("disk").Total;
            }
        }

        private Id3V2POPMFrame findRating(string name)
        {
            // Exact, case-sensitive match on EMail. It returns null when no frame matches.
            return ratingsList.FirstOrDefault(k => k.EMail == name);
        }

        /// <summary>
        /// This returns a track rating value depending on the tag.
        /// </summary>
        /// <returns>
        /// an <see cref="System.Int32"/>.
        /// </returns>
        public int Rating
        {
            get
            {
                // Takes the value computed from the parsed rating frames first. Only when that
                // value is zero or below does it fall back to the "rati" int16 atom.
                int value = ImTagHelpers.GetRatingFromList(iimTagSettings, ratingsList);
                if (value <= 0)
                {
                    value = getInteger("rati");
                    // A "rati" value from 1 to 5 is scaled to the 0-255 range: 3 gives 153 and 5
                    // gives 255. Any other value is returned as stored, so an absent atom gives
                    // -1.
                    if (value >= 1 && value <= 5)
                        return value * 51;
                }
                return value;
            }
        }

        public IEnumerable<IId3V2POPMFrame> Ratings
        {
            // Returns the field's own list, which is cleared and refilled in place by each load,
            // not a snapshot.
            get { return ratingsList; }
        }

        public int Obscure
        {
            get
            {
                return getInteger("obsc");
            }
        }

        public ReleaseTypes ReleaseType
        {
            get
            {
                // An absent atom gives -1, which is cast to the enum whether or not that value is
                // one of its named members. Quality behaves the same way.
                return (ReleaseTypes)getInteger("rtyp");
            }
        }

        public TrackQuality Quality
        {
            get
            {
                return (TrackQuality)getInteger("qual");
            }
        }

        public string AlbumSubtitle
        {
            get
            {
                return getString("astt");
            }
        }

        public string Media
        {
            get
            {
                return getString("tmed");
            }
        }

        public string SoftwareSettings
        {
            get
            {
                return getString("©too");
            }
        }

        public string AlbumArtistSortOrder
        {
            get
            {
                return getString("soaa");
            }
        }

        public string CustomTagField1
        {
            get
            {
                // The mapped key is read first, and "hcf1" when it is empty. The other custom
                // fields follow this pattern, with "hcfx" as the fixed key for the tenth.
                string key = string.Empty;
                if (customFieldMapper != null)
                    key = customFieldMapper.CustomFieldMap1;
                return getCustomField("hcf1", key);
            }
        }
        public string CustomTagField2
        {
            get
            {
                string key = string.Empty;
                if (customFieldMapper != null)
                    key = customFieldMapper.CustomFieldMap2;
                return getCustomField("hcf2", key);
            }
        }
        public string CustomTagField3
        {
            get
            {
                string key = string.Empty;
                if (customFieldMapper != null)
                    key = customFieldMapper.CustomFieldMap3;
                return getCustomField("hcf3", key);
            }
        }
        public string CustomTagField4
        {
            get
            {
                string key = string.Empty;
                if (customFieldMapper != null)
                    key = customFieldMapper.CustomFieldMap4;
                return getCustomField("hcf4", key);
            }
        }
        public string CustomTagField5
        {
            get
            {
                string key = string.Empty;
                if (customFieldMapper != null)
                    key = customFieldMapper.CustomFieldMap5;
                return getCustomField("hcf5", key);
            }
        }
        public string CustomTagField6
        {
            get
            {
                string key = string.Empty;
                if (customFieldMapper != null)
                    key = customFieldMapper.CustomFieldMap6;
                return getCustomField("hcf6", key);
            }
        }
        public string CustomTagField7
        {
            get
            {
                string key = string.Empty;
                if (customFieldMapper != null)
                    key = customFieldMapper.CustomFieldMap7;
                return getCustomField("hcf7", key);
            }
        }
        public string CustomTagField8
        {
            get
            {
                string key = string.Empty;
                if (customFieldMapper != null)
                    key = customFieldMapper.CustomFieldMap8;
                return getCustomField("hcf8", key);
            }
        }
        public string CustomTagField9
        {
            get
            {
                string key = string.Empty;
                if (customFieldMapper != null)
                    key = customFieldMapper.CustomFieldMap9;
                return getCustomField("hcf9", key);
            }
        }
        public string CustomTagField10
        {
            get
            {
                string key = string.Empty;
                if (customFieldMapper != null)
                    key = customFieldMapper.CustomFieldMap10;
                return getCustomField("hcfx", key);
            }
        }

        public string InitialKey
        {
            get
            {
                return getString("tkey");
            }
        }

        public string Albumversion
        {
            get
            {
                return getString("alve");
            }
        }

        public string ContentGroupDescription
        {
            get
            {
                return getString("©grp");
            }
        }

        public string CommercialUrl
        {
            get
            {
                return getString("curl");
            }
        }

        public string RadioStationUrl
        {
            get
            {
                return getString("rurl");
            }
        }

        public string PublisherUrl
        {
            get
            {
                return getString("purl");
            }
        }

        public string InvolvedPeoples
        {
            get
            {
                return getString("tipl");
            }
        }

        public string MusicianCreditsList
        {
            get
            {
                return getString("tmcl");
            }
        }

        public string Owner
        {
            get
            {
                return getString("owne");
            }
        }

        public string ProducedNotice
        {
            get
            {
                return getString("pron");
            }
        }

        public string CatalogNumber
        {
            get
            {
                return getString("cat#");
            }
        }

        public string MultipleArtists
        {
            get
            {
                return getString("muar");
            }
        }

        public ImDate OriginalRecordingDate
        {
            get
            {
                return getDate("oyer");
            }
        }

        public ImDate RecordingDate
        {
            get
            {
                return getDate("©day");
            }
        }

        public ImDate TaggingTime
        {
            get
            {
                return new ImDate();
            }
        }

        public ImDate ReleaseDate
        {
            get
            {
                return getDate("rely");
            }
        }

        public string Puid
        {
            get
            {
                return getString("puid");
            }
        }

        public string MusicBrainzArtistId
        {
            // Looked up among the "----" atoms by Description text, not by a four-character key.
            // The next three properties use the same lookup with their own descriptions.
            get { return getCustom("MusicBrainz Artist Id"); }
        }

        public string MusicBrainzAlbumId
        {
            get { return getCustom("MusicBrainz Album Id"); }
        }

        public string MusicBrainzRecordingId
        {
            get { return getCustom("MusicBrainz Track Id"); }
        }

        public string AcoustIdFingerprint
        {
            get { return getCustom("Acoustid Fingerprint"); }
        }

        public string AcoustId
        {
            get { return string.Empty; }
        }

        public string AccurateRipId
        {
            get { return string.Empty; }
        }

        public List<ImPictureFrame> Pictures
        {
            get
            {
                // Flattens the picture children of every "covr" atom in list order. For example,
                // two "covr" atoms with one and two pictures give three frames. The cast requires
                // each "covr" atom to be a picture container.
                IEnumerable<M4ABaseTagAtom> pictureAtoms = atomList.Where(k => k.Key == "covr");
                List<ImPictureFrame> pictures = new List<ImPictureFrame>();
                foreach (M4ABaseTagAtom m4ABaseTagAtom in pictureAtoms)
                {
                    // Each container can hold several picture atoms, and each one becomes its own
                    // frame.
                    M4APictureContainerAtom m4APictureContainerAtom = (M4APictureContainerAtom)m4ABaseTagAtom;
                    foreach (M4APictureAtom m4APictureAtom in m4APictureContainerAtom.AtomList)
                    {
                        ImPictureFrame frame = m4APictureAtom.MapToImPictureFrame();
                        pictures.Add(frame);
                    }
                }
                return pictures;
            }
        }

        private void setString(string key, string content)
        {
            // Updates the first atom with this key through the base Content property, whatever its
            // type. Otherwise it appends a new text atom, even for empty content. Whether an empty
            // atom is saved depends on its Exists value, because SaveToStream filters on it.
            M4ABaseTagAtom m4ABaseTagAtom = atomList.FirstOrDefault(k => k.Key == key);
            if (m4ABaseTagAtom != null)
                m4ABaseTagAtom.Content = content;
            else
            {
                M4ATextTagAtom m4ATextTagAtom = new M4ATextTagAtom(key);
                m4ATextTagAtom.Content = content;
                atomList.Add(m4ATextTagAtom);
            }
        }

        private void setCustom(string key, string content)
        {
            // Updates the first "----" atom with a matching Description. Setting empty content on
            // an existing atom keeps the atom in the list with empty content.
            IEnumerable<M4ABaseTagAtom> customAtoms = atomList.Where(k => k.Key == "----");
            M4ACustomTagAtom m4ACustomTagAtom = null;

            foreach (M4ABaseTagAtom m4ABaseTagAtom in customAtoms)
            {
                if (m4ABaseTagAtom is M4ACustomTagAtom)
                {
                    if (((M4ACustomTagAtom)m4ABaseTagAtom).Description == key)
                    {
                        m4ACustomTagAtom = (M4ACustomTagAtom)m4ABaseTagAtom;
                        m4ACustomTagAtom.Content = content;
                        break;
                    }
                }
            }

            // A new custom atom is created only for non-empty content, so clearing a field that
            // was never set adds nothing.
            if (m4ACustomTagAtom == null && !string.IsNullOrEmpty(content))
            {
                // New custom atoms are placed in the "com.apple.iTunes" namespace, with the field
                // name as Description.
                m4ACustomTagAtom = new M4ACustomTagAtom("----") { Namespace = "com.apple.iTunes", Description = key };
                m4ACustomTagAtom.Content = content;
                atomList.Add(m4ACustomTagAtom);
            }
        }

        private void setInteger(string key, int content)
        {
            // The value is truncated to 16 bits without a range check. For example, 70000 becomes
            // 4464, and 40000 becomes -25536, which the getters treat as missing.
            M4ABaseTagAtom m4ABaseTagAtom = atomList.FirstOrDefault(k => k.Key == key);
            if (m4ABaseTagAtom != null)
                m4ABaseTagAtom.Int16Value = (short)content;
            else
            {
                M4AInt16TagAtom m4AInt16TagAtom = new M4AInt16TagAtom(key);
                m4AInt16TagAtom.Int16Value = (short)content;
                atomList.Add(m4AInt16TagAtom);
            }
        }

        private void setTrack(string key, ImTrackNumber track)
        {
            // Both numbers are truncated to 16 bits. Updating an existing atom keeps its place in
            // the list, while a new one is appended and therefore written after the atoms already
            // loaded.
            M4ABaseTagAtom m4ABaseTagAtom = atomList.FirstOrDefault(k => k.Key == key);
            if (m4ABaseTagAtom != null)
            {
                M4ATrackTagAtom m4ATrackTag = (M4ATrackTagAtom)m4ABaseTagAtom;
                m4ATrackTag.Current = (short)track.Current;
                m4ATrackTag.Total = (short)track.Total;
            }
            else
            {
                M4ATrackTagAtom m4ATrackTag = new M4ATrackTagAtom(key);
                m4ATrackTag.Current = (short)track.Current;
                m4ATrackTag.Total = (short)track.Total;
                atomList.Add(m4ATrackTag);
            }
        }

        public void SetArtist(string artist)
        {
            setString("©ART", artist);
        }

        public void SetTitle(string title)
        {
            setString("©nam", title);
        }

        public void SetAlbum(string album)
        {
            setString("©alb", album);
        }

        public void SetComment(string comment)
        {
            setString("©cmt", comment);
        }

        public void SetGenre(string genre)
        {
            setString("©gen", genre);
        }

        public void SetISRC(string isrc)
        {
            setString("ISRC", isrc);
        }

        public void SetLyrics(string lyrics)
        {
            setString("©lyr", lyrics);
        }

        public void SetSubtitle(string subtitle)
        {
            setString("tit3", subtitle);
        }

        public void SetAlbumArtist(string albumArtist)
        {
            // Writes only "aART", while the getter falls back to "alba" when "aART" is empty.
            setString("aART", albumArtist);
        }

        public void SetRemix(string remix)
        {
            setString("remx", remix);
        }

        public void SetArtistSortOrder(string artistSortOrder)
        {
            // Writes only "soar". The getter falls back to "arso" when "soar" is empty.
            setString("soar", artistSortOrder);
        }

        public void SetAlbumSortOrder(string albumSortOrder)
        {
            setString("soal", albumSortOrder);
        }

        public void SetTitleSortOrder(string titleSortOrder)
        {
            setString("sonm", titleSortOrder);
        }

        public void SetBandOrchestra(string bandOrchestra)
        {
            setString("orch", bandOrchestra);
        }

        public void SetBiography(string biography)
        {
            setString("biog", biography);
        }

        public void SetBpm(string bpm)
        {
            // Text that is not a whole number stores 0. For example, "120.5" and "" both store 0,
            // which Bpm then reads back as an empty string.
            int ibpm = 0;
            int.TryParse(bpm, out ibpm);
            setInteger("tmpo", ibpm);
        }

        public void SetComposer(string composer)
        {
            setString("©wrt", composer);
        }

        public void SetConductor(string conductor)
        {
            setString("cond", conductor);
        }

        public void SetCopyright(string copyright)
        {
            setString("©cpy", copyright);
        }

        public void SetEncodedBy(string encodedBy)
        {
            setString("©enc", encodedBy);
        }

        public void SetLyricist(string lyricist)
        {
            setString("lyrt", lyricist);
        }

        public void SetMood(string mood)
        {
            setString("mood", mood);
        }

        public void SetOriginalFilename(string originalFilename)
        {
            setString("orfn", originalFilename);
        }

        public void SetPreference(string preference)
        {
            setString("pref", preference);
        }

        public void SetPublisher(string publisher)
        {
            setString("labl", publisher);
        }

        public void SetSituation(string situation)
        {
            setString("situ", situation);
        }

        public void SetStudio(string studio)
        {
            setString("stud", studio);
        }

        public void SetTempo(string tempo)
        {
            setString("temp", tempo);
        }

        public void SetOriginalTitle(string originalTitle)
        {
            setString("otit", originalTitle);
        }

        public void SetOriginalArtist(string originalArtist)
        {
            setString("©ope", originalArtist);
        }

        public void SetArtistUrl(string artistUrl)
        {
            setString("aurl", artistUrl);
        }

        public void SetAudioFileUrl(string audioFileUrl)
        {
            setString("furl", audioFileUrl);
        }

        public void SetOriginalLyricist(string originalLyricist)
        {
            setString("olyr", originalLyricist);
        }

        public void SetLanguage(string language)
        {
            setString("mlng", language);
        }

        public void SetPartOfSeries(string partOfSeries)
        {
            setString("pose", partOfSeries);
        }

        public void SetSubtracks(string subtracks)
        {
            setString("sutr", subtracks);
        }

        public void SetTrack(ImTrackNumber track)
        {
            setTrack("trkn", track);
        }

        public void SetCD(ImTrackNumber cd)
        {
            setTrack("disk", cd);
        }

        public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
        {
            // Builds "email=rating" pairs joined by ';', the format that convertRatings parses.
            // For example, frames (a, 196) and (b, 64) give "a=196;b=64". Only the "h2ra" text
            // changes, so Rating and Ratings show the new values after the next load.
            string toSave = string.Empty;
            foreach (IId3V2POPMFrame m in ratings) 
            {
                toSave += string.Format("{0}={1}", m.EMail, m.Rating);
                toSave += ";";
            }
            // Removes the trailing ';' left by the loop. An empty sequence leaves the string
            // empty, and that empty string is still stored.
            if (!string.IsNullOrEmpty(toSave))
                toSave = toSave.Substring(0, toSave.Length - 1);
            setString("h2ra", toSave);
        }

        public void SetObscure(int obscure)
        {
            // The value is stored as an int16 and truncated to 16 bits. The next two setters store
            // their enum values the same way.
            setInteger("obsc", obscure);
        }

        public void SetReleaseType(ReleaseTypes releaseType)
        {
            setInteger("rtyp", (int)releaseType);
        }

        public void SetQuality(TrackQuality quality)
        {
            setInteger("qual", (int)quality);
        }

        public void SetAlbumSubtitle(string albumSubtitle)
        {
            setString("astt", albumSubtitle);
        }

        public void SetMedia(string media)
        {
            setString("tmed", media);
        }

        public void SetSoftwareSettings(string softwareSettings)
        {
            setString("©too", softwareSettings);
        }

        public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
        {
            setString("soaa", albumArtistSortOrder);
        }

        public void SetCustomTagField1(string customTagField1)
        {
            string key = "hcf1";
            // The mapped key replaces "hcf1" when it is set, so the value goes to the key that the
            // getter reads first. The other custom field setters work the same way.
            if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap1))
                key = customFieldMapper.CustomFieldMap1;
            // Example: with the mapping set to "xyz1" and "hcf1" holding "old",
            // SetCustomTagField1("") writes "" to "xyz1". CustomTagField1 then falls back and
            // returns "old".
            setString(key, customTagField1);
        }

        public void SetCustomTagField2(string customTagField2)
        {
            string key = "hcf2";
            if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap2))
                key = customFieldMapper.CustomFieldMap2;
            setString(key, customTagField2);
        }

        public void SetCustomTagField3(string customTagField3)
        {
            string key = "hcf3";
            if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap3))
                key = customFieldMapper.CustomFieldMap3;
            setString(key, customTagField3);
        }

        public void SetCustomTagField4(string customTagField4)
        {
            string key = "hcf4";
            if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap4))
                key = customFieldMapper.CustomFieldMap4;
            setString(key, customTagField4);
        }

        public void SetCustomTagField5(string customTagField5)
        {
            string key = "hcf5";
            if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap5))
                key = customFieldMapper.CustomFieldMap5;
            setString(key, customTagField5);
        }

        public void SetCustomTagField6(string customTagField6)
        {
            string key = "hcf6";
            if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap6))
                key = customFieldMapper.CustomFieldMap6;
            setString(key, customTagField6);
        }

        public void SetCustomTagField7(string customTagField7)
        {
            string key = "hcf7";
            if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap7))
                key = customFieldMapper.CustomFieldMap7;
            setString(key, customTagField7);
        }

        public void SetCustomTagField8(string customTagField8)
        {
            string key = "hcf8";
            if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap8))
                key = customFieldMapper.CustomFieldMap8;
            setString(key, customTagField8);
        }

        public void SetCustomTagField9(string customTagField9)
        {
            string key = "hcf9";
            if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap9))
                key = customFieldMapper.CustomFieldMap9;
            setString(key, customTagField9);
        }

        public void SetCustomTagField10(string customTagField10)
        {
            string key = "hcfx";
            if (customFieldMapper != null && !string.IsNullOrEmpty(customFieldMapper.CustomFieldMap10))
                key = customFieldMapper.CustomFieldMap10;
            setString(key, customTagField10);
        }

        public void SetInitialKey(string initialKey)
        {
            setString("tkey", initialKey);
        }

        public void SetAlbumversion(string albumversion)
        {
            setString("alve", albumversion);
        }

        public void SetContentGroupDescription(string contentGroupDescription)
        {
            setString("©grp", contentGroupDescription);
        }

        public void SetCommercialUrl(string commercialUrl)
        {
            setString("curl", commercialUrl);
        }

        public void SetRadioStationUrl(string radioStationUrl)
        {
            setString("rurl", radioStationUrl);
        }

        public void SetPublisherUrl(string publisherUrl)
        {
            setString("purl", publisherUrl);
        }

        public void SetInvolvedPeoples(string involvedPeoples)
        {
            setString("tipl", involvedPeoples);
        }

        public void SetMusicianCreditsList(string musicianCreditsList)
        {
            setString("tmcl", musicianCreditsList);
        }

        public void SetOwner(string owner)
        {
            setString("owne", owner);
        }

        public void SetProducedNotice(string producedNotice)
        {
            setString("pron", producedNotice);
        }

        public void SetCatalogNumber(string catalogNumber)
        {
            setString("cat#", catalogNumber);
        }

        public void SetMultipleArtists(string multipleArtists)
        {
            setString("muar", multipleArtists);
        }

        public void SetOriginalRecordingDate(ImDate originalRecordingDate)
        {
            // The date is converted to text by ImTagHelpers and stored as an ordinary text atom,
            // which getDate later parses. The next two date setters do the same.
            setString("oyer", ImTagHelpers.GetDateTimeStringForSave(originalRecordingDate));
        }

        public void SetRecordingDate(ImDate recordingDate)
        {
            setString("©day", ImTagHelpers.GetDateTimeStringForSave(recordingDate));
        }

        public void SetTaggingTime(ImDate taggingTime)
        {
        }

        public void SetReleaseDate(ImDate releaseDate)
        {
            setString("rely", ImTagHelpers.GetDateTimeStringForSave(releaseDate));
        }

        public void SetPuid(string puid)
        {
            setString("puid", puid);
        }

        public void SetMusicBrainzArtistId(string musicBrainzArtistId)
        {
            // Stored as a "----" custom atom with this Description, and read back by
            // MusicBrainzArtistId through the same text.
            setCustom("MusicBrainz Artist Id", musicBrainzArtistId);
        }

        public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
        {
            setCustom("MusicBrainz Album Id", musicBrainzAlbumId);
        }

        public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
        {
            setCustom("MusicBrainz Track Id", musicBrainzRecordingId);
        }

        public void SetAcoustIdFingerprint(string acoustIdFingerprint)
        {
            setCustom("Acoustid Fingerprint", acoustIdFingerprint);
        }

        public void SetAcoustId(string acoustId)
        {
        }

        public void SetAccurateRipId(string accurateRipId)
        {
        }

        public void SetPictures(List<ImPictureFrame> pictures)
        {
            // Replaces all pictures. Every "covr" atom is removed first, so an empty list leaves
            // the tag without pictures. A null list throws only after that removal has happened.
            atomList.RemoveAll(k => k.Key == "covr");
            foreach (ImPictureFrame p in pictures)
            {
                // Each picture gets its own "covr" container with a single "data" child, appended
                // at the end of the list and therefore saved after the atoms already present.
                M4APictureContainerAtom m4APictureContainerAtom = new M4APictureContainerAtom("covr");
                M4APictureAtom atom = new M4APictureAtom("data");
                atom.MapFromIMPictureFrame(p);
                m4APictureContainerAtom.AtomList.Add(atom);
                atomList.Add(m4APictureContainerAtom);
            }
        }

        /// <summary>
        /// This returns all frames
        /// </summary>
        public List<PlainTagFrame> Frames
        {
            get
            {
                // Builds one frame per atom, in list order, for atoms that match one of the type
                // checks below. Each frame takes the atom's key and Content. Atoms of any other
                // type are left out. Repeated keys give repeated frames.
                List<PlainTagFrame> ans = new List<PlainTagFrame>();
                foreach (M4ABaseTagAtom m4ABaseTagAtom in atomList)
                {
                    if (m4ABaseTagAtom is M4ATextTagAtom)
                    {
                        M4ATextTagAtom textTagAtom = (M4ATextTagAtom)m4ABaseTagAtom;
                        ans.Add(new PlainTagFrame(textTagAtom.Key, textTagAtom.Content, false));
                    }
                    else if (m4ABaseTagAtom is M4AInt16TagAtom)
                    {
                        M4AInt16TagAtom int16TagAtom = (M4AInt16TagAtom)m4ABaseTagAtom;
                        ans.Add(new PlainTagFrame(int16TagAtom.Key, int16TagAtom.Content, false));
                    }
                    else if (m4ABaseTagAtom is M4ATrackTagAtom)
                    {
                        M4ATrackTagAtom trackTagAtom = (M4ATrackTagAtom)m4ABaseTagAtom;
                        ans.Add(new PlainTagFrame(trackTagAtom.Key, trackTagAtom.Content, false));
                    }
                    else if (m4ABaseTagAtom is M4ABooleanTagAtom)
                    {
                        M4ABooleanTagAtom booleanTagAtom = (M4ABooleanTagAtom)m4ABaseTagAtom;
                        ans.Add(new PlainTagFrame(booleanTagAtom.Key, booleanTagAtom.Content, false));
                    }
                    else if (m4ABaseTagAtom is M4APictureAtom)
                    {
                        M4APictureAtom pictureTagAtom = (M4APictureAtom)m4ABaseTagAtom;
                        ans.Add(new PlainTagFrame(pictureTagAtom.Key, pictureTagAtom.Content, false));
                    }
                    else if (m4ABaseTagAtom is M4ACustomTagAtom)
                    {
                        M4ACustomTagAtom customTagAtom = (M4ACustomTagAtom)m4ABaseTagAtom;
                        ans.Add(new PlainTagFrame(customTagAtom.Key, customTagAtom.Content, false));
                    }
                    else if (m4ABaseTagAtom is M4AUnknownTagAtom)
                    {
                        M4AUnknownTagAtom unknownTagAtom = (M4AUnknownTagAtom)m4ABaseTagAtom;
                        ans.Add(new PlainTagFrame(unknownTagAtom.Key, unknownTagAtom.Content, false));
                    }
                }
                return ans;
            }
        }
    }
}
