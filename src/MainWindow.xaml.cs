/*
 * Sets up the main navigation window: after building the XAML UI, each construction replaces the
 * shared static policy list with an empty one and then navigates to ContextInterface.ci.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : NavigationWindow
    {
        public static List<Policy> policies;
        public static String clusterName;

        public MainWindow()
        {
            InitializeComponent();
            policies = new List<Policy>();            
            Navigate(ContextInterface.ci);
        }
    }
}
