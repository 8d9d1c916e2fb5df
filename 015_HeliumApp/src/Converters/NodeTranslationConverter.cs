/*
 * Turns a MusicExplorerNode into the text shown for it in a WPF binding. Null or non-node values
 * give an empty string. Root nodes have their names translated, except for playlist and
 * user-defined roots. Other nodes are formatted by NodeType: day names become culture-aware short
 * dates, bitrates and sizes get units, months are named from their number, decades become ranges,
 * and some date nodes are translated. The conversion works one way only.
 */
using Helium.App.Helpers;
using Helium.Models.Types;
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Data;
using Helium.Models;

namespace Helium.App.Converters
{
    public class NodeTranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = string.Empty;

            if (value == null) return string.Empty;
            var node = value as MusicExplorerNode;
            if (node == null) return string.Empty;

            // Root names are translation keys, except for Playlists and the user-defined roots listed,
            // whose names are shown as they are.
            if (node.IsRoot)
            {
                if (node.NodeType != NodeType.PLSRoot &&
                    node.NodeType != NodeType.UserDefinedRoot2 &&
                    node.NodeType != NodeType.UserDefinedRoot3 &&
                    node.NodeType != NodeType.UserDefinedRoot4 &&
                    node.NodeType != NodeType.UserDefinedRoot5 &&
                    node.NodeType != NodeType.UserDefinedRoot6 &&
                    node.NodeType != NodeType.UserDefinedRoot7 &&
                    node.NodeType != NodeType.UserDefinedRoot8 &&
                    node.NodeType != NodeType.UserDefinedRoot9 &&
                    node.NodeType != NodeType.UserDefinedRoot10)
                    return TranslationHelper.GetString(node.Name, StringCasing.Normal);
                else
                    return node.Name;
            }

            switch (node.NodeType)
            {
                case NodeType.Day:
                case NodeType.DayAddedOn:
                    try
                    {
                        // Name is read as day/month/year: "25/12/2010" gives segments
                        // ["25","12","2010"] and DateTime(2010, 12, 25), shown in the current
                        // culture's short date form.
                        var segments = node.Name.Split('/');
                        var culture1 = Thread.CurrentThread.CurrentCulture;
                        var date = new DateTime(int.Parse(segments[2]), int.Parse(segments[1]), int.Parse(segments[0]));

                        // A name such as "1/1/1" parses to DateTime.MinValue and is shown
                        // unchanged rather than as a date.
                        if (date != DateTime.MinValue)
                        {
                            result = date.ToShortDateString();
                        }
                        else
                        {
                            result = node.Name;
                        }
                    }
                    catch
                    {
                        result = node.Name;
                    }
                    break;
                case NodeType.Bitrate:
                    result = string.Format("{0} kbps", node.Name);
                    break;
                case NodeType.Month:
                case NodeType.MonthAddedOn:
                case NodeType.MonthLastPlayedOn:
                    // node.Id is taken as the month number, so Id 3 gives the current culture's
                    // name for March; this case has no try, so an Id the calendar rejects throws
                    // out of Convert.
                    return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(node.Id);
                case NodeType.Decade:
                case NodeType.DecadeAddedOn:
                    // A decade node named "1990" shows "1990-1999"; a name that isn't an integer
                    // makes int.Parse throw, which is not caught here.
                    result = string.Format("{0}-{1}", node.Name, int.Parse(node.Name) + 9);
                    break;
                case NodeType.Size:
                    result = string.Format("{0} MB", node.Name);
                    break;
                case NodeType.LastPlayedOn:
                case NodeType.FirstPlayedOn:
                case NodeType.AddedOn:
                    // The name is treated as a translation key only when the node has entries in
                    // Structure; otherwise it is shown as is.
                    result = node.Structure != null && node.Structure.Count > 0 ? TranslationHelper.GetString(node.Name, StringCasing.Normal) : node.Name;
                    break;
                default:
                    result = node.Name;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Bindings using this converter must be one-way, since converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
