/*
 * Declares year-view data access as one read-only sequence of HeliumYear values.
 */
using System.Collections.Generic;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Interfaces
{
    public partial interface IYearViewDal
    {
        IEnumerable<HeliumYear> GetYears { get; }
    }
}
