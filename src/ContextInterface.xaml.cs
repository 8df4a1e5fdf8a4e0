/*
 * Shows one project, named by the shared MainWindow.clusterName, as a WPF page with list boxes of
 * actors, domain attributes, policy statements and state machines. Each list is rebuilt from
 * MisUseAnObjectsDB by a load method that clears it and adds numbered, striped rows, and each
 * row's Tag carries its object so the click and context-menu handlers can get it back. Delete
 * handlers ask for confirmation, call the database, then reload the list they changed. Selecting a
 * state machine row runs CreateFSMGraph, which fills the machine_, startState and endState fields,
 * and then genStateMachineGraph colours that graph and hands it to a GViewer hosted in fsm_wfh.
 * loadContextInterface runs the loads in order behind a progress bar, and the state-machine load
 * adds one step per machine to it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Interop;
using Microsoft.Msagl.Drawing;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using PMisuseAn.util;
using Microsoft.Msagl.GraphViewerGdi;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for ContextInterface.xaml
    /// </summary>
    public partial class ContextInterface : Page
    {

        /// <summary>
        /// A shared page instance built when the type is initialised; like any instance from the
        /// constructor, it starts with the tabs and graph grid hidden.
        /// </summary>
        public static ContextInterface ci = new ContextInterface();

        /// <summary>
        /// One viewer is reused for every machine shown; genStateMachineGraph swaps its Graph and
        /// attaches it to the Windows Forms host again.
        /// </summary>
        private GViewer viewer = new GViewer();
        /// <summary>
        /// Start and end state names of the machine last built by CreateFSMGraph; either may be
        /// null, and the graph code checks for that before matching names.
        /// </summary>
        string startState;
        string endState;

        /// <summary>
        /// Machine loaded by the last CreateFSMGraph call; genStateMachineGraph reads its states
        /// and transitions right after building the graph, so it relies on CreateFSMGraph having
        /// run first.
        /// </summary>
        StateMachine machine_;

        /// <summary>
        /// Same shape as DependencyObject.SetValue, so the progress bar's SetValue can be passed
        /// through Dispatcher.Invoke.
        /// </summary>
        delegate void UpdateProgressBarDelegate(DependencyProperty dp, Object value);

        /// <summary>
        /// Bound to progressBar1.SetValue in initProgress; UpdateProgressBar invokes it and so
        /// depends on initProgress having run.
        /// </summary>
        UpdateProgressBarDelegate updatePbDelegate;

        /// <summary>
        /// Step counter kept apart from the bar's Value; it is pre-incremented on each update and
        /// then pushed to the bar.
        /// </summary>
        private double progressValue = 0;

        /// <summary>
        /// Read by clone_clicked once the clone dialog has closed; a non-null value is used as the
        /// new machine's name.
        /// </summary>
        public String cloneMachineName = null;

        public ContextInterface()
        {
            // Only the project menu is filled here; the tabs and graph grid stay hidden until
            // loadContextInterface opens a project.
            InitializeComponent();
            this.tabControl1.Visibility = Visibility.Hidden;
            fsm_grid.Visibility = Visibility.Hidden;
            loadProjectNamesToMenu();
        }

        /// <summary>
        /// Opens the project named by MainWindow.clusterName: shows the tabs and grid, then fills
        /// the project menu and all four lists. The bar starts at 0 of 5 and gets four steps here,
        /// reaching 5 just before loadFiniteStatemachines raises the maximum by the machine count
        /// and steps once per machine. With 3 machines the values go 2, 3, 4, 5, then 6, 7, 8 of 8,
        /// and then the bar is hidden.
        /// </summary>
        public void loadContextInterface()
        {
            InitializeComponent();
            // Must come before the first UpdateProgressBar call, since it creates the delegate
            // that call invokes.
            initProgress();
            this.tabControl1.Visibility = Visibility.Visible;
            fsm_grid.Visibility = Visibility.Visible;
            loadProjectNamesToMenu();
            UpdateProgressBar();
            project_name_l.Content = MainWindow.clusterName;
            loadActors();
            UpdateProgressBar();
            loadDomainAttributes();
            UpdateProgressBar();
            loadPolicyStatements();
            UpdateProgressBar();
            loadFiniteStatemachines();
            removeProgressBar();
        }

        /// <summary>
        /// Rebuilds the attribute list: each row shows a 1-based number and a link button. The
        /// button and the row both carry the Attribute in Tag, and a context menu offers Delete.
        /// </summary>
        public void loadDomainAttributes()
        {
            List<Attribute> attributes = MisUseAnObjectsDB.loadAllAttributes(MainWindow.clusterName);
            attributes_lb.Items.Clear();
            int i = 1;
            foreach (Attribute a in attributes)
            {
                ListBoxItem item = new ListBoxItem();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                ContentPresenter cp1 = new ContentPresenter();
                // The counter is read before it is incremented, so rows read 1, 2, 3 in the order
                // the database returns them.
                cp1.Content = i; i++;
                ContentPresenter cp2 = new ContentPresenter();

                System.Windows.Controls.Button aux_bt = new System.Windows.Controls.Button();
                // open_att_b_Click reads the Attribute back from this Tag, but only to get its
                // name.
                aux_bt.Tag = a;
                // FindResource throws if no resource named LinkButton is in scope for this page.
                aux_bt.Style = (System.Windows.Style)this.FindResource("LinkButton");
                aux_bt.Height = 15;
                
                aux_bt.HorizontalAlignment = HorizontalAlignment.Left;
                aux_bt.VerticalAlignment = VerticalAlignment.Top;
                aux_bt.Content = a.name;
                // Register an event handler
                aux_bt.AddHandler(Button.ClickEvent, new RoutedEventHandler(open_att_b_Click));
                cp2.Content = aux_bt;
                // Count is taken before this row is added, so the first, third and fifth rows
                // (counts 0, 2, 4) get the AliceBlue stripe.
                if (attributes_lb.Items.Count % 2 == 0)
                {
                    item.Background = Brushes.AliceBlue;
                }

                
                cp1.Width = 15;
                // The name column takes the list width less 40; for example, a 300-wide list gives
                // 260.
                cp2.Width = attributes_lb.Width - 40;
                
                sp.Children.Add(cp1);

                
                   
                sp.Children.Add(cp2);

                /************* CONTEXT MENU ELEMENTS *********/
                ContextMenu cm = new ContextMenu();
                cm.Height = 64;
                cm.Width = 136;
                MenuItem del_item = new MenuItem();
                del_item.Header = "Delete";
                // del_att_Click casts this Tag back to Attribute.
                del_item.Tag = a;
                del_item.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_att_Click));
                del_item.HorizontalAlignment = HorizontalAlignment.Left;
                del_item.HorizontalContentAlignment = HorizontalAlignment.Right;
                del_item.FontSize = 12;
                del_item.Foreground = Brushes.DarkGreen;

                BitmapImage logo = new BitmapImage();
                logo.BeginInit();
                // Pack URI to an image resource in the PMisuseAn assembly; a new bitmap is built
                // for every row's menu item.
                Uri logoSource = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);
                logo.UriSource = logoSource;
                logo.EndInit();
                Image img = new Image();
                img.Source = logo;
                del_item.Icon = img;
                cm.Items.Add(del_item);
                item.ContextMenu = cm;
                item.Content = sp;
                item.Tag = a;
                attributes_lb.Items.Add(item);

            }
        }

        /// <summary>
        /// Rebuilds the policy list from loadAllPolicyStatementsFull. A null result leaves the
        /// current rows as they are, because Clear runs only inside the null check. Each row shows
        /// its number, the transmission principle, and either the statement split into IF, THEN and
        /// optional UNLESS lines or, for DO[NILL], the raw text.
        /// </summary>
        public void loadPolicyStatements()
        {
            List<Policy> policyStatements = MisUseAnObjectsDB.loadAllPolicyStatementsFull(MainWindow.clusterName);

            if (policyStatements != null)
            {
                policies_lb.Items.Clear();
                int i = 1;
                foreach (Policy p in policyStatements)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.FontSize = 10.5;
                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;
                    ContentPresenter id = new ContentPresenter();
                    // Numbers carry a trailing dot here, e.g. "1.", unlike the other lists.
                    id.Content = i + "."; i++;
                    ContentPresenter tp = new ContentPresenter();
                    tp.Content = " [TP:" + p.transmissionPrinciple + "]";
                    ContentPresenter cp = new ContentPresenter();


                    // A DO[NILL] statement is shown as plain text; every other statement goes
                    // through the analyser.
                    if (!p.statement.Equals("DO[NILL]"))
                    {
                        ListBox elements = new ListBox();
                        elements.FontSize = 10.5;
                        PolicyStatementAnalyser pSA = new PolicyStatementAnalyser();
                        // Fills if_content, then_content and unless_content on the analyser; the
                        // keyword labels below are joined directly to these parts with no
                        // separator added.
                        pSA.ifThenUnlessTokenisation(p.statement);
                        ListBoxItem ifItem = new ListBoxItem();
                        String ifItemText = "IF" + pSA.if_content + "";
                        TextBlock tb = new TextBlock();
                        tb.Text = ifItemText;
                        // The text width is the list width less 146 (62 + 50 + 34), e.g. 454 for a
                        // 600-wide list, and the text wraps within it.
                        tb.Width = policies_lb.Width - 62 - 50 - 34;
                        tb.TextWrapping = TextWrapping.Wrap;
                        ifItem.Content = tb;
                        elements.Items.Add(ifItem);

                        ListBoxItem thenItem = new ListBoxItem();
                        String thenItemText = "   THEN" + pSA.then_content + "";
                        TextBlock tb1 = new TextBlock();
                        tb1.Text = thenItemText;
                        tb1.Width = policies_lb.Width - 62 - 50 - 34;
                        tb1.TextWrapping = TextWrapping.Wrap;
                        thenItem.Content = tb1;
                        elements.Items.Add(thenItem);

                        // The UNLESS line is added only when the analyser found an unless part.
                        if (pSA.unless_content != null)
                        {
                            ListBoxItem unlessItem = new ListBoxItem();
                            String unlessItemText = "   UNLESS" + pSA.unless_content + "";
                            TextBlock tb2 = new TextBlock();
                            tb2.Text = unlessItemText;
                            tb2.Width = policies_lb.Width - 62 - 50 - 34;
                            tb2.TextWrapping = TextWrapping.Wrap;
                            unlessItem.Content = tb2;
                            elements.Items.Add(unlessItem);

                        }
                        
                         
                        // Same even-count striping as the other lists; the inner list box gets the
                        // matching background and border so it blends into its row.
                        if (policies_lb.Items.Count % 2 == 0)
                        {
                            item.Background = Brushes.AliceBlue;
                            elements.Background = Brushes.AliceBlue;
                            elements.BorderBrush = Brushes.AliceBlue;
                        }
                        else {
                            elements.BorderBrush = Brushes.White;

                        }
                        cp.Content = elements;
                    }
                    else
                    {
                        // Plain DO[NILL] rows get dark red text only on striped rows; the other
                        // rows keep default colours.
                        cp.Content = p.statement;
                        if (policies_lb.Items.Count % 2 == 0)
                        {
                            item.Background = Brushes.AliceBlue;
                            item.Foreground = Brushes.DarkRed;
                        }
                    }
                    id.Width = 15;
                    tp.Width = 98;
                    // The statement column takes the list width less 140, next to the 15-wide
                    // number and 98-wide principle columns.
                    cp.Width = policies_lb.Width - 140;
                    sp.Children.Add(id);
                    sp.Children.Add(tp);
                    sp.Children.Add(cp);

                    /************* CONTEXT MENU ELEMENTS *********/
                    ContextMenu cm = new ContextMenu();
                    cm.Height = 64;
                    cm.Width = 136;
                    MenuItem del_item = new MenuItem();
                    del_item.Header = "Delete";
                    // Tag holds the whole Policy so the delete handler can pass both its statement
                    // and its principle.
                    del_item.Tag = p;
                    del_item.HorizontalContentAlignment = HorizontalAlignment.Right;
                    del_item.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_policy_statement_b_Click));
                    del_item.HorizontalAlignment = HorizontalAlignment.Left;
                    del_item.HorizontalContentAlignment = HorizontalAlignment.Right;
                    del_item.FontSize = 12;
                    del_item.Foreground = Brushes.DarkGreen;
                    BitmapImage logo = new BitmapImage();
                    logo.BeginInit();
                    Uri logoSource = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);
                    logo.UriSource = logoSource;
                    logo.EndInit();
                    Image img = new Image();
                    img.Source = logo;
                    del_item.Icon = img;
                    cm.Items.Add(del_item);
                    item.ContextMenu = cm;
                    item.Content = sp;
                    item.Tag = p;
                    policies_lb.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Asks for confirmation and returns on No; otherwise deletes by statement text plus
        /// transmission principle within the current project, then rebuilds the policy list.
        /// </summary>
        private void del_policy_statement_b_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult rsltMessageBox = MessageBox.Show("Confirm delete...", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rsltMessageBox == MessageBoxResult.No)
            {
                return;
            }

            MenuItem bt = (MenuItem)sender;
            Policy p = (Policy)bt.Tag;
            MisUseAnObjectsDB.deletePolicyStatement(p.statement, p.transmissionPrinciple, MainWindow.clusterName);
            loadPolicyStatements();
        }


        /// <summary>
        /// Rebuilds the actor list from names only; the name string is the Tag on the button, the
        /// row and the Delete item, and open_actor_b_Click loads the full Actor by it.
        /// </summary>
        public void loadActors()
        {
            List<String> actors = MisUseAnObjectsDB.loadActorNames(MainWindow.clusterName);
            actors_lb.Items.Clear();
            int i = 1;
            foreach (String a in actors)
            {
                ListBoxItem item = new ListBoxItem();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                ContentPresenter cp1 = new ContentPresenter();
                cp1.Content = i; i++;
                ContentPresenter cp2 = new ContentPresenter();

                System.Windows.Controls.Button aux_bt = new System.Windows.Controls.Button();
                aux_bt.Tag = a;
                aux_bt.Style = (System.Windows.Style)this.FindResource("LinkButton");
                aux_bt.Height = 17;

                aux_bt.HorizontalAlignment = HorizontalAlignment.Left;
                aux_bt.VerticalAlignment = VerticalAlignment.Top;
                aux_bt.Content = a;
                // Register an event handler
                aux_bt.AddHandler(Button.ClickEvent, new RoutedEventHandler(open_actor_b_Click));
                cp2.Content = aux_bt;
                if (actors_lb.Items.Count % 2 == 0)
                {
                    item.Background = Brushes.AliceBlue;
                }

                

                cp1.Width = 15;
                cp2.Width = fsm_lb.Width - 40;

                sp.Children.Add(cp1);



                sp.Children.Add(cp2);

                /************* CONTEXT MENU ELEMENTS *********/
                ContextMenu cm = new ContextMenu();
                cm.Height = 64;
                cm.Width = 136;
                
                MenuItem del_item = new MenuItem();

                del_item.Header = "Delete";
                del_item.Tag = a;
                del_item.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_actor_Click));
                del_item.HorizontalAlignment = HorizontalAlignment.Left;
                del_item.HorizontalContentAlignment = HorizontalAlignment.Right;
                del_item.FontSize = 12;
                del_item.Foreground = Brushes.DarkGreen;

                BitmapImage logo = new BitmapImage();
                logo.BeginInit();
                Uri logoSource = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);
                logo.UriSource = logoSource;
                logo.EndInit();
                Image img = new Image();
                img.Source = logo;
                del_item.Icon = img;
                cm.Items.Add(del_item);
                item.ContextMenu = cm;
                item.Content = sp;
                item.Tag = a;
                actors_lb.Items.Add(item);

            }
        }

        /// <summary>
        /// Rebuilds the state machine list. Each row has a number, a link button that opens the
        /// machine editor, and a borderless inner list of owning agents. Selecting a row draws its
        /// graph, and the context menu offers Clone and Delete. The progress bar maximum grows by
        /// the machine count, with one step per machine, which loadContextInterface relies on to
        /// finish its bar.
        /// </summary>
        public void loadFiniteStatemachines()
        {
            int i = 1;
            fsm_lb.Items.Clear();

            List<String> names = MisUseAnObjectsDB.loadAllmachines(MainWindow.clusterName);
            // Extends the maximum rather than resetting it, so the steps added below fit after
            // those already taken.
            progressBar1.Maximum = progressBar1.Maximum + names.Count();
            foreach (String s in names)
            {
                UpdateProgressBar();

                ListBoxItem item = new ListBoxItem();
                StackPanel sp = new StackPanel();
                sp.Orientation = Orientation.Horizontal;
                ContentPresenter cp1 = new ContentPresenter();
                cp1.Content = i; i++;
                

                System.Windows.Controls.Button bt = new System.Windows.Controls.Button();
                bt.Tag = s;
                bt.Style = (System.Windows.Style)this.FindResource("LinkButton");
                bt.Height = 16;
                bt.FontSize = 11;
                bt.HorizontalAlignment = HorizontalAlignment.Left;
                bt.VerticalAlignment = VerticalAlignment.Top;
                bt.Content = s;
                // Register an event handler
                bt.AddHandler(Button.ClickEvent, new RoutedEventHandler(open_state_machine_b_Click));
                
                ContentPresenter cp2 = new ContentPresenter();

                cp2.Content = bt;

                ContentPresenter cp3 = new ContentPresenter();
                ListBox agent_list = new ListBox();

                // Agents linked to this machine in the current project, each with its list of
                // groups.
                List<Agent> associatedAgents = MisUseAnObjectsDB.loadGroupAgentDBMachine(s, MainWindow.clusterName);

                // With no agents, a single red [unassigned] line, with no Tag, is shown instead.
                if (associatedAgents.Count == 0)
                {
                    ListBoxItem descr = new ListBoxItem();

                    String descr_txt = "[unassigned]";
                    descr.Content = descr_txt;
                    descr.Foreground = Brushes.Red;
                    agent_list.Items.Add(descr);
                }
                else {
                    foreach (Agent ag in associatedAgents)
                    {
                        ListBoxItem descr = new ListBoxItem();
                        // Builds text such as ownedBy(agent[a1] inGroup[g1, g2]) for groups g1 and
                        // g2; i_aux adds a comma after every group but the last, and an agent with
                        // no groups gives inGroup[].
                        String descr_txt = "ownedBy(agent[" + ag.agentName + "] inGroup[";
                        int i_aux = 1;
                        foreach (String groupName in ag.associatedGroups)
                        {
                            descr_txt += groupName;
                            if (i_aux < ag.associatedGroups.Count())
                            {
                                descr_txt += ", ";
                            }
                            i_aux++;
                        }
                        descr_txt += "])";
                        descr.Content = descr_txt;
                        // The text doubles as Tag so the duplicate check below can compare it.
                        descr.Tag = descr_txt;
                        // Skips a line whose text equals one already added, so an agent returned
                        // more than once with the same groups is listed once.
                        bool flg = false;
                        foreach (ListBoxItem lbi in agent_list.Items)
                        {
                            String str_2 = (String)lbi.Tag;
                            if (str_2.Equals(descr_txt))
                            {
                                flg = true;
                                break;
                            }
                        }
                        if (!flg)
                        {
                            agent_list.Items.Add(descr);
                        }
                    }
                }
                agent_list.BorderThickness = new Thickness(0);
                // Checked before this row is added, so the inner list gets the same stripe as the
                // row further down.
                if (fsm_lb.Items.Count % 2 == 0)
                {
                    agent_list.Background = Brushes.AliceBlue;
                }
                cp3.Content = agent_list;
                cp1.Width = 15;
                // The button column gets the list width less 430, next to the 15-wide number and
                // 378-wide agent columns.
                cp2.Width = fsm_lb.Width - 430;
                cp3.Width = 378;
                
                sp.Children.Add(cp1);



                sp.Children.Add(cp2);

                

                sp.Children.Add(cp3);

                /************* CONTEXT MENU ELEMENTS *********/

                ContextMenu cm = new ContextMenu();
                cm.Height = 64;
                cm.Width = 136;
              
                MenuItem clone_item = new MenuItem();
                clone_item.Header = "Clone ";
                // clone_clicked reads the source machine name from this Tag.
                clone_item.Tag = s;
                clone_item.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(clone_clicked));
                clone_item.HorizontalAlignment = HorizontalAlignment.Left;
                clone_item.HorizontalContentAlignment = HorizontalAlignment.Right;
                clone_item.FontSize = 12;
                clone_item.Foreground = Brushes.DarkGreen;
            
               
                BitmapImage cp_logo = new BitmapImage();
                cp_logo.BeginInit();
                Uri cp_logoSource = new Uri("/PMisuseAn;component/images/clone.png", UriKind.RelativeOrAbsolute);
                cp_logo.UriSource = cp_logoSource;
                cp_logo.EndInit();
                System.Windows.Controls.Image cp_img = new System.Windows.Controls.Image();
                cp_img.Source = cp_logo;

                clone_item.Icon = cp_img;
                
                MenuItem del_item = new MenuItem();

                del_item.Header = "Delete";
                del_item.Tag = s;
                del_item.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(del_state_machine_menu_Clicked));
                del_item.HorizontalAlignment = HorizontalAlignment.Left;
                del_item.HorizontalContentAlignment = HorizontalAlignment.Right;
                del_item.FontSize = 12;
                del_item.Foreground = Brushes.DarkGreen;
                





                BitmapImage logo = new BitmapImage();
                logo.BeginInit();
                Uri logoSource = new Uri("/PMisuseAn;component/images/DeleteHS.png", UriKind.RelativeOrAbsolute);
                logo.UriSource = logoSource;
                logo.EndInit();
                Image img = new Image();
                img.Source = logo;
                del_item.Icon = img;
                // Clone is listed above Delete in the menu.
                cm.Items.Add(clone_item);
                cm.Items.Add(del_item);
                
                item.ContextMenu = cm;
                item.Content = sp;
                item.Tag = s;
                
                // ListBoxItem.Selected is raised when the row becomes selected, so clicking a row
                // that is already selected does not redraw it.
                item.AddHandler(ListBoxItem.SelectedEvent, new RoutedEventHandler(fsm_lb_item_selected));
                if (fsm_lb.Items.Count % 2 == 0)
                {
                    item.Background = Brushes.AliceBlue;
                }
                fsm_lb.Items.Add(item);
            }
        }

        /// <summary>
        /// Shows the clone dialog modally with a reference to this page, then clones only if
        /// cloneMachineName is non-null once the dialog closes. The machine list is reloaded in
        /// both cases.
        /// </summary>
        private void clone_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem bt = (MenuItem)sender;
            String mName = (String)bt.Tag;
            CloneAsWindow caw = new CloneAsWindow(this, mName);
            // The cast expects the page's direct parent to be a Window; any other parent makes it
            // throw InvalidCastException. The same cast is used by every dialog opened from this
            // page.
            caw.Owner = (Window)this.Parent;
            caw.ShowDialog();     
            if (cloneMachineName != null)
            {
                MisUseAnObjectsDB.cloneStateMachineDB(mName, cloneMachineName, MainWindow.clusterName);
            }
            loadFiniteStatemachines();
        }

        /// <summary>
        /// Asks for confirmation, deletes the machine named in the menu item's Tag from the current
        /// project, then rebuilds the list.
        /// </summary>
        public void del_state_machine_menu_Clicked(object sender, RoutedEventArgs e)
        {
            MessageBoxResult rsltMessageBox = MessageBox.Show("Confirm delete...", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rsltMessageBox == MessageBoxResult.No)
            {
                return;
            }

            MenuItem bt = (MenuItem)sender;
            String mName = (String)bt.Tag;
            MisUseAnObjectsDB.deleteStateMachineDB(mName, MainWindow.clusterName);
            fsm_lb.Items.Clear();
            loadFiniteStatemachines();

        }

        /// <summary>
        /// The row's Tag is the machine name, which drives a full reload of the machine from the
        /// database and a redraw.
        /// </summary>
        public void fsm_lb_item_selected(object sender, RoutedEventArgs e)
        {
            ListBoxItem ls = (ListBoxItem)sender;
            String mName = (String)ls.Tag;
            genStateMachineGraph(mName);
        }

        /// <summary>
        /// Draws one machine. CreateFSMGraph loads it and sets machine_, startState and endState,
        /// which every later step reads. Isolated states are then dropped, transitions and states
        /// are coloured by their misuse and mitigation flags, and the start state's outline is
        /// thickened. Finally the graph goes to the shared viewer in fsm_wfh.
        /// </summary>
        private void genStateMachineGraph(String machineName)
        {
            InitializeComponent();

            Graph graph = CreateFSMGraph(machineName);
            
            
            // Layers run left to right, with an aspect ratio of 1.5 requested for the layout.
            graph.Attr.LayerDirection = LayerDirection.LR;
            graph.Attr.AspectRatio = 1.5;

            // nodeMap is the graph's own table, so nodes removed below also disappear from the
            // label searches made later through it.
            Hashtable nodeMap = graph.NodeMap;

            ICollection<Microsoft.Msagl.Drawing.Edge> edges = graph.Edges;
           
            // Drops states with no in, out or self edges. Each node is found by matching its label
            // to the state name, then fetched by that key.
            foreach (State s in machine_.states)
            {
                String id = null;
                foreach (DictionaryEntry entry in nodeMap)
                {
                    Node nd = (Node)entry.Value;
                   
                    if (nd.LabelText.Equals(s.name))
                    {
                        id = (String)entry.Key;
                        break;
                    }
                }
                Node toBeChecked = graph.FindNode(id);
                if (toBeChecked.InEdges.Count() == 0 && toBeChecked.OutEdges.Count() == 0 && toBeChecked.SelfEdges.Count() == 0)
                {
                    // Once a node is removed, later label searches no longer find this state, so
                    // its colouring steps are skipped by their id null checks.
                    graph.NodeMap.Remove(toBeChecked.Id);
                }
            }
            
            // Edge labels have the form name(event), so the text before the first '(' is compared
            // with the transition name; for example, login(submit) matches login. Every edge whose
            // label has that name is coloured.
            foreach (Transition t in machine_.transitions)
            {
                if (t.isMitigationPoint)
                {
                    int edit_i = 0;
                    foreach (Microsoft.Msagl.Drawing.Edge e1 in edges)
                    {
                        Microsoft.Msagl.Drawing.Edge c_edge = e1;

                        string[] sa = c_edge.LabelText.Split(new char[] { '(' });
                        
                        String labelText = sa[0];

                        if (labelText.Equals(t.transitionName))
                        {
                            // edit_i follows e1's position, so ElementAt(edit_i) returns the edge
                            // the loop is on.
                            Microsoft.Msagl.Drawing.Edge ed = graph.Edges.ElementAt(edit_i);
                            if (ed != null) ed.Attr.Color = Microsoft.Msagl.Drawing.Color.YellowGreen;
                        }

                        edit_i++;
                    }
                }

                // This runs after the mitigation pass for the same transition, so a transition
                // flagged as both ends up OrangeRed.
                if (t.isMisusePoint)
                {  int edit_i = 0;
                    
                    foreach (Microsoft.Msagl.Drawing.Edge e1 in edges)
                    {
                        Microsoft.Msagl.Drawing.Edge c_edge = e1;

                        string[] sa = c_edge.LabelText.Split(new char[] { '(' });
                       
                        String labelText = sa[0];

                        if (labelText.Equals(t.transitionName))
                        {
                            Microsoft.Msagl.Drawing.Edge ed = graph.Edges.ElementAt(edit_i);
                            if (ed != null) ed.Attr.Color = Microsoft.Msagl.Drawing.Color.OrangeRed;
                        }

                        edit_i++;
                    }


                }
            }
            // Colours state nodes: the label font colour comes from the actions' flags and the
            // fill colour from the state's own flags.
            foreach (State s in machine_.states)
            {
                // Set once a misuse action has coloured the label, so a later mitigation action
                // cannot turn it back to GreenYellow. A misuse action after a mitigation one still
                // wins, so a state with both kinds of action gets DarkRed in either order.
                Boolean flg = false;
                foreach (PMisuseAn.behaviour.model.Action aux_action in s.actions)
                {

                    if (aux_action.isMitigationPoint)
                    {
                        String id = null;
                        foreach (DictionaryEntry entry in nodeMap)
                        {
                            Node nd = (Node)entry.Value;
                            if (nd.LabelText.Equals(s.name))
                            {
                                id = (String)entry.Key;
                                break;
                            }
                        }
                        if (id != null)
                        {
                            Node toBeChecked = graph.FindNode(id);
                            if (toBeChecked != null && !flg)
                            {
                                toBeChecked.Label.FontColor = Microsoft.Msagl.Drawing.Color.GreenYellow;

                            }
                        }
                    }
                    if (aux_action.isMisusePoint)
                    {
                        String id = null;
                        foreach (DictionaryEntry entry in nodeMap)
                        {
                            // Here too the node is matched by a label equal to the state name.
                            if (((Node)entry.Value).LabelText.Equals(s.name))
                            {
                                id = (String)entry.Key;
                                break;
                            }
                        }
                        if (id != null)
                        {
                            Node toBeChecked = graph.FindNode(id);
                            if (toBeChecked != null)
                            {
                                toBeChecked.Label.FontColor = Microsoft.Msagl.Drawing.Color.DarkRed;
                                flg = true;
                            }
                        }
                    }


                }
                // The fill is set to LightYellow for mitigation, then replaced by OrangeRed below
                // when the state is also a misuse point.
                if (s.isMitigationPoint)
                {
                    String id = null;
                    foreach (DictionaryEntry entry in nodeMap)
                    {
                        if (((Node)entry.Value).LabelText.Equals(s.name))
                        {
                            id = (String)entry.Key;
                            break;
                        }
                    }
                    if (id != null)
                    {
                        Node toBeChecked = graph.FindNode(id);
                        if (toBeChecked != null)
                        {
                            toBeChecked.Attr.FillColor = Microsoft.Msagl.Drawing.Color.LightYellow;
                        }
                    }

                }

                if (s.isMisusePoint)
                {
                    String id = null;
                    foreach (DictionaryEntry entry in nodeMap)
                    {
                        if (((Node)entry.Value).LabelText.Equals(s.name))
                        {
                            id = (String)entry.Key;
                            break;
                        }
                    }
                    if (id != null)
                    {
                        Node toBeChecked = graph.FindNode(id);
                        if (toBeChecked != null)
                        {
                            toBeChecked.Attr.FillColor = Microsoft.Msagl.Drawing.Color.OrangeRed;
                        }
                    }

                }
            }

            // The start state's node, found by its label, gets a line width of 5; if no label
            // matches, the id stays empty and the lookup result is null-checked before use.
            if (!(startState == null))
            {
                String start_state_id = "";
                foreach (DictionaryEntry entry in nodeMap)
                {
                    if (((Node)entry.Value).LabelText.Equals(startState))
                    {
                        start_state_id = (String)entry.Key;
                        break;
                    }

                }
                Node toBeChecked = graph.FindNode(start_state_id);
                if (toBeChecked != null)
                {
                    toBeChecked.Attr.LineWidth = 5;
                }
            }
            // Assigning Graph gives the viewer the new graph to lay out and show; docking makes it
            // fill the host.
            viewer.Graph = graph;
            viewer.BackColor = System.Drawing.Color.White;
            viewer.Dock = System.Windows.Forms.DockStyle.Fill;
            // The same viewer is attached again each time; other handlers set Child to null to
            // blank the view.
            fsm_wfh.Child = viewer;

        }

        /// <summary>
        /// Loads the machine and its start and end states into the fields shared with
        /// genStateMachineGraph. It then builds an MSAGL graph with one node per state, keyed by
        /// the state name, and one edge per transition labelled name(event).
        /// </summary>
        private Graph CreateFSMGraph(String machineName_)
        {

            machine_ = MisUseAnObjectsDB.loadStateMachineDB(machineName_, MainWindow.clusterName);

            startState = MisUseAnObjectsDB.getStartState(machineName_, MainWindow.clusterName);
            endState = MisUseAnObjectsDB.getEndState(machineName_, MainWindow.clusterName);
            Graph graph = new Graph();

            foreach (State s in machine_.states)
            {
                Node nd = new Node(s.name);
                
                // The start state is a solid diamond, the end state a filled box with diagonals,
                // and the others plain boxes. A state that is both start and end gets the start
                // shape, since that test comes first.
                if (!(startState == null) && s.name.Equals(startState))
                {
                    nd.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Diamond;
                    nd.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Solid);
                }
                else if (!(endState == null) && s.name.Equals(endState))
                {
                    nd.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Box;
                    nd.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Filled);
                    nd.Attr.AddStyle(Microsoft.Msagl.Drawing.Style.Diagonals);
                }
                else
                {
                    nd.Attr.Shape = Microsoft.Msagl.Drawing.Shape.Box;
                }

                graph.AddNode(nd);
            }
            foreach (Transition t in machine_.transitions)
            {
                String transLabel = t.transitionName + "(" + t.associatedEevent + ")";
                // Edges name their endpoints by state name, which matches the node keys added
                // above.
                graph.AddEdge(t.startState, transLabel, t.endState);
            }
        
            return graph;
        }

        /// <summary>
        /// Opens the editor on a freshly loaded copy of the machine; the local machine_ hides the
        /// field, so the last drawn machine in the field is left unchanged.
        /// </summary>
        public void open_state_machine_b_Click(object sender, RoutedEventArgs e)
        {
            Button bt = (Button)sender;
            String s = (String)bt.Tag;
            StateMachine machine_ = MisUseAnObjectsDB.loadStateMachineDB(s, MainWindow.clusterName);

            
            AddStateMachineWindow asm = new AddStateMachineWindow(this, machine_);
            asm.Owner = (Window)this.Parent;
            
            asm.ShowDialog();
        }

        public void open_att_b_Click(object sender, RoutedEventArgs e)
        {
            Button bt = (Button)sender;
            Attribute in_att = (Attribute)bt.Tag;
            // Reloads the full attribute by name from the current project instead of using the Tag
            // object itself.
            Attribute att = MisUseAnObjectsDB.loadAttributeFull(in_att.name, MainWindow.clusterName);


            AddActorAttributeWindow aaa = new AddActorAttributeWindow(this, att);
            aaa.Owner = (Window)this.Parent;
            aaa.ShowDialog();
        }

        public void open_actor_b_Click(object sender, RoutedEventArgs e)
        {
            Button bt = (Button)sender;
            String s = (String)bt.Tag;
            // Loads the full Actor by the name held in the button's Tag, then opens the actor
            // editor modally.
            Actor actor = MisUseAnObjectsDB.loadActor(s, MainWindow.clusterName);


            AddActorWindow aaw = new AddActorWindow(this, actor);
            aaw.Owner = (Window)this.Parent;
            aaw.ShowDialog();
        }

        /// <summary>
        /// Asks for confirmation, deletes the Attribute taken from the menu item's Tag, then
        /// rebuilds the attribute list.
        /// </summary>
        public void del_att_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult rsltMessageBox = MessageBox.Show("Confirm delete...", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rsltMessageBox == MessageBoxResult.No)
            {
                return;
            }
            MenuItem bt = (MenuItem)sender;
            Attribute att = (Attribute)bt.Tag;
            MisUseAnObjectsDB.deleteAttribute(att, MainWindow.clusterName);
            loadDomainAttributes();
        }
        /// <summary>
        /// Same flow for actors, but keyed by the actor's name.
        /// </summary>
        public void del_actor_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult rsltMessageBox = MessageBox.Show("Confirm delete...", "Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rsltMessageBox == MessageBoxResult.No)
            {
                return;
            }
            MenuItem bt = (MenuItem)sender;
           string actorName = (String)bt.Tag;
            MisUseAnObjectsDB.deleteActor(actorName, MainWindow.clusterName);
            loadActors();
        }


        private void policy_b_Click(object sender, RoutedEventArgs e)
        {
            // Opens the policy editor modally with a reference to this page; the policy list is
            // not reloaded in this handler.
            AddPolicyWindow1 p1 = new AddPolicyWindow1(this);
            p1.Owner = (Window)this.Parent;
            p1.ShowDialog();
        }

        private void primary_actor_b_Click(object sender, RoutedEventArgs e)
        {
            // Opens an empty actor editor modally with a reference to this page.
            AddActorWindow aaw = new AddActorWindow(this);
            aaw.Owner = (Window)this.Parent;
            aaw.ShowDialog();
        }

        private void add_att_b_Click(object sender, RoutedEventArgs e)
        {

            AddActorAttributeWindow aaw = new AddActorAttributeWindow(this);
            // Marks the editor as creating an attribute rather than editing one.
            aaw.isNewAttribute = true;
            aaw.Owner = (Window)this.Parent;
            aaw.ShowDialog();
        }

        private void refresh_att_Button_Click(object sender, RoutedEventArgs e)
        {
            loadDomainAttributes();
        }

        /// <summary>
        /// Starts a new machine from the name box. It trims whitespace, rejects an empty name, and
        /// rejects an exact, case-sensitive match with an existing machine in the project;
        /// otherwise it opens the editor for the new name. For example, "  Login \r\n" becomes
        /// "Login".
        /// </summary>
        private void use_cases_b_Click(object sender, RoutedEventArgs e)
        {
            String machine_name = new_state_machine_name.Text;
            machine_name = machine_name.Trim();
            machine_name = machine_name.TrimEnd('\n');
            machine_name = machine_name.TrimEnd('\r');
            
            if (machine_name.Count() == 0)
            {
                MessageBox.Show("NULL machine name...", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                List<String> names = MisUseAnObjectsDB.loadAllmachines(MainWindow.clusterName);
                bool exists = false;
                // Checks every name without stopping early; the result is the same as stopping at
                // the first match.
                foreach (String n in names)
                {
                    if (n.Equals(machine_name))
                    {
                        exists = true;
                    }
                }
                if (exists)
                {
                    MessageBox.Show("Duplicate machine names not allowed", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    AddStateMachineWindow asm = new AddStateMachineWindow(this, machine_name);
                    asm.Owner = (Window)this.Parent;
                    asm.ShowDialog();
                    // The box is cleared only on this path and only after the editor closes, so
                    // rejected names stay in it.
                    new_state_machine_name.Text = "";
                }
            }
        }

        private void refresh_FSMs_b_Click(object sender, RoutedEventArgs e)
        {
            loadFiniteStatemachines();
        }

        /// <summary>
        /// Fills the open-project menu with every project name; each item's Tag holds the name for
        /// open_cluser_clicked.
        /// </summary>
        public void loadProjectNamesToMenu()
        {
            List<String> cluster_names = MisUseAnObjectsDB.loadAllClusters();
            open_project.Items.Clear();
            foreach (String s in cluster_names)
            {
                MenuItem mi = new MenuItem();
                mi.Header = s;
                mi.Tag  =s;
                mi.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(open_cluser_clicked));
                open_project.Items.Add(mi);
            }


        }

        /// <summary>
        /// Makes the chosen project current for the whole program through the static
        /// MainWindow.clusterName and reloads every list. It then clears the graph host so no
        /// drawing from the previous project remains.
        /// </summary>
        private void open_cluser_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem bt = (MenuItem)sender;
            String cluster_name = (String)bt.Tag;
            MainWindow.clusterName = cluster_name;
            loadContextInterface();
            fsm_wfh.Child = null;
        }

        private void new_project_Click(object sender, RoutedEventArgs e)
        {
            // The graph is blanked before the new-project dialog opens, and the dialog gets a
            // reference to this page.
            fsm_wfh.Child = null;
            NewClusterWindow ncw = new NewClusterWindow(this);
            ncw.Owner = (Window)this.Parent;
            ncw.ShowDialog();
        }

        /// <summary>
        /// A null or empty project name is rejected first. Otherwise, after confirmation, the
        /// project is deleted and the shared name is reset to empty. The graph is blanked and the
        /// page returns to its hidden state with a refreshed project menu.
        /// </summary>
        private void delete_project_Click(object sender, RoutedEventArgs e)
        {
            if (MainWindow.clusterName == null || MainWindow.clusterName.Count() == 0)
            {
                MessageBox.Show("Project not defined", "Error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            MessageBoxResult rsltMessageBox = MessageBox.Show("Delete "+MainWindow.clusterName+" project", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (rsltMessageBox == MessageBoxResult.No)
            {
                return;
            }
            MisUseAnObjectsDB.deleteClusterDB(MainWindow.clusterName);
            MainWindow.clusterName = "";
            project_name_l.Content = MainWindow.clusterName;
            fsm_wfh.Child = null;
            InitializeComponent();
            this.tabControl1.Visibility = Visibility.Hidden;
            fsm_grid.Visibility = Visibility.Hidden;
            loadProjectNamesToMenu();
        }

       
        private void configAgentGroup_b_Click(object sender, RoutedEventArgs e)
        {
            GroupConfigWindow gcw = new GroupConfigWindow();
            gcw.Owner = (Window)this.Parent;
            gcw.ShowDialog();
            // Agent groups can change in this dialog, so the machine list, which shows each
            // machine's owners, is rebuilt once the dialog closes.
            loadFiniteStatemachines();

        }

        private void emulate_b_Click(object sender, RoutedEventArgs e)
        {
            EmulationEnvironmentWindow eew = new EmulationEnvironmentWindow();
            eew.Owner = (Window)this.Parent;
            eew.ShowDialog();
        }

        /// <summary>
        /// Sets the bar up for the five fixed load steps and binds the update delegate.
        /// progressValue starts at 1, so the first update shows 2.
        /// </summary>
        private void initProgress()
        {
            progressBar1.Visibility = Visibility.Visible;
            progressBar1.Minimum = 0d;
            progressBar1.Maximum = 5d;
            progressBar1.Value = 0d;
            progressValue = 1;
            updatePbDelegate = new UpdateProgressBarDelegate(progressBar1.SetValue);
        }

        private void UpdateProgressBar()
        {
            // Does nothing once the bar already shows its maximum.
            if (!(progressBar1.Value == progressBar1.Maximum))
            {
                progressValue++;
                // Sets the value through Dispatcher.Invoke at Background priority. The call waits
                // until the value is set, and queued work of higher priority, such as rendering,
                // can run first, so the bar can repaint while loading runs on the UI thread.
                Dispatcher.Invoke(updatePbDelegate,
                System.Windows.Threading.DispatcherPriority.Background,
                new object[] { System.Windows.Controls.Primitives.RangeBase.ValueProperty,
            progressValue });
            }
        }

        private void removeProgressBar()
        {
            // Only hides the bar; initProgress resets its range and value on the next load.
            progressBar1.Visibility = Visibility.Hidden;
        }
    }
}
