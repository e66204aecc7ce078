/*
 * Decides whether a media item passes one Filter. The constructor copies the filter's settings
 * into fields, clamps the rating bounds, splits the search text into a case-insensitive word set
 * and picks one of four word matchers for every text field. IsAccepted first applies the size,
 * dimension, rating, date and recency limits, and only then, if there is text, tries folder and
 * file names, metadata, and other filters whose names contain the search words. In all-word mode
 * the per-word markers and counter are shared across the fields of one item, so the words may be
 * spread over several fields, and each IsAccepted call changes that state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Telranix.MediaExpert.Browser.Indexing;

namespace Telranix.MediaExpert.Browser.Organizing
{
	public sealed class SearchFilter
	{
		#region "Fields"

		/// <summary>
		/// \W splits on every non-word character, so "old-car.jpg" becomes "old", "car" and "jpg".
		/// </summary>
		private static readonly Regex WholeWordRegex = new Regex(@"\W", RegexOptions.IgnoreCase|RegexOptions.Compiled);
		private readonly SearchFilter[] _filters;
		private readonly FilterSearchDateBy _filterSearchDateBy;
		private readonly bool _haveText;
		private readonly bool _isAllWordMatching;
		private readonly DateTime? _maxDate;
		private readonly int? _maxHeight;
		private readonly int _maxRating;
		private readonly long? _maxSize;
		private readonly int? _maxWidth;
		private readonly DateTime? _minDate;
		private readonly int? _minHeight;
		private readonly int _minRating;
		private readonly long? _minSize;
		private readonly int? _minWidth;
		private readonly TimeSpan _recentTimeSpan;
		private readonly bool _searchInDate;
		private readonly bool _searchInFileName;
		private readonly bool _searchInFolderName;
		private readonly bool _searchInComment;
		private readonly bool _searchInKeywords;
		private readonly bool _searchInSubject;
		private readonly bool _searchInTitle;
		private readonly StringComparer _stringComparer;
		private readonly StringComparison _stringComparison;
		/// <summary>
		/// Set by PrepareWordMatching; stays null when there is no text or no field to search,
		/// which the Find methods treat as no match.
		/// </summary>
		private Func<string, bool> _wordComparison;
		private int _wordFound;
		private string[] _words;
		private Dictionary<string, WordMarker> _wordSet;
		#endregion

		public SearchFilter(Filter filter, IEnumerable<Filter> filters)
		{
			#region "Contracts"

			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			#endregion

			_stringComparer = StringComparer.OrdinalIgnoreCase;
			_stringComparison = StringComparison.OrdinalIgnoreCase;

			_isAllWordMatching = filter.IsAllWordMatching;
			// The stored value is ticks; a DateTime built from ticks has unspecified kind, which
			// ToLocalTime treats as UTC.
			_maxDate = filter.EndDateUtc != null ? new DateTime(filter.EndDateUtc.Value).ToLocalTime() : (DateTime?) null;
			_minDate = filter.StartDateUtc != null ? new DateTime(filter.StartDateUtc.Value).ToLocalTime() : (DateTime?) null;
			_maxHeight = filter.MaxHeight;
			_minHeight = filter.MinHeight;
			// Clamped to 0..5: a MaxRating of 7 becomes 5 and a MinRating of -1 becomes 0.
			_maxRating = Math.Max(Math.Min(filter.MaxRating, 5), 0);
			_minRating = Math.Max(Math.Min(filter.MinRating, 5), 0);
			_maxSize = filter.MaxSize;
			_minSize = filter.MinSize;
			_maxWidth = filter.MaxWidth;
			_minWidth = filter.MinWidth;
			// Also ticks; zero or less turns the recency check off.
			_recentTimeSpan = new TimeSpan(filter.RecentTimeSpan);
			_filterSearchDateBy = filter.FilterSearchDateBy;
			_searchInDate = filter.SearchInDate;
			_searchInFileName = filter.SearchInFileName;
			_searchInFolderName = filter.SearchInFolderName;
			_searchInComment = filter.SearchInComment;
			_searchInKeywords = filter.SearchInKeywords;
			_searchInSubject = filter.SearchInSubject;
			_searchInTitle = filter.SearchInTitle;
			_haveText = !String.IsNullOrWhiteSpace(filter.Text);

			Filter = filter;

			PrepareWordMatching();

			// Other filters are prepared only when there is text to match against their names;
			// PrepareFilterMatching relies on the _wordComparison chosen just above.
			if (filters != null && filter.SearchInFilterName && _haveText)
			{
				_filters = PrepareFilterMatching(filters);
			}
		}

		public Filter Filter { get; private set; }

		/// <summary>
		/// Marks each search word found as a whole word; returns true once every word is marked
		/// over this and earlier calls for the same item. Example: text "red car", title "Red bus"
		/// marks red (1 of 2), then comment "car park" marks car and returns true.
		/// </summary>
		private bool AllWholeWordMatching(string matchingString)
		{
			if (String.IsNullOrEmpty(matchingString))
			{
				return false;
			}

			// Words from the item text have accents removed before lookup, as the search words
			// were when they were prepared.
			var words = WholeWordRegex.Split(matchingString.RemoveAccent());

			for (var i = words.Length - 1; i > -1; i--)
			{
				var word = words[i];
				WordMarker marker;

				// Skips the empty pieces between separators, words not searched for, and words
				// already counted, so a repeated word counts once.
				if (String.IsNullOrEmpty(word) || !_wordSet.TryGetValue(word, out marker) || marker.IsMarked)
				{
					continue;
				}

				marker.IsMarked = true;
				_wordFound++;
				if (_wordFound == _words.Length)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Like AllWholeWordMatching, but a word counts when it appears anywhere as a substring, so
		/// "car" is found in "scarf".
		/// </summary>
		private bool AllWordMatching(string matchingString)
		{
			if (String.IsNullOrEmpty(matchingString))
			{
				return false;
			}

			var lookup = matchingString.RemoveAccent();

			foreach (var entry in _wordSet)
			{
				var w = entry.Key.RemoveAccent();
				if (lookup.IndexOf(w, _stringComparison) < 0 || entry.Value.IsMarked)
				{
					continue;
				}

				entry.Value.IsMarked = true;
				_wordFound++;
				if (_wordFound == _words.Length)
				{
					return true;
				}
			}

			return false;
		}

		private bool AnyWholeWordMatching(string matchingString)
		{
			if (String.IsNullOrEmpty(matchingString))
			{
				return false;
			}

			var words = WholeWordRegex.Split(matchingString.RemoveAccent());

			for (var i = 0; i < words.Length; i++)
			{
				var word = words[i];

				if (String.IsNullOrEmpty(word))
				{
					continue;
				}

				if (_wordSet.ContainsKey(words[i]))
				{
					return true;
				}
			}

			return false;
		}

		private bool AnyWordMatching(string matchingString)
		{
			if (String.IsNullOrEmpty(matchingString))
			{
				return false;
			}

			var ms = matchingString.RemoveAccent();
			return Array.Exists(_words, t => ms.IndexOf(t.RemoveAccent(), _stringComparison) > -1);
		}

		/// <summary>
		///   Searches the filter criteria in filenames.
		/// </summary>
		private bool FindTextInFilename(ElementInstance instance)
		{
			if (_wordComparison == null)
			{
				return false;
			}

			// The path elements are scanned from the last one back; any match accepts the item
			// before the file name is tried.
			if (_searchInFolderName)
			{
				var ss = instance.Filepath;
				if (ss != null)
				{
					for (var i = ss.Length - 1; i > -1; i--)
					{
						if (_wordComparison(ss[i]))
						{
							return true;
						}
					}
				}
			}
			return _searchInFileName && _wordComparison(instance.Filename);
		}

		/// <summary>
		///   Searches the filter criteria in other set filters.
		/// </summary>
		private bool FindTextInFilters(ElementInstance instance)
		{
			if (_filters == null)
			{
				return false;
			}

			// Each nested SearchFilter applies its own limits and text, so an item passes when it
			// satisfies a whole other filter whose name contains the search words.
			for (var i = _filters.Length - 1; i > -1; i--)
			{
				if (_filters[i].IsAccepted(instance))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		///   Searches the filter criteria in instance metadata.
		/// </summary>
		private bool FindTextInMetadata(ElementInstance instance)
		{
			if (_searchInKeywords && MatchKeywords(instance.Keywords))
			{
				return true;
			}

			if (_searchInTitle && _wordComparison != null && _wordComparison(instance.Title))
			{
				return true;
			}

			if (_searchInComment && _wordComparison != null && _wordComparison(instance.Comment))
			{
				return true;
			}

			if (_searchInSubject && _wordComparison != null && _wordComparison(instance.Subject))
			{
				return true;
			}

			// Both the long and the short form of DateTaken are tried, each formatted with the
			// current culture.
			if (_searchInDate && _wordComparison != null)
			{
				if (_wordComparison(instance.DateTaken.ToLongDateString()))
				{
					return true;
				}

				if (_wordComparison(instance.DateTaken.ToShortDateString()))
				{
					return true;
				}
			}

			// No match...
			return false;
		}


		/// <summary>
		///   Gets the value indicating whether the specified instance is accepted.
		/// </summary>
		public bool IsAccepted(object instance)
		{
			var ei = instance as ElementInstance;
			if (ei == null)
			{
				return false;
			}

			var result = IsAccepted(ei);
			// Rejected items are also deselected, so items hidden by the filter do not stay
			// selected.
			if (!result && ei.IsSelected)
			{
				ei.IsSelected = false;
			}
			return result;
		}

		private bool IsAccepted(ElementInstance ei)
		{
			// Limits come before any text search; a null size or dimension passes its range check.
			if (!IsInRange(ei.FileSize, _minSize, _maxSize) ||
				!IsInRange(ei.PixelHeight, _minHeight, _maxHeight) ||
				!IsInRange(ei.PixelWidth, _minWidth, _maxWidth) ||
				!IsRatingAccepted(ei.Rating) ||
				!IsDateAccepted(ei) ||
				!IsRecentAccepted(ei))
			{
				return false;
			}

			if (!_haveText)
			{
				return true;
			}

			if (_isAllWordMatching)
			{
				// Markers must be cleared for each item, since all-word matching counts found
				// words over every field of one item.
				ResetWordMarkers();
			}

			return FindTextInFilename(ei) || FindTextInMetadata(ei) || FindTextInFilters(ei);
		}

		private bool IsDateAccepted(DateTime? date)
		{
			if (date == null)
			{
				return true;
			}

			if (_minDate != null && date.Value < _minDate.Value)
			{
				return false;
			}

			if (_maxDate != null && date.Value > _maxDate.Value)
			{
				return false;
			}

			return true;
		}

		private bool IsDateAccepted(ElementInstance instance)
		{
			// FilterSearchDateBy is used as flags: the item passes if either selected date lies in
			// the range. With neither flag set, every item fails here.
			if ((_filterSearchDateBy & FilterSearchDateBy.DateModified) != 0 && IsDateAccepted(instance.Modified))
			{
				return true;
			}

			if ((_filterSearchDateBy & FilterSearchDateBy.DateTaken) != 0 && IsDateAccepted(instance.DateTaken))
			{
				return true;
			}

			// No accepted date...
			return false;
		}

		/// <summary>
		/// Bounds are inclusive: with min 100 and max 200, both 100 and 200 pass and 99 fails.
		/// </summary>
		private static bool IsInRange(int? value, int? min, int? max)
		{
			if (value == null)
			{
				return true;
			}

			if (min != null && value.Value < min.Value)
			{
				return false;
			}

			return !(max != null && value.Value > max.Value);
		}

		private static bool IsInRange(long? value, long? min, long? max)
		{
			if (value == null)
			{
				return true;
			}

			if (min != null && value.Value < min.Value)
			{
				return false;
			}

			return !(max != null && value.Value > max.Value);
		}

		private bool IsRatingAccepted(int rating)
		{
			return rating >= _minRating && rating <= _maxRating;
		}

		private bool IsRecentAccepted(ElementInstance instance)
		{
			if (_recentTimeSpan <= TimeSpan.Zero)
			{
				return true;
			}

			var now = DateTime.Now;

			// With the DateModified flag, the later of Created and Modified is tested first;
			// DateTaken is tested whenever that does not pass, even if only DateModified is
			// selected. Example: span 7 days, last modified 3 days ago, passes.
			if ((_filterSearchDateBy & FilterSearchDateBy.DateModified) != 0)
			{
				var date = new DateTime(Math.Max(instance.Created.Ticks, instance.Modified.Ticks));
				if (now - date <= _recentTimeSpan)
				{
					return true;
				}
			}
			return now - instance.DateTaken <= _recentTimeSpan;
		}

		private bool MatchKeywords(KeywordTag[] keywords)
		{
			if (keywords == null || _wordComparison == null)
			{
				return false;
			}

			for (var i = keywords.Length - 1; i > -1; i--)
			{
				if (keywords[i] != null && _wordComparison(keywords[i].Word))
				{
					return true;
				}
			}

			return false;
		}

		private SearchFilter[] PrepareFilterMatching(IEnumerable<Filter> filters)
		{
			if (_wordComparison == null)
			{
				return null;
			}

			// Drops this filter itself, then keeps the filters whose name matches the search
			// words, for example a filter named "Holiday" for the text "holiday".
			var array = Array.FindAll(Array.FindAll(filters.ToArray(), f => f != Filter), f => _wordComparison(f.Name));

			if (array.Length == 0)
			{
				return null;
			}

			var sfa = new SearchFilter[array.Length];
			for (var j = sfa.Length - 1; j > -1; j--)
			{
				sfa[j] = new SearchFilter(array[j], array);
			}

			return sfa;
		}

		private void PrepareWordMatching()
		{
			if (!_haveText ||
				!(_searchInDate ||
				  _searchInFileName ||
				  _searchInFolderName ||
				  _searchInKeywords ||
				  _searchInTitle ||
				  _searchInComment ||
				  _searchInSubject ||
				  Filter.SearchInFilterName))
			{
				return;
			}

			// Accents are removed before splitting, as the matchers do with item text, so both
			// sides compare without accents.
			var words = WholeWordRegex.Split(Filter.Text.RemoveAccent()).Where(s => !String.IsNullOrEmpty(s));

			// The HashSet drops case-insensitive duplicates: "Sun sun beach" gives the two words
			// "Sun" and "beach", so _words.Length is the number of marks needed in all-word mode.
			_wordSet = new HashSet<string>(words, _stringComparer).ToDictionary(k => k, v => new WordMarker(), _stringComparer);
			_words = _wordSet.Select(k => k.Key).ToArray();

			if (_isAllWordMatching)
			{
				_wordComparison = Filter.IsTextExactMatching ? AllWholeWordMatching : (Func<string, bool>) AllWordMatching;
			}
			else
			{
				_wordComparison = Filter.IsTextExactMatching ? AnyWholeWordMatching : (Func<string, bool>) AnyWordMatching;
			}
		}

		private void ResetWordMarkers()
		{
			_wordFound = 0;

			if (_wordSet == null)
			{
				return;
			}

			foreach (var e in _wordSet)
			{
				e.Value.IsMarked = false;
			}
		}

		#region "Nested Types"

		private sealed class WordMarker
		{
			internal bool IsMarked;
		}

		#endregion
	}
}
