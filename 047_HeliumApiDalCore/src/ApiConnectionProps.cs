using Helium.Abstractions.Interfaces;

namespace Helium.Api.Dal.Core {

	/// <summary>
	/// Contains properties for the connection properties
	/// </summary>
	public class ApiConnectionProps : IConnectionProps {

		/// <summary>
		/// Whether the connection should automatically validate connections
		/// when acquiring a new connection in the pool.
		/// </summary>
		public bool ValidateConnections { get; set; } = false;

		/// <summary>
		/// Try to connect locally first and then connect over the internet
		/// </summary>
		public bool LocalFailover { get; set; } = false;

		/// <summary>
		/// The interval after a previously established connection should be revalidated
		/// in order to ensure its health
		/// </summary>
		public int PingInterval { get; set; }

		/// <summary>
		/// Use to disable connection pooling
		/// </summary>
		public bool DisablePooling { get; set; }
		/// <summary>
		/// Separate from DisablePooling and PostgreDisablePooling; this class never combines the
		/// switches, and each defaults to false.
		/// </summary>
		public bool MySqlDisablePooling { get; set; }
		public bool SQLiteDisablePooling { get; set; }
		/// <summary>
		/// Defaults to false; only callers that set it see true.
		/// </summary>
		public bool IsCreate { get; set; } = false;

		/// <summary>
		/// Use to disable connection pooling
		/// </summary>
		public bool PostgreDisablePooling { get; set; }

		/// <summary>
		/// Get-only with an initializer, so it is always true for every instance and cannot be
		/// changed through this property.
		/// </summary>
		public bool UseLicense { get; } = true;

		/// <summary>
		/// Enables compression protocol if set, irrespective if it's a local connection
		/// or not.
		/// </summary>
		public bool CompressMySqlData { get; set; } = true;
		/// <summary>
		/// Each database kind has its own pool size, defaulting to 100; changing one leaves the
		/// others untouched.
		/// </summary>
		public int SQLiteMaxPools { get; set; } = 100;
		public int MySqlMaxPools { get; set; } = 100;
		/// <summary>
		/// Every timeout defaults to 60.
		/// </summary>
		public int SQLiteTimeout { get; set; } = 60;
		public int MySqlTimeout { get; set; } = 60;
		public int PostgreMaxPools { get; set; } = 100;
		public int PostgreTimeout { get; set; } = 60;
	}
}
