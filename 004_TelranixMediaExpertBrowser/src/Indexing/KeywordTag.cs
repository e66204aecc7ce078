/*
 * Pairs a numeric id with a keyword that sorts by word, ignoring case; KeywordTagData keeps a
 * keyword array and cached database bytes, which are cleared when another array is set.
 */
using System;

namespace Telranix.MediaExpert.Browser.Indexing
{
	public sealed class KeywordTag : IComparable<KeywordTag>, IComparable
	{
		public readonly long Id;

		public KeywordTag(long id, string word)
		{
			Id = id;
			Word = word;
		}

		#region IComparable<KeywordTag> Members

		public int CompareTo(KeywordTag other)
		{
			// A null or non-KeywordTag argument gives -1, so this tag sorts before it.
			return other != null ? StringComparer.OrdinalIgnoreCase.Compare(Word, other.Word) : -1;
		}

		public int CompareTo(object obj)
		{
			return CompareTo(obj as KeywordTag);
		}

		#endregion

		public override string ToString()
		{
			return Word;
		}

		public string Word { get; private set; }
	}

	public struct KeywordTagData
	{
		internal byte[] DatabaseData;

		private KeywordTag[] _keywords;
		public KeywordTag[] Keywords
		{
			get { return _keywords; }
			set
			{
				// Reference check: changing the same array in place keeps DatabaseData.
				if (_keywords == value) return;
				_keywords = value;
				DatabaseData = null;
			}
		}
	}
}
