namespace garsaro.shared
{
    /// <summary>
    /// Addon state.
    /// </summary>
    public enum AddOnState
    {
        NotInstalled,
        MissingPermissions,
        /// <summary>
        /// Installed is pinned to 20, while NotInstalled and MissingPermissions take the implicit 0
        /// and 1.
        /// </summary>
        Installed = 20
    }
}
