/*
 * Checks an audio file for damage and builds a report for it. Files ending in .fla or .flac are
 * tested by running an external flac.exe. Every other file is loaded through the ZalreLia audio
 * library and then walked frame by frame as MPEG audio. CheckFile runs the MPEG path in a fixed
 * order: leading-data check, VBR length check, the frame walk in processHeaders, summarizeData,
 * and finally the localized overview lists, each later step reading flags the earlier ones set on
 * the shared MpegInfoClass. The bitrateList field carries per-frame bitrates from the frame walk
 * into getTimeToError and summarizeData, so calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Helium.App.Helpers;
using Helium.App.Models.Helpers;
using Helium.Core.Utils;
using ZalreLia;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.App.Classes
{
    /// <summary>
    /// Builds one MpegInfoClass per CheckFile call; MpegErrorScore grows by 1 for minor findings
    /// and by 100 for serious ones.
    /// </summary>
    public class MPEGChecker

    {
        ///  <summary>
        /// Sum of error items that lead to bad sound report.
        /// </summary>
        public const int BAD_SCORE = 8;


        ///  <summary>
        /// this value of score (or sum) will result in "medium" mpeg_sync_error.
        /// </summary>
        public const int MID_SYNC_ERROR = 2;
        // mpeg_sync_error is said to be "bad" when sum of these errors exceeds this value.
        public const int MAX_SYNC_ERROR = 8;
        /// <summary>
        /// Bitrate of every counted frame in bits per second (the frame's kbps value times 1000).
        /// Cleared at the start of each frame walk and read afterwards by getTimeToError and
        /// summarizeData.
        /// </summary>
        private readonly List<int> bitrateList = new List<int>();
        /// <summary>
        /// Inclusive on both ends, so a value exactly equal to start or end counts as in range.
        /// </summary>
        private bool isInRange(double value, double start, double end)
        {
            if (value >= start && value <= end)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Estimates the playing time from the byte size of the audio and the header bitrate, and
        /// flags IncorrectVbr when it differs from the decoded Duration by more than 20 seconds.
        /// CheckFile calls it only for VBR files, and summarizeData later adds 100 to the score
        /// when the flag is set.
        /// </summary>
        private void checkLengthSizeMatches(IMAudioFile af, MpegInfoClass mpegInfo)
        {
            // Bytes that are tags rather than audio are subtracted from FileSize before the time
            // is estimated.
            long tagsSize = af.Id3V2Tag.Size;
            if (af.Id3V1Tag.Exists)
            {
                // An ID3v1 tag always occupies a fixed 128 bytes at the end of the file.
                tagsSize += 128;
            }

            tagsSize += af.Lyrics3Tag.Size;
            double calcduration;
            // A zero bitrate would divide by zero, so 80 kbps is assumed instead.
            if (mpegInfo.Bitrate == 0)
            {
                calcduration = (mpegInfo.FileSize - tagsSize) * 8 / 80.0 / 1000.0;
            }
            else
            {
                // Bytes times 8 gives bits, and dividing by kbps and then by 1000 gives seconds.
                // Example: 5,000,000 audio bytes at 160 kbps gives 40,000,000 / 160 / 1000 = 250
                // s.
                calcduration = (mpegInfo.FileSize - tagsSize) * 8 / mpegInfo.Bitrate / 1000.0;
            }

            // With a decoded Duration of 240 s the allowed window is 220 to 260 s, so the 250 s
            // estimate above is accepted.
            var incorrect = !isInRange(calcduration, mpegInfo.Duration - 20, mpegInfo.Duration + 20);
           mpegInfo.IncorrectVbr = incorrect;

        }

        /// <summary>
        /// Returns true when every byte from incorrectStartPosition up to, but not including,
        /// startPos is zero. It leaves the stream positioned at the first non-zero byte it read, or
        /// at startPos.
        /// </summary>
        private bool checkIfLeadingDataContainsPaddingOnly(Stream fs, long startPos, long incorrectStartPosition)
        {
            // Seeks first, so the caller's stream position is overwritten.
            fs.Position = incorrectStartPosition;
            while (fs.Position < startPos)
            {
                if (fs.ReadByte() != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Converts a byte position into an approximate playback second for a sync error, using the
        /// average bitrate of the frames counted so far in this walk.
        /// </summary>
        private int getTimeToError(int position, IMAudioFile af)
        {
            double calcduration = 0;
            //bitrate calc
            double brate = 0;
            double maybebrate = 0;
            // Entries are in bits per second, so dividing by 1000 sums them as kbps.
            foreach (int abr in bitrateList)
            {
                maybebrate = (double)abr / 1000;
                brate += maybebrate;

            }
            if (bitrateList.Count == 0)
            {
                brate = 0;
            }
            else
            {
                // The average covers only frames already seen, so early errors are timed with a
                // bitrate taken from just the first few frames.
                brate = brate / bitrateList.Count;
            }
            //end bitrate calc
            maybebrate = brate;
            if (maybebrate == 0)
            {
                calcduration = 0;
            }
            else
            {
                // Bytes times 8 divided by kbps and by 1000 gives seconds. Example: position
                // 1,000,000 at an average of 128 kbps gives 8,000,000 / 128 / 1000 = 62.5 s, which
                // is truncated to 62 and then reduced to 60.
                calcduration = (position * 8) / maybebrate / 1000;
            }
            int fixedSeconds = (int)Math.Truncate(calcduration); //so we round down
            // Caps the estimate at the file's reported duration when audio properties are
            // available.
            if (af.GetAudioProperties != null && fixedSeconds > af.GetAudioProperties.Duration)
            {
                fixedSeconds = (int)af.GetAudioProperties.Duration;
            }
            // Anything at 2 seconds or below becomes 0, so the result is never negative.
            if (fixedSeconds > 2)
            {
                fixedSeconds = fixedSeconds - 2; //a little offset to compensate for errors.
            }
            else
            {
                fixedSeconds = 0;
            }

            return fixedSeconds;

        }
        /// <summary>
        /// Walks the audio region from AudioStartPosition to AudioEndPosition one frame at a time.
        /// It fills bitrateList and ErrorList, records the first and last sync positions, and
        /// returns the number of valid frame headers found.
        /// </summary>
        private long processHeaders(Stream fs, MpegInfoClass mpegInfo, IMAudioFile af)
        {
            fs.Position = mpegInfo.AudioStartPosition;
            int errorCount = 0;
            long pos = 0;
            // Cleared here because the list is shared state left over from any earlier call.
            bitrateList.Clear();
            MpegFrame frame = new MpegFrame();
            // True until the first valid frame; only that frame is probed for VBRI, Xing and LAME
            // headers.
            bool isVbrChecked = true;
            int totalSyncs = 0;
            bool firstSyncChecked = false;
            bool syncErrorOnLastCheck = false;

            mpegInfo.ErrorList.Clear();
            while (fs.Position < mpegInfo.AudioEndPosition)
            {
                pos = fs.Position;
                frame.ReadFromStream(fs);
                if (frame.IsValid)
                {
                    // The Xing, LAME and VBRI probes read further into the stream. Their results
                    // are copied to mpegInfo once, from the first valid frame only.
                    if (isVbrChecked)
                    {
                        //don't run this every sync
                        isVbrChecked = false;
                        frame.ReadVbri(fs);
                        frame.ReadXing(fs);
                        frame.ReadLame(fs);
                        if (frame.IsXing)
                        {
                            mpegInfo.BrokenXing = frame.ErrorInXingHeader;
                        }
                        else
                        {
                            mpegInfo.BrokenXing = false;
                        }

                        mpegInfo.XingEnd = frame.XingEndPos;
                        mpegInfo.XingExpectedOffset = frame.ExpectedXingOffset;
                        //special case for Xing Vbr maybe missing lame header
                        if (mpegInfo.IsVbr && frame.IsXing && !frame.IsLame && !frame.IsVbri)
                        {
                            // A VBR file whose first frame has a Xing header but neither a LAME
                            // nor a VBRI header is labelled as Xing-encoded.
                            mpegInfo.VendorId = "Xing";
                        }
                    }

                    totalSyncs++;
                    // A frame carrying both Xing and LAME headers is an info frame. It is still
                    // counted in totalSyncs, but it contributes no bitrate and does not set
                    // FirstSyncPos.
                    if (!frame.IsXing || !frame.IsLame)
                    {

                        if (!firstSyncChecked)
                        {

                            firstSyncChecked = true;
                            // Taken after the header read, so the value lies past the frame's
                            // start; LastSyncPos below subtracts 4 for the same reason.
                            mpegInfo.FirstSyncPos = (int)fs.Position;
                        }
                        if (frame.FrameLength > 0.0)
                        {
                            // Steps back over the 4 header bytes just read and skips the whole
                            // frame, landing on where the next header is expected.
                            fs.Position = fs.Position - 4 + (int)frame.FrameLength;
                        }
                        if (frame.Bitrate > 0)
                        {
                            bitrateList.Add(frame.Bitrate * 1000);
                        }
                    }
                    else
                    {
                        // The VBR probes moved the stream, so the frame start saved in pos is
                        // restored before the frame is skipped.
                        fs.Position = pos; //trust IsXING, don't move.

                        if (frame.FrameLength > 0)
                        {
                            fs.Position += (int)frame.FrameLength;
                        }
                    }

                    // Resetting after a valid frame lets the next run of invalid reads produce a
                    // new error entry.
                    syncErrorOnLastCheck = false;
                }
                else
                {
                    // Only the first invalid read of a consecutive run is recorded. Blank reads,
                    // reads before any valid frame and reads within the last 4 bytes of the file
                    // are never recorded.
                    if (!syncErrorOnLastCheck && !frame.IsBlank && firstSyncChecked && fs.Position < fs.Length - 4)
                    {
                        //lots of errors in last 128 bytes, assume these are last 128 bytes of file correctly
                        if (frame.IsId3V1TagHead && af.Id3V1Tag.Exists)
                        {
                            // An ID3v1 header is expected only in the last 128 bytes of the file;
                            // one found anywhere else is reported as a second ID3v1 tag.
                            long calcPosition = fs.Length - 128;
                            if (fs.Position - 4 != calcPosition)
                            {
                                mpegInfo.ContainsDoubleId3v1Tags = true;
                                mpegInfo.DoubleId3v1Position = (int)fs.Position - 4;
                            }
                            else
                            {
                                mpegInfo.ContainsDoubleId3v1Tags = false;
                            }
                        }

                        // Counts recorded errors across the whole walk, not within one run of bad
                        // data.
                        errorCount++;
                        string errorRank = "";
                        // With MID_SYNC_ERROR 2 and MAX_SYNC_ERROR 8, the first error is ranked
                        // low, the 2nd through 7th medium, and the 8th onward high.
                        if (errorCount < MPEGChecker.MID_SYNC_ERROR)
                        {
                            errorRank = "low";
                        }
                        else if (errorCount < MPEGChecker.MAX_SYNC_ERROR)
                        {
                            errorRank = "medium";
                        }
                        else
                        {
                            errorRank = "high";
                        }

                        mpegInfo.ErrorList.Add(new MpegSyncError
                        {
                            Position = (int)fs.Position,
                            ErrorScrore = errorRank,
                            SyncNumber = totalSyncs,
                            TimeOffset = getTimeToError((int)fs.Position, af)
                        });

                        mpegInfo.MpegErrorScore += 1;
                    }

                    syncErrorOnLastCheck = true;
                    // Stops the walk when the end of the audio is reached or when the read did not
                    // advance the stream, which would otherwise loop forever.
                    if (fs.Position >= mpegInfo.AudioEndPosition || fs.Position == pos)
                    {
                        break;
                    }
                }
            }

            // Minus 4 steps back over the header read that ended the loop.
            mpegInfo.LastSyncPos = fs.Position - 4;
            return totalSyncs;
        }
        /// <summary>
        /// Turns bitrateList into a histogram of kbps values and an average bitrate, decides
        /// whether the file looks like undetected VBR or holds no frames, and adds 100-point
        /// penalties for the structural findings. It must run after processHeaders and after the
        /// leading-data and VBR checks, whose flags it reads.
        /// </summary>
        private void summarizeData(MpegInfoClass mpegInfo)
        {
            mpegInfo.NullFile = false;
            mpegInfo.NumberItems.Clear();
            double avgbr = 0;
            int bit;
            foreach (int abr in bitrateList)
            {
                // Integer division back to kbps, so every histogram key is a whole kbps value.
                bit = abr / 1000;
                MpegInfoNumberItem numItem = mpegInfo.NumberItems.FirstOrDefault(x => x.Number == bit);
                if (numItem == null)
                {
                    mpegInfo.NumberItems.Add(
                        new MpegInfoNumberItem
                        {
                            Count = 1,
                            Number = bit
                        }
                    );
                }
                else
                {
                    numItem.Count++;
                }

                avgbr += bit;
            }

            if (bitrateList.Count == 0)
            {
                avgbr = 0;
            }
            else
            {
                avgbr = avgbr / bitrateList.Count;
            }

            mpegInfo.CalculatedBitrate = (int)avgbr;
            // Sorted by frequency first so index 0 is the most common bitrate; the list is sorted
            // by bitrate value again afterwards for display.
            mpegInfo.NumberItems = mpegInfo.NumberItems.OrderByDescending(x => x.Count).ToList();
            if (mpegInfo.NumberItems.Count > 0)
            {
                double percentOfTotal = mpegInfo.NumberItems[0].PercentOf(bitrateList.Count);
                // More than one distinct bitrate, with the most common one at no more than 99
                // percent of the counted frames, in a file whose header does not mark it as VBR.
                mpegInfo.IsVBRButNotDetected = mpegInfo.NumberItems.Count > 1 && percentOfTotal <= 99 && !mpegInfo.IsVbr;
                mpegInfo.NumberItems = mpegInfo.NumberItems.OrderBy(x => x.Number).ToList();
            }
            else
            {
                mpegInfo.IsVBRButNotDetected = false;
                // No counted frames marks the file as null, unless the leading-data branch in
                // CheckFile has already set SpecialFlagSet.
                if (!mpegInfo.SpecialFlagSet)
                {
                    mpegInfo.NullFile = true;
                }
            }

            // The 100-point penalty needs more than three distinct bitrates, so a file with only
            // two or three bitrates is reported but not penalized here.
            if (mpegInfo.IsVBRButNotDetected && mpegInfo.NumberItems.Count > 3)
            {
                mpegInfo.MpegErrorScore += 100;
            }

            if (mpegInfo.IncorrectVbr)
            {
                mpegInfo.MpegErrorScore += 100;
            }

            if (mpegInfo.NumberItems.Count == 0)
            {
                mpegInfo.MpegErrorScore += 100;
            }

            if (mpegInfo.BrokenXing)
            {
                mpegInfo.MpegErrorScore += 100;
            }
        }


        /// <summary>
        /// Main entry point. Returns a fully populated MpegInfoClass for an MPEG file, or the
        /// result of the FLAC test for .fla and .flac files.
        /// </summary>
        public MpegInfoClass CheckFile(string filename)
        {
            string ext = Path.GetExtension(filename).ToLowerInvariant();
            // Chosen by file extension alone; file contents are not inspected for this choice.
            if (ext.Equals(".fla", StringComparison.InvariantCultureIgnoreCase) ||
                    ext.Equals(".flac", StringComparison.InvariantCultureIgnoreCase))
            {

                return testFlacFile(filename);
            }

            // Tag sizes, audio start and end positions, and the decoded first frame all come from
            // this library object. Later steps read those values from both af and mpegInfo.
            IMAudioFile af = AudioFileFactory.GetInstance();
            af.LoadFile(filename,false);
            MpegInfoClass mpegInfo = new MpegInfoClass();
            mpegInfo.HasIncorrectApicMime = af.HasIncorrectApicMime;

            mpegInfo.Frame = af.MpegAudioFile.Frame;
            mpegInfo.VbrFrame = af.MpegAudioFile.VbrFrame;

            mpegInfo.BadApe = af.APEv2Tag.Exists && !af.ValidApeHeader;
            mpegInfo.Filename = filename;
            mpegInfo.MpegErrorScore = 0;
            mpegInfo.HasDuplicateId3v2 = af.HasDoubleId3v2Tags;
            // Opened with FileShare.ReadWrite so the check can run while another process still has
            // the file open for writing.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                long fileLength = fs.Length;
                // Prefers the file size reported by the audio library and falls back to the stream
                // length.
                if (af.GetAudioProperties != null)
                {
                    mpegInfo.FileSize = af.GetAudioProperties.FileSize;
                }
                else
                {
                    mpegInfo.FileSize = fileLength;
                }

                mpegInfo.AudioStartPosition = af.AudioStartPosition;
                mpegInfo.AudioEndPosition = af.AudioEndPosition;
                fs.Position = mpegInfo.AudioStartPosition;
                // Decode2 sets StartPosition to where it found the first frame sync. It may lie
                // later than AudioStartPosition when junk or padding precedes the audio.
                mpegInfo.Decode2(fs, af.Id3V2Tag.Size, af.Id3V1Tag.Exists);

                long syncStartPos = mpegInfo.StartPosition;
                mpegInfo.BadLeadingData = false;
                
                // A gap made only of zero bytes is accepted as padding, and StartPosition keeps
                // the sync position. Any non-zero byte marks the leading data as bad.
                if (syncStartPos != mpegInfo.AudioStartPosition)
                {
                    bool startsWithSilence = checkIfLeadingDataContainsPaddingOnly(fs, syncStartPos, mpegInfo.AudioStartPosition);
                    mpegInfo.BadLeadingData = !startsWithSilence;

                    if (mpegInfo.BadLeadingData)
                    {
                        mpegInfo.ActualStartPosition = (int)syncStartPos;
                        // Bad leading data under 16 KiB costs 100 points, and a larger gap costs 1
                        // point.
                        if (syncStartPos - mpegInfo.AudioStartPosition < 16 * 1024)
                        {
                            mpegInfo.MpegErrorScore += 100;
                        }
                        else
                        {
                            mpegInfo.MpegErrorScore += 1;
                        }
                    }
                    else
                    {
                        mpegInfo.StartPosition = syncStartPos;
                    }
                }

                mpegInfo.SpecialFlagSet = false;
                // A second leading-data check, run only for .mp3 files the audio library could not
                // identify. When it sets the flag, the file is kept from being reported as null.
                if (ext == ".mp3" && af.ActiveFileType == ZalreLia.Abstractions.Types.AudioFileTypes.Unknown)
                {
                    bool startsWithSilence = checkIfLeadingDataContainsPaddingOnly(fs, syncStartPos, mpegInfo.AudioStartPosition);
                    mpegInfo.BadLeadingData = startsWithSilence;

                    if (mpegInfo.BadLeadingData)
                    {
                        mpegInfo.ActualStartPosition = (int)syncStartPos;
                        if (syncStartPos - mpegInfo.AudioStartPosition < 16 * 1024)
                        {
                            mpegInfo.MpegErrorScore += 100;
                        }
                        else
                        {
                            mpegInfo.MpegErrorScore += 1;
                        }

                        mpegInfo.NullFile = false;
                        mpegInfo.SpecialFlagSet = true;
                    }
                }

                // Reset first so that only checkLengthSizeMatches can set it, and only for VBR
                // files.
                mpegInfo.IncorrectVbr = false;
                if (mpegInfo.IsVbr)
                {
                    checkLengthSizeMatches(af, mpegInfo);
                }

                // The frame walk must run before summarizeData, which reads the bitrateList it
                // fills.
                mpegInfo.NumberOfSyncs = processHeaders(fs, mpegInfo, af);
                // Reads IncorrectVbr, BrokenXing and SpecialFlagSet, so all three must be settled
                // before this call.
                summarizeData(mpegInfo);
                mpegInfo.HasId3v1 = af.Id3V1Tag.Exists;
                mpegInfo.MpegOverview.Clear();
                mpegInfo.BitrateDistribution.Clear();
                mpegInfo.Overview.Clear();
                mpegInfo.ErrorSummary.Clear();

                // ErrorSummary lists localized names of the findings; only sync errors carry a
                // count in Value.
                if (mpegInfo.ContainsDoubleId3v1Tags)
                {
                    mpegInfo.ErrorSummary.Add(new MpegErrorItem
                    {
                        Name = TranslationHelper.GetString("ContainsDoubledId3v1Tags", StringCasing.Normal)
                    });
                }

                if (mpegInfo.BadLeadingData)
                {
                    mpegInfo.ErrorSummary.Add(new MpegErrorItem
                    {
                        Name = TranslationHelper.GetString("HasBadLeadingData", StringCasing.Normal)
                    });
                }

                if (mpegInfo.IsVBRButNotDetected)
                {
                    mpegInfo.ErrorSummary.Add(new MpegErrorItem
                    {
                        Name = TranslationHelper.GetString("IsVBRButNotDetected", StringCasing.Normal)
                    });
                }

               

                if (mpegInfo.IncorrectVbr)
                {
                    mpegInfo.ErrorSummary.Add(new MpegErrorItem
                    {
                        Name = TranslationHelper.GetString("IncorrectVbrHeader", StringCasing.Normal)
                    });
                }

                if (mpegInfo.ErrorList.Count > 0)
                {
                    mpegInfo.ErrorSummary.Add(new MpegErrorItem
                    {
                        Name = TranslationHelper.GetString("HasSyncErrors", StringCasing.Normal),
                        Value = mpegInfo.ErrorList.Count.ToString()
                    });
                }

                if (mpegInfo.HasIncorrectApicMime)
                {
                    mpegInfo.MpegErrorScore += 1;
                    mpegInfo.ErrorSummary.Add(new MpegErrorItem
                    {
                        Name = TranslationHelper.GetString("HasIncorrectApicMime", StringCasing.Normal)
                    });
                }

                // All labels come from TranslationHelper, so the report follows the current UI
                // language.
                string bytes = TranslationHelper.GetString("bytes", StringCasing.Normal);
                //cant rely on the "no" be "correct" as some languages wont follow that.
                string yesOrNo = "";

                mpegInfo.Overview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("Path", StringCasing.Normal),
                    Value = Path.GetDirectoryName(filename)
                });
                mpegInfo.Overview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("Filename", StringCasing.Normal),
                    Value = Path.GetFileName(filename)
                });
                mpegInfo.Overview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("Filesize", StringCasing.Normal),
                    Value = $"{fs.Length} {bytes}"
                });

                // Yes and No are looked up separately rather than derived from each other, as the
                // comment above explains.
                yesOrNo = af.Id3V2Tag.Exists ? TranslationHelper.GetString("Yes", StringCasing.Normal) : TranslationHelper.GetString("No", StringCasing.Normal);
                mpegInfo.Overview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("HasId3v2Tag", StringCasing.Normal),
                    Value = yesOrNo
                });

                if (af.Id3V2Tag.Exists)
                {
                    mpegInfo.Overview.Add(new MpegInfoItem
                    {
                        Name = TranslationHelper.GetString("Id3v2TagSize", StringCasing.Normal),
                        Value = $"{af.Id3V2Tag.Size} {bytes}"
                    });
                }

                yesOrNo = af.Id3V1Tag.Exists ? TranslationHelper.GetString("Yes", StringCasing.Normal) : TranslationHelper.GetString("No", StringCasing.Normal);
                mpegInfo.Overview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("HasId3v1Tag", StringCasing.Normal),
                    Value = yesOrNo
                });

                if (af.Id3V1Tag.Exists)
                {
                    mpegInfo.Overview.Add(new MpegInfoItem
                    {
                        Name = TranslationHelper.GetString("Id3v1TagSize", StringCasing.Normal),
                        Value = $"{af.Id3V1Tag.Size} {bytes}"
                    });
                }

                yesOrNo = af.Lyrics3Tag.Exists ? TranslationHelper.GetString("Yes", StringCasing.Normal) : TranslationHelper.GetString("No", StringCasing.Normal);
                mpegInfo.Overview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("HasLyrics3Tag", StringCasing.Normal),
                    Value = yesOrNo
                });
                if (af.Lyrics3Tag.Exists)
                {
                    mpegInfo.Overview.Add(new MpegInfoItem
                    {
                        Name = TranslationHelper.GetString("Lyrics3v2TagSize", StringCasing.Normal),
                        Value = $"{af.Lyrics3Tag.Size} {bytes}"
                    });
                }

                yesOrNo = af.APEv2Tag.Exists ? TranslationHelper.GetString("Yes", StringCasing.Normal) : TranslationHelper.GetString("No", StringCasing.Normal);
                mpegInfo.Overview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("HasApev2Tag", StringCasing.Normal),
                    Value = yesOrNo
                });
                if (af.APEv2Tag.Exists)
                {
                    mpegInfo.Overview.Add(new MpegInfoItem
                    {
                        Name = TranslationHelper.GetString("Apev2TagSize", StringCasing.Normal),
                        Value = $"{af.APEv2Tag.Size} {bytes}"
                    });
                }

                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("StartPosition", StringCasing.Normal),
                    Value = mpegInfo.AudioStartPosition.ToString()
                });
                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("EndPosition", StringCasing.Normal),
                    Value = mpegInfo.AudioEndPosition.ToString()
                });
                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("AudioDataSize", StringCasing.Normal),
                    Value = mpegInfo.MpegDataSize.ToString()
                });
                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("Bitrate", StringCasing.Normal),
                    Value = $"{mpegInfo.Bitrate} kbps"
                });
                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("CalculatedBitrate", StringCasing.Normal),
                    Value = $"{mpegInfo.CalculatedBitrate} kbps"
                });
                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("Duration", StringCasing.Normal),
                    Value = TalrofenHelpers.FormatTime((long)mpegInfo.Duration, false)
                });
                if (mpegInfo.IsVbr)
                {
                    mpegInfo.MpegOverview.Add(new MpegInfoItem
                    {
                        Name = TranslationHelper.GetString("EncodingType", StringCasing.Normal),
                        Value = TranslationHelper.GetString("VBR", StringCasing.Normal)
                    });
                }
                else
                {
                    mpegInfo.MpegOverview.Add(new MpegInfoItem
                    {
                        Name = TranslationHelper.GetString("EncodingType", StringCasing.Normal),
                        Value = TranslationHelper.GetString("CBR", StringCasing.Normal)
                    });
                }

                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("EncoderGuessed", StringCasing.Normal),
                    Value = mpegInfo.VendorId
                });
                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("Channels", StringCasing.Normal),
                    Value = af.GetAudioProperties?.Channels.ToString()
                });
                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("Emphasis", StringCasing.Normal),
                    Value = mpegInfo.Emphasis
                });

                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("TotalSyncs", StringCasing.Normal),
                    Value = mpegInfo.NumberOfSyncs.ToString()
                });
                mpegInfo.MpegOverview.Add(new MpegInfoItem
                {
                    Name = TranslationHelper.GetString("FirstLocatedSync", StringCasing.Normal),
                    Value = mpegInfo.FirstSyncPos.ToString()
                });

                foreach (MpegInfoNumberItem numItem in mpegInfo.NumberItems)
                {
                    // Each bitrate's percentage is taken against NumberOfSyncs, which also counts
                    // frames that added no bitrate, so the shares can total less than 100.
                    mpegInfo.BitrateDistribution.Add(
                        new MpegBitrateDistributionItem
                        {
                            Bitrate = numItem.Number,
                            Count = numItem.Count,
                            PercentOfTotal = $"{numItem.PercentOf((int)mpegInfo.NumberOfSyncs):0.00}%"
                        }
                    );
                }
            }

            return mpegInfo;
        }
        /// <summary>
        /// Runs flac.exe in test mode on the file. It fills only the FLAC fields of a new
        /// MpegInfoClass; no MPEG analysis is done.
        /// </summary>
        private static MpegInfoClass testFlacFile(string filename)
        {
            FlacTester e = new FlacTester();
            // Expects flac.exe in an Encoders folder under the application's base directory. The
            // base directory string is concatenated directly with the folder name.
            string cmdPath = AppDomain.CurrentDomain.BaseDirectory + "Encoders";
            bool success = e.TestFLACFile(Path.Combine(cmdPath, "flac.exe"), filename);
            MpegInfoClass mpegInfo = new MpegInfoClass();
            mpegInfo.Filename = filename;
            mpegInfo.IsFlac = true;
            if (success)
            {
                //everything returned OK
                mpegInfo.FlacSummary = TranslationHelper.GetString("NoErrorsInFlacFile", StringCasing.Normal);

                mpegInfo.HasFlacError = false;
            }
            else
            {
                mpegInfo.HasFlacError = true;
                StringBuilder log = new StringBuilder();
                if (!string.IsNullOrEmpty(e.ErrorCode))
                {
                    log.AppendLine(string.Format("Error: {0}", e.ErrorCode));
                }

                if (!string.IsNullOrEmpty(e.StateCode))
                {
                    log.AppendLine(string.Format("State: {0}", e.StateCode));
                }

                mpegInfo.FlacSummary = log.ToString();
            }

            return mpegInfo;
        }

        /// <summary>
        /// Runs the flac command-line tool, captures everything it prints, and extracts error and
        /// state text when the test does not end with an ok line.
        /// </summary>
        internal class FlacTester

        {
            public string StateCode
            {
                get { return _stateCode; }
            }

            public string ErrorCode
            {
                get { return _errorCode; }
            }
            private string _stateCode;
            private string _errorCode;
            /// <summary>
            /// Standard output and standard error are both collected into this single list, in
            /// arrival order.
            /// </summary>
            private List<string> conlog = new List<string>();

            /// <summary>
            /// Used to drop a line that repeats the line directly before it.
            /// </summary>
            private string previousLine = string.Empty;

            /// <summary>
            /// Starts the process hidden with both output streams redirected, and blocks until it
            /// exits. Output is delivered line by line through proc_DataReceived.
            /// </summary>
            private void RunWithRedirect(string cmdPath, string cparams)
            {
                conlog.Clear();
                Process pProcess = new Process();
                pProcess.StartInfo.FileName = cmdPath;
                pProcess.StartInfo.Arguments = cparams;
                pProcess.StartInfo.RedirectStandardOutput = true;
                pProcess.StartInfo.RedirectStandardError = true;
                // Handlers are attached before Start, and reading begins right after, so no output
                // is missed.
                pProcess.ErrorDataReceived += new DataReceivedEventHandler(proc_DataReceived);
                pProcess.OutputDataReceived += new DataReceivedEventHandler(proc_DataReceived);
                pProcess.StartInfo.CreateNoWindow = true;
                pProcess.StartInfo.UseShellExecute = false;
                pProcess.Start();
                pProcess.BeginErrorReadLine();
                pProcess.BeginOutputReadLine();
                // Waits for the process to exit; callers read conlog only after this returns.
                pProcess.WaitForExit();

            }
            /// <summary>
            /// A null Data value marks the end of a stream and is ignored.
            /// </summary>
            private void proc_DataReceived(object sender, DataReceivedEventArgs e)
            {
                if (e.Data != null)
                {
                    string data = e.Data.ToString();
                    // Only consecutive duplicates are dropped; the same line can still appear
                    // again later.
                    if (data != previousLine)
                    {
                        conlog.Add(data);
                        previousLine = data;
                    }
                }
            }


            /// <summary>
            /// Returns true when the last output line equals "&lt;short name&gt;: ok", compared
            /// case-insensitively. On any other result, ErrorCode and StateCode are filled from the
            /// output.
            /// </summary>
            public bool TestFLACFile(string flacPath, string filename)
            {
                _stateCode = string.Empty;
                _errorCode = string.Empty;
                // The short form of the path is passed on the command line, so the expected ok
                // line uses that short name too.
                string shortFilename = FileSystemHelper.ShortFileName(filename);
                string cparams = string.Format("-t \"{0}\"", shortFilename);
                RunWithRedirect(flacPath, cparams);
                // Only the final captured line decides success.
                string targetString = conlog[conlog.Count - 1].Trim();
                string shortName = Path.GetFileName(shortFilename);
                string compare = string.Format("{0}: ok", shortName);
                // The third argument true makes the comparison ignore case, and 0 means the
                // strings match.
                int success = string.Compare(targetString, compare, true);
                if (success != 0)
                {
                    int ctr = 0;
                    foreach (string line in conlog)
                    {
                        // The first four captured lines are skipped before searching for error
                        // text.
                        if (ctr > 3)
                        {
                            var errString = "*** got error code";
                            var continueString = "state = ";
                            string lower = line.ToLower();
                            if (lower.Contains(errString))
                            {
                                int index = lower.IndexOf(errString) + errString.Length;
                                string remaining = line.Substring(index);
                                index = remaining.IndexOf(":");
                                // Keeps the text after the first colon that follows the "*** got
                                // error code" marker, in its original case.
                                _errorCode = remaining.Substring(index + 1).Trim();
                            }
                            else if (lower.Contains(continueString))
                            {
                                int index = lower.IndexOf(continueString) + continueString.Length;
                                // Unlike the error code, the state text is taken from the
                                // lowercased line.
                                _stateCode = lower.Substring(index).Trim();
                            }

                            // Checked on every scanned line, so an "ERROR," line overwrites an
                            // error code found earlier.
                            var flacError = "ERROR,";
                            if (line.Contains(flacError))
                            {
                                var errIndex = line.IndexOf(flacError) + flacError.Length;
                                _errorCode = line.Substring(errIndex).Trim();
                            }
                        }

                        ctr++;
                    }
                }

                return success == 0;
            }

        }

    }

}
