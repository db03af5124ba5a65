#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Enums
/// <summary>
/// The numbers in these enums travel as integers between processes, so an existing value must never
/// be renumbered or reused. The OriginalName strings tie each member to its name in the shared
/// message definition. Zero is the value a reader sees when the field was never set, so it is kept
/// as the default or unknown member.
/// </summary>
public enum EAskPasswordType {
  [pbr::OriginalName("ASKPASSWORDTYPE_DEFAULT")] AskpasswordtypeDefault = 0,
  [pbr::OriginalName("ASKPASSWORDTYPE_CERTLICENSE")] AskpasswordtypeCertlicense = 1,
  [pbr::OriginalName("ASKPASSWORDTYPE_OTP")] AskpasswordtypeOtp = 2,
}

/// <summary>
/// Zero stands for an origin that was never set, so a missing field reads as Unknown.
/// </summary>
public enum EHAClientOrigin {
  [pbr::OriginalName("CLIENTORIGIN_UNKNOWN")] ClientoriginUnknown = 0,
  [pbr::OriginalName("CLIENTORIGIN_LOCALCOMPUTER")] ClientoriginLocalcomputer = 1,
  [pbr::OriginalName("CLIENTORIGIN_CURRENTUSER")] ClientoriginCurrentuser = 2,
  [pbr::OriginalName("CLIENTORIGIN_VPN")] ClientoriginVpn = 3,
}

public enum EHAFailureCategory {
  [pbr::OriginalName("FAILURECATEGORY_NONE")] FailurecategoryNone = 0,
  [pbr::OriginalName("FAILURECATEGORY_OTHER")] FailurecategoryOther = 1,
  [pbr::OriginalName("FAILURECATEGORY_CLIENT_COMPONENT")] FailurecategoryClientComponent = 2,
  [pbr::OriginalName("FAILURECATEGORY_CLIENT_COMMUNICATION")] FailurecategoryClientCommunication = 3,
  [pbr::OriginalName("FAILURECATEGORY_SERVER_COMPONENT")] FailurecategoryServerComponent = 4,
  [pbr::OriginalName("FAILURECATEGORY_SERVER_COMMUNICATION")] FailurecategoryServerCommunication = 5,
}

/// <summary>
/// Health file is zero, so a message that omits this field is read as coming from the health file.
/// </summary>
public enum EHAFromNodes {
  [pbr::OriginalName("FROMNODES_FROM_HEALTHFILE")] FromnodesFromHealthfile = 0,
  [pbr::OriginalName("FROMNODES_FROM_DOWNLOADFILE")] FromnodesFromDownloadfile = 1,
}

/// <summary>
/// The values jump from 5 to 128 and also use -1. Protobuf writes a negative enum value as a
/// ten-byte varint, so Unknown takes more space on the wire than the other members.
/// </summary>
public enum EHAHealthClassValue {
  [pbr::OriginalName("HEALTHCLASS_FIREWALL")] HealthclassFirewall = 0,
  [pbr::OriginalName("HEALTHCLASS_PATCHLEVEL")] HealthclassPatchlevel = 1,
  [pbr::OriginalName("HEALTHCLASS_ANTIVIRUS")] HealthclassAntivirus = 2,
  [pbr::OriginalName("HEALTHCLASS_HEALTHSUITE")] HealthclassHealthsuite = 3,
  [pbr::OriginalName("HEALTHCLASS_CRITICALUPDATE")] HealthclassCriticalupdate = 4,
  [pbr::OriginalName("HEALTHCLASS_WSC")] HealthclassWsc = 5,
  [pbr::OriginalName("HEALTHCLASS_RESERVED")] HealthclassReserved = 128,
  [pbr::OriginalName("HEALTHCLASS_UNKNOWN")] HealthclassUnknown = -1,
}

/// <summary>
/// Unknown is zero, so an unset field reads as Unknown rather than Ok. The value -1 is kept apart
/// from that zero default.
/// </summary>
public enum EHAHealthState {
  [pbr::OriginalName("HEALTHSTATE_UNKNOWN")] HealthstateUnknown = 0,
  [pbr::OriginalName("HEALTHSTATE_OK")] HealthstateOk = 1,
  [pbr::OriginalName("HEALTHSTATE_FAIL")] HealthstateFail = 2,
  [pbr::OriginalName("HEALTHSTATE_UNTRUSTED")] HealthstateUntrusted = 3,
  [pbr::OriginalName("HEALTHSTATE_PREV_UNKNOWN")] HealthstatePrevUnknown = -1,
}

