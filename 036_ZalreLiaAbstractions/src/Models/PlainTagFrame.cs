namespace ZalreLia.Abstractions.Models
{
    /// <summary>
    /// One tag field as plain text (key and value), for listing every field of a file.
    /// </summary>
    public class PlainTagFrame
    {
        public PlainTagFrame(string key, string value, bool isHeader = false)
        {
            Key = key;
            Value = value;
            IsHeader = isHeader;
        }

        public string Key { get; set; }
        public string Value { get; set; }
        public bool IsHeader { get; set; }
    }
}
