using FenleTra.T4RDock.Mui;

namespace FenleTra.MsiAppInstaller
{
    /// <summary>
    /// Values follow declaration order (Allow 0, Disallow 1, Auto 2), so inserting or reordering
    /// members changes their numbers. Each Localized attribute pairs a resource key with its
    /// default caption.
    /// </summary>
    public enum UpdateAction
    {
        /// <summary>
        /// "Check for updates but let me choose whether to download and install them" -> globalCaptionAllowUpdate = "Check for updates but let me choose whether to download and install them",
        /// </summary>
        [Localized("globalCaptionAllowUpdate", "Check for updates but let me choose whether to download and install them")]
        Allow,
        /// <summary>
        /// "Never check for updates" -> globalCaptionDisallowUpdate = "Never check for updates",
        /// </summary>
        [Localized("globalCaptionDisallowUpdate", "Never check for updates")]
        Disallow,
        /// <summary>
        /// "Install updates automatically" -> globalCaptionAutoUpdate = "Install updates automatically",
        /// </summary>
        [Localized("globalCaptionAutoUpdate", "Install updates automatically")]
        Auto,
    }
}
