/*
 * Lets the user add a named policy function to the current cluster. The click handler trims the
 * entered name and rejects it with a message box if it is empty or already used; otherwise it
 * records the name and closes the window.
 */
namespace PMisuseAn
{
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using System.Data.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Forms;

    using PMisuseAn.io;



    public partial class NewPolicyFunctionWindow : Window
    {
        public NewPolicyFunctionWindow()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            string func_name = function_name.Text;
            func_name = func_name.Trim();

            MessageBoxResult res;

            // Runs on the trimmed text, so a name made only of spaces counts as empty and the
            // window stays open.
            if (func_name.Count() == 0)
            {
                res = System.Windows.MessageBox.Show("Empty name box!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }


            List<string> func_list = MisUseAnObjectsDB.loadAllPolicyFunctions(MainWindow.clusterName);

            foreach (var item in func_list)
            {
                // Uses an exact, case-sensitive match, so "Score" and "score" count as different
                // functions.
                if (item.Equals(func_name))
                {
                    res = System.Windows.MessageBox.Show("Function name already exist", "Conflict", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            
            }




            MisUseAnObjectsDB.addPolicyFunctionDB(func_name, MainWindow.clusterName);


            this.Close();





        }

    }


}
