/*
 * Holds a database's type, server and name as plain strings.
 */
using Helium.Api.Models.Types;

namespace Helium.Api.Models.Entities;

public class DatabaseConnection
{
	public string Type { get; set; }
	public string Server { get; set; }
	public string DatabaseName { get; set; }
}
