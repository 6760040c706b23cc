/*
 * Holds a file's content as a byte array. The path constructor reads the whole file into memory at
 * once. The parameterless constructor leaves the bytes null until RawBytes is set.
 */
using System.IO;

namespace TrackIt.Core.FileStorage
{
    [System.SerializableAttribute()]
    public class FileContent
    {
        private byte[] _rawBytes;

        public FileContent()
        {

        }

        public FileContent(byte[] rawBytes)
        {
            _rawBytes = rawBytes;
        }

        public FileContent(string path)
        {
            _rawBytes = File.ReadAllBytes(path);
        }
        
        public byte[] RawBytes
        {
            get
            {
                return _rawBytes;
            }
            set
            {
                _rawBytes = value;
            }
        }
    }
}
