namespace ZalreLia.TagFormats
{
    /// <summary>
    /// A field holding text; it exists when the text is not empty.
    /// </summary>
    public class BaseTextFrame : BaseTagField
    {
        public string Content { get; set; } = string.Empty;

        public virtual void SetContent(string content)
        {
            Content = content;
        }

        protected override bool getExists()
        {
            return !string.IsNullOrEmpty(Content);
        }

        protected override void Clear()
        {
            Content = string.Empty;
        }
    }
}