/// <summary>
/// Zero is the unset value, so an isolation state that was never sent never reads as not
/// restricted.
/// </summary>
public enum EHAIsolationState {
  [pbr::OriginalName("ISOLATIONSTATE_UNKNOWN")] IsolationstateUnknown = 0,
  [pbr::OriginalName("ISOLATIONSTATE_NOTRESTRICTED")] IsolationstateNotrestricted = 1,
  [pbr::OriginalName("ISOLATIONSTATE_INPROBATION")] IsolationstateInprobation = 2,
  [pbr::OriginalName("ISOLATIONSTATE_RESTRICTEDACCESS")] IsolationstateRestrictedaccess = 3,
}

/// <summary>
/// Undefined is zero, so a message without a token mode asks for no token or PIN step.
/// </summary>
public enum ENextTokenMode {
  [pbr::OriginalName("TOKENMODE_UNDEFINED")] TokenmodeUndefined = 0,
  [pbr::OriginalName("TOKENMODE_NEXT_TOKEN")] TokenmodeNextToken = 1,
  [pbr::OriginalName("TOKENMODE_NEW_PIN")] TokenmodeNewPin = 2,
  [pbr::OriginalName("TOKENMODE_ACCEPT_NEW_PIN")] TokenmodeAcceptNewPin = 3,
  [pbr::OriginalName("TOKENMODE_NEXT_TOKEN_NEW_PIN")] TokenmodeNextTokenNewPin = 4,
}

/// <summary>
/// These values are also written as a raw int into SHMVPNData.ConnectState, so the numbers must
/// stay the same on both sides of the shared memory.
/// </summary>
public enum EVPNConnectState {
  [pbr::OriginalName("CONNECTSTATE_DISCONNECTED")] ConnectstateDisconnected = 0,
  [pbr::OriginalName("CONNECTSTATE_CONNECTING")] ConnectstateConnecting = 1,
  [pbr::OriginalName("CONNECTSTATE_CONNECTED")] ConnectstateConnected = 2,
  [pbr::OriginalName("CONNECTSTATE_DISCONNECTING")] ConnectstateDisconnecting = 3,
  [pbr::OriginalName("CONNECTSTATE_RECONNECTING")] ConnectstateReconnecting = 4,
  [pbr::OriginalName("CONNECTSTATE_TERMINATE_PENDING")] ConnectstateTerminatePending = 5,
}

/// <summary>
/// The Norlalio type is zero, so a message that omits this field reads as that type.
/// </summary>
public enum EVPNProfileAuthType {
  [pbr::OriginalName("PROFILEAUTHTYPE_NORLALIO")] ProfileauthtypeNorlalio = 0,
  [pbr::OriginalName("PROFILEAUTHTYPE_X509")] ProfileauthtypeX509 = 1,
  [pbr::OriginalName("PROFILEAUTHTYPE_USERPASSWORD")] ProfileauthtypeUserpassword = 2,
  [pbr::OriginalName("PROFILEAUTHTYPE_SAML")] ProfileauthtypeSaml = 3,
}

/// <summary>
/// Machine is zero, so an unset context reads as machine. SHMVPNData.ProfileContext stores this
/// value as an int.
/// </summary>
public enum EVPNProfileContext {
  [pbr::OriginalName("PROFILECONTEXT_MACHINE")] ProfilecontextMachine = 0,
  [pbr::OriginalName("PROFILECONTEXT_USER")] ProfilecontextUser = 1,
}

