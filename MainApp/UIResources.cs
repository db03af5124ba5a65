namespace MainApp
{
    /// <summary>
    /// The tab labels, from the client's string resources.
    /// </summary>
    public static class UIResources
    {
        public static string TabLabelHealth => Globalization.Instance.GetString("TabLabelHealth");
    }
}
