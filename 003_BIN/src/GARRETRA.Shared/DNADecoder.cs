using System.IO;

namespace GARRETRA.Shared
{
    /// <summary>
    /// Names where a document lives: a file on this machine, or a location in the metadata
    /// repository (such as an information map's path).
    /// </summary>
    public class DNADecoder
    {
        public enum eProperties
        {
            /// <summary>The full location (for a file, its full path).</summary>
            NaturalTitle,
            /// <summary>The location as the document names it.</summary>
            FileName
        }

        private readonly string _location;

        public DNADecoder(string location)
        {
            _location = location ?? string.Empty;
        }

        /// <summary>The last part of the location, as shown to the user.</summary>
        public string DisplayName
        {
            get
            {
                int slash = _location.LastIndexOfAny(new char[] { '/', '\\' });
                return slash < 0 ? _location : _location.Substring(slash + 1);
            }
        }

        public string GetProperty(eProperties property)
        {
            return _location;
        }

        public override string ToString()
        {
            return _location;
        }
    }

    /// <summary>Makes the decoder that names a file.</summary>
    public static class DecoderFactory
    {
        public static DNADecoder Create(FileInfo file)
        {
            return new DNADecoder(file.FullName);
        }
    }
}
