/*
 * Lets the user add a comma-separated list of domain values to one attribute that the caller
 * fixes, and saves each value both on the in-memory attribute and in the database for the current
 * cluster. There is one constructor for each window that can open this one. On confirm, the click
 * handler splits and trims the input, stores every part, and then closes the window. Only a window
 * opened from the actor-attribute window asks its opener to refresh the displayed domain list.
 */
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using System.Windows;
namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for AddConstraintWindow.xaml
    /// </summary>
    public partial class AddConstraintWindow : Window
    {
        AddActorAttributeWindow aaaw_ = null;
        Attribute source_attribute_=null;
        AddImpliedFromToAttributeWindow aiftaw_ = null;
        public AddConstraintWindow(AddActorAttributeWindow aaaw, Attribute source_attribute)
        {
            InitializeComponent();
            aaaw_ = aaaw;
            this.source_attribute_ = source_attribute;
            // The attribute name is shown but locked, so the click handler always adds to the
            // attribute passed in here.
            this.constraint_att.Text = source_attribute_.name;
            this.constraint_att.IsEnabled = false;
        }

        public AddConstraintWindow(AddImpliedFromToAttributeWindow aiftaw, Attribute source_attribute)
        {
            InitializeComponent();
            aiftaw_ = aiftaw;
            this.source_attribute_ = source_attribute;
            this.constraint_att.Text = source_attribute_.name;
            this.constraint_att.IsEnabled = false;
        }

        private void addConstraint_b_Click(object sender, RoutedEventArgs e)
        {
            string att = this.constraint_att.Text;
            string dom = this.constraint_dom.Text;
            dom.Trim();
            // For example, "low, mid,high" splits into "low", " mid" and "high", and each part is
            // trimmed below. An empty box still gives one empty part, and that part is added.
            string [] domAR=dom.Split(',');
            for (int i = 0; i < domAR.Length; ++i)
            {
                source_attribute_.addDomain(domAR[i].Trim());
                MisUseAnObjectsDB.addAttributeDomain(source_attribute_, domAR[i].Trim(),MainWindow.clusterName);
            }


            // When the window was opened from AddImpliedFromToAttributeWindow, aaaw_ stays null,
            // so no list is reloaded.
            if (aaaw_ != null)
            aaaw_.reloadAttributeDomainList(source_attribute_);
            this.Close();
        }
    }
}
