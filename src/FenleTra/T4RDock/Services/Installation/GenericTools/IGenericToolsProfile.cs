namespace FenleTra.T4RDock.Services.Installation.GenericTools
{
    /// <summary>
    /// Every member can be written. GenericToolsProfileBase fills PackageGuid and ComponentGuid for
    /// the given Revit version.
    /// </summary>
    public interface IGenericToolsProfile
    {
        string AppGuid { get; set; }
        string PackageGuid { get; set; }
        string ComponentGuid { get; set; }
        string Copyright { get; set; }
        string AddinName { get; set; }
        string LicenseNameTranslationKey { get; set; }
        bool RestartAfterInstallRequired { get; set; }

    }
}
