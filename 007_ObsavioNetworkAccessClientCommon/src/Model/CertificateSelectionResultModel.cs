using System.Collections.Generic;

namespace Obsavio.NetworkAccessClient.Common.UI.Model {
    /// <summary>
    /// Result of a certificate selection: the store name and location, the criteria for matching
    /// the certificate, and whether a selection dialog is shown.
    /// </summary>
    public class CertificateSelectionResultModel {
        private CertStoreNameModel storeName;
        private CertStoreLocationModel storeLocation;
        /// <summary>
        /// Keyed by lookup type, so each lookup type holds at most one match string.
        /// </summary>
        private Dictionary<VPNProfileCertLookupTypeModel, string> matchCriteria;
        private bool showSelectionDialog;

        public CertStoreNameModel SelectedStoreName {
            get => default(CertStoreNameModel);
            set {
            }
        }


        public CertStoreLocationModel SelectedStoreLocation {
            get => default(CertStoreLocationModel);
            set {
            }
        }

        public Dictionary<VPNProfileCertLookupTypeModel, string> MatchCriteria {
            get => default(Dictionary<VPNProfileCertLookupTypeModel, string>);
            set {
            }
        }

        public bool ShowSelectionDialog {
            get => true;
            set {
            }
        }

        public CertificateSelectionResultModel() {
        }
    }
}
