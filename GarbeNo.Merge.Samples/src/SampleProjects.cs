/*
 * Extracts embedded assembly resources whose manifest names begin with the namespace plus ".en."
 * into a folder on disk. ResourceNames strips that prefix to give short names. Copy uses each
 * short name as the file name and reopens the resource through GetResource, which adds the prefix
 * back. An existing file is rewritten only when its length differs from the resource's.
 */
namespace GarbeNo.Merge.Samples {
    using System;
    using System.IO;
    using System.Reflection;
    public class SampleProjects {
        public static void Copy(string folder) {
            Directory.CreateDirectory(folder);
            // One 4096-byte buffer is reused for every resource copied in the loop.
            var data = new Byte[4096];
            int count;
            foreach (var resourceName in ResourceNames) {
                var file = Path.Combine(folder, resourceName);
                using (var resourceStream = GetResource(resourceName)) {
                    Boolean copy;
                    if (File.Exists(file)) {
                        var fileInfo = new FileInfo(file);
                        // Only lengths are compared, so an existing file of the same size but
                        // different content is left untouched.
                        copy = fileInfo.Length != resourceStream.Length;
                    } else {
                        copy = true;
                    }
                    if (copy) {
                        // FileMode.Create truncates an existing file, so a longer old file leaves
                        // no trailing bytes behind.
                        using (var fileStream = new FileStream(
                                    file, FileMode.Create, FileAccess.Write, FileShare.None)) {
                            // Read returns 0 at end of stream. A 10000-byte resource is written in
                            // chunks of 4096, 4096 and 1808 bytes.
                            while ((count = resourceStream.Read(data, 0, data.Length)) > 0) {
                                fileStream.Write(data, 0, count);
                            }
                            fileStream.Flush();
                        }
                    }
                }
            }
        }
        public static string[] ResourceNames {
            get {
                var prefix = Prefix;
                var current = typeof(SampleProjects).Assembly;
                var allResourceNames = current.GetManifestResourceNames();
                var resourceNames = new System.Collections.ArrayList();
                foreach (var resourceName in allResourceNames) {
                    if (resourceName.StartsWith(prefix)) {
                        var shortName = resourceName.Substring(prefix.Length);
                        resourceNames.Add(shortName);
                    }
                }
                // ToArray with typeof(string) builds a typed string array, which is what lets the
                // cast succeed.
                return (string[])resourceNames.ToArray(typeof(string));
            }
        }
        public static Stream GetResource(string projectName) {
            var current = typeof(SampleProjects).Assembly;
            // Expects a short name as returned by ResourceNames, because the prefix is prepended
            // here.
            return current.GetManifestResourceStream(Prefix + projectName);
        }
        static string Prefix {
            get {
                // For example, the manifest name "GarbeNo.Merge.Samples.en.Demo.zip" yields the
                // short name "Demo.zip".
                return typeof(SampleProjects).Namespace + ".en.";
            }
        }
    }
}
