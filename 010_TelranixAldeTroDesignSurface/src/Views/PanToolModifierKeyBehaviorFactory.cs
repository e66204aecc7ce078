/*
 * Creates a PanBehavior for a tool context and asks to activate only when the modifier state is
 * exactly SpaceBar.
 */
using System.Windows;

using Telranix.Core;
using Telranix.Controls;
using Telranix.DesignSurface;
using Telranix.DesignSurface.Tools;
using Telranix.Documents.Commands;
using Telranix.AldeTro.DesignSurface.ViewModels;
using Telranix.AldeTro.DesignSurface.Commands;
using Telranix.AldeTro.DesignSurface.Tools.Behaviors;

namespace Telranix.AldeTro.DesignSurface.Views
{
	public class PanToolModifierKeyBehaviorFactory : IModifierKeyBehaviorFactory
	{
		#region IModifierKeyBehaviorFactory Members

		public ToolBehavior CreateInstance(ToolBehaviorContext context)
		{
			return new Telranix.AldeTro.DesignSurface.Tools.PanBehavior( context );
		}

		public bool ShouldActivate(  ExtendedModifierKeys modifiers )
		{
			// Exact equality: SpaceBar combined with any other modifier does not activate panning.
			return modifiers == ExtendedModifierKeys.SpaceBar;
		}

		#endregion
	}
}
