using System.Linq;
using System.Windows;
using PMisuseAn.io;

namespace PMisuseAn
{
    public partial class NewClusterWindow : Window
    {
        public ContextInterface ci_ = null;

        public NewClusterWindow(ContextInterface ci)
        {
            InitializeComponent();
            ci_ = ci;
        }

        /// <summary>
        /// Creates the project with its do-nothing policy "DO[NILL]", which the transition policy
        /// lists tick by default, then opens it on the page.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            string str = cluster_name_tb.Text;
            str = str.Trim();
            if (str.Count() == 0)
            {
                MessageBox.Show("NULL project name...", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (MisUseAnObjectsDB.loadAllClusters().Contains(str))
            {
                MessageBox.Show("Duplicate project names not allowed", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                // Set first: the stored records take their cluster name from MainWindow.
                MainWindow.clusterName = str;
                MisUseAnObjectsDB.addClusterDB(str);
                MisUseAnObjectsDB.addPolicyStatement("DO[NILL]", "0", str);
                ci_.loadContextInterface();
                Close();
            }
        }
    }
}
