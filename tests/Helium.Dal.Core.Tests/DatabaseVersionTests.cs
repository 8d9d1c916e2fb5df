using System.Collections.Generic;
using Helium.Abstractions.Constants;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.V4;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.Exceptions;

namespace Helium.Dal.Core.Tests
{
    /// <summary>
    /// Job: open a library and check its version. A new library carries the version the readers
    /// expect; a library of another version is refused with HeliumDbInvalidVersionException.
    /// </summary>
    public class DatabaseVersionTests
    {
        [Fact]
        public void OpeningALibrary_AcceptsTheCurrentVersionAndRefusesAnother()
        {
            using var db = TestDatabase.Sqlite();
            db.Create();
            var generalDataAccess = new GeneralDataAccess(new DataAccessBase(db.ConnectionData, db.Props));

            Assert.True(generalDataAccess.TestConnection());

            db.Repository().ExecNonQueryUsingNewConnection("UPDATE tblVersion SET version=@version",
                new List<DatabaseParameter> { new DatabaseParameter("@version", "12.00") });

            var refused = Assert.Throws<HeliumDbInvalidVersionException>(() => generalDataAccess.TestConnection());
            Assert.Equal(HeliumDbConstants.CurrentDatabaseVersion(), refused.ExpectedVersion);
            Assert.Equal("12.00", refused.ActualVersion);
        }
    }
}
