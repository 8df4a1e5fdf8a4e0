/*
 * Collects a name for a cloned machine, prefilled with the original name. On confirm it trims the
 * text and rejects an empty name or one already in the current cluster. Otherwise it writes the
 * name to the shared ContextInterface and closes. Closing the window any other way leaves
 * cloneMachineName unset by this code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using PMisuseAn;
using PMisuseAn.io;

namespace PMisuseAn
{
    public partial class CloneAsWindow : Window
    {
        /// <summary>
        /// Shared with the caller; the accepted name is written here.
        /// </summary>
        public ContextInterface ci_ = null;
        private string originalMachineName_ = null;

        public CloneAsWindow(ContextInterface ci,string originalMachineName)
        {
            InitializeComponent();
            ci_ = ci;
            originalMachineName_ = originalMachineName;
            machine_name_tb.Text = originalMachineName_;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            string str = machine_name_tb.Text;
            // Trim already strips newline and carriage return, so the next two calls find nothing
            // left; " m1\r\n" becomes "m1".
            str = str.Trim();
            str = str.TrimEnd('\n');
            str = str.TrimEnd('\r');
            if (str.Count() == 0)
            {
                MessageBoxResult result = MessageBox.Show("NULL machine name...", "error", MessageBoxButton.OK,MessageBoxImage.Asterisk);
            }
            else
            {
                // The match is exact and case-sensitive, so "M1" is not a duplicate of "m1".
                List<string> machines = MisUseAnObjectsDB.loadAllmachines(MainWindow.clusterName);
                bool dup = false;
                foreach(string s in machines)
                {
                    if(s.Equals(str))
                    {
                        dup = true;
                    }
                }
                if (dup)
                {
                    MessageBoxResult result = MessageBox.Show("Duplicate machine names not allowed", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    // Reached only with a non-empty name not found in the cluster.
                    ci_.cloneMachineName = str;
                    Close();
                }
            }
        }
    }
}
