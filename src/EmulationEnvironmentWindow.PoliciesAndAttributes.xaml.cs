/*
 * Shows the emulation window's policy statements and domain attributes, and lets the user add,
 * open and delete them for the current cluster. loadExistingPolicies reads every policy for
 * MainWindow.clusterName and rebuilds policies_lb, one row per policy, each with a Delete context
 * menu whose item carries that Policy in its Tag. The button handlers open modal dialogs owned by
 * the parent window and, once a dialog closes, reload the policy list or call loadDomainAttributes
 * so the lists show any changes. Deletions first ask for Yes/No confirmation, then remove the
 * record from the database and rebuild the affected list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;


using Microsoft.Msagl.Drawing;
using Microsoft.Msagl.GraphViewerGdi;
using System.CodeDom.Compiler;

using PMisuseAn.io;
using PMisuseAn.behaviour.model;
using PMisuseAn.util;



namespace PMisuseAn {
    /// <summary>
    /// Interaction logic for EmulationEnvironmentWindow.xaml
    /// </summary>
    public partial class EmulationEnvironmentWindow : Window {

        /// <summary>
        /// Clear runs only when the loader returns a non-null list, so a null result leaves the
        /// current rows on screen. Each row shows a running number starting at 1, the transmission
        /// principle, and the statement.
        /// </summary>
        private void loadExistingPolicies() {
            List<Policy> policies = MisUseAnObjectsDB.loadAllPolicyStatementsFull(MainWindow.clusterName);
            if (policies != null) {
                policies_lb.Items.Clear();
                int idx = 1;
                foreach (Policy pp in policies) {
                    ListBoxItem lb = new ListBoxItem();
                    lb.FontSize = 10.5d;
                    StackPanel stk = new StackPanel();
                    stk.Orientation = Orientation.Horizontal;

                    ContentPresenter con_no = new ContentPresenter();
                    con_no.Content = "" + idx++ + ".";

                    ContentPresenter con_transmission_type = new ContentPresenter();
                    con_transmission_type.Content = " [TP:" + pp.transmissionPrinciple + "]";

                    ContentPresenter con = new ContentPresenter();                    

                    // A statement equal to "DO[NILL]" is shown as raw text. Any other statement is
                    // split into IF / THEN / optional UNLESS lines inside a nested ListBox.
                    if (!pp.statement.Equals("DO[NILL]")) {
                        ListBox lst_pp = new ListBox();
                        lst_pp.FontSize = 10.5d;
                        PolicyStatementAnalyser psa = new PolicyStatementAnalyser();
                        // Tokenisation fills if_content, then_content and unless_content, which
                        // the lines below read. The UNLESS line is added only when unless_content
                        // is non-null.
                        psa.ifThenUnlessTokenisation(pp.statement);
                        ListBoxItem lb_if = new ListBoxItem();
                        String ifstr = "IF" + psa.if_content;
                        lb_if.Content = ifstr;
                        lst_pp.Items.Add(lb_if);

                        ListBoxItem lb_then = new ListBoxItem();
                        String thenstr = "   THEN" + psa.then_content;
                        lb_then.Content = thenstr;
                        lst_pp.Items.Add(lb_then);

                        if (psa.unless_content != null) {
                            ListBoxItem lb_unless = new ListBoxItem();
                            String unlessstr = "   UNLESS" + psa.unless_content;
                            lb_unless.Content = unlessstr;
                            lst_pp.Items.Add(lb_unless);
                        }
                        // Items.Count is the number of rows already added, so it alternates the
                        // shading. The first row (count 0) gets AliceBlue, the second (count 1)
                        // stays white, the third AliceBlue again.
                        if (policies_lb.Items.Count % 2 == 0) {
                            lb.Background = Brushes.AliceBlue;
                            lst_pp.Background = Brushes.AliceBlue;
                            lst_pp.BorderBrush = Brushes.AliceBlue;
                        } else {
                            lst_pp.BorderBrush = Brushes.White;
                        }
                        con.Content = (ListBox)lst_pp;
                    } else {
                        con.Content = pp.statement;
                        // On shaded rows the raw statement is also drawn in dark red. Unshaded
                        // rows keep the default colours.
                        if (policies_lb.Items.Count % 2 == 0) {
                            lb.Background = Brushes.AliceBlue;
                            lb.Foreground = Brushes.DarkRed;
                        }
                    }
                    con_no.Width = 15d;
                    con_transmission_type.Width = 98d;
                    // The statement column takes the list's width minus 140. That leaves room for
                    // the 15 and 98 wide number and principle columns plus 27 spare, e.g. a 600
                    // wide list gives a 460 wide statement column.
                    con.Width = this.policies_lb.Width - 140d;
                    stk.Children.Add(con_no);
                    stk.Children.Add(con_transmission_type);
                    stk.Children.Add(con);

                    ContextMenu cmenu = new ContextMenu();
                    cmenu.Height = 64;
                    cmenu.Width = 136;
                    MenuItem del_men = new MenuItem();
                    del_men.Header = "Delete";
                    // The Policy in the Tag is how del_policy_statement_b_Click knows which record
                    // to delete.
                    del_men.Tag = pp;
                    del_men.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_policy_statement_b_Click));
                    del_men.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    del_men.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                    del_men.FontSize = 12.0d;
                    del_men.Foreground = Brushes.DarkGreen;
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // Pack URI to the delete icon stored as a resource in the PMisuseAn assembly.
                    Uri randomPicture = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);
                    bitmapImage.UriSource = randomPicture;
                    bitmapImage.EndInit();
                    Image icon1 = new Image();
                    icon1.Source = bitmapImage;
                    del_men.Icon = icon1;
                    cmenu.Items.Add(del_men);
                    lb.ContextMenu = cmenu;

                    lb.Content = stk;
                    lb.Tag = pp;
                    this.policies_lb.Items.Add(lb);
                }
            }
        }
        /// <summary>
        /// The policy is identified by its statement text, transmission principle and cluster name.
        /// The list is then rebuilt from the database, not edited in place.
        /// </summary>
        private void del_policy_statement_b_Click(Object sender, RoutedEventArgs e) {
            MessageBoxResult res = MessageBox.Show("Confirm delete...", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.No) {
                return;
            }
            MenuItem mi = (MenuItem)sender;
            Policy pp = (Policy)mi.Tag;
            MisUseAnObjectsDB.deletePolicyStatement(pp.statement, pp.transmissionPrinciple, MainWindow.clusterName);
            loadExistingPolicies();
        }


        /// <summary>
        /// ShowDialog blocks until AddPolicyWindow1 closes, so the reload afterwards picks up any
        /// policy it saved.
        /// </summary>
        public void new_policy_b_Click(Object sender, RoutedEventArgs e) {
            AddPolicyWindow1 apw = new AddPolicyWindow1();
            apw.Owner = (Window)this.Parent;
            apw.ShowDialog();
            loadExistingPolicies();
        }
        public RoutedEventHandler threatHistoryItemSelected{get;set;}

        /// <summary>
        /// The attribute list is reloaded after the dialog closes, so rules added there show at
        /// once.
        /// </summary>
        public void new_aggregationrule_b_Click(Object sender, RoutedEventArgs e) {
            AddAggregateFromToAttributeWindow1 aw = new AddAggregateFromToAttributeWindow1();
            aw.Owner = (Window)this.Parent;
            aw.ShowDialog();

            loadDomainAttributes();
        }
        public void configAdaptationMgr_Click(Object sender, RoutedEventArgs e) {
            AdaptationMgtConfigWindow acw = new AdaptationMgtConfigWindow();
            acw.Owner = (Window)this.Parent;
            acw.ShowDialog();
        }

        /// <summary>
        /// With no source agent name set, the click does nothing.
        /// </summary>
        public void threatHistory_b_Click(Object sender, RoutedEventArgs e) {
            if (this.source_agent_name != null) {
                ThreatMitigationHistoryWindow mhw = new ThreatMitigationHistoryWindow(this.source_agent_name);
                mhw.Owner = (Window)this.Parent;
                mhw.ShowDialog();
            }

        }
        /// <summary>
        /// The sender's Tag must hold the Attribute to remove. After deletion the attribute list is
        /// reloaded from the database.
        /// </summary>
        public void del_att_Click(Object sender, RoutedEventArgs e) {
            MessageBoxResult res = MessageBox.Show("Confirm delete...", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.No) {
                return;
            }
            MenuItem mi = (MenuItem)sender;
            Attribute att = (Attribute)mi.Tag;

            MisUseAnObjectsDB.deleteAttribute(att, MainWindow.clusterName);
            loadDomainAttributes();
        }

        /// <summary>
        /// Only the name of the Attribute in the button's Tag is used. The full record is loaded
        /// again by name and cluster before the dialog opens. This window is passed to the dialog
        /// as well.
        /// </summary>
        public void open_att_b_Click(Object sender, RoutedEventArgs e) {
            Button btn = (Button)sender;
            Attribute db = (Attribute)btn.Tag;

            Attribute att = MisUseAnObjectsDB.loadAttributeFull(db.name, MainWindow.clusterName);
            AddActorAttributeWindow aw = new AddActorAttributeWindow(this, att);
            aw.Owner = (Window)this.Parent;
            aw.ShowDialog();
        }
        /// <summary>
        /// isNewAttribute is set before ShowDialog, so the dialog already knows it is creating an
        /// attribute when it opens. No reload follows here.
        /// </summary>
        private void add_att_b_Click(object sender, RoutedEventArgs e) {
            AddActorAttributeWindow aw = new AddActorAttributeWindow(this);
            aw.isNewAttribute = true;
            aw.Owner = (Window)this.Parent;
            aw.ShowDialog();
        }

        /// <summary>
        /// Rebuilds the attribute list from the database on demand.
        /// </summary>
        private void refresh_att_Button_Click(object sender, RoutedEventArgs e) {
            loadDomainAttributes(); 
        }
    }
}
