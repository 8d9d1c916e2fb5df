/*
 * Holds a map from string keys to ChangeTypeItem entries and gives holders value equality: two
 * holders are equal when their maps have the same keys with entries that compare equal.
 */
using System;
using System.Collections.Generic;
using Helium.Business.Helpers;

namespace Helium.App.Types
{
    public class QuickTagChangesHolder
    {
        public Dictionary<string, ChangeTypeItem> ChangeDictionary { get; set; }

        public override bool Equals(object? obj)
        {
            if (obj is not QuickTagChangesHolder quickTagChangesHolder)
            {
                return false;
            }
            // Equal counts plus every key of this map being found in the other make the key sets
            // identical; for example, {a,b} against {a,c} fails when b is looked up.
            if (quickTagChangesHolder.ChangeDictionary.Keys.Count != ChangeDictionary.Keys.Count)
            {
                return false;
            }
            foreach (string key in ChangeDictionary.Keys)
            {
                if (!quickTagChangesHolder.ChangeDictionary.TryGetValue(key, out var value))
                {
                    return false;
                }
                ChangeTypeItem changeTypeItem = ChangeDictionary[key];
                // Entries are compared by ChangeTypeItem's own Equals.
                if (!value.Equals(changeTypeItem))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine<Dictionary<string, ChangeTypeItem>>(ChangeDictionary);
        }
    }
}
