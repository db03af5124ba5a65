/*
 * Holds the outcome of a certificate selection as plain get/set properties over private fields:
 * the chosen store name and location, lookup criteria keyed by lookup type, and whether a
 * selection dialog should be shown.
 */
using System.Collections.Generic;

namespace Obsavio.NetworkAccessClient.Common.UI.Model {
    public class CertificateSelectionResultModel {
        private CertStoreNameModel storeName;
        private CertStoreLocationModel storeLocation;
        private Dictionary<VPNProfileCertLookupTypeModel, string> matchCriteria;
        private bool showSelectionDialog;

        public CertStoreNameModel SelectedStoreName {
            get => storeName;
            set {
                storeName = value;
            }
        }


        public CertStoreLocationModel SelectedStoreLocation {
            get => storeLocation;
            set {
                storeLocation = value;
            }
        }

        /// <summary>
        /// The setter stores the given dictionary reference as is, so it can replace the default
        /// with null; each lookup type maps to at most one criterion string.
        /// </summary>
        public Dictionary<VPNProfileCertLookupTypeModel, string> MatchCriteria {
            get => matchCriteria;
            set {
                matchCriteria = value;
            }
        }

        public bool ShowSelectionDialog {
            get => showSelectionDialog;
            set {
                showSelectionDialog = value;
            }
        }

        /// <summary>
        /// Starts MatchCriteria as an empty dictionary so callers can add entries without a null
        /// check.
        /// </summary>
        public CertificateSelectionResultModel() {
            matchCriteria = new Dictionary<VPNProfileCertLookupTypeModel, string>();
        }
    }
}
