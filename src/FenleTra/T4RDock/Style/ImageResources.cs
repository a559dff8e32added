using System.Drawing;

namespace FenleTra.T4RDock.Style
{
    public static class ImageResources
    {
        /// <summary>
        /// The options icon; a blank placeholder, the original image is missing.
        /// </summary>
        public static Bitmap Options_32x32_
        {
            // Each read creates a new 32x32 bitmap that the caller owns.
            get { return new Bitmap(32, 32); }
        }
    }
}
