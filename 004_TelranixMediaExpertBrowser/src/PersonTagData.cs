/*
 * Value types describing which people are tagged on a media item and optionally where.
 * PersonTagData pairs the position array with a cached database encoding that is dropped whenever
 * a different array is assigned.
 */
using System.Data.SqlServerCe;
using System.Data.Common;
using System.Windows;
using Telranix.MediaExpert.Browser.Helpers;

namespace Telranix.MediaExpert.Browser
{
    public struct PersonTagPosition
    {
        public PersonTag Person;
        public Rect? Rect;

        public PersonTagPosition(PersonTag person, Rect? rect)
        {
            Person = person;
            Rect = rect;
        }
    }

    public struct PersonTagData
    {
        internal byte[] DatabaseData;
        private PersonTagPosition[] _personPositions;

        public PersonTagPosition[] PersonPositions
        {
            get
            {
                return _personPositions;
            }
            set
            {
                // This is a reference comparison: assigning the same array keeps DatabaseData,
                // while any other array, even one with equal contents, clears it.
                if (_personPositions == value)
                {
                    return;
                }

                _personPositions = value;
                DatabaseData = null;
            }
        }
    }
}
