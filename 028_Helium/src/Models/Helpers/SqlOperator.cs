/*
 * The two logical operators, AND and OR, for joining SQL conditions.
 */
namespace Helium.Models.Helpers
{
	public enum SqlOperator {
		AND,
		OR
	}
}
