/*
 * Holds process-wide connection data in a static field, null until assigned.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Api {
	public static class ApiConnectionData {
		public static IConnectionData ConnectionData;
	}
}
