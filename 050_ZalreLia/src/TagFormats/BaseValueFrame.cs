namespace ZalreLia.TagFormats
{
    /// <summary>
    /// A field holding a number; -1 means the value is absent.
    /// </summary>
    public class BaseValueFrame : BaseTagField
    {
        public int Content { get; set; } = -1;

        /// <summary>
        /// Text that does not parse (blank or not numeric) gives -1.
        /// </summary>
        public void SetByString(string value)
        {
            Content = int.TryParse(value?.Trim('\0', ' '), out var result) ? result : -1;
        }

        protected override bool getExists()
        {
            return Content != -1;
        }

        protected override void Clear()
        {
            Content = -1;
        }
    }
}
