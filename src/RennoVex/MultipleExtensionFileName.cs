/*
 * Splits a path into directory, base name and a list of dot-separated extensions, lets callers
 * edit those parts, and rebuilds the path from them. Extensions are stored last first, so index 0
 * is the outermost one. FullPath, FileName and ToString rebuild fullPath from the parts on each
 * read, which is how edits made through the setters and the indexer take effect; implicit
 * conversions let it stand in for a string path.
 */
using System;
using System.IO;

namespace RennoVex
{
    public class MultipleExtensionFileName
    {
        /// <summary>
        /// Holds the text given to the constructor until the first rebuild; every read goes through
        /// BuildFileName first.
        /// </summary>
        protected string fullPath;

        protected string directoryName;

        protected string fileNameWithoutExtension;

        protected string[] extensions;

        public MultipleExtensionFileName(string fullPath)
        {
            this.fullPath = fullPath;
            this.extensions = GetExtensions(fullPath, out directoryName, out fileNameWithoutExtension);
        }

        public string DirectoryName
        {
            get
            {
                return directoryName;
            }

            set
            {
                directoryName = value;
            }
        }

        public string[] Extensions
        {
            get
            {
                return extensions;
            }

            set
            {
                extensions = value;
            }
        }

        public string FileName
        {
            get
            {
                BuildFileName();
                return Path.GetFileName(fullPath);
            }
        }

        public string FileNameWithoutExtension
        {
            get
            {
                return fileNameWithoutExtension;
            }

            set
            {
                fileNameWithoutExtension = value;
            }
        }

        public string FullPath
        {
            get
            {
                BuildFileName();
                return fullPath;
            }
        }

        /// <summary>
        /// Index 0 is the last extension in the name, e.g. "gz" in "data.tar.gz".
        /// </summary>
        public string this[int index]
        {
            get
            {
                return extensions[index];
            }

            set
            {
                extensions[index] = value;
            }
        }

        protected void BuildFileName()
        {
            string newExtensions = string.Empty;
            if (extensions != null)
            {
                // Walks the array backwards to undo the reversed storage: ["gz", "tar"] gives
                // ".tar.gz".
                for (int i = extensions.Length - 1; i >= 0; i--)
                {
                    newExtensions += "." + extensions[i];
                }
            }
            fullPath = Path.Combine(directoryName, fileNameWithoutExtension + newExtensions);
        }

        /// <summary>
        /// True only if every given extension is present, compared case-sensitively; calling with
        /// no arguments gives true.
        /// </summary>
        public bool ContainsExtension(params string[] extensions)
        {
            for (int i = 0; i < extensions.Length; i++)
            {
                if (Array.IndexOf(this.extensions, extensions[i]) < 0)
                {
                    return false;
                }
            }
            return true;
        }

        public static string[] GetExtensions(string fullPath, out string directoryName, out string fileNameWithoutExtension)
        {
            string fileName = Path.GetFileName(fullPath);
            directoryName = Path.GetDirectoryName(fullPath);

            // A path ending in a separator has no file name, so base name and extensions are null.
            if (string.IsNullOrEmpty(fileName))
            {
                fileNameWithoutExtension = null;
                return null;
            }

            // Empty pieces are dropped, so "a..b" rebuilds as "a.b", and a leading dot is lost:
            // ".cfg" gives base name "cfg" and no extensions.
            string[] splitName = fileName.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            // A name made only of dots splits into nothing and yields null.
            string[] fileExtensions = splitName.Length > 0 ? new string[splitName.Length - 1] : null;

            if (fileExtensions == null)
            {
                fileNameWithoutExtension = null;
                return null;
            }

            for (int i = 0; i < fileExtensions.Length; i++)
            {
                // Copies pieces from the end: "data.tar.gz" splits into ["data", "tar", "gz"] and
                // gives ["gz", "tar"].
                fileExtensions[i] = splitName[splitName.Length - 1 - i];
            }
            // Only the first piece is the base name; every later piece counts as an extension.
            fileNameWithoutExtension = splitName[0];

            return fileExtensions;
        }

        /// <summary>
        /// Returns the rebuilt path, so edits made before the conversion are included.
        /// </summary>
        public static implicit operator string(MultipleExtensionFileName fileName)
        {
            return fileName.FullPath;
        }

        public static implicit operator MultipleExtensionFileName(string fileName)
        {
            return new MultipleExtensionFileName(fileName);
        }

        public override string ToString()
        {
            return FullPath;
        }
    }
}
