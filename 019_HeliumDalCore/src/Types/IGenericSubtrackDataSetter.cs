/*
 * Declares one method that fills a DataRow of a DataTable from an audio file and subtrack, given
 * counts, ids, album and offset.
 */
using Helium.Abstractions.Interfaces;
using ZalreLia.Abstractions.Interfaces;
using System.Data;

namespace Helium.Dal.Core.Types
{
    public interface IGenericSubtrackDataSetter
    {
        void SetGenericSubtrackData(DataRow row, IIMAudioFile audioFile, ISubtrack track, int iterator, DataTable dataTable, int totalTracks, int detailId, int totalArtists, string album, int offset, int albumId, IIMAudioFile parentFile);
    }
}
