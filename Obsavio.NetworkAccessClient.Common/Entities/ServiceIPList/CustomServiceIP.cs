namespace Obsavio.NetworkAccessClient.Common.Entities.ServiceIPList
{
    /// <summary>
    /// One access-control service address of the list that is kept in the registry.
    /// </summary>
    public class CustomServiceIP
    {
        public string Address { get; set; }
    }
}
