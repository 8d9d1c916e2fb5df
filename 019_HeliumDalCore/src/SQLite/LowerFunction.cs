/*
 * Supplies a SQLite scalar function registered as lower that lowercases its argument with
 * invariant culture and returns an empty string for null.
 */
using System;
using Devart.Data.SQLite;

namespace Helium.Dal.Core.SQLite
{
    public class LowerFunction<T> : SQLiteScalarFunction<T, string>
    {
        public LowerFunction() : base("lower") {}
        protected override string Execute(
            T arg1,
            SQLiteConnection connection)
        {
            if(arg1 == null)
            {
                return String.Empty;
            }
            return (arg1 as string).ToLowerInvariant();
        }
    }
}
