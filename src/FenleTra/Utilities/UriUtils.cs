using System;

namespace FenleTra.Utilities
{
    public static class UriUtils
    {
        /// <summary>
        /// A licence distributor is addressed by an absolute http or https URL.
        /// </summary>
        public static bool IsValidDistributorUrl(string url)
        {
            // Surrounding spaces are ignored; a null URL fails TryCreate and gives false.
            return Uri.TryCreate(url?.Trim(), UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
