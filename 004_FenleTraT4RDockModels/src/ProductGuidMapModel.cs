namespace FenleTra.T4RDock.Models
{
    /// <summary>Maps a store product to the product that its licences are issued for.</summary>
    public class ProductGuidMapModel
    {
        public string ProductGuid { get; set; }
        public string LicenseGuid { get; set; }
    }
}
