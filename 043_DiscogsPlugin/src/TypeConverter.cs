/*
 * Parses text as an int, returning defValue when Int32.TryParse fails.
 */
using System;

namespace DiscogsPlugin
{
    public static class TypeConverter
    {
        public static int StrToIntDef(String s, int defValue)
        {
            int res = defValue;
            // TryParse writes 0 on failure, so the default has to be restored.
            if (!Int32.TryParse(s, out res)) res = defValue;
            return res;
        }
    }
}
