/*
 * Declares database optimization driven by OptimizeDatabaseOptions and reporting
 * OptimizeDatabaseProgress, plus a separate parameterless album optimization.
 */
using Helium.Abstractions.Models;
using Helium.Dal.Core.Progress;
using System;
using System.Threading.Tasks;

namespace Helium.Business.Interfaces
{
    public interface IOptimizeDatabaseBusiness
    {
        Task Optimize(OptimizeDatabaseOptions options, IProgress<OptimizeDatabaseProgress> progress);
        Task OptimizeAlbums();
    }
}
