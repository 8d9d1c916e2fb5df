/*
 * Carries the parameters that describe one navigation target, and IsSame compares two such sets
 * field by field, logging a warning and answering false if the comparison throws.
 */
using Helium.Abstractions.Types;
using Helium.App.Infrastructure.Bootstrapper;
using System;

namespace Helium.App.Classes
{
    public class NavPageArgs
    {
        public NavPageType PageType { get; set; }
        public int Data { get; set; }
        /// <summary>
        /// Nullable and compared with ==, so two nulls count as equal.
        /// </summary>
        public DateTime? Date { get; set; }
        public NavFilterArguments FilterArguments { get; set; }
        public HeliumRelationTypes RelationType { get; set; }
        /// <summary>
        /// Compared with ==, which is an ordinal, case-sensitive string match.
        /// </summary>
        public string Artist { get; set; }
        public string StringData { get; set; }
        public int SubPage { get; set; }
        /// <summary>
        /// Returns true only when every compared field matches and this instance's StringData is
        /// non-null, so two instances whose StringData is null never match. FilterArguments are
        /// compared only when the other instance has them; when the other's are null, this
        /// instance's are ignored. An exception, such as this instance's FilterArguments being null
        /// while the other's are not, is logged and gives false.
        /// </summary>
        public bool IsSame(NavPageArgs args)
        {
            if (args == null) return false;
            try
            {
                if (args.FilterArguments != null)
                {
                    if (PageType == args.PageType &&
                        Data == args.Data &&
                        Date == args.Date &&
                        StringData != null &&
                        StringData.Equals(args.StringData) &&
                        FilterArguments.IsSame(args.FilterArguments) &&
                        RelationType == args.RelationType &&
                        SubPage == args.SubPage &&
                        Artist == args.Artist)
                    {
                        return true;
                    }
                }
                else
                {
                    if (PageType == args.PageType &&
                        Data == args.Data &&
                        Date == args.Date &&
                        SubPage == args.SubPage &&
                        StringData != null &&
                        StringData.Equals(args.StringData) &&
                        RelationType == args.RelationType &&
                        Artist == args.Artist)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("Error in IsSame: " + ex.Message);
                return false;
            }

            return false;
        }
    }
}
