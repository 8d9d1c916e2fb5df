/*
 * Defines schema version labels as strings with a major number and a two-digit minor number, and
 * picks one of them as the current version, which CurrentDatabaseVersion returns when the program
 * runs.
 */
namespace Helium.Abstractions.Constants;

public static class HeliumDbConstants
{
	public const string DB_VERSION_11_08 = "11.08";
	public const string DB_VERSION_11_09 = "11.09";
	public const string DB_VERSION_11_10 = "11.10";
	public const string DB_VERSION_11_11 = "11.11";
	public const string DB_VERSION_11_12 = "11.12";
	public const string DB_VERSION_11_13 = "11.13";
	public const string DB_VERSION_11_14 = "11.14";
	public const string DB_VERSION_11_15 = "11.15";

	/// <summary>
	/// Minor numbers are always written with two digits, so the 12 series starts at 12.00 and is
	/// declared right after 11.15.
	/// </summary>
	public const string DB_VERSION_12_00 = "12.00";
	public const string DB_VERSION_12_01 = "12.01";
	public const string DB_VERSION_12_02 = "12.02";
	public const string DB_VERSION_12_03 = "12.03";
	public const string DB_VERSION_12_04 = "12.04";
	public const string DB_VERSION_12_05 = "12.05";
	public const string DB_VERSION_12_06 = "12.06";
	public const string DB_VERSION_12_07 = "12.07";
	public const string DB_VERSION_12_08 = "12.08";
	public const string DB_VERSION_12_09 = "12.09";
	public const string DB_VERSION_12_10 = "12.10";
	public const string DB_VERSION_12_11 = "12.11";
	public const string DB_VERSION_12_12 = "12.12";


	/// <summary>
	/// Points at the newest constant declared above. To raise the version, add a new constant and
	/// point this at it; CurrentDatabaseVersion then returns the new value with no other change.
	/// </summary>
	public const string DB_CURRENT_VERSION = DB_VERSION_12_12;

	/// <summary>
	/// The schema version a library database must have to be opened.
	/// </summary>
	public static string CurrentDatabaseVersion() => DB_CURRENT_VERSION;
}
