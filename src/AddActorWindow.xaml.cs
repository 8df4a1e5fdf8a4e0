/*
 * Runs a dialog that builds a new actor or edits an existing one from a name box, an attribute
 * list and a role list. Each list row keeps its Attribute or role string in its Tag, and saving
 * and deleting read those Tags back. The two-argument constructor fills both lists from the given
 * actor and locks the name. The public add methods append single rows. Saving copies every row
 * into the actor, refuses an actor with no attributes, stores it through MisUseAnObjectsDB under
 * MainWindow.clusterName and then reloads the actors on ci_. Deletes go to the store at once,
 * keyed by the text in the name box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PMisuseAn.io;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for AddActorWindow.xaml
    /// </summary>

    public partial class AddActorWindow : Window
    {
        /// <summary>
        /// Context whose loadActors is called after a successful save so that its actor list shows
        /// the stored actor.
        /// </summary>
        ContextInterface ci_;
        /// <summary>
        /// Stays null for a new actor until saving creates it; set from the start when an existing
        /// actor is edited.
        /// </summary>
        Actor actor_;

        public AddActorWindow(ContextInterface ci)
        {
            InitializeComponent();
            ci_ = ci;
           
        }

        /// <summary>
        /// InitializeComponent has to run first, because the reload methods read and fill the named
        /// controls it creates.
        /// </summary>
        public AddActorWindow(ContextInterface ci, Actor actor)
        {
            InitializeComponent();

            ci_ = ci;
            actor_ = actor;

            reloadActorNameTextComponents();
           
             reloadActorAttributesTable();
            reloadActorRolesTable();
        }

        /// <summary>
        /// Requires a non-blank name before opening the attribute dialog; the dialog gets this
        /// window and is shown modally.
        /// </summary>
        void actorAttribute_b_Click(object sender, RoutedEventArgs e)
        {
            if (actor_name_tb.Text == null || actor_name_tb.Text.Trim().Equals(""))
            {
                MessageBox.Show("Missing actor name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            AddActorAttributeWindow attW = new AddActorAttributeWindow(this);
            attW.Owner = (Window)Parent;
            attW.ShowDialog();
        }

        /// <summary>
        /// Saves the actor, creating it from the name box on the first save, and closes only when
        /// storing succeeds.
        /// </summary>
        void actorDesc_b_Click(object sender, RoutedEventArgs e)
        {
            if (actor_name_tb.Text == null || actor_name_tb.Text.Trim().Equals(""))
            {
                MessageBox.Show("Missing actor name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            if (actor_ == null)
            {
                actor_ = new Actor();
                actor_.clusterName = MainWindow.clusterName;

                string s = actor_name_tb.Text;
                // Trims a trailing line break in two steps: "Bob\r\n" becomes "Bob\r" after the
                // '\n' trim and then "Bob" after the '\r' trim. Trailing spaces are kept, although
                // the blank check above trims them.
                s = s.TrimEnd('\n');
                s = s.TrimEnd('\r');
                actor_.name = s;
            }
            // Every attribute row's Tag is copied into actor_, including rows added after the
            // dialog opened; rows with a null Tag are skipped.
            int count = this.actor_atts_lb.Items.Count;
            for (int i = 0; i < count; i++)
            {
                ListBoxItem item = (ListBoxItem)this.actor_atts_lb.Items.GetItemAt(i);
                Attribute att = (Attribute)item.Tag;
                if (att != null) 
                {
                    actor_.addAttribute(att);
                }
            }
            // Role rows are copied the same way, with the role string taken from each row's Tag.
            int roleC = this.actor_roles_lb.Items.Count;
            for (int i = 0; i < roleC; i++)
            {
                ListBoxItem item = (ListBoxItem)this.actor_roles_lb.Items.GetItemAt(i);
                string roleName = (string)item.Tag;
                if (roleName != null)
                {
                    actor_.addRole(roleName);
                }
            }
            // An actor with no attributes is not stored, and the dialog stays open with the
            // entered data.
            if (actor_.attributes.Count == 0)
            {
                MessageBox.Show("An actor(agent) should be associated \nwith atleast one attribute.", "Invalid Actor (agent)", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else
            {
                // Stores the actor under the current cluster, then reloads the actors on ci_ so
                // the caller's view includes it.
                MisUseAnObjectsDB.addActor(actor_, MainWindow.clusterName);
                ci_.loadActors();
            }
            this.Close();
        }
        void reloadActorNameTextComponents()
        {
            // The box is disabled for an existing actor because its text is the name passed to the
            // store when attributes or roles are deleted.
            if (actor_ != null)
            {
                actor_name_tb.Text = actor_.name;
                actor_name_tb.IsEnabled = false;
            }
        }
        void reloadActorAttributesTable()
        {
            if (actor_ != null)
            {
                // Clears first so that a repeated reload rebuilds the list instead of appending
                // duplicate rows.
                this.actor_atts_lb.Items.Clear();
                foreach (Attribute att in actor_.attributes)
                {
                    ListBoxItem lbt = new ListBoxItem();
                    StackPanel grd = new StackPanel();
                    grd.Orientation = Orientation.Horizontal;

                    ContentPresenter cp = new ContentPresenter();
                    string attR = att.name;
                    // The suffix is only for display, so an attribute named "email" shows as
                    // "email(PI)"; the button's Tag still holds the Attribute itself.
                    if (att.personallyIdentifiable)
                    {
                        attR += "(PI)";
                    }

                    Button atts_b = new Button();
                    atts_b.Tag = att;
                    atts_b.Style = (Style)FindResource("LinkButton");
                    atts_b.Height = 15;
                    atts_b.HorizontalAlignment = HorizontalAlignment.Left;
                    atts_b.VerticalAlignment = VerticalAlignment.Top;
                    atts_b.Content = attR;
                    // Clicking the name opens the attribute again through open_att_b_Click, which
                    // uses the Tag set above.
                    atts_b.AddHandler(Button.ClickEvent, new RoutedEventHandler(open_att_b_Click));
                    cp.Content = atts_b;

                    // Items.Count is read before this row is added, so rows 0, 2, 4 get the
                    // AliceBlue background and rows 1, 3 keep the default.
                    if (actor_atts_lb.Items.Count % 2 == 0)
                    {
                        lbt.Background = System.Windows.Media.Brushes.AliceBlue;
                    }
                    // Sizes the content to the list box width less 15, so the row follows the list
                    // box's set Width.
                    cp.Width = this.actor_atts_lb.Width - 15;

                    grd.Children.Add(cp);

                    // The Delete entry carries the same Attribute in its Tag, which
                    // del_act_att_b_Click compares by name against the row Tags.
                    ContextMenu cm = new ContextMenu();
                    cm.Height = 64;
                    cm.Width = 136;

                    MenuItem opt3m = new MenuItem();
                    opt3m.Header = "Delete";
                    opt3m.Tag = att;
                    opt3m.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_act_att_b_Click));
                    opt3m.HorizontalAlignment = HorizontalAlignment.Left;
                    opt3m.HorizontalContentAlignment = HorizontalAlignment.Right;
                    opt3m.FontSize = 12;
                    opt3m.Foreground = Brushes.DarkGreen;
                    BitmapImage logo3 = new BitmapImage();
                    logo3.BeginInit();
                    Uri uri3 = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);

                    logo3.UriSource = uri3;
                    logo3.EndInit();
                    System.Windows.Controls.Image it3 = new System.Windows.Controls.Image();
                    it3.Source = logo3;
                    opt3m.Icon = it3;
                    cm.Items.Add(opt3m);

                    lbt.ContextMenu = cm;
                    lbt.Content = grd;
                    // The save loop and the delete handler both read the Attribute from this row
                    // Tag.
                    lbt.Tag = att;
                    this.actor_atts_lb.Items.Add(lbt);
                }
            }
        }

        /// <summary>
        /// Rebuilds the role list from actor_.roles with the same row layout, striping and Delete
        /// menu as the attribute list, but shows each role as plain text.
        /// </summary>
        void reloadActorRolesTable()
        {
            if (actor_ != null)
            {
                this.actor_roles_lb.Items.Clear();

                foreach (string roleName in actor_.roles)
                {
                    ListBoxItem lbt = new ListBoxItem();
                    StackPanel grd = new StackPanel();
                    grd.Orientation = Orientation.Horizontal;

                    ContentPresenter cp = new ContentPresenter();
                    cp.Content = roleName;

                    if (actor_roles_lb.Items.Count % 2 == 0)
                    {
                        lbt.Background = System.Windows.Media.Brushes.AliceBlue;
                    }
                    cp.Width = this.actor_roles_lb.Width - 15;

                    grd.Children.Add(cp);

                    ContextMenu cm = new ContextMenu();
                    cm.Height = 64;
                    cm.Width = 136;

                    MenuItem opt3m = new MenuItem();
                    opt3m.Header = "Delete";
                    opt3m.Tag = roleName;
                    opt3m.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_act_role_b_Click));
                    opt3m.HorizontalAlignment = HorizontalAlignment.Left;
                    opt3m.HorizontalContentAlignment = HorizontalAlignment.Right;
                    opt3m.FontSize = 12;
                    opt3m.Foreground = Brushes.DarkGreen;
                    BitmapImage logo3 = new BitmapImage();
                    logo3.BeginInit();
                    Uri uri3 = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);

                    logo3.UriSource = uri3;
                    logo3.EndInit();
                    System.Windows.Controls.Image it3 = new System.Windows.Controls.Image();
                    it3.Source = logo3;
                    opt3m.Icon = it3;
                    cm.Items.Add(opt3m);

                    lbt.ContextMenu = cm;
                    lbt.Content = grd;
                    // The row Tag holds the role string that saving and del_act_role_b_Click read
                    // back.
                    lbt.Tag = roleName;
                    this.actor_roles_lb.Items.Add(lbt);
                }
            }
        }


        /// <summary>
        /// Appends one attribute row without touching actor_; the attribute joins the actor only
        /// when the dialog is saved. A null attribute adds nothing, and a repeated name is not
        /// checked.
        /// </summary>
        public void addActorAttributesTable(Attribute att) 
        {
           
            if (att != null)
            {
                ListBoxItem lbt = new ListBoxItem();
                StackPanel grd = new StackPanel();
                grd.Orientation = Orientation.Horizontal;
              
                ContentPresenter cp = new ContentPresenter();
                string attR = att.name;
                if (att.personallyIdentifiable)
                {
                    attR += "(PI)";
                }

                Button atts_b = new Button();
                atts_b.Tag = att;
                atts_b.Style = (Style)FindResource("LinkButton");
                atts_b.Height = 15;
                atts_b.HorizontalAlignment = HorizontalAlignment.Left;
                atts_b.VerticalAlignment = VerticalAlignment.Top;
                atts_b.Content = attR;
                atts_b.AddHandler(Button.ClickEvent, new RoutedEventHandler(open_att_b_Click));
                cp.Content = atts_b;

                if (actor_atts_lb.Items.Count % 2 == 0)
                {
                    lbt.Background = System.Windows.Media.Brushes.AliceBlue;
                }
                cp.Width = this.actor_atts_lb.Width - 15;

                grd.Children.Add(cp);

                ContextMenu cm = new ContextMenu();
                cm.Height = 64;
                cm.Width = 136;

                MenuItem opt3m = new MenuItem();
                opt3m.Header = "Delete";
                opt3m.Tag = att;
                opt3m.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_act_att_b_Click));
                opt3m.HorizontalAlignment = HorizontalAlignment.Left;
                opt3m.HorizontalContentAlignment = HorizontalAlignment.Right;
                opt3m.FontSize = 12;
                opt3m.Foreground = Brushes.DarkGreen;
                BitmapImage logo3 = new BitmapImage();
                logo3.BeginInit();
                Uri uri3 = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);

                logo3.UriSource = uri3;
                logo3.EndInit();
                System.Windows.Controls.Image it3 = new System.Windows.Controls.Image();
                it3.Source = logo3;
                opt3m.Icon = it3;
                cm.Items.Add(opt3m);

                lbt.ContextMenu = cm;
                lbt.Content = grd;
                lbt.Tag = att;
                this.actor_atts_lb.Items.Add(lbt);    
            }
        }

        /// <summary>
        /// Appends one role row without touching actor_ or the store. A null role is ignored, and
        /// the same role can be added twice.
        /// </summary>
        public void addActorRolesTable(string roleName)
        {
            if (roleName != null)
            {
                ListBoxItem lbt = new ListBoxItem();
                StackPanel grd = new StackPanel();
                grd.Orientation = Orientation.Horizontal;

                ContentPresenter cp = new ContentPresenter();
                
                cp.Content = roleName;

                if (actor_roles_lb.Items.Count % 2 == 0)
                {
                    lbt.Background = System.Windows.Media.Brushes.AliceBlue;
                }
                cp.Width = this.actor_roles_lb.Width - 15;

                grd.Children.Add(cp);

                ContextMenu cm = new ContextMenu();
                cm.Height = 64;
                cm.Width = 136;

                MenuItem opt3m = new MenuItem();
                opt3m.Header = "Delete";
                opt3m.Tag = roleName;
                opt3m.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_act_role_b_Click));
                opt3m.HorizontalAlignment = HorizontalAlignment.Left;
                opt3m.HorizontalContentAlignment = HorizontalAlignment.Right;
                opt3m.FontSize = 12;
                opt3m.Foreground = Brushes.DarkGreen;
                BitmapImage logo3 = new BitmapImage();
                logo3.BeginInit();
                Uri uri3 = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);

                logo3.UriSource = uri3;
                logo3.EndInit();
                System.Windows.Controls.Image it3 = new System.Windows.Controls.Image();
                it3.Source = logo3;
                opt3m.Icon = it3;
                cm.Items.Add(opt3m);

                lbt.ContextMenu = cm;
                lbt.Content = grd;
                lbt.Tag = roleName;

                this.actor_roles_lb.Items.Add(lbt);
            }
        }

        /// <summary>
        /// Returns true when the paragraph's plain text, taken from start to end, contains s_str as
        /// a case-sensitive substring.
        /// </summary>
        bool containInPara(Paragraph p4, string s_str)
        {
            bool funR = false;
            TextRange textRange = new TextRange(
            p4.ContentStart,
            p4.ContentEnd
                );
            string txtStr = textRange.Text;
            if (txtStr.Contains(s_str))
            {
                funR = true;
            }
            return funR;
        }
        /// <summary>
        /// Finds the first row whose attribute name equals the menu item's attribute, asks for
        /// confirmation, then removes it from the list, from actor_ and from the store.
        /// </summary>
        void del_act_att_b_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu_item = (MenuItem)sender;
            Attribute att_to_del = (Attribute)menu_item.Tag;

            int count = this.actor_atts_lb.Items.Count;

            for (int i = 0; i < count; i++)
            {

                ListBoxItem item = (ListBoxItem)this.actor_atts_lb.Items.GetItemAt(i);
                Attribute att = (Attribute)item.Tag;

                // Matching is by name, not by reference, so a row built from a different Attribute
                // instance with the same name still matches.
                if ((att != null) && (att_to_del != null) && (att.name.Equals(att_to_del.name)))
                {
                    MessageBoxResult result =
                    MessageBox.Show(
                          "Confirm delete...",
                          "Delete",
                          MessageBoxButton.YesNo,
                          MessageBoxImage.Question
                          );
                    if (result == MessageBoxResult.No)
                    {
                        // Answering No leaves the list, actor_ and the store unchanged.
                        return;
                    }


                    // The handler returns right after this removal, so the loop bound computed
                    // from the old count is never used on the shortened list.
                    actor_atts_lb.Items.Remove(this.actor_atts_lb.Items.GetItemAt(i));
                    if (actor_ != null)
                    {
                        // Looks up actor_'s own attribute by name so that the instance actually
                        // held in its list is the one removed.
                        Attribute held = actor_.attributes.FirstOrDefault(a => a.name.Equals(att.name));
                        if (held != null)
                        {
                            actor_.attributes.Remove(held);
                        }
                    }
                    // The store deletion runs even for an actor that is not yet saved, using the
                    // trimmed text of the name box as the actor name.
                    string actName = actor_name_tb.Text.Trim();

                    actName = actName.TrimEnd('\n');
                    actName = actName.TrimEnd('\r');
                    MisUseAnObjectsDB.deleteActorAttribute(actName, att.name, MainWindow.clusterName);
                    return;
                }
            }

        }

        /// <summary>
        /// Removes the role from the list, from actor_ when it is set, and from the store.
        /// </summary>
        void del_act_role_b_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu_item = (MenuItem)sender;
            string role_to_del = (string)menu_item.Tag;

            int count = this.actor_roles_lb.Items.Count;

            for (int i = 0; i < count; i++)
            {

                ListBoxItem item = (ListBoxItem)this.actor_roles_lb.Items.GetItemAt(i);
                string roleName = (string)item.Tag;

                // Role rows match the menu item's role by exact, case-sensitive string equality.
                if ((roleName != null) && (role_to_del != null) && (roleName.Equals(role_to_del)))
                {
                    MessageBoxResult result =
                    MessageBox.Show(
                          "Confirm role delete...",
                          "Delete",
                          MessageBoxButton.YesNo,
                          MessageBoxImage.Question
                          );
                    if (result == MessageBoxResult.No)
                    {
                        return;
                    }


                    actor_roles_lb.Items.Remove(this.actor_roles_lb.Items.GetItemAt(i));

                    if (actor_ != null)
                    {
                        actor_.removeRole(roleName);
                    }

                    string actName = actor_name_tb.Text.Trim();

                    actName = actName.TrimEnd('\n');
                    actName = actName.TrimEnd('\r');
                    // The role is deleted from the store under the trimmed name-box text, whether
                    // or not actor_ has been created yet.
                    MisUseAnObjectsDB.deleteActorRole(actName, roleName, MainWindow.clusterName);
                    return;
                }
            }

        }

        /// <summary>
        /// Reloads the full attribute from the store by its name and the current cluster, then
        /// opens the attribute dialog modally to edit it.
        /// </summary>
        public void open_att_b_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.Button att_b = (System.Windows.Controls.Button)sender;
            Attribute att = (Attribute)att_b.Tag;
           
            Attribute m_att = MisUseAnObjectsDB.loadAttributeFull(att.name, MainWindow.clusterName);
            AddActorAttributeWindow attW = new AddActorAttributeWindow(this, m_att);
            attW.Owner = (Window)Parent;
            attW.ShowDialog();
        }

        /// <summary>
        /// Adds the typed role as a new row; it joins actor_ only when the dialog is saved.
        /// </summary>
        void newActorRole_b_Click(object sender, RoutedEventArgs e)
        {
            if (actor_name_tb.Text == null || actor_name_tb.Text.Trim().Equals(""))
            {
                MessageBox.Show("Missing actor name...", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            string roleName = actorRole_tb.Text;
            // Count() counts the characters of the string, so only an empty box is rejected: a
            // role made only of spaces passes, and the text is not trimmed.
            if ((roleName == null) || (roleName.Count() == 0))
            {
                MessageBox.Show(
                      "Role name required",
                      "Missing Role",
                      MessageBoxButton.OK,
                      MessageBoxImage.Asterisk
                      );
                return;
            }

            // The box is cleared before the row is added so that the next role can be typed
            // straight away.
            actorRole_tb.Text = "";
            this.addActorRolesTable(roleName);
        }
    }
}
