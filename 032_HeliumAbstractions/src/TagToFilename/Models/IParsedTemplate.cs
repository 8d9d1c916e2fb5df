namespace TagToFilename.Models
{
    /// <summary>
    /// A template resolved against one track, as ITemplateClassParser.Parse returns it.
    /// </summary>
    public interface IParsedTemplate
    {
    }
}
