/*
 * Wraps ZipFile behind a lazily created shared instance. It unpacks an archive into a directory,
 * with or without overwriting existing files, or packs a directory into a new archive. Each method
 * returns true on success and false otherwise, passing exceptions to ClassLogger rather than
 * rethrowing.
 */
using System;
using System.IO.Compression;
using Server;

namespace Genius
{
	public class ClassZIP
	{
		private static readonly object _padlock = new object();
		private static ClassZIP _instance = null;


		/// <summary>
		/// The constructor is public, so callers can create other instances besides the one
		/// returned by Instance.
		/// </summary>
		public ClassZIP()
        {

        }
		~ClassZIP()
        {
        }
		public static ClassZIP Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_padlock)
					{
						if (_instance == null)
						{
							_instance = new ClassZIP();
						}
					}
				}
				return _instance;
			}
		}



		public bool ExtractTo(string Zip , string exPath)
		{
			try
			{
				// A missing archive returns false without logging anything.
				if (System.IO.File.Exists(Zip))
				{
					// This overload throws if an extracted file already exists in the target
					// directory, and that exception is logged before false is returned.
					ZipFile.ExtractToDirectory(Zip, exPath);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				ClassLogger.Instance.OutputConsoleAndFile("ClassZIP.ExtractTo", 891, ConsoleColor.Red, ex, true);
				return false;
			}
		}



		public bool CompresFrom(string Zip, string comPath)
		{
			try
			{
				if (System.IO.File.Exists(Zip))
				{
					// CreateFromDirectory throws when the destination archive exists, so any
					// earlier archive is deleted first and replaced.
					System.IO.File.Delete(Zip);
				}
				ZipFile.CreateFromDirectory(comPath, Zip);

				return true;
			}
			catch (Exception ex)
			{
				ClassLogger.Instance.OutputConsoleAndFile("ClassZIP.CompresFrom", 891, ConsoleColor.Red, ex, true);
				return false;
			}

		}
		/// <summary>
		/// Passing true for overwrite replaces files already in the target directory instead of
		/// throwing on them.
		/// </summary>
		public bool ExtractToAndOverwrite(string Zip, string exPath, bool overwrite)
		{
			try
			{
				if (System.IO.File.Exists(Zip))
				{
					ZipFile.ExtractToDirectory(Zip, exPath, overwrite);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				ClassLogger.Instance.OutputConsoleAndFile("ClassZIP.ExtractToAndOverwrite", 891, ConsoleColor.Red, ex, true);
				return false;
			}
		}
	}
}
