/*
 * Parses text as an int and returns defValue when parsing fails, for example ("x", 5) returns 5.
 */
namespace DiscogsPlugin
{
    public static class TypeConverter
    {
        public static int StrToIntDef(string s, int defValue)
        {
            var retVal = defValue;

            if (!int.TryParse(s, out retVal))
            {
                retVal = defValue;
            }

            return retVal;
        }
    }
}
