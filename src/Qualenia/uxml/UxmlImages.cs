/*
 * Keeps a disk cache of UXML images in a uxml_images folder under persistentDataPath, naming each
 * file after its image URL. ParseImageLinks finds remote image attributes in a parsed tree,
 * UxmlBrowser downloads the ones IsImageCached reports missing and stores them with CacheImage,
 * and LoadCachedImage reads them back. Because the path comes from the URL alone, every context
 * shares the one folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace qualenia.uxml
{
    public static class UxmlImages
    {
        static string Slugify(string image)
        {
            // Keeps letters, digits and dots, lowercased, and turns every other character into
            // '_'; "Pics/A-1.PNG" becomes "pics_a_1.png", so URLs that differ only in case or
            // punctuation share one file.
            return new string(image.Select(ch => char.IsLetterOrDigit(ch) || ch == '.' ? char.ToLowerInvariant(ch) : '_').ToArray());
        }

        static string GetImagePath(string image)
        {
            var path = UnityEngine.Application.persistentDataPath;
            path = Path.Combine(path, "uxml_images");
            // CreateDirectory does nothing when the folder already exists, so running it on every
            // lookup is harmless.
            Directory.CreateDirectory(path);
            return Path.Combine(path, Slugify(image));
        }

        public static bool IsImageCached(this UxmlContext ctx, string image)
        {
            return File.Exists(GetImagePath(image));
        }

        /// <summary>
        /// Overwrites any file already stored under the same slug.
        /// </summary>
        public static void CacheImage(this UxmlContext ctx, string image, byte[] imageBytes)
        {
            File.WriteAllBytes(GetImagePath(image), imageBytes);
        }

        public static byte[] LoadCachedImage(this UxmlContext ctx, string image)
        {
            var path = GetImagePath(image);
            // Returns null when nothing is cached for the image.
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static IEnumerable<string> ParseImageLinks(this UxmlContext ctx, XmlElement el)
        {
            var image = Uxml.GetAttr(el, "image", null as string);
            if (!string.IsNullOrEmpty(image))
            {
                // Only absolute http and https links are yielded; relative or local image names
                // are not fetched.
                if (image.StartsWith("http://") || image.StartsWith("https://"))
                {
                    yield return image;
                }
            }

            // Recurses through child elements, so links come out in document order, each element
            // before its descendants.
            foreach(var link in el.ChildNodes.OfType<XmlElement>().SelectMany(e => ParseImageLinks(ctx, e)))
            {
                yield return link;
            }
        }
    }
}
