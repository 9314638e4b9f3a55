using System;
using System.Reflection;
using System.Windows.Forms;

namespace UILibrary
{
    /// <summary>Shows an assembly's title, version, copyright and description.</summary>
    public class AboutBox : Form
    {
        public AboutBox(Assembly assembly)
        {
            // Falls back to the assembly's simple name when no title attribute is present.
            string title = Attribute<AssemblyTitleAttribute>(assembly)?.Title ?? assembly.GetName().Name;
            Text = "About " + title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            AutoSize = true;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            panel.Controls.Add(new Label
            {
                AutoSize = true,
                Text = title + Environment.NewLine
                    + "Version " + assembly.GetName().Version + Environment.NewLine
                    + Attribute<AssemblyCopyrightAttribute>(assembly)?.Copyright + Environment.NewLine
                    + Attribute<AssemblyDescriptionAttribute>(assembly)?.Description
            });
            panel.Controls.Add(ok);
            Controls.Add(panel);
            AcceptButton = ok;
        }

        /// <summary>
        /// Returns the attribute of type T on the assembly, or null when it has none.
        /// </summary>
        static T Attribute<T>(Assembly assembly) where T : Attribute
        {
            return (T)System.Attribute.GetCustomAttribute(assembly, typeof(T));
        }
    }
}
