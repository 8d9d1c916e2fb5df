/*
 * Turns the selected actions into the source text of a script class whose Run method takes an
 * INeonScriptHost. GetScript writes a fixed header, then each action's ResultingText in
 * SelectedActions order, wrapping any action whose type needs a per-track loop in a foreach over
 * host.Tracks. It then writes a footer that commits all track changes only if at least one action
 * was wrapped. Header and footer open and close the class and method braces, so they must bracket
 * every body fragment.
 */
using System.Collections.ObjectModel;
using System.Text;

namespace Helium.App.Features.ActionManager;

public class ActionManagerTemplate
{
    /// <summary>
    /// The order of this collection is the order in which fragments appear in the generated script.
    /// </summary>
    public ObservableCollection<IActionManagerHolder> SelectedActions { get; set; }

    public ActionManagerTemplate()
    {
        SelectedActions = [];
    }

    private static void AddHeader(StringBuilder sb)
    {
        sb.AppendLine("using System;");
        sb.AppendLine("using NeonScripting;");
        sb.AppendLine("using NeonScripting.Models;");
        sb.AppendLine("using System.Collections;");
        sb.AppendLine("using System.Collections.Generic;");
        sb.AppendLine("using System.IO;");
        sb.AppendLine("using System.Text;");
        sb.AppendLine("using System.Text.RegularExpressions;");
        sb.AppendLine("using System.Linq;");
        sb.AppendLine("using ZalreLia.Abstractions.Types;");
        sb.AppendLine("public class Script");
        sb.AppendLine("{");
        sb.AppendLine("public bool Run(INeonScriptHost host)");
        sb.AppendLine("{");
    }

    private static void AddFooter(StringBuilder sb, bool includeCommit)
    {
        if (includeCommit)
        {
            sb.AppendLine("host.RemoteCalls.CommitAllChangesSync(host.Tracks);");
        }

        sb.AppendLine("return true;");
        sb.AppendLine("}");
        sb.AppendLine("}");
    }

    private static void AddForEach(StringBuilder sb)
    {
        // The outer block scopes __amTotal and __amIndex, so two looping actions can each declare
        // them without a duplicate-variable error in the script.
        sb.AppendLine("{");
        sb.AppendLine("var __amTotal = host.Tracks.Count();");
        sb.AppendLine("var __amIndex = 1;");
        sb.AppendLine("foreach(var track in host.Tracks)");
        sb.AppendLine("{");

        // With 3 tracks, the first pass reports "Processing file 1 of 3".
        sb.AppendLine("host.UpdateProgress($\"Processing file {__amIndex} of {__amTotal}\");");
    }

    private static void AddForEachFooter(StringBuilder sb)
    {
        sb.AppendLine("__amIndex++;");
        sb.AppendLine("}");
        sb.AppendLine("}");
    }

    private bool AnyCommitOperations()
    {
        foreach (var selectedAction in SelectedActions)
        {
            if (selectedAction.ActionType.ActionNeedsForEach())
            {
                return true;
            }
        }

        return false;
    }

    public string GetScript()
    {
        var sb = new StringBuilder();

        AddHeader(sb);

        foreach (var selectedAction in SelectedActions)
        {
            var isForEachAction = selectedAction.ActionType.ActionNeedsForEach();

            if (isForEachAction)
            {
                AddForEach(sb);
            }

            sb.AppendLine(selectedAction.ResultingText);

            if (isForEachAction)
            {
                AddForEachFooter(sb);
            }
        }

        // An empty SelectedActions yields only the header, "return true;" and two closing braces,
        // with no commit line.
        AddFooter(sb, AnyCommitOperations());

        return sb.ToString();
    }
}
