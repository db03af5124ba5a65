using System;
using System.Collections.Generic;
using Obsavio.DCAgent;

namespace Grouping
{
    /// <summary>
    /// A list of groups paired with the time they were stored, used as a cache entry.
    /// </summary>
    class LogonGroupList : List<Group>
    {
        /// <summary>
        /// Left unset it stays DateTime.MinValue.
        /// </summary>
        public DateTime Timestamp;

        /// <summary>
        /// How long a user's groups are used before the directory is asked again.
        /// </summary>
        public static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(10);

        public bool IsFresh
        {
            get { return DateTime.Now - Timestamp < Lifetime; }

        }

        /// <summary>
        /// The base constructor copies the given groups, so later changes to that list do not
        /// affect this one.
        /// </summary>
        public LogonGroupList(List<Group> groups) : base(groups) { }
    } // class
} // namespace
