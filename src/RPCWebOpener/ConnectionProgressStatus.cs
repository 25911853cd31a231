namespace RPCWebOpener
{
    /// <summary>
    /// The statuses the performance launcher sends over its pipe as "&lt;status&gt;|&lt;machine id&gt;".
    /// </summary>
    public enum ConnectionProgressStatus
    {
        AuthenticationCancelled = 1,
        ConnectionSuccess,
        HostNotReady,
        BrokerNotReady,
        SwitchToRegularAsNoSuchHost,
        HostInConnectionStateAsHostOffine,
        Codec30TimeOutSwitchToRegular,
        CodecWebsocketNotReadySwitchToRegular,
        CodecInvalidTokenErrorSwitchToRegular,
        InvalidToken = 1016,
        PermissionDenied = 1032,
        WaitingforthePermission = 1033
    }
}
