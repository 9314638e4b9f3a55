// Stand-in for the Visual Studio Tools for Office runtime (Microsoft.Office.Tools, Microsoft.Office.Tools.Ribbon)
// and Microsoft.Office.Core: the add-in base, custom task panes and ribbon controls that the host shows.
// Only the members that the add-ins and the stand-in host call are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Core
{
    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }
}

namespace Microsoft.Office.Tools
{
    /// <summary>The base of an add-in's ThisAddIn; the host calls OnStartup once it has loaded it.</summary>
    public abstract class AddIn
    {
        public event EventHandler Startup;
        public CustomTaskPaneCollection CustomTaskPanes { get; } = new CustomTaskPaneCollection();
        public OfficeRibbon[] Ribbons { get; private set; }

        protected virtual OfficeRibbon[] CreateRibbonObjects() => new OfficeRibbon[0];

        public void OnStartup()
        {
            Ribbons = CreateRibbonObjects();
            Startup?.Invoke(this, EventArgs.Empty);
        }
    }

    public class CustomTaskPane
    {
        bool m_Visible;
        public string Title { get; internal set; }
        public UserControl Control { get; internal set; }
        public object Window { get; internal set; }

        public bool Visible
        {
            get => m_Visible;
            set => Control.Visible = m_Visible = value;
        }
    }

    public class CustomTaskPaneCollection : List<CustomTaskPane>
    {
        public CustomTaskPane Add(UserControl control, string title, object window = null)
        {
            Add(new CustomTaskPane { Control = control, Title = title, Window = window });
            return this[Count - 1];
        }
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public enum RibbonControlIdType { Custom, Office }
    public class RibbonControlId { public RibbonControlIdType ControlIdType { get; set; } }
    public class RibbonUIEventArgs : EventArgs { }
    public class RibbonControlEventArgs : EventArgs { }

    public class RibbonComponent : System.ComponentModel.Component
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public class OfficeRibbon : RibbonComponent
    {
        public event EventHandler<RibbonUIEventArgs> Load;
        public string RibbonType { get; set; }
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        /// <summary>Raised by the host when it shows the ribbon.</summary>
        public void OnLoad() => Load?.Invoke(this, new RibbonUIEventArgs());
    }

    public class RibbonReadOnlyCollection
    {
        readonly OfficeRibbon[] m_Ribbons;
        public RibbonReadOnlyCollection(OfficeRibbon[] ribbons) { m_Ribbons = ribbons; }
        public T GetRibbon<T>() where T : OfficeRibbon => m_Ribbons.OfType<T>().FirstOrDefault();
    }

    public class RibbonTab : RibbonComponent
    {
        public RibbonControlId ControlId { get; } = new RibbonControlId();
        public List<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonComponent
    {
        public List<RibbonComponent> Items { get; } = new List<RibbonComponent>();
    }

    public class RibbonButton : RibbonComponent
    {
        public event EventHandler<RibbonControlEventArgs> Click;
        public Microsoft.Office.Core.RibbonControlSize ControlSize { get; set; }
        public Image Image { get; set; }
        public bool ShowImage { get; set; }

        /// <summary>Raised by the host when the button is clicked.</summary>
        public void PerformClick() => Click?.Invoke(this, new RibbonControlEventArgs());
    }
}
