using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Specifies options for the cloud script version that should be executed.
    /// </summary>
    public enum CloudScriptRevisionOption
    {
        /// <summary>
        /// 'Live' is the default option. It points to the currently published cloud script. This is the default option.
        /// </summary>
        Live,
        /// <summary>
        /// 'Latest' points to the most recently created cloud script, but is generally not the same as the live revision.
        /// </summary>
        Latest,
        /// <summary>
        /// 'Specific' allows you to select a specific revision of the cloud script.
        /// </summary>
        Specific
    }
    /// <summary>
    /// This is a list of possible contient codes
    /// </summary>
    public enum ContinentCode
    {
        /// <summary>
        /// Seven two-letter codes in alphabetical order, valued from 0 for AF to 6 for SA. Append
        /// new codes rather than insert them to keep values stable.
        /// </summary>
        AF,
        AN,
        AS,
        EU,
        NA,
        OC,
        SA
    }
}
