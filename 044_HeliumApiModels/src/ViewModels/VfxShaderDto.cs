namespace Helium.Api.Models.ViewModels
{
    /// <summary>
    /// A custom visualisation shader read from the shaders folder, as sent to the player.
    /// </summary>
    public class VfxShaderDto
    {
        public string Key { get; set; }
        public string Title { get; set; }
        public string Fragment { get; set; }
        public string FinalPass { get; set; }
        public bool SkipPostProcessor { get; set; }
    }
}
