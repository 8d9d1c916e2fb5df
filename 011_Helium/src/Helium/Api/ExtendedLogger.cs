/*
 * Holds the most recently assigned SQL text for extended logging.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Api
{
    public class ExtendedLogger : IExtendedLogging
    {
        public string ActiveSql { get; set; }
    }
}
