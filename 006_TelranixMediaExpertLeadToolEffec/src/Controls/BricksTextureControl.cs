using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
namespace Telranix.MediaExpert.LeadToolEffects.Controls
{
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public class BricksTextureControl : UserControl, global::System.Windows.Markup.IComponentConnector
	{
		private bool _contentLoaded;

		public BricksTextureControl()
		{
			this.InitializeComponent();
		}

		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (this._contentLoaded)
			{
				return;
			}
			this._contentLoaded = true;
			global::System.Uri resourceLocater = new global::System.Uri("/Telranix.MediaExpert.LeadToolEffects;component/controls/brickstexturecontrol." +
					"xaml", global::System.UriKind.Relative);
			global::System.Windows.Application.LoadComponent(this, resourceLocater);
		}

		[EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode]
		void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
		{
			this._contentLoaded = true;
		}
	}
}
