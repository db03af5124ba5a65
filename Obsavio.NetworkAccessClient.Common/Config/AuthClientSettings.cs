/*
 * Holds the Auth Client options, each tied by a RegMap attribute to a value under the VPNSettings
 * registry key, with a stored type and a default. OnRead and OnWrite pass the whole object to
 * RegistryMapping, which loads or stores the mapped properties.
 */
using Obsavio.NetworkAccessClient.Common.Config.Generic;
using System;
namespace Obsavio.NetworkAccessClient.Common.Config
{
    /// <summary>
    /// Settings for Auth Client.
    /// </summary>
    public class AuthClientSettings : CustomConfigEntity
    {
        
        // Enable or disable the Auth Client
        private bool _AuthClientEnabled;
        /// <summary>
        /// Booleans are stored as DWORD values, with false as the mapped default.
        /// </summary>
        [RegMap(RegKeyName.VPNSettings, "AuthClientEnabled", RegValueType.DWORD, false)]
        public bool AuthClientEnabled { get => _AuthClientEnabled; set => _AuthClientEnabled = value; }
        
        // Auth Client address (Auth Client host and optional path)
        private string _AuthClientUrl;
        [RegMap(RegKeyName.VPNSettings, "AuthClientUrl", RegValueType.String, "")]
        public string AuthClientUrl { get => _AuthClientUrl; set => _AuthClientUrl = value; }
        
        // Automatically log in.
        private bool _AuthClientAutoLogin;
        [RegMap(RegKeyName.VPNSettings, "AuthClientAutoLogin", RegValueType.DWORD, false)]
        public bool AuthClientAutoLogin { get => _AuthClientAutoLogin; set => _AuthClientAutoLogin = value; }
        
        /// <summary>
        /// Unsigned, with a mapped default of 3.
        /// </summary>
        private uint _AuthIPCheckTimeout;
        [RegMap(RegKeyName.VPNSettings, "AuthIPCheckTimeout", RegValueType.DWORD, 3)]
        public uint AuthIPCheckTimeout { get => _AuthIPCheckTimeout; set => _AuthIPCheckTimeout = value; }
        
        /// <summary>
        /// Gives the same VPNSettings key path that every RegMap attribute here names.
        /// </summary>
        public static string GetRegistryKeyString()
        {
            return RegKeyName.VPNSettings.GetStrRepresentation();
        }

        protected override bool OnRead()
        {
            RegistryMapping.Load(this);
            // Always true; an exception from Load propagates instead of becoming false.
            return true;
        }

        protected override bool OnWrite()
        {
            RegistryMapping.Write(this);
            return true;
        }

        /// <summary>
        /// Empty because each property maps straight to one value, unlike HealthAgentSettings,
        /// which splits a stored string into a list.
        /// </summary>
        protected override void OnPostRead(){
        }

        protected override void OnPreWrite(){
        }
    }
}
