/*
 * Progress report that carries the current database optimization step, built through Create.
 */
namespace Helium.Dal.Core.Progress;

public class OptimizeDatabaseProgress
{
    public OptimizeDatabaseStep State { get; set; }
    
    public static OptimizeDatabaseProgress Create(OptimizeDatabaseStep state) => new()
    {
        State = state
    };
}
