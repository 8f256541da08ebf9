/*
 * Thin wrappers over SharpZipLib for zipping one file, zipping a directory tree and extracting an
 * archive. The two compress methods catch and drop every exception, so callers get no failure
 * signal. extractFile lets exceptions reach the caller.
 */
using System;
using System.IO;
using com.telbeno.common.log;
using ICSharpCode.SharpZipLib.Zip;

namespace com.telbeno.common.utils
{
    public static class ZipUtils
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(ZipUtils));

        public static void compressFile(string filePath, string entryName, string OutputFilePath, int CompressionLevel = 9)
        {
            try
            {
                using (ZipOutputStream ZipStream = new ZipOutputStream(File.Create(OutputFilePath)))
                {
                    ZipStream.SetLevel(CompressionLevel);

                    const int BufferSize = 4096;
                    byte[] Buffer = new byte[BufferSize];
                    int Bytes = 0;
                    Bytes++;

                    ZipEntry entry = new ZipEntry(entryName);
                    entry.DateTime = System.DateTime.Now;
                    ZipStream.PutNextEntry(entry);

                    // FileShare.ReadWrite allows reading a file that another process still has
                    // open for writing.
                    using (FileStream FileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (BinaryReader Reader = new BinaryReader(FileStream))
                        {
                            // The final pass reads 0 bytes and writes nothing, which ends the
                            // loop.
                            do
                            {
                                Bytes = Reader.Read(Buffer, 0, Buffer.Length);
                                ZipStream.Write(Buffer, 0, Bytes);
                            }

                            while (Bytes > 0);
                        }
                    }

                    // Finish writes the archive's central directory; without it the zip is not
                    // readable.
                    ZipStream.Finish();
                    ZipStream.Close();
                }
            }
            catch (Exception) { }
        }

        public static void compressDirectory(string DirectoryPath, string OutputFilePath, int CompressionLevel = 9)
        {
            try
            {
                FastZip zip = new FastZip();
                // True recurses into subdirectories; the null filter includes every file.
                zip.CreateZip(OutputFilePath, DirectoryPath, true, null);
            }
            catch (Exception) { }
        }


        public static void extractFile(string zipPath, string outputFolderPath)
        {
            FastZip fastZip = new FastZip();
            string fileFilter = null;
            // A null filter extracts every entry.
            fastZip.ExtractZip(zipPath, outputFolderPath, fileFilter);
        }
    }
}
