/*
 * Builds and checks a manifest of SHA-256 hashes for every file under a directory.
 * generateChecksumList gives one ChecksumJob per file to a WorkerManager, and each job appends
 * "relative path|hex hash" to a shared list under a lock. Once all jobs end, the list is sorted
 * and closed by a "CHECKSUM|..." line that hashes all lines joined together. createChecksumFile
 * stores that list as checksum.txt, and checkCheckSum rebuilds it and compares it with the stored
 * file. performeChecksumCheck runs that comparison on a background thread and reports through
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using com.telbeno.common.log;

namespace com.telbeno.common.utils
{
	// ReSharper disable once InconsistentNaming
	public class HashUtils
	{
		private static readonly ILog logger = LoggerFactory.getLogger(typeof(HashUtils));

		/// <summary>
		/// Handed to the WorkerManager in checkCheckSum as its interrupt test, and cleared again by
		/// checkCheckSum after an interrupted run.
		/// </summary>
		public static bool interruptChecksumFlag;

		/// <summary>
		/// failList collects readable reasons, and success stays false unless the comparison
		/// finishes with equal global hashes and no entries.
		/// </summary>
		public class ChecksumResult
		{
			public bool success;
			public string expectedGlobalChecksum;
			public string fileGlobalChecksum;
			public List<string> failList = new List<string>();
		}

		// thread that process lines pending
		public class ChecksumJob : IWorkerJob
		{
			// string "canonized" relative path to file
			private string path;
			private readonly string buildDirectory;
			// list of generated lines, needs locking!
			private readonly List<string> lines;

			public ChecksumJob(string path, string buildDirectory, ref List<string> lines)
			{
				this.path = path;
				this.buildDirectory = buildDirectory;
				this.lines = lines;
			}

			public void execute()
			{
				string hash = computeFileChecksum(this.path);
				// Strips the root plus one separator character, so root "/app" and file
				// "/app/bin/a.dll" give "bin/a.dll|" followed by the hash.
				string filename = this.path.Substring(this.buildDirectory.Length + 1);
				string line = filename + '|' + hash;
				// Jobs run on several workers at once, so each append locks the shared list.
				lock (this.lines)
				{
					this.lines.Add(line);
				}
			}
		}

		// hash of an entire file
		public static string computeFileChecksum(string filename)
		{
			using (SHA256 mySHA256 = SHA256.Create())
			{
				using (FileStream fileStream = File.OpenRead(filename))
				{
					return bytesToString(mySHA256.ComputeHash(fileStream));
				}
			}
		}

		// hash of a string
		public static string computeStringChecksum(string data)
		{
			using (SHA256 mySHA256 = SHA256.Create())
			{
				byte[] byteData = Encoding.ASCII.GetBytes(data);
				return bytesToString(mySHA256.ComputeHash(byteData));
			}
		}

		public static string bytesToString(byte[] bytes)
		{
			// Each byte becomes two lowercase hex digits, so a 32-byte SHA-256 becomes 64
			// characters.
			var sb = new StringBuilder();
			foreach (byte b in bytes)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}

		public static void performeChecksumCheck(string checksumfile, string directory, Action<ChecksumResult> onPass,
			Action<ChecksumResult> onFail)
		{
			// The callbacks run on this background thread, not the caller's, and IsBackground lets
			// the process exit without waiting for it.
			System.Threading.Thread thr = new System.Threading.Thread(() =>
			{
				logger.INFO(LogCategory.CHECKSUM, "Performing checksum tests");

				var r = checkCheckSum(checksumfile, directory);

				if (!r.success)
				{
					foreach (var faile in r.failList)
					{
						logger.ERROR(LogCategory.CHECKSUM, "Checksum failed: ", faile);
					}

					if (onFail != null)
					{
						onFail(r);
					}
				}
				else
				{
					logger.INFO(LogCategory.CHECKSUM, "checksums succeeded");

					if (onPass != null)
					{
						onPass(r);
					}
				}
			});
			thr.IsBackground = true;
			thr.Start();
		}

		public static ChecksumResult checkCheckSum(string checksumFilename, string appDirectory, Action<float, string> progressCallback = null)
		{
			ChecksumResult result = new ChecksumResult();
			if (!File.Exists(checksumFilename))
			{
				result.failList.Add(checksumFilename + " not found!");
				return result;
			}

			if (!Directory.Exists(appDirectory))
			{
				result.failList.Add(appDirectory + " not found!");
				return result;
			}

			// One core is left free, but never fewer than two workers are used: 8 processors give
			// 7, and 1 or 2 processors give 2.
			int amount = Math.Max(2, Environment.ProcessorCount - 1);
			var wm = new WorkerManager(amount, progressCallback, () => interruptChecksumFlag);

			try
			{
				// get generated checksum lines to compare against checksum file
				string[] lines = generateChecksumList(wm, appDirectory).ToArray();
				// An interrupted run is reported as success without comparing, and the flag is
				// cleared so that the next check is not skipped.
				if (wm.wasInterrupted)
				{
					interruptChecksumFlag = false;
					logger.DEBUG(LogCategory.CHECKSUM, "checksum test bypassed");
					result.success = true;
					return result;
				}

				// The last line of each list is its CHECKSUM line, and index 1 is the hash after
				// the '|'. An empty checksum file throws here, and the catch turns that into a
				// failed result.
				string[] splittedBaseLastLine = lines[lines.Length - 1].Split('|');
				string fileLastLineCheck = splittedBaseLastLine[1];

				string[] fileChecksumLines = File.ReadAllLines(checksumFilename);
				string[] split = fileChecksumLines[fileChecksumLines.Length - 1].Split('|');
				string baseLastLineCheck = split[1];

				// With different line counts, Except lists the lines present on only one side, so
				// a changed hash shows up as both a missing and an extra line.
				if (lines.Length != fileChecksumLines.Length)
				{
					result.failList.Add("Wrong number of files");
					var fail = fileChecksumLines.Except(lines);
					foreach (var s in fail)
						result.failList.Add("Missing file: " + s);

					fail = lines.Except(fileChecksumLines);
					foreach (var s in fail)
						result.failList.Add("Extra file: " + s);

					return result;
				}

				// With equal counts, both lists come from the same sorted generation, so lines are
				// compared index by index and each mismatch is recorded.
				for (int i = 0; i < lines.Length; i++)
				{
					if (!lines[i].Equals(fileChecksumLines[i]))
					{
						result.failList.Add("FAIL|" + lines[i] + " <=> " + fileChecksumLines[i]);
					}
				}

				result.expectedGlobalChecksum = baseLastLineCheck;
				result.fileGlobalChecksum = fileLastLineCheck;
				// Success needs both the global CHECKSUM hashes to match and no per-line mismatch.
				result.success = (result.fileGlobalChecksum).Equals(result.expectedGlobalChecksum) &&
								 (result.failList.Count == 0);
			}
			catch (Exception ex)
			{
				// Any exception leaves success false, together with whatever failList entries were
				// added before it.
				logger.EXCEPTION(LogCategory.CHECKSUM, ex);
			}

			return result;
		}

		// list for checksum
		private static string[] getfilenamesForChecksum(string directory)
		{
			string[] notIn = Directory.GetFiles(directory, "*", SearchOption.AllDirectories);
			// Excluded by suffix, so any file whose name merely ends in checksum.txt or gc.log,
			// such as old-checksum.txt, is skipped too.
			notIn = notIn.Where(x => !x.EndsWith("checksum.txt") && !x.EndsWith("gc.log")).ToArray();

			return notIn;
		}

		public static void createChecksumFile(string buildDirectory, Action<float, string> progressCallback)
		{
			string checksum = Path.Combine(buildDirectory, "checksum.txt");
			if (File.Exists(checksum))
				File.Delete(checksum);

			int amount = Math.Max(2, Environment.ProcessorCount - 1);
			var wm = new WorkerManager(amount, progressCallback, () => false);
			List<string> lines = generateChecksumList(wm, buildDirectory);
			File.WriteAllLines(checksum, lines.ToArray());
		}

		/// <summary>
		/// Populate a list if checksum strings (format: relative_path|sha256) y generates a final line with the result, for a specific buildDirectory
		/// </summary>
		/// <param name="wm"></param>
		/// <param name="buildDirectory"></param>
		/// <returns>list of generated lines</returns>
		private static List<string> generateChecksumList(WorkerManager wm, string buildDirectory)
		{
			string[] notIn = getfilenamesForChecksum(buildDirectory);
			List<string> lines = new List<string>();

			// Trimming trailing '/' and '\' makes Substring(length + 1) in ChecksumJob start right
			// after the separator.
			buildDirectory = buildDirectory.TrimEnd('/');
			buildDirectory = buildDirectory.TrimEnd('\\');

			wm.start();
			foreach (string s in notIn)
			{
				var job = new ChecksumJob(s, buildDirectory, ref lines);
				wm.addJob(job);
			}

			// All jobs must finish before the list is sorted and hashed.
			wm.waitForJobsEnd();
			wm.stop();

			// Sorting removes the dependence on job completion order, so the same files always
			// give the same lines.
			lines.Sort();

			// Lines are joined with no separator and hashed, and that hash forms the final
			// manifest line.
			string total = string.Join("", lines);
			string totalHash = computeStringChecksum(total);
			lines.Add("CHECKSUM|" + totalHash);

			return lines;
		}
	}
}
