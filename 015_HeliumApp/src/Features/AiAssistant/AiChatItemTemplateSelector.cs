/*
 * Maps each chat item to one of four bubble templates by its runtime type, deferring other items
 * to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.Features.AiAssistant;

/// <summary>
/// Picks the message-bubble DataTemplate for each mixed <see cref="AiChatItem"/>.
/// </summary>
public sealed class AiChatItemTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// These must be assigned before use; the null! initializer only silences nullable warnings, so
    /// an unassigned template yields null.
    /// </summary>
    public DataTemplate UserTemplate { get; set; } = null!;
    public DataTemplate AssistantTemplate { get; set; } = null!;
    public DataTemplate ToolTemplate { get; set; } = null!;
    public DataTemplate ErrorTemplate { get; set; } = null!;

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Type patterns never match null, so a null item falls through to the base selector.
        return item switch
        {
            AiUserChatItem => UserTemplate,
            AiAssistantChatItem => AssistantTemplate,
            AiToolChatItem => ToolTemplate,
            AiErrorChatItem => ErrorTemplate,
            _ => base.SelectTemplate(item, container)
        };
    }
}
