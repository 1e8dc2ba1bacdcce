/*
 * Formats enum tags as comment markers by wrapping the tag's name in percent signs, and lists
 * every defined tag value.
 */
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.TaskManager
{
    public static class CommentTagHelper
    {
        private const string TagEnding = "%";

        public static string ToCommentString(this CommentTag tag)
        {
            // The format reuses argument 0 on both sides, so a tag named X becomes "%X%".
            return string.Format("{0}{1}{0}", TagEnding, tag);
        }

        public static IEnumerable<CommentTag> CommentTags
        {
            get { return CommentTag.GetValues(typeof(CommentTag)).OfType<CommentTag>(); }
        }
    }
}
