using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Obnevio.Mobile.Core.Util
{
	/// <summary>
	/// A class for manipulating HTTP query string collections. This class supports multiple values per key.
	/// </summary>
	public class HttpValueCollection : System.Collections.ObjectModel.Collection<HttpValue>
	{
		/// <summary>
		/// Creates a new instance of the HttpValueCollection class that is empty.
		/// </summary>
		public HttpValueCollection()
		{
		}

		/// <summary>
		/// Creates a new instance of the HttpValueCollection class that is populated
		/// from the URL-encoded query string.
		/// </summary>
		/// <param name="query">The query string with which the collection must be populated.</param>
		public HttpValueCollection(string query)
			: this(query, true)
		{
		}

		/// <summary>
		/// Creates a new instance of the HttpValueCollection class that is populated
		/// from the query string.
		/// </summary>
		/// <param name="query">The query string with which the collection must be populated.</param>
		/// <param name="urlencoded"><c>true</c> if the query string is URLEncoded; otherwise <c>false</c>.</param>
		public HttpValueCollection(string query, bool urlencoded)
		{
			// A null or empty query leaves the collection empty rather than adding a single
			// null-keyed entry.
			if (!String.IsNullOrEmpty(query))
			{
				this.FillFromString(query, urlencoded);
			}
		}

		/// <summary>
		/// Gets or sets the first value associated with the specified key.
		/// </summary>
		/// <param name="key">The key of the value to get or set.</param>
		/// <returns>
		/// The first value associated with the specified key.
		/// If the specified key is not found, both a get and a set operation throw an exception.
		/// </returns>
		public string this[string key]
		{
			// Lookups ignore case and return only the first match; a missing key makes First throw
			// InvalidOperationException for both get and set.
			get { return this.First(x => String.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value; }
			set { this.First(x => String.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).Value = value; }
		}

		/// <summary>
		/// Adds the query string parameter with the specified key and value to the collection.
		/// </summary>
		/// <param name="key">
		/// The case-sensitive name of the query string parameter to add. If null, the variable name is omitted.
		/// </param>
		/// <param name="value">
		/// The value of the query string parameter to add.
		/// </param>
		public void Add(string key, string value)
		{
			// Duplicates are kept, so adding an existing key appends a second value instead of
			// replacing it.
			this.Add(new HttpValue(key, value));
		}

		/// <summary>
		/// Determines whether the collection contains the specified key.
		/// </summary>
		/// <param name="key">The key to locate in the collection.</param>
		/// <returns><c>true</c> if this collection contains the specified key; otherwise, <c>false</c>.</returns>
		public bool ContainsKey(string key)
		{
			return this.Any(x => String.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Gets the values for the specified key from the collection.
		/// </summary>
		/// <param name="key">The key to locate in the collection.</param>
		/// <returns>An array of the values associated with the specified key, or an empty array if the key has no values.</returns>
		public string[] GetValues(string key)
		{
			return this.Where(x => String.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase))
				.Select(x => x.Value)
				.ToArray();
		}

		/// <summary>
		/// Removes the values with the specified key from the collection.
		/// </summary>
		/// <param name="key">The key to locate in the collection.</param>
		public void Remove(string key)
		{
			// ToList snapshots the matches first, because removing items while enumerating the
			// live collection would throw.
			foreach (var item in this.Where(x => String.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase)).ToList())
			{
				this.Remove(item);
			}
		}

		/// <summary>
		/// Returns a string that represents the current query string.
		/// </summary>
		/// <returns>A string that represents the current query string.</returns>
		/// <seealso cref="ToString(bool)"/>
		/// <seealso cref="ToString(bool, IDictionary)"/>
		public override string ToString()
		{
			return this.ToString(true);
		}

		/// <summary>
		/// Returns a string that represents the current query string.
		/// </summary>
		/// <param name="urlencoded">Whether to apply encoding to the output string or not.</param>
		/// <returns>A string that represents the current query string.</returns>
		/// <seealso cref="ToString()"/>
		/// <seealso cref="ToString(bool, IDictionary)"/>
		public virtual string ToString(bool urlencoded)
		{
			return this.ToString(urlencoded, null);
		}

		/// <summary>
		/// Returns a string that represents the current query string.
		/// </summary>
		/// <param name="urlencoded">Whether to apply encoding to the output string or not.</param>
		/// <param name="excludeKeys">Dictionary of keys to exclude from the output string.</param>
		/// <returns>A string that represents the current query string.</returns>
		/// <seealso cref="ToString()"/>
		/// <seealso cref="ToString(bool)"/>
		public virtual string ToString(bool urlencoded, IDictionary excludeKeys)
		{
			if (Count == 0)
				return String.Empty;

			var sb = new StringBuilder();
			foreach (var item in this)
			{
				var key = item.Key;

				// The exclude check uses the raw key before encoding, so excludeKeys must hold
				// unencoded names.
				if (excludeKeys != null && excludeKeys.Contains(key)) continue;

				var value = item.Value;

				if (urlencoded)
					key = WebUtility.UrlEncode(key);

				if (sb.Length > 0)
					sb.Append('&');

				// A null key writes the value alone with no "=", so "a=1&x" round-trips its bare
				// "x" segment.
				sb.Append(key != null ? (key + "=") : String.Empty);

				// An empty value still keeps "key=", for example "k=" stays "k=".
				if (value == null || value.Length <= 0)
					continue;

				if (urlencoded)
					value = WebUtility.UrlEncode(value);

				sb.Append(value);
			}
			return sb.ToString();
		}
		/// <summary>
		/// Scans one segment per outer pass, splitting on '&amp;' and on the first '=' only. For
		/// "a=b=c&amp;d" this gives key "a" with value "b=c", then a null key with value "d".
		/// </summary>
		private void FillFromString(string query, bool urlencoded)
		{
			int length = (query != null) ? query.Length : 0;
			for (int i = 0; i < length; i++)
			{
				int startIndex = i;
				int equalsIndex = -1;
				while (i < length)
				{
					char ch = query[i];
					if (ch == '=')
					{
						if (equalsIndex < 0)
						{
							equalsIndex = i;
						}
					}
					else if (ch == '&')
					{
						break;
					}
					i++;
				}
				string key = null;
				string value = null;
				if (equalsIndex >= 0)
				{
					key = query.Substring(startIndex, equalsIndex - startIndex);
					value = query.Substring(equalsIndex + 1, (i - equalsIndex) - 1);
				}
				else
				{
					value = query.Substring(startIndex, i - startIndex);
				}
				if (urlencoded)
				{
					this.Add(WebUtility.UrlDecode(key), WebUtility.UrlDecode(value));
				}
				else
				{
					this.Add(key, value);
				}
				// A trailing '&' yields an extra null-keyed empty entry, so "a=1&" produces two
				// items.
				if ((i == (length - 1)) && (query[i] == '&'))
				{
					this.Add(null, string.Empty);
				}
			}
		}
	}
}
