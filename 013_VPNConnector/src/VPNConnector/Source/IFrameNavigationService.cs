namespace VPNConnector.Source
{
    public interface IFrameNavigationService : GalaSoft.MvvmLight.Views.INavigationService
    {
        /// <summary>
        /// Value passed with the most recent navigation; callers cast it themselves.
        /// </summary>
        object Parameter { get; }
    }
}
