/*
 * Two match-size commands built on MatchCommand. Each supplies its own undo label and a GetSize
 * rule. The rule takes one dimension from the primary size and keeps the element's own value for
 * the other.
 */
using System.Windows;

using System.Windows.Media.Effects;

using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;

namespace Telranix.AldeTro.DesignSurface.Commands
{
	public class MatchWidthCommand : MatchCommand
	{
		public MatchWidthCommand( SceneViewModel vm )
			:base( vm )
		{
		}

		protected override string UndoDescription
		{
			get { return StringTable.UndoUnit_MatchWidth; }
		}

		/// <summary>
		/// Example: an element of 40x20 with a primary size of 100x60 gives 100x20, so the height
		/// is untouched.
		/// </summary>
		protected override System.Windows.Size GetSize( Base2DElement element, System.Windows.Size primarySize )
		{
			return new Size( primarySize.Width, element.Height );
		}
	}

	public class MatchHeightCommand : MatchCommand
	{
		public MatchHeightCommand( SceneViewModel vm )
			: base( vm )
		{
		}

		protected override string UndoDescription
		{
			get { return StringTable.UndoUnit_MatchHeight; }
		}

		/// <summary>
		/// Example: the same element and primary size give 40x60, so the width is untouched.
		/// </summary>
		protected override System.Windows.Size GetSize( Base2DElement element, System.Windows.Size primarySize )
		{
			return new Size( element.Width, primarySize.Height );
		}
	}
}
