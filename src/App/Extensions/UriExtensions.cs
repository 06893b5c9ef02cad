/*
 * Reduces a URI to its scheme and host, dropping port, path, query and fragment, so the scheme's
 * default port applies.
 */
using System;

namespace App.Extensions
{
    public static class UriExtensions
    {
        public static Uri GetBaseUri(this Uri uri)
        {
            var uriBuilder = new UriBuilder
            {
                Host = uri.Host,
                Scheme = uri.Scheme
            };
            return uriBuilder.Uri;
        }
    }
}
