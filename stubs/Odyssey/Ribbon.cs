// Stand-in for the Odyssey ribbon control library, which no package registry serves here:
// just the classes the app uses, built on the plain WPF controls (a TabControl whose tabs
// hold titled groups laid out side by side), so the ribbon shows and works.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Odyssey.Controls
{
    /// <summary>The window the ribbon lives in; a plain Window here.</summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>The ribbon: a tab strip of RibbonTabItems, with a Title.</summary>
    public class RibbonBar : TabControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(RibbonBar));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    /// <summary>One ribbon tab; its XAML children (RibbonGroups) sit side by side.</summary>
    [ContentProperty("Groups")]
    public class RibbonTabItem : TabItem
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(RibbonTabItem),
                new PropertyMetadata(null, (d, e) => ((RibbonTabItem)d).Header = e.NewValue));

        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonTabItem()
        {
            Content = panel;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>The groups shown on this tab (the children of the tab's horizontal panel).</summary>
        public UIElementCollection Groups
        {
            get { return panel.Children; }
        }
    }

    /// <summary>A titled group of controls, laid out side by side.</summary>
    [ContentProperty("Controls")]
    public class RibbonGroup : GroupBox
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(RibbonGroup),
                new PropertyMetadata(null, (d, e) => ((RibbonGroup)d).Header = e.NewValue));

        private readonly StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };

        public RibbonGroup()
        {
            Content = panel;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>The controls in this group (the children of the group's horizontal panel).</summary>
        public UIElementCollection Controls
        {
            get { return panel.Children; }
        }
    }

    public class RibbonButton : Button
    {
    }

    public class RibbonToggleButton : ToggleButton
    {
    }

    public class RibbonComboBox : ComboBox
    {
    }

    public class RibbonComboBoxItem : ComboBoxItem
    {
    }
}
