/*
 * One selectable option: a key, a display name and whether it is selected.
 */
namespace Helium.Api.Models.V4.ViewModels.Partials
{
    public class OptionItem
    {
        public string Key { get; set; }

        public string DisplayName { get; set; }

        public bool Selected { get; set; }
    }
}
