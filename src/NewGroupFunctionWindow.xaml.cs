/*
 * Creates a group function name for the cluster currently open in MainWindow. The name is trimmed
 * and rejected if empty. It is then compared with Equals against every stored group function and
 * written only when none matches. On either error the window stays open so the user can edit the
 * name; it closes only after a successful write.
 */
using PMisuseAn.io;
using System.Linq;
using System.Windows;
namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for NewGroupFunctionWindow.xaml
    /// </summary>
    public partial class NewGroupFunctionWindow : Window
    {
        public NewGroupFunctionWindow()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            string fName = this.function_name.Text;
            fName=fName.Trim();
            // A name made only of spaces becomes empty after the trim, so it is caught here.
            if (fName.Count() == 0)
            {
                MessageBoxResult result = MessageBox.Show("Empty name box!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            
            }
            else
            {
                var groupFunctions = MisUseAnObjectsDB.loadAllGroupFunctions(MainWindow.clusterName);

                foreach (var fun in groupFunctions)
                {
                    if (fun.Equals(fName))
                    {
                        MessageBoxResult result = MessageBox.Show("Function name already exist", "Conflict", MessageBoxButton.OK, MessageBoxImage.Warning);
                        // Returning leaves the window open and writes nothing.
                        return;
                    }
                }

                MisUseAnObjectsDB.addGroupFunctionDB(fName,MainWindow.clusterName);
                this.Close();
            }
        }

    }
}
