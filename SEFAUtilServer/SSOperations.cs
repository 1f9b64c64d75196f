namespace SEFAUtilServer
{
    /// <summary>
    /// The contract operations that change a user's data, as SSAdminPermissions lists them.
    /// </summary>
    public enum SSOperations
    {
        SetNote,
        SetPresence,
        SetUserForwarding_DisableForward,
        SetUserForwarding_EnableForward,
        SetUserForwarding_EnableSimRing,
        SetUserDelegates,
        SetUserTeamMembers,
        SetUserContactList
    }
}
