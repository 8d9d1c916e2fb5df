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

        public string Key { get; set; }
        public object Value { get; set; }
    }
}
