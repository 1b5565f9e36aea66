using System;
using System.Collections.Generic;

namespace DuplicateFinder.Core.Helpers
{
    /// <summary>
    /// Equals(listItem, key) is true when key contains listItem, ignoring case: "margin" matches
    /// "BtnBack_Margin".
    /// </summary>
    public class StringComparer_Contains : IEqualityComparer<string>
    {
        public bool Equals(string listItem, string key)
        {
            return key?.IndexOf(listItem, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public int GetHashCode(string obj)
        {
            // Containment is not a hashable relation, so every string shares one bucket.
            return 0;
        }
    }
}
