/*
 * Filesystem helpers: recursive directory removal and copy, folder creation, whole-file byte reads
 * and writes, line reads that tolerate other open writers, file-name sanitizing and log file
 * creation. writeBytes writes through a temporary file and File.Replace. writeHashedString and
 * readHashedString build on writeBytes and readBytes to store text behind a 32-byte SHA-256
 * prefix, which HashedString.hashMatchesData checks again. One static SHA256 instance serves both
 * the write and the verify paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using com.telbeno.common.log;

namespace com.telbeno.common.utils
{
	public class FileUtils
	{
		private static readonly ILog logger = LoggerFactory.getLogger(typeof(FileUtils));
		private const int bufferSize = 8192;

		public static void removeDirectory(string path)
		{
			removeDirectory(new DirectoryInfo(path));
		}

		/// <summary>
		/// Removal is best effort: files that cannot be deleted are skipped silently,
		/// subdirectories are removed recursively after the files, and the directory itself is
		/// deleted last. A directory that still holds content stays in place with no error, and a
		/// missing directory does nothing.
		/// </summary>
		public static void removeDirectory(DirectoryInfo dirinfo)
		{
			if (dirinfo.Exists)
			{
				foreach (FileInfo fileInfo in dirinfo.GetFiles())
				{
					try
					{
						fileInfo.Delete();
					}
					// ReSharper disable once EmptyGeneralCatchClause
					catch (Exception) {}
				}

				foreach (DirectoryInfo info in dirinfo.GetDirectories())
				{
					removeDirectory(info);
				}

				try
				{
					dirinfo.Delete();
				}
				// ReSharper disable once EmptyGeneralCatchClause
				catch (Exception) {}
			}
		}

		/// <summary>
		/// Directory.Delete with recursive true removes all contents first, and unlike
		/// removeDirectory, failures here throw.
		/// </summary>
		public static void deleteAndCreateFolder(string buildDirectory)
		{
			if (Directory.Exists(buildDirectory))
			{
				Directory.Delete(buildDirectory, true);
			}

			Directory.CreateDirectory(buildDirectory);
		}

		public static void createDirectoriesForPathIfNeeded(string path)
		{
			if (!Directory.Exists((path)))
			{
				Directory.CreateDirectory(path);
			}
		}

		/// <summary>
		/// The filename must include a directory part, because for a bare name GetDirectoryName
		/// gives an empty string, which CreateDirectory rejects.
		/// </summary>
		public static void createDirectoriesForFileIfNeeded(string filename)
		{
			string dir = Path.GetDirectoryName(filename);
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
		}

		// ----------------------------------------------------------------------
		// Hashed
		// ----------------------------------------------------------------------

		private static SHA256 sha256Hash = SHA256.Create();

		/// <summary>
		/// Layout: bytes 0 to 31 hold the SHA-256 of the UTF-8 data, and the data follows, so "ab"
		/// gives a 34-byte file.
		/// </summary>
		public static void writeHashedString(string path, string data)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(data);
			byte[] hash = sha256Hash.ComputeHash(bytes);

			byte[] stream = new byte[bytes.Length + 32];

			for(int i = 0; i < 32; i++)
				stream[i] = hash[i];

			for (int i = 0; i < bytes.Length; i++)
				stream[i + 32] = bytes[i];

			writeBytes(path, stream);
		}

		// ----------------------------------------------------------------------
		// Files
		// ----------------------------------------------------------------------

		public static void writeBytes(string filename, byte[] bytes)
		{
			// File.Replace needs the destination to exist, so an empty one is created on the first
			// write.
			if (!File.Exists(filename))
			{
				File.Create(filename).Close();
			}

			var tempFileName = filename + ".tmp";

			if (File.Exists(tempFileName))
				File.Delete(tempFileName);

			// All bytes go to the .tmp file first, and the target is only touched by File.Replace
			// after that file is flushed and closed.
			FileStream tmp = new FileStream(tempFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite, bufferSize, FileOptions.WriteThrough);

			tmp.Write(bytes, 0, bytes.Length);
			tmp.Flush();
			tmp.Close();
			// A null backup name keeps no copy of the previous content, and the .tmp file is
			// consumed by the replace.
			File.Replace(tempFileName, filename, null);
		}

		/// <summary>
		/// In-memory form of a hashed file; readHashedString returns these defaults unchanged for
		/// files shorter than 32 bytes.
		/// </summary>
		public class HashedString
		{
			public string data = "";
			public byte[] hash = new byte[32];

			public bool hashMatchesData()
			{
				// A hash that is null or not 32 bytes long never matches.
				if (hash == null || hash.Length != 32)
					return false;

				var lhash = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(data));
				return hash.SequenceEqual(lhash);
			}
		}

		public static HashedString readHashedString(string path)
		{
			var str = new HashedString();
			var tmpbytes = readBytes(path);
			// With fewer than 32 bytes there is no full hash, so the default object comes back
			// unchanged.
			if (tmpbytes.Length < 32)
				return str;

			for (int i = 0; i < 32; i++)
				str.hash[i] = tmpbytes[i];

			// A file of exactly 32 bytes holds only a hash, and its data is the empty string.
			if (tmpbytes.Length > 32)
			{
				var bytes = new byte[tmpbytes.Length - 32];
				for(int i = 32; i < tmpbytes.Length; i++)
					bytes[i-32] = tmpbytes[i];
				str.data = Encoding.UTF8.GetString(bytes);
			}
			else
			{
				str.data = "";
			}

			return str;
		}

		public static byte[] readBytes(string path)
		{
			byte[] bytes = null;
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite,
				bufferSize, false))
			{
				// The array is sized to the stream length at open time, and FileShare.ReadWrite
				// lets the file be read while another handle writes it.
				bytes = new byte[stream.Length];
				stream.Read(bytes, 0, (int) stream.Length);
			}

			return bytes;
		}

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

			DirectoryInfo[] dirs = dir.GetDirectories();


			// If the destination directory doesn't exist, create it.
			Directory.CreateDirectory(destDirName);


			// Get the files in the directory and copy them to the new location.
			FileInfo[] files = dir.GetFiles();
			foreach (FileInfo file in files)
			{
				string temppath = Path.Combine(destDirName, file.Name);
				// Existing destination files are left untouched, so copying into a filled folder
				// merges rather than overwrites.
				if (!File.Exists(temppath))
				{
					file.CopyTo(temppath, false);
				}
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


		public static void deleteFile(string filename)
		{
			// deletes a file without an exception on fail
			try
			{
				File.Delete(filename);
			}
			catch (Exception ex)
			{
				logger.WARNING(LogCategory.GAME_TERMINAL, "Could not remove file");
				logger.EXCEPTION(LogCategory.GAME_TERMINAL, ex);
			}
		}

		/// <summary>
		/// One regex character class is built from the platform's invalid file-name characters,
		/// each escaped; where ':' and '?' are invalid, "a:b?.txt" becomes "a_b_.txt".
		/// </summary>
		private static readonly Regex removeInvalidChars = new Regex(string.Concat("[", Regex.Escape(new string(Path.GetInvalidFileNameChars())), "]"), RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.CultureInvariant);
		public static string sanitizedFileName(string fileName, string replacement = "_")
		{
			return removeInvalidChars.Replace(fileName, replacement);
		}

		public static FileStream createLogFile(string prefix, DateTime today)
		{
			// The time part uses dots instead of colons to keep the name valid, and the brackets
			// are literal text in the name.
			string todayString = today.ToString("[yyyy-MM-dd]-[HH.mm.ss]");

			string filename = prefix + "-" + todayString + ".log";
			var fullpath = Path.Combine(LoggerFactory.logDirectory, filename);

			if(!File.Exists(fullpath))
				File.Create(fullpath).Close();

			// The file is opened for writing at position 0 with shared read/write access, so
			// readers such as ReadAllLinesSharedSafe can open it while logging goes on.
			FileStream result = File.Open(fullpath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
			return result;
		}


		public static string[] ReadAllLinesSharedSafe(string path)
		{
			// FileShare.ReadWrite lets this read a file that another stream still holds open for
			// writing.
			using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (var reader = new StreamReader(stream))
			{
				List<string> list = new List<string>();

				while (!reader.EndOfStream)
				{
					list.Add(reader.ReadLine());
				}
				return list.ToArray();
			}
		}
	}
}
