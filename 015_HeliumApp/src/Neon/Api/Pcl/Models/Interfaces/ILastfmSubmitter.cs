/*
 * Asynchronous Last.fm now-playing updates and track submissions, each addressed by an integer id.
 */
using System.Threading.Tasks;

namespace Neon.Api.Pcl.Models.Interfaces
{
    public interface ILastfmSubmitter
    {
        Task UpdateLastFmNowPlayingByIdAsync(int id);
        Task SubmitTrackToLastFmByIdAsync(int id);
    }
}
