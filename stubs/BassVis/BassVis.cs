// Stand-in for BassVis (BassVis_Api): the visualisation-plug-in host. Plain: there is no native
// bass_vis library here, so no plug-in is ever started (VisHandle stays 0) and resizing one
// reports failure.
using System;

namespace BassVis_Api
{
    /// <summary>The kind of visualisation plug-in.</summary>
    public enum BASSVISKind
    {
        BASSVISKIND_NONE = 0,
        BASSVISKIND_WINAMP = 1
    }

    /// <summary>The parameters of one plug-in: its kind, its handle once started, and the window it draws in.</summary>
    public class BASSVIS_PARAM
    {
        public BASSVIS_PARAM(BASSVISKind kind)
        {
            Kind = kind;
        }

        public BASSVISKind Kind { get; }

        public int VisHandle { get; set; }

        public IntPtr VisGenWinHandle { get; set; }
    }

    public static class BassVis
    {
        /// <summary>Moves and sizes the plug-in's drawing area; false, as no plug-in is running.</summary>
        public static bool BASSVIS_Resize(BASSVIS_PARAM param, int left, int top, int width, int height) => false;
    }
}
