using System.IO;

namespace WSBUtility
{
    public static class ImgControl
    {
        /// <summary>
        /// Reads a stream to its end
        /// </summary>
        public static byte[] StreamToByteArray(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
