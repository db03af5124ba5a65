/*
 * Plain data holders for the cloud import dialog: a virtual WAN entry carrying its lists of
 * gateway and site entries, plus one class for each of those. The import dialog model fills them
 * from the cloud provider's entries, replacing null lists with empty ones and joining each site's
 * addresses into one string. Every property only reads and writes its backing field, with no
 * validation or change notification.
 */
using NLog;
using System.Collections.Generic;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public class VirtualWANEntryModel
    {
        private string _Name;
        private string _DisplayName;
        private string _ResourceGroupName;
        private string _SubscriptionId;
        /// <summary>
        /// May be null if set directly, even though the import model always assigns a list.
        /// </summary>
        private List<GatewayEntryModel> _Gateways;
        private List<SiteEntryModel> _Sites;

        public string Name { get { return _Name; } set { _Name = value; } }
        public string DisplayName { get { return _DisplayName; } set { _DisplayName = value; } }
        public string ResourceGroupName { get { return _ResourceGroupName; } set { _ResourceGroupName = value; } }
        public string SubscriptionId { get { return _SubscriptionId; } set { _SubscriptionId = value; } }
        public List<GatewayEntryModel> Gateways { get { return _Gateways; } set { _Gateways = value; } }
        public List<SiteEntryModel> Sites { get { return _Sites; } set { _Sites = value; } }
    }

    public class GatewayEntryModel
    {
        private string _Name;
        /// <summary>
        /// The id that the import model passes to the provider to fetch this gateway's client
        /// configuration.
        /// </summary>
        private string _UUid;
        private string _HubName;
        private string _RegionId;
        private string _RegionName;
        
        public string Name { get { return _Name; } set { _Name = value; } }
        public string UUid { get { return _UUid; } set { _UUid = value; } }
        public string HubName { get { return _HubName; } set { _HubName = value; } }
        public string RegionId { get { return _RegionId; } set { _RegionId = value; } }
        public string RegionName { get { return _RegionName; } set { _RegionName = value; } }
    }

    public class SiteEntryModel
    {
        private string _Name;
        private string _UUid;
        private string _GatewayName;
        private string _IPAddresses;
        
        public string Name { get { return _Name; } set { _Name = value; } }
        public string UUid { get { return _UUid; } set { _UUid = value; } }
        public string GatewayName { get { return _GatewayName; } set { _GatewayName = value; } }
        public string IPAddresses { get { return _IPAddresses; } set { _IPAddresses = value; } }
    }
}
