/*
 * Returns the text between a start tag and an end tag; ParseETag uses braces, so "{ABC},1" gives
 * ABC.
 */
namespace Solvivia.SiliconCore.TeamsIntegration
{
    public static class StringHelpers
    {
        public static string ParseETag(string etag)
        {
            return GetStrBetweenTags(etag, "{", "}");
        }

        public static string GetStrBetweenTags(string value, string startTag, string endTag)
        {
            // If either tag is missing the result is null; if the first end tag comes before the
            // start tag, Substring throws.
            if (value.Contains(startTag) && value.Contains(endTag))
            {
                var start = value.IndexOf(startTag) + startTag.Length;
                var end = value.IndexOf(endTag);

                return value.Substring(start, end - start);
            }
            else
            {
                return null;
            }
        }
    }
}
