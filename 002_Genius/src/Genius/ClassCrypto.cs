/*
 * Provides one lazily created shared instance whose methods encrypt or decrypt a whole file in
 * place with DES in CBC mode and PKCS7 padding, decrypt a file into a UTF-8 string, or hash text
 * with MD5. Each file method reads the entire file into memory and builds a fresh provider from
 * the key string. On failure it logs to the console and returns false or null instead of throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Genius
{
	public sealed class ClassCrypto
	{
		private static readonly object _padlock = new object();
		private static ClassCrypto _instance = null;

		private ClassCrypto() { }
		public static ClassCrypto Instance
		{
			get
			{
				// Uses the "double-checked lock" mechanism
				if (_instance == null)
				{
					lock (_padlock)
					{
						if (_instance == null)
						{
							_instance = new ClassCrypto();
						}
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Encrypt
		/// </summary>
		/// <param name="filePath">file path</param>
		/// <param name="key">pass code</param>
		public bool Encrypt(string filePath, string key)
		{

			try
			{
				byte[] content = File.ReadAllBytes(filePath);
				using (var provider = new DESCryptoServiceProvider())
				{
					// The same UTF-8 bytes serve as both IV and key, and DES needs exactly 8 bytes
					// for each, so a key string that does not encode to 8 bytes makes these
					// setters throw and the method returns false.
					provider.IV = Encoding.UTF8.GetBytes(key);
					provider.Key = Encoding.UTF8.GetBytes(key);
					provider.Mode = CipherMode.CBC;
					provider.Padding = PaddingMode.PKCS7;

					using (var ms = new MemoryStream())
					{
						using (var cs = new CryptoStream(ms, provider.CreateEncryptor(), CryptoStreamMode.Write))
						{
							cs.Write(content, 0, content.Length);
							// FlushFinalBlock writes the PKCS7 padding, so the output grows to the
							// next multiple of 8 bytes: a 13-byte file becomes 16 bytes and a
							// 16-byte file becomes 24.
							cs.FlushFinalBlock();

							// The file is overwritten only after all data has gone through the
							// cipher, so an exception before this point leaves it unchanged.
							File.WriteAllBytes(filePath, ms.ToArray());
							return true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception: ClassCrypto.Encrypt |  " + ex, "ERROR");
				return false;
			}
		}

		/// <summary>
		/// Decrypt
		/// </summary>
		/// <param name="filePath">file path</param>
		/// <param name="key">pass code</param>
		public bool Decrypt(string filePath, string key)
		{
			try
			{
				byte[] content = File.ReadAllBytes(filePath);
				using (var provider = new DESCryptoServiceProvider())
				{
					provider.IV = Encoding.UTF8.GetBytes(key);
					provider.Key = Encoding.UTF8.GetBytes(key);
					provider.Mode = CipherMode.CBC;
					provider.Padding = PaddingMode.PKCS7;

					using (var ms = new MemoryStream())
					{
						using (var cs = new CryptoStream(ms, provider.CreateDecryptor(), CryptoStreamMode.Write))
						{
							cs.Write(content, 0, content.Length);
							// With a wrong key, or input whose length is not a multiple of 8,
							// removing the padding here usually throws, so the file is not
							// rewritten and false is returned.
							cs.FlushFinalBlock();

							File.WriteAllBytes(filePath, ms.ToArray());
							return true;
						}
					}

				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception: ClassCrypto.Decrypt |  " + ex, "ERROR");
				return false;
			}
		}

		/// <summary>
		/// Decrypt
		/// </summary>
		/// <param name="filePath">file path</param>
		/// <param name="key">pass code</param>
		public string DecryptAsSting(string filePath, string key)
		{
			try
			{
				byte[] content = File.ReadAllBytes(filePath);
				using (var provider = new DESCryptoServiceProvider())
				{
					provider.IV = Encoding.UTF8.GetBytes(key);
					provider.Key = Encoding.UTF8.GetBytes(key);
					provider.Mode = CipherMode.CBC;
					provider.Padding = PaddingMode.PKCS7;

					using (var ms = new MemoryStream())
					{
						var cs = new CryptoStream(ms, provider.CreateDecryptor(), CryptoStreamMode.Write);
						cs.Write(content, 0, content.Length);
						cs.FlushFinalBlock();

						// The plaintext is decoded as UTF-8 and returned, and nothing is written
						// back to the file.
						return Encoding.UTF8.GetString(ms.ToArray(), 0, ms.ToArray().Length);
					}

				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception: ClassCrypto.DecryptAsSting |  " + ex, "ERROR");
				return null;
			}
		}



		public string md5Crypt(string txt)
		{
			try
			{
				MD5 md5 = MD5.Create();
				// Characters outside ASCII are encoded as '?', so different non-ASCII inputs can
				// give the same hash, and a null argument throws so the method returns null.
				byte[] inputBytes = Encoding.ASCII.GetBytes(txt);
				byte[] hash = md5.ComputeHash(inputBytes);

				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < hash.Length; i++)
				{
					// Each of the 16 hash bytes becomes two uppercase hex digits, for example 10
					// becomes "0A", giving a 32-character string.
					sb.Append(hash[i].ToString("X2"));
				}

				return sb.ToString();
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception: ClassCrypto.md5Crypt |  " + ex, "ERROR");
				return null;
			}
		}

	}

}