/// <summary>
/// The command codes have gaps, for example between 1 and 5 and between 40 and 52. Keep the gaps as
/// they are and never assign a new command one of the skipped numbers, since a process still using
/// that number would read it as a different command. A new command needs a number of its own that
/// is not yet taken.
/// </summary>
public enum VPNCommands {
  [pbr::OriginalName("CMD_UNKNOWN")] CmdUnknown = 0,
  [pbr::OriginalName("CMD_STATUS")] CmdStatus = 1,
  [pbr::OriginalName("CMD_SHUTDOWN")] CmdShutdown = 5,
  [pbr::OriginalName("CMD_FW_USER_PWD_FOR_SHUTDOWN")] CmdFwUserPwdForShutdown = 6,
  [pbr::OriginalName("CMD_FW_BLOCK_ALL")] CmdFwBlockAll = 7,
  [pbr::OriginalName("CMD_FW_ON")] CmdFwOn = 8,
  [pbr::OriginalName("CMD_FW_OFF")] CmdFwOff = 10,
  [pbr::OriginalName("CMD_FW_EMERGENCY_BLOCK")] CmdFwEmergencyBlock = 13,
  [pbr::OriginalName("CMD_FW_GET_RULESET")] CmdFwGetRuleset = 15,
  [pbr::OriginalName("CMD_FW_GET_RULESET_POLSRV")] CmdFwGetRulesetPolsrv = 16,
  [pbr::OriginalName("CMD_FW_GET_RULESET_POLSRV_VPN")] CmdFwGetRulesetPolsrvVpn = 17,
  [pbr::OriginalName("CMD_FW_GET_RULESET_POLSRV_QUARANTINE")] CmdFwGetRulesetPolsrvQuarantine = 18,
  [pbr::OriginalName("CMD_FW_SAVE_RULESET")] CmdFwSaveRuleset = 19,
  [pbr::OriginalName("CMD_FW_RESET_LOCAL_RULESET")] CmdFwResetLocalRuleset = 22,
  [pbr::OriginalName("CMD_FW_PACKET_FILTER_CHANGED")] CmdFwPacketFilterChanged = 23,
  [pbr::OriginalName("CMD_FW_GET_UUID")] CmdFwGetUuid = 28,
  [pbr::OriginalName("CMD_FW_GET_RALIST")] CmdFwGetRalist = 29,
  [pbr::OriginalName("CMD_FW_LOG_CHANGED")] CmdFwLogChanged = 31,
  [pbr::OriginalName("CMD_FW_PROCMON_SETTINGS")] CmdFwProcmonSettings = 32,
  [pbr::OriginalName("CMD_FW_BLOCK_ALL_FRAGS")] CmdFwBlockAllFrags = 33,
  [pbr::OriginalName("CMD_FW_ALLOW_ALL_FRAGS")] CmdFwAllowAllFrags = 34,
  [pbr::OriginalName("CMD_FW_BLOCK_ALL_IPV6")] CmdFwBlockAllIpv6 = 35,
  [pbr::OriginalName("CMD_FW_PASS_ALL_IPV6")] CmdFwPassAllIpv6 = 36,
  [pbr::OriginalName("CMD_FW_MSFW_DEACTIVATE")] CmdFwMsfwDeactivate = 37,
  [pbr::OriginalName("CMD_FW_MSFW_NO_DEACTIVATE")] CmdFwMsfwNoDeactivate = 38,
  [pbr::OriginalName("CMD_VPN_STATCONNECTION")] CmdVpnStatconnection = 39,
  [pbr::OriginalName("CMD_VPN_CHANGE_PWD")] CmdVpnChangePwd = 40,
  [pbr::OriginalName("CMD_VPN_CONNECT")] CmdVpnConnect = 52,
  [pbr::OriginalName("CMD_VPN_DISCONNECT")] CmdVpnDisconnect = 53,
  [pbr::OriginalName("CMD_NORLALIO_SHOWICON")] CmdNorlalioShowicon = 54,
  [pbr::OriginalName("CMD_NORLALIO_HIDEICON")] CmdNorlalioHideicon = 55,
  [pbr::OriginalName("CMD_VPN_SAVE_NEW_LIC")] CmdVpnSaveNewLic = 56,
  [pbr::OriginalName("CMD_POLSRV_GETIPLIST")] CmdPolsrvGetiplist = 58,
  [pbr::OriginalName("CMD_POLSRV_CLEARIPLIST")] CmdPolsrvCleariplist = 65,
  [pbr::OriginalName("CMD_NAP_HEALTHY_MSG")] CmdNapHealthyMsg = 87,
  [pbr::OriginalName("CMD_NAP_QUARANTINE_MSG")] CmdNapQuarantineMsg = 88,
  [pbr::OriginalName("CMD_ATFR_STATUS")] CmdAtfrStatus = 95,
  [pbr::OriginalName("CMD_ADAPTER_RESCAN")] CmdAdapterRescan = 97,
  [pbr::OriginalName("CMD_WSC_USERNOTIFY")] CmdWscUsernotify = 101,
  [pbr::OriginalName("CMD_EXECUTE_HIDE")] CmdExecuteHide = 106,
  [pbr::OriginalName("CMD_ASK_PASSWORD")] CmdAskPassword = 107,
  [pbr::OriginalName("CMD_ASK_USER_PASSWORD")] CmdAskUserPassword = 108,
  [pbr::OriginalName("CMD_RESET")] CmdReset = 111,
  [pbr::OriginalName("CMD_LOAD_X509")] CmdLoadX509 = 112,
  [pbr::OriginalName("CMD_DECRYPT")] CmdDecrypt = 114,
  [pbr::OriginalName("CMD_VERIFY_CERT")] CmdVerifyCert = 116,
  [pbr::OriginalName("CMD_MOTD")] CmdMotd = 117,
  [pbr::OriginalName("CMD_MOTD2")] CmdMotd2 = 118,
  [pbr::OriginalName("CMD_NEWLIC")] CmdNewlic = 119,
  [pbr::OriginalName("CMD_WSC_EVAL_EX")] CmdWscEvalEx = 124,
  [pbr::OriginalName("CMD_KILL")] CmdKill = 127,
  [pbr::OriginalName("CMD_KILL_VPNDLG")] CmdKillVpndlg = 128,
  [pbr::OriginalName("CMD_HIDE_ALL_POPUPS")] CmdHideAllPopups = 129,
  [pbr::OriginalName("CMD_RSA_NEXT_TOKEN")] CmdRsaNextToken = 130,
  [pbr::OriginalName("CMD_GET_HEALTHSTATE_FROM_FILE")] CmdGetHealthstateFromFile = 132,
  [pbr::OriginalName("CMD_GET_HEALTHSTATE_FROM_DOWNLOAD_FILE")] CmdGetHealthstateFromDownloadFile = 133,
  [pbr::OriginalName("CMD_GET_HEALTHSTATE_PARSE_CLIENT_INFO")] CmdGetHealthstateParseClientInfo = 134,
  [pbr::OriginalName("CMD_GET_HEALTHSTATE_FROM_DATABASE")] CmdGetHealthstateFromDatabase = 135,
  [pbr::OriginalName("CMD_GET_HEALTHSTATE_CONNECTIONERROR")] CmdGetHealthstateConnectionerror = 136,
  [pbr::OriginalName("CMD_SIGNATUREV2")] CmdSignaturev2 = 140,
  [pbr::OriginalName("CMD_VALIDATE_CLIENT_PASSWORD")] CmdValidateClientPassword = 141,
  [pbr::OriginalName("CMD_IS_MASTER_PASSWORD_CONFIGURED")] CmdIsMasterPasswordConfigured = 142,
  [pbr::OriginalName("CMD_GET_VPN_STATUS_STRING")] CmdGetVpnStatusString = 143,
  [pbr::OriginalName("CMD_SET_MASTER_PASSWORD")] CmdSetMasterPassword = 144,
  [pbr::OriginalName("CMD_SET_MS_CREDENTIALS")] CmdSetMsCredentials = 145,
  [pbr::OriginalName("CMD_GET_MS_USERNAME")] CmdGetMsUsername = 146,
  [pbr::OriginalName("CMD_CONNECT_INTERACTIVE")] CmdConnectInteractive = 147,
  [pbr::OriginalName("CMD_NOTIFY_VPN_INFO")] CmdNotifyVpnInfo = 148,
  [pbr::OriginalName("CMD_NOTIFY_VPN_ERROR")] CmdNotifyVpnError = 149,
  [pbr::OriginalName("CMD_NOTIFY_VPN_WARNING")] CmdNotifyVpnWarning = 150,
  [pbr::OriginalName("CMD_CHECK_PRIVATE_KEY")] CmdCheckPrivateKey = 151,
  [pbr::OriginalName("CMD_STOP_PHIONCTRL_MONITOR")] CmdStopPhionctrlMonitor = 152,
  [pbr::OriginalName("CMD_GET_USER_ENV_VAR")] CmdGetUserEnvVar = 153,
  [pbr::OriginalName("CMD_FW_GET_DNSLIST")] CmdFwGetDnslist = 154,
  [pbr::OriginalName("CMD_ASK_SAML_AUTH")] CmdAskSamlAuth = 155,
  [pbr::OriginalName("CMD_GET_VAULT_CREDENTIALS")] CmdGetVaultCredentials = 156,
  [pbr::OriginalName("CMD_GET_MS_USERNAME_AND_PASSWORD")] CmdGetMsUsernameAndPassword = 157,
  [pbr::OriginalName("CMD_REPAIR_VPN_ADAPTER")] CmdRepairVpnAdapter = 158,
  [pbr::OriginalName("CMD_IPCHANGE_EVENT")] CmdIpchangeEvent = 159,
  [pbr::OriginalName("CMD_OPEN_FWAUTH")] CmdOpenFwauth = 160,
  [pbr::OriginalName("CMD_IMPORT_CGWPROFILE")] CmdImportCgwprofile = 161,
  [pbr::OriginalName("CMD_GET_CGWSESSION")] CmdGetCgwsession = 162,
  /// <summary>
  /// Keepalive sits at 999, well apart from the other codes, so new commands added in sequence do
  /// not reach it.
  /// </summary>
  [pbr::OriginalName("CMD_KEEPALIVE")] CmdKeepalive = 999,
}

/// <summary>
/// The identity values are sent between the client parts, so keep them stable. The system service
/// uses 100, which leaves room below it for more identities.
/// </summary>
public enum VPNIdentities {
  [pbr::OriginalName("ID_UNKNOWN")] IdUnknown = 0,
  [pbr::OriginalName("ID_USERCTX")] IdUserctx = 1,
  [pbr::OriginalName("ID_FIREWALL")] IdFirewall = 2,
  [pbr::OriginalName("ID_NAC_CONSOLE")] IdNacConsole = 3,
  [pbr::OriginalName("ID_VPN_CONNECTOR")] IdVpnConnector = 4,
  [pbr::OriginalName("ID_MAIN_APP")] IdMainApp = 5,
  [pbr::OriginalName("ID_SYSTEM_SERVICE")] IdSystemService = 100,
}
#endregion
#endregion Designer generated code
