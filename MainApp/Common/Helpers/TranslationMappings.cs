namespace MainApp.Common.Helpers
{
    /// <summary>
    /// Texts of the VPN tab's messages.
    /// </summary>
    public static class TranslationMappings
    {
        public const string FILTER_TYPE = ":";
        public const string DeleteConfirmation_Message = "Delete {0}?";
        public const string VPNProfile_Import_InValid_Message = "The file is not a valid VPN profile.{0}";
        public const string Client_Error_File_Not_Found = "The file was not found.";
    }
}
