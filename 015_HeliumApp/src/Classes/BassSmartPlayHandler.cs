/*
 * Supports a preview mode that jumps between three points of a track, and loads tracks straight
 * from disk. CycleStateAndGetPosition advances the state from Start to Break to Outtro and back to
 * Start. It returns the seek position for the state it has just entered. LoadTrackFromFile reads a
 * file's tags into a track and attaches its cached detail id and the file's creation time.
 */
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using ZalreLia;

namespace Helium.App.Classes;

public class BassSmartPlayHandler : IBassSmartPlayHandler
{
    private readonly ITrackViewBusiness _trackViewBusiness;
    
    public SmartPlayState State { get; private set; }
    
    public BassSmartPlayHandler(ITrackViewBusiness trackViewBusiness)
    {
        _trackViewBusiness = trackViewBusiness;
    }
    
    public void Reset()
    {
        State = SmartPlayState.Start;
    }
    
    public double CycleStateAndGetPosition(int currentTrackLength)
    {
        // Reset sets Start, so the first cycle after a reset moves to Break and returns the break
        // offset.
        State = State switch
        {
            SmartPlayState.Start => SmartPlayState.Break,
            SmartPlayState.Break => SmartPlayState.Outtro,
            SmartPlayState.Outtro => SmartPlayState.Start,
            _ => State
        };

        return State switch
        {
            SmartPlayState.Start => HeliumGlobal.Instance.SmartPlayStartOffset,
            SmartPlayState.Break => HeliumGlobal.Instance.SmartPlayBreakOffset,
            SmartPlayState.Outtro => currentTrackLength - HeliumGlobal.Instance.SmartPlayOuttroOffset,
            _ => 0
        };
    }
    
    public HeliumTrack LoadTrackFromFile(string filename)
    {
        if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
        {
            // A missing or empty path gives null instead of an exception.
            return null;
        }

        IMAudioFile audioFile = AudioFileFactory.GetInstance(false);
        audioFile.LoadFile(filename, false);
        
        var track = audioFile.ToHeliumTrack(false);
        track.DetailId = _trackViewBusiness.GetDetailIdByFilenameFromCache(track.FullFilename);
        track.AddedDate = File.GetCreationTime(track.FullFilename);
        
        return track;
    }
}
