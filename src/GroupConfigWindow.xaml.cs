/*
 * A WPF dialog for choosing or typing a group name, viewing and editing that group's agent
 * members, setting its type, and then saving or deleting it through MisUseAnObjectsDB, scoped to
 * MainWindow.clusterName. The field group_ holds the group being edited. Selecting a name loads
 * that group, typing a key clears it, and adding an agent fetches or creates it from the typed
 * name. loadGroupMembers rebuilds the member list from group_ after each change, so group_ must be
 * non-null before it runs. Saving writes group_ with the chosen type and closes the window.
 */
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for GroupConfigWindow.xaml
    /// </summary>
    public partial class GroupConfigWindow : Window
    {
        /// <summary>
        /// Static, so all instances of the window share it; loadGroups_cb refills it from the store
        /// on construction and after a delete.
        /// </summary>
        public static List<String> groupNames;
        /// <summary>
        /// Null means no group is loaded yet, and the handlers then work from the name in the combo
        /// box instead.
        /// </summary>
        private Group group_ = null;
        public GroupConfigWindow()
        {
            this.InitializeComponent();
            this.loadGroups_cb();
        }

        private void add_agent_b_Click(object sender, RoutedEventArgs e)
        {
            // A group is fetched or created only when none is loaded; otherwise new agents go to
            // the current group_.
            if (group_ == null)
            {
                if (group_name_cb.Text == null || group_name_cb.Text.Trim().Equals(""))
                {
                    MessageBox.Show("Missing group name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }

                String name = null;
                name = group_name_cb.Text;
                if (name == null || name.Equals("")) name = group_name_cb.SelectedItem.ToString();
                name = name.Trim();
                name = name.TrimEnd('\n');
                name = name.TrimEnd('\r');
                // A null result means the store has no group of that name, so a new in-memory
                // Group is built; it is not stored until OK is pressed.
                group_ = MisUseAnObjectsDB.loadGroupDB(name, MainWindow.clusterName);
                if (group_ == null)
                {
                    group_ = new Group();
                    group_.groupName = name;
                }
            }

            AddAgentWindow dialog = new AddAgentWindow(group_);
            dialog.Owner = (Window)this.Parent;
            dialog.ShowDialog();
            // Once members have been added, the name box is locked so the name cannot drift away
            // from group_.
            group_name_cb.IsEnabled = false;
            this.loadGroupMembers();
        }
        public void loadGroups_cb()
        {            
            groupNames= MisUseAnObjectsDB.loadAllGroupNamesDB(MainWindow.clusterName);
            group_name_cb.ItemsSource= groupNames;
        }

        public void loadGroupMembers()
        {
            // The visible numbering starts at 1, so the third member is shown as "3.".
            int i = 1;
            groupMembers_lb.Items.Clear();
            foreach (Agent ag in group_.members)
            {
                ListBoxItem l = new ListBoxItem();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                ContentPresenter p1 = new ContentPresenter();
                p1.Content = i + (".");
                i++;
                Button open_agentButton = new Button();
                open_agentButton.Tag = ag;
                // FindResource throws if no resource with the key LinkButton can be found from
                // this window.
                open_agentButton.Style = (Style)(this.FindResource("LinkButton"));
                open_agentButton.Height = 16;
                open_agentButton.FontSize = 11;
                open_agentButton.HorizontalAlignment = HorizontalAlignment.Left;
                open_agentButton.VerticalAlignment = VerticalAlignment.Top;
                open_agentButton.Content = ag.agentName;
                open_agentButton.Click += new RoutedEventHandler(open_agent_b_Click);

                ContentPresenter p2 = new ContentPresenter();
                p2.Content = open_agentButton;

                p1.Width = 15;
                // The name column takes the list width minus 30, which leaves room for the 15-wide
                // number column.
                p2.Width = this.groupMembers_lb.Width - 30;
                sp.Children.Add(p1);
                sp.Children.Add(p2);

                ContextMenu cm = new ContextMenu();
                cm.Height = 64;
                cm.Width = 136;

                MenuItem delete_item = new MenuItem();
                delete_item.Header = "Delete";
                // The Tag carries the Agent, so the shared delete handler knows which member this
                // menu belongs to.
                delete_item.Tag = ag;
                delete_item.Click += this.del_agent_from_group_menu_Clicked;
                delete_item.HorizontalAlignment = HorizontalAlignment.Left;
                delete_item.HorizontalContentAlignment = HorizontalAlignment.Right;
                delete_item.FontSize = 12;
                delete_item.Foreground = Brushes.DarkGreen;
                BitmapImage myBitmapImage = new BitmapImage();
                myBitmapImage.BeginInit();
                myBitmapImage.UriSource = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);
                myBitmapImage.EndInit();
                System.Windows.Controls.Image i1 = new System.Windows.Controls.Image();
                i1.Source = myBitmapImage;
                delete_item.Icon = i1;
                cm.Items.Add(delete_item);

                l.ContextMenu = cm;
                l.Content = sp;

                this.groupMembers_lb.Items.Add(l);
            }

            // The radio buttons follow the stored type, and any type other than Planned is shown
            // as Emergent.
            if (group_.groupType == Group.GroupType.Planned)
            {
                group_type_planned.IsChecked = true;
            }
            else
            {
                group_type_emergent.IsChecked = true;
            }
        }

        public void del_agent_from_group_menu_Clicked(object sender, RoutedEventArgs e)
        {
            MessageBoxResult res = MessageBox.Show("Confirm delete...", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Only No cancels the delete; Yes goes on to remove the member.
            if (res == MessageBoxResult.No) return;
            MenuItem m = (MenuItem)sender;
            Agent ag = (Agent)m.Tag;
            // The stored membership is deleted first, then the member is removed from group_, and
            // the list is redrawn from group_.
            MisUseAnObjectsDB.deleteGroupAgentDB(ag.agentName, this.group_.groupName, MainWindow.clusterName);
            this.group_.removeAgent(ag);            
            this.loadGroupMembers();
        }

        public void open_agent_b_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            Agent ag = (Agent)b.Tag;
            // The member opens in the same dialog used to add agents, and the list is not rebuilt
            // when it closes.
            AddAgentWindow dialog = new AddAgentWindow(ag);
            dialog.Owner = (Window)this.Parent;
            dialog.ShowDialog();
        }

        private void groupName_cb_selection_changed(object sender, SelectionChangedEventArgs e)
        {            
            String name = null;
            // The selected item is used in preference to the text whenever one is selected.
            if (group_name_cb.SelectedItem != null)
            {
                name= group_name_cb.SelectedItem.ToString();
            }
            else
            {
                name = group_name_cb.Text;
            }

            name = name.Trim();
            name = name.TrimEnd('\n');
            name = name.TrimEnd('\r');

            // If the name is empty, group_ is not reloaded and keeps its earlier value.
            if (name != null && name.Count() > 0)
            {
                this.group_ = MisUseAnObjectsDB.loadGroupDB(name, MainWindow.clusterName);
            }

            // An unknown name makes loadGroupDB return null, so the else branch clears the member
            // list.
            if (this.group_ != null)
            {
                this.loadGroupMembers();
                if (this.group_.groupType == Group.GroupType.Planned)
                {
                    group_type_planned.IsChecked = true;
                }
                else
                {
                    group_type_emergent.IsChecked = true;
                }
            }
            else
            {
                this.group_ = null;
                this.groupMembers_lb.Items.Clear();
            }
        }

        private void key_pressed_groupName_cb(object sender, KeyEventArgs e)
        {
            // Any key press drops the loaded group and its member list. A typed name therefore
            // never edits the group that was selected before.
            this.group_ = null;
            this.groupMembers_lb.Items.Clear();
        }

        private void ok_group_b_Click(object sender, RoutedEventArgs e)
        {
            if (group_name_cb.Text == null || group_name_cb.Text.Trim().Equals(""))
            {
                MessageBox.Show("Missing group name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            String name = null;
            name = group_name_cb.Text;
            if (name == null || name.Equals("")) name = group_name_cb.SelectedItem.ToString();
            name = name.Trim();
            name = name.TrimEnd('\n');
            name = name.TrimEnd('\r');

            // If no group is loaded, for example when a new name was typed and no agents were
            // added, an empty group with that name is saved. If a group is loaded, its own
            // groupName is kept and the trimmed name is not used.
            if (this.group_ == null)
            {
                this.group_ = new Group();
                this.group_.groupName = name;
            }

            // IsChecked is a nullable bool, so an unset planned button counts as not checked and
            // the group is saved as Emergent.
            if (group_type_planned.IsChecked == true)
            {
                this.group_.groupType = Group.GroupType.Planned;
            }
            else
            {
                this.group_.groupType = Group.GroupType.Emergent;
            }

            MisUseAnObjectsDB.addGroupDB(this.group_, MainWindow.clusterName);
            this.Close();
        }

        private void delete_group_b_Click(object sender, RoutedEventArgs e)
        {
            if (group_name_cb.Text == null || group_name_cb.Text.Trim().Equals(""))
            {
                MessageBox.Show("Missing group name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            String name = null;
            name = group_name_cb.Text;
            if (name == null || name.Equals("")) name = group_name_cb.SelectedItem.ToString();
            name = name.Trim();
            name = name.TrimEnd('\n');
            name = name.TrimEnd('\r');
            // The group is deleted by name, and the dialog is reset. The names are then reloaded
            // so the deleted group no longer appears in the drop-down.
            MisUseAnObjectsDB.deleteGroupDB(name, MainWindow.clusterName);
            this.group_ = null;
            this.group_name_cb.Text = "";
            this.groupMembers_lb.Items.Clear();
            this.loadGroups_cb();
        }
    }
}
