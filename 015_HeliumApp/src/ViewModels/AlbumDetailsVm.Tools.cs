/*
 * Builds the album details' script and tag-editor commands inside the partial InitToolCommands.
 * The three tag-editor commands share one action and one rule: tag editing must be allowed for the
 * user, and the details must not be in edit mode. StartTagEditor opens the editor on
 * SelectedFileList and does nothing when that list holds no files.
 */
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.App.Types;

namespace Helium.App.ViewModels;

/// <summary>The album details' tag-editor and script commands; built once the tag editor (part tag) and scripting (part classes) are in the build.</summary>
public partial class AlbumDetailsVm
{
    partial void InitToolCommands()
    {
        ExecScriptCommand = new RelayCommand(o =>
        {
            // Any parameter that is not a ScriptExecArgs is ignored.
            if (o is ScriptExecArgs script) Features.Scripting.ScriptProgressWindow.ExecScript(script.Filename);
        });
        TagEditorCommand = new RelayCommand(_ => StartTagEditor(),
            () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false) && !IsEditing);
        AteCommand = new RelayCommand(_ => StartTagEditor(),
            () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false) && !IsEditing);
        AteTlCommand = new RelayCommand(_ => StartTagEditor(),
            () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false) && !IsEditing);
    }

    private void StartTagEditor()
    {
        var files = SelectedFileList;
        if (files.FileList.Count == 0) return;
        NewTagEditorWindow.StartTagEditor(files);
    }
}
