namespace rapidsign2
{
    /// <summary>
    /// Delegate used for controlling key changes or the removal of sections and keys. 
    /// </summary> 
    public delegate void ProfileChangingHandler(object sender, ProfileChangingArgs e);
    /// <summary>
    /// Delegate used for receiving notification of key or section property changes. 
    /// </summary>
    public delegate void ProfileChangedHandler(object sender, ProfileChangedArgs e);

    /// <summary>
    /// Tells change handlers which kind of edit happened, so one handler can serve names, read-only
    /// flags, values and removals of keys or sections.
    /// </summary>
    public enum ProfileChangeType
    {
        /// <summary>
        /// Section name was changed.
        /// </summary>
        Name,

        /// <summary>Read-only property of a section or key was changed.</summary>
        ReadOnly,

        /// <summary>A key's value was changed.</summary>
        SetValue,

        /// <summary>One or more keys were removed from a section.</summary>
        RemoveEntry,

        /// <summary>A section was removed from the profile.</summary>
        RemoveSection,

        /// <summary>Other property of a section or key was changed.</summary>
        Other
    }
}
