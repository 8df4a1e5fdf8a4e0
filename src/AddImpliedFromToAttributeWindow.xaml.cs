/*
 * Declares a partial WPF Window subclass whose parameterless constructor has an empty body.
 */
using System.Windows;

using System.Windows.Controls;

using PMisuseAn.io;


using System.Data.SqlClient;
using Microsoft.Msagl.Drawing;
using WF = System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.Msagl.GraphViewerGdi;
using PMisuseAn.behaviour.model;



namespace PMisuseAn
{
    public partial class AddImpliedFromToAttributeWindow : System.Windows.Window
    {
        public AddImpliedFromToAttributeWindow()
        {
        }
    }
}
