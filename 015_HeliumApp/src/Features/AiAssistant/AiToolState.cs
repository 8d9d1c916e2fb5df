/*
 * Three tool states; Running is 0, so an unset value reads Running.
 */
namespace Helium.App.Features.AiAssistant;

public enum AiToolState
{
    Running,

    Succeeded,

    Failed
}
