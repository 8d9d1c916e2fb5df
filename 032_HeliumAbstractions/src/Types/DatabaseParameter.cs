namespace Helium.Abstractions.Types
{
    /// <summary>
    /// A named value for a database query. Value is an untyped object, so its type has to match the
    /// column it is bound to.
    /// </summary>
    public class DatabaseParameter
    {
        public DatabaseParameter(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public DatabaseParameter(string key, object value, int size, bool include = false) : this(key, value)
        {
            Size = size;
            Include = include;
        }

        public string Key { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// Maximum text length; 0 or less means no limit.
        /// </summary>
        public int Size { get; set; }
        /// <summary>
        /// Whether the value goes into a generated update statement.
        /// </summary>
        public bool Include { get; set; }
    }
}
