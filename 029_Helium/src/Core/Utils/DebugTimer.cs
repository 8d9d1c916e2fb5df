using System;

namespace Helium.Core.Utils
{
    /// <summary>
    /// Every member is empty, so Start, Stamp and Dispose never time or log anything.
    /// </summary>
    public class DebugTimer : IDisposable
    {
        DebugTimer( bool showStartMessage )
        {
        }

        public static DebugTimer Start( bool showStartMessage = false )
        {
            return new DebugTimer( showStartMessage );
        }

        public void Stamp( string message = null )
        {
        } // didn't care for the naming here, but upon reflection, its a log stamp.

        public void Dispose()
        {
        }
    }
}
