using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Helpers;

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    public enum VPNProfileNetworkAccessControlModeModel
    {
        /// <summary>
        /// OnInterception is a third state beyond On, so do not treat this as a boolean.
        /// </summary>
        Off,
        On,
        OnInterception
    }

    public enum VPNProfileTunnelModeModel
    {
        /// <summary>
        /// TCP is the zero default when a profile leaves the mode unset.
        /// </summary>
        TCP,
        UDP,
        Hybrid,
        Optimized
    }

    public enum VPNProfileServerCertificateValidationModeModeModel
    {
        /// <summary>
        /// The name flags the off state for the UI; it is also the zero default.
        /// </summary>
        OffNotRecommended,
        On,
        OnEnforced
    }

    public enum VPNProfileRememberCredentialsModeModel
    {
        /// <summary>
        /// Ordered by how much is stored, from nothing to both username and password.
        /// </summary>
        None,
        UsernameOnly,
        UsernameAndPassword
    }
}

namespace Obsavio.NetworkAccessClient.Common.UI.Model
{
    /// <summary>
    /// Which profiles a provider lists: those of both contexts, or of one.
    /// </summary>
    public enum VPNProfileSearchFilter
    {
        All,
        Machine,
        User
    }

    /// <summary>
    /// KeepCredentials removes only the profile; DeleteCredentials also removes what was
    /// remembered for it.
    /// </summary>
    public enum VPNProfileDeleteMode
    {
        KeepCredentials,
        DeleteCredentials
    }

    /// <summary>
    /// A stored profile as the UI shows it: VPNProfileConfig is the profile of the store, IsDefault
    /// the default mark that the UI may change before it is saved.
    /// </summary>
    public class VPNProfileModel : GalaSoft.MvvmLight.ObservableObject, System.ICloneable
    {
        /// <summary>
        /// A field, so that a view model can hand it to Set by reference.
        /// </summary>
        public bool isDefaultProfile;

        private bool isDefault;

        public VPNProfileModel(VPNProfileContext context) : this(new VPNProfile { Context = context })
        {
        }

        public VPNProfileModel(VPNProfile profile)
        {
            VPNProfileConfig = profile;
            isDefault = profile.IsDefault;
            isDefaultProfile = profile.IsDefault || profile.Configuration?.DefaultSettings == true;
        }

        public VPNProfile VPNProfileConfig { get; }

        public int Id => VPNProfileConfig.ID;

        public VPNProfileContext Context => VPNProfileConfig.Context;

        public string Description
        {
            get => VPNProfileConfig.Name;
            set
            {
                VPNProfileConfig.Name = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        public bool IsDefault
        {
            get => isDefault;
            set => Set(ref isDefault, value);
        }

        public bool SAMLSelected => VPNProfileConfig.AuthType == VPNAuthType.SAML;

        /// <summary>
        /// A copy that can be edited without touching this model or its profile.
        /// </summary>
        public object Clone()
        {
            var profile = new VPNProfile();
            foreach (var property in typeof(VPNProfile).GetProperties())
                if (property.CanWrite && property.Name != nameof(VPNProfile.Configuration))
                    property.SetValue(profile, property.GetValue(VPNProfileConfig));
            profile.Configuration.DefaultSettings = VPNProfileConfig.Configuration?.DefaultSettings;
            return new VPNProfileModel(profile) { IsDefault = IsDefault, isDefaultProfile = isDefaultProfile };
        }

        /// <summary>
        /// Called when the profile is opened in an edit page and when it is closed; nothing reads
        /// whether it is being edited, so there is nothing to keep.
        /// </summary>
        public void SetEditing(bool editing)
        {
        }

        /// <summary>
        /// Marks the stored profile as the default one, or not, for when it is saved.
        /// </summary>
        public void SetModelAsDefault(bool isDefault)
        {
            VPNProfileConfig.IsDefault = isDefault;
        }

        /// <summary>
        /// Called before a removal; no page steps through the list from one profile to the next,
        /// so there are no neighbours to set.
        /// </summary>
        public void ConfigureNextAndPrevious()
        {
        }
    }
}
