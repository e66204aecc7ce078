/*
 * Holds one image's bytes, which are given directly, copied from a stream, or read lazily from a
 * file path. Its MD5 digest is computed on first request so that images can be compared by
 * content. Hash, HashString and AreHashEquals all go through EnsureHash, and Data goes through
 * EnsureData.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Telranix.AldeTro.DesignSurface
{
	public class CachedImage
	{
		private byte[] _data;

		private byte[] _md5Hash;

		public byte[] Hash
		{
			get
			{
				this.EnsureHash();
				return this._md5Hash;
			}
		}

		public string HashString
		{
			get
			{
				this.EnsureHash();
				// Each byte becomes two uppercase hex digits, so a 16-byte MD5 digest gives a
				// 32-character string.
				StringBuilder stringBuilder = new StringBuilder(this._md5Hash.Length);
				for (int i = 0; i < this._md5Hash.Length; i++)
				{
					stringBuilder.Append(this._md5Hash[i].ToString("X2"));
				}
				return stringBuilder.ToString();
			}
		}

		public byte[] Data
		{
			get
			{
				this.EnsureData();
				return this._data;
			}
		}

		public string Path
		{
			get;
			set;
		}

		public CachedImage(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				throw new ArgumentNullException("path");
			}
			this.Path = path;
		}

		public CachedImage(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			using (MemoryStream memoryStream = new MemoryStream())
			{
				stream.CopyTo(memoryStream);
				this._data = memoryStream.ToArray();
			}
		}

		public CachedImage(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			this._data = data;
		}

		private void EnsureData()
		{
			if (this._data == null)
			{
				this._data = File.ReadAllBytes(this.Path);
			}
		}

		private void EnsureHash()
		{
			if (this._md5Hash == null)
			{
				MD5 mD = new MD5CryptoServiceProvider();
				if (this._data == null)
				{
					// When the image has a path and its bytes were never requested, the file is
					// hashed straight from disk and _data stays null, so a later Data call reads
					// the file again.
					FileStream fileStream = new FileStream(this.Path, FileMode.Open, FileAccess.Read);
					this._md5Hash = mD.ComputeHash(fileStream);
					fileStream.Close();
					fileStream.Dispose();
					return;
				}
				this._md5Hash = mD.ComputeHash(this._data);
			}
		}

		public bool AreHashEquals(byte[] hash)
		{
			// The result is true only when the lengths match and every byte matches; the loop
			// stops at the first differing byte.
			bool result = false;
			if (hash.Length == this.Hash.Length)
			{
				int index = 0;
				while (index < hash.Length && hash[index] == this.Hash[index])
				{
					index++;
				}
				if (index == hash.Length)
				{
					result = true;
				}
			}
			return result;
		}
	}
}
