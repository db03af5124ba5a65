using Obsavio.NetworkAccessClient.Common.Styling.Languages;

namespace MainApp
{
    /// <summary>
    /// The app's strings by their ids, from the client's string resources.
    /// </summary>
    public class Globalization
    {
        public static Globalization Instance { get; } = new Globalization();

        public string GetString(string id)
        {
            return Resources.ResourceManager.GetString(id, Resources.Culture);
        }
    }
}
