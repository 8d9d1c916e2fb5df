/*
 * Carries a failure raised during database optimization, plus a settable step that stays Undefined
 * unless assigned.
 */
using Helium.Dal.Core.Progress;

namespace Helium.Dal.Core.Exceptions;

public class OptimizeDatabaseException : Exception
{
    public OptimizeDatabaseStep OptimizeDatabaseStep { get; set; }
    public OptimizeDatabaseException(string message, Exception exception) : base(message, exception)
    {
        
    }
}
