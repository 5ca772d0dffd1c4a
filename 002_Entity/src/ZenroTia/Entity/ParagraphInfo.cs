namespace ZenroTia.Entity
{
    /// <summary>
    /// The HTML of one message in a search result and its place in the result order (XBlogs).
    /// </summary>
    public sealed class ParagraphInfo
    {
        public string Content = "";
        public int Position = 0;
    }
}
