using GalaSoft.MvvmLight;

namespace Obsavio.NetworkAccessClient.Common.UI.Model.Config
{
    /// <summary>
    /// A model whose settings are held as ConfigProperty values.
    /// </summary>
    public interface IConfigPropertyList
    {
    }

    /// <summary>
    /// One named setting of a model; a change of Value is announced to bound views.
    /// </summary>
    public class ConfigProperty<T> : ObservableObject
    {
        private T value;

        /// <summary>
        /// Starts with the value of the given property, or the type's default when it is null.
        /// </summary>
        public ConfigProperty(string name, ConfigProperty<T> initial)
        {
            if (initial != null)
                value = initial.Value;
        }

        public T Value
        {
            get => value;
            set => Set(ref this.value, value);
        }
    }
}
