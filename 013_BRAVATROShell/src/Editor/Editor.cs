using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BRAVATRO.Shell.Editor.FileOperations;
using Microsoft.Practices.Prism.Commands;
using Telranix.MediaExpert.Editor;
using Telranix.MediaExpert.Editor.Effects;
using Telranix.MediaExpert.LeadToolEffects;

namespace BRAVATRO.Shell.Editor
{
    /// <summary>The editor module of the main window: its panes (<see cref="MainPane"/>) beside the image editor of
    /// Telranix.MediaExpert.Editor, with the navigator bar under them.</summary>
    public class Editor : UserControl
    {
        public Editor()
        {
            MainPane = new MainPane();
            var dock = new DockPanel();
            DockPanel.SetDock(MainPane, Dock.Left);
            dock.Children.Add(MainPane);
            var navigatorBar = new NavigatorBarPane();
            DockPanel.SetDock(navigatorBar, Dock.Bottom);
            dock.Children.Add(navigatorBar);
            dock.Children.Add(new Telranix.MediaExpert.Editor.Controls.Editor());
            Content = dock;
        }

        public MainPane MainPane { get; private set; }
    }

    /// <summary>The editor's side panes, one shown at a time and chosen by name through
    /// <see cref="ChangeActivePaneCommand"/>: "Adjustments" (effects), "CutOuts" and "DrawTools" (tools) and
    /// "FileOperations".</summary>
    public class MainPane : UserControl
    {
        private readonly Dictionary<string, FrameworkElement> _panes = new Dictionary<string, FrameworkElement>();
        private readonly ContentControl _paneHost = new ContentControl();
        private string _activePane;

        public MainPane()
        {
            Current = this;
            var tools = new DrawToolsPane { Tools = new[] { "PointerTool", "TextTool", "PanTool" }.Select(CreateTool).ToList() };
            _panes.Add("Adjustments", new EffectsPane { Effects = CreateEffects() });
            _panes.Add("CutOuts", tools);
            _panes.Add("DrawTools", tools);
            _panes.Add("FileOperations", CreateFileOperationsPane());
            ChangeActivePaneCommand = new DelegateCommand<object>(p => ActivePane = p as string);
            var buttons = new WrapPanel();
            foreach (var name in new[] { "Adjustments", "DrawTools", "FileOperations" })
            {
                buttons.Children.Add(new Button { Content = name, Command = ChangeActivePaneCommand, CommandParameter = name, Margin = new Thickness(0, 0, 4, 4) });
            }

            var dock = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Top);
            dock.Children.Add(buttons);
            dock.Children.Add(_paneHost);
            Content = dock;
            MinWidth = 200;
            ActivePane = "Adjustments";
        }

        public static MainPane Current { get; private set; }

        /// <summary>One of each effect: the editor's own (its WpfEffect kinds) and the LEADTOOLS ones
        /// (<see cref="LeadToolRegistration.EffectTypes"/>).</summary>
        private static List<DecoratorBase> CreateEffects()
        {
            var own = typeof(WpfEffect).Assembly.GetTypes().Where(t => t.IsSealed && typeof(WpfEffect).IsAssignableFrom(t));
            return own.Concat(LeadToolRegistration.EffectTypes).Select(t => (DecoratorBase)Activator.CreateInstance(t)).ToList();
        }

        /// <summary>An editor tool from the application's resources (the editor's EditorResources.xaml), shown under its key.</summary>
        private static Telranix.MediaExpert.Editor.Tools.Tool CreateTool(string key)
        {
            var tool = (Telranix.MediaExpert.Editor.Tools.Tool)Application.Current.FindResource(key);
            DisplayInfo.SetDisplayName(tool, key);
            return tool;
        }

        /// <summary>A button for each file operation (EditorFileOperationCommand), with the operation's own pane under it.</summary>
        private static FrameworkElement CreateFileOperationsPane()
        {
            var panel = new StackPanel();
            foreach (var operation in FileOperationsService.Current.Operations)
            {
                var button = new Button { Content = operation.Name, CommandParameter = operation.GetType(), Margin = new Thickness(0, 4, 0, 0) };
                button.SetResourceReference(Button.CommandProperty, "EditorFileOperationCommand");
                panel.Children.Add(button);
                var baseOperation = operation as BaseFileOperation;
                if (baseOperation != null && baseOperation.PropertyControl != null) { panel.Children.Add(baseOperation.PropertyControl); }
            }

            return panel;
        }

        public ICommand ChangeActivePaneCommand { get; private set; }

        public string ActivePane
        {
            get { return _activePane; }
            set
            {
                FrameworkElement pane;
                if (value == null || !_panes.TryGetValue(value, out pane)) { return; }
                _activePane = value;
                _paneHost.Content = pane;
            }
        }
    }

    /// <summary>Joins the image editor to the main window: which editor control is in use, and whether the editor
    /// module is the one shown.</summary>
    public sealed class EditorWindows
    {
        public static readonly EditorWindows Current = new EditorWindows();

        public Telranix.MediaExpert.Editor.Controls.Editor Editor { get; set; }

        public Window MainWindow { get; set; }

        public bool IsEditorVisible { get; set; }
    }
}
