/*
 * Wraps a Json.NET object and reads typed, nullable values from it by key, letting Json.NET do the
 * conversion.
 */
using Newtonsoft.Json.Linq;
using System;

namespace DALRETRO.Domain
{
	public class DecryptObject
	{
		private readonly JObject _jobject;

		public DecryptObject(JObject jobject)
		{
			_jobject = jobject;
		}

		public Guid? ReadGuid(string key)
		{
			var value = _jobject.Value<string>(key);
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			// A missing or empty string gives null; any other text must be a valid Guid, or Parse
			// throws.
			return Guid.Parse(value);
		}

		public decimal? ReadDecimal(string key)
		{
			return _jobject.Value<decimal?>(key);
		}

		public byte? ReadByte(string key)
		{
			return _jobject.Value<byte?>(key);
		}

		public string ReadString(string key)
		{
			return _jobject.Value<string>(key);
		}
	}
}
