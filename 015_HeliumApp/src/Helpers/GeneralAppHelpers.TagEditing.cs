using System;
using System.IO;
using BrateRix.Abstractions.Entities;
using Helium.App.Models.Types;

namespace Helium.App.Helpers;

public static partial class GeneralAppHelpers
{
    /// <summary>
    /// Deletes the pictures the tag editors wrote from the tags to the temp folder (ImPictureFrame.SaveToFile names
    /// them "h12_..."); one still open is left for the next call.
    /// </summary>
    public static void ClearTempPictures()
    {
        foreach (var file in Directory.GetFiles(Path.GetTempPath(), "h12_*"))
        {
            try
            {
                File.Delete(file);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }

    /// <summary>
    /// Takes the downloaded label details into the label: each value the download holds replaces the label's, an
    /// empty or zero one leaves the label's as it is. The picture is handled by the caller.
    /// </summary>
    public static void MergeLabelWithPluginLabel(HeliumLabel label, PluginLabelInformation res)
    {
        if (label == null || res == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(res.ContactInfo)) label.ContactInfo = res.ContactInfo;
        if (!string.IsNullOrEmpty(res.ParentLabel)) label.ParentLabel = res.ParentLabel;
        if (!string.IsNullOrEmpty(res.WebPage)) label.LabelUrl = res.WebPage;
        if (!string.IsNullOrEmpty(res.Profile)) label.Profile = res.Profile;
        if (!string.IsNullOrEmpty(res.Country)) label.Country = res.Country;
        if (res.Formed > 0) label.Formed = res.Formed;
        if (res.Disbanded > 0) label.Disbanded = res.Disbanded;
    }

    /// <summary>
    /// An involved-people or musician-credits list (IPLS/TMCL: function and name on alternate lines) as one line for
    /// the tag editor's field: "Producer: Ann; Mixing: Bob". A trailing function without a name is left out, as the
    /// list editor does.
    /// </summary>
    public static string FormatIplText(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return string.Empty;
        }

        var lines = data.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        var pairs = new System.Collections.Generic.List<string>();
        for (var i = 0; i + 1 < lines.Length; i += 2)
        {
            pairs.Add(lines[i] + ": " + lines[i + 1]);
        }

        return string.Join("; ", pairs);
    }
}
