/*
 * Search builder that adds or removes items by index and refreshes its components.
 */
namespace Helium.App.UserControls;

public interface IAdvancedSearch
{
    void AddItem(int index);
    void RemoveThis(int index);
    void UpdateComponents();
}
