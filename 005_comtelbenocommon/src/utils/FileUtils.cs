/*
 * File helpers for recursive delete and copy, directory creation, and a hash-prefixed string
 * format. writeHashedString stores the SHA-256 of the UTF-8 text as the first 32 bytes, followed
 * by the text. readHashedString splits that back apart, and HashedString.hashMatchesData
 * recomputes the hash to check the text. Writes go through writeBytes, which writes a temp file
 * and swaps it in with File.Replace rather than overwriting the target in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace com.telbeno.common.utils
{
    public class FileUtils
    {
        private const int bufferSize = 8192;

        /// <summary>
        /// Returned by readHashedString. It keeps its initial values when the file is shorter than
        /// 32 bytes.
        /// </summary>
        public class HashedString
        {
            public string data = "";
            public byte[] hash = new byte[32];

            public bool hashMatchesData()
            {
                // Refuses to compare a hash that was set to null or resized.
                if (hash == null || hash.Length != 32)
                {
                    return false;
                }

                // Hashes the same UTF-8 bytes writeHashedString hashed, so a match means the text
                // is unchanged byte for byte.
                var stringHash = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(data));
                return hash.SequenceEqual(stringHash);
            }
        }

        /// <summary>
        /// One static instance is shared by hashMatchesData and writeHashedString rather than
        /// created per call.
        /// </summary>
        private static SHA256 sha256Hash = SHA256.Create();
        
        public static void removeDirectory(string path)
        {
            removeDirectory(new DirectoryInfo(path));            
        }

        /// <summary>
        /// Best-effort delete: files that can't be deleted are skipped, and subdirectories are
        /// emptied recursively first. A directory that still holds leftovers stays, because its
        /// failing Delete is swallowed. A missing directory does nothing.
        /// </summary>
        public static void removeDirectory(DirectoryInfo dirinfo)
        {
            if (dirinfo.Exists)
            {
                foreach (FileInfo fi in dirinfo.GetFiles())
                {
                    try
                    {
                        fi.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }

                foreach (var directoryInfo in dirinfo.GetDirectories())
                {
                    removeDirectory(directoryInfo);
                }

                try
                {
                    dirinfo.Delete();
                }
                catch (Exception)
                {
                }
            }
        }

        public static void deleteAndCreateFolder(string buildDirectory)
        {
            if (Directory.Exists(buildDirectory))
            {
                // Unlike removeDirectory, this recursive delete throws if anything inside cannot
                // be removed.
                Directory.Delete(buildDirectory, true);
            }

            Directory.CreateDirectory(buildDirectory);
        }

        public static void createDirectoriesForPathIfNeeded(string path)
        {
            if (!Directory.Exists(path))
            {
                // CreateDirectory also builds any missing parent folders.
                Directory.CreateDirectory(path); 
            }
        }
        
        public static void createDirectoriesForFileIfNeeded(string filename)
        {
            // Takes the folder part of the path, for example logs/a/b.txt gives logs/a. That
            // folder is then created along with any missing parents.
            string dir = Path.GetDirectoryName(filename);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        public static void writeHashedString(string path, string data)
        {
            var bytes = Encoding.UTF8.GetBytes(data);
            var hash = sha256Hash.ComputeHash(bytes);

            // Layout is 32 hash bytes, then the text. For example "abc" gives a 35-byte file with
            // the text starting at offset 32.
            byte[] combinedBytes = new byte[bytes.Length + 32];

            for (int i = 0; i < 32; i++)
            {
                combinedBytes[i] = hash[i];
            }

            for (int i = 0; i < bytes.Length; i++)
            {
                combinedBytes[i + 32] = bytes[i];
            }
            
            writeBytes(path, combinedBytes);
        }
        
        public static void writeBytes(String filename, byte[] bytes)
        {
            // File.Replace needs an existing destination, so an empty file is created first.
            if (!File.Exists(filename))
            {
                File.Create(filename).Close();
            }

            string tempFilename = filename + ".tmp";
            if (File.Exists(tempFilename))
            {
                File.Delete(tempFilename);
            }
            
            // WriteThrough and Flush push the bytes out before the swap, so the replace installs
            // content that has already been written.
            FileStream fs = new FileStream(tempFilename, FileMode.Create, FileAccess.Write, FileShare.ReadWrite,bufferSize, FileOptions.WriteThrough);
            fs.Write(bytes, 0, bytes.Length);
            fs.Flush();
            fs.Close();
            
            // Passing null keeps no backup of the old file. The temp file is moved into place.
            File.Replace(tempFilename, filename, null);
        }

        public static HashedString readHashedString(string path)
        {
            HashedString loadedData = new HashedString();
            
            byte[] bytes = readBytes(path);

            // Fewer than 32 bytes can't hold a hash, so the result is returned with empty text.
            if (bytes.Length < 32)
                return loadedData;

            for (int i = 0; i < 32; i++)
            {
                loadedData.hash[i] = bytes[i];
            }

            // A file of exactly 32 bytes means an empty string was stored.
            if (bytes.Length > 32)
            {
                byte[] stringBytes = new byte[bytes.Length - 32];

                for (int i = 0; i < bytes.Length - 32; i++)
                {
                    stringBytes[i] = bytes[i + 32];
                }

                loadedData.data = Encoding.UTF8.GetString(stringBytes);
            }
            else
            {
                loadedData.data = "";
            }
            
            return loadedData;
        }
        
        public static byte[] readBytes(string path)
        {
            byte[] bytes = null;
            
            // FileShare.ReadWrite lets this read succeed while another handle has the file open
            // for writing.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, bufferSize, false))
            {
                bytes = new byte[fs.Length];
                fs.Read(bytes, 0, (int)fs.Length);
            }

            return bytes;
        }
        
        /// <summary>
        /// CopyTo runs with overwrite false, so a file that already exists at the destination makes
        /// it throw. Subfolders are copied only when copySubDirs is true, and the flag is passed
        /// down to every level.
        /// </summary>
        public static void copyDirectory(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }

            // Read before the destination is created. Copying a folder into one of its own
            // subfolders therefore doesn't pick up the new folder at this level.
            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            Directory.CreateDirectory(destDirName);

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, false);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    copyDirectory(subdir.FullName, temppath, copySubDirs);
                }
            }
        }
    }
}
