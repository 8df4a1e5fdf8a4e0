/*
 * Fills the editor's states tree with one node per state. Each state node holds a blue "New..
 * (action)" entry and one node per action, and context menus on states and actions set start and
 * end states, toggle misuse and mitigation points, and open mitigation references. Colour shows
 * role: text colour marks start and end states, an orange-red background marks a misuse point, and
 * green marks anything with stored mitigation references. Each menu handler finds its target from
 * the comma-joined names kept in the menu item's Tag. It writes the change through
 * MisUseAnObjectsDB under MainWindow.clusterName, then rebuilds the affected list and the graph so
 * the view matches the store. The two loadStates overloads build nearly the same tree and differ
 * mainly in where the start and end state names come from.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using Microsoft.Msagl.Drawing;
using Microsoft.Msagl.GraphViewerGdi;

namespace PMisuseAn
{
    public partial class AddStateMachineWindow : Window
    {
        /// <summary>
        /// Rebuilds the tree from machine_.states, but takes the start and end state names from
        /// MisUseAnObjectsDB for machineName_ rather than from machine_. The handlers below call
        /// this after each save so the colours follow what was stored.
        /// </summary>
        void loadStates()
        {
            // Clearing first makes repeated calls replace the tree instead of appending a second
            // copy of every node.
            states.Items.Clear();
            // Either name may match no state, in which case no node gets that colour.
            string startState = MisUseAnObjectsDB.getStartState(machineName_,MainWindow.clusterName);
            string endState = MisUseAnObjectsDB.getEndState(machineName_,MainWindow.clusterName);
            // The top "New.." node has an empty Tag, while real state nodes carry their name, so
            // the shared selection handler receives different tags for the two kinds of node.
            TreeViewItem newState = new TreeViewItem();
            newState.Header = "New..     ";
            newState.Tag = "";
            newState.FontStyle = FontStyles.Italic;
            newState.Foreground = Brushes.Blue;
            newState.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_TreeViewItem_Selected));
            states.Items.Add(newState);
            // allExistingStates is a field shared with the rest of the class and is refreshed on
            // every rebuild. When machine_ has no state list, the tree keeps only the "New.."
            // node.
            allExistingStates = machine_.states;
            if (allExistingStates != null)
            {
                foreach (State state in allExistingStates)
                {
                    if (!states.Items.Contains(state.name))
                    {
                        TreeViewItem state_item = new TreeViewItem();
                        state_item.Header = state.name;
                        state_item.Tag = state.name;
                        state_item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_TreeViewItem_Selected));
                        // The else-if gives start priority, so a state that is both start and end
                        // shows in DarkSeaGreen.
                        if (state.name.Equals(startState))
                            state_item.Foreground = Brushes.DarkSeaGreen;
                        else if (state.name.Equals(endState))
                            state_item.Foreground = Brushes.DarkRed;
                        // Order matters here: the misuse colour is set first, and stored
                        // mitigation references then overwrite it with green. A node with
                        // references therefore shows green whether or not it is a misuse point.
                        if(state.isMisusePoint)
                            state_item.Background=Brushes.OrangeRed;
                        // refs is kept for the state menu built further down, where it decides
                        // whether "Mitigation references" starts checked.
                        MitigationReferences refs = MisUseAnObjectsDB.loadStateMitigationReferencesDB(state.name, machineName_, MainWindow.clusterName);
                        if(!refs.isEmpty)
                            state_item.Background=Brushes.Green;
                        // Each state's first child is a "New.. (action)" entry tagged
                        // "new,<state>", for example "new,Idle". The action selection handler can
                        // then read the owning state from the second field, just as it does for
                        // real actions.
                        TreeViewItem new_action = new TreeViewItem();
                        new_action.Header = "New.. (action)";
                        new_action.FontStyle = FontStyles.Italic;
                        new_action.Foreground = Brushes.Blue;
                        new_action.Tag = "new," + state.name;
                        new_action.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));
                        state_item.Items.Add(new_action);
                        // Action nodes follow in the order of state.actions; a state with no
                        // actions gets only the "New.. (action)" child.
                        foreach (behaviour.model.Action action in state.actions)
                        {
                            TreeViewItem action_item = new TreeViewItem();
                            action_item.Header = action.name;
                            // Action tags are "<action>,<state>", for example "login,Idle". The
                            // action handlers split on the comma and take field 0 as the action
                            // and field 1 as the state, so names are assumed to hold no comma.
                            action_item.Tag = action.name+","+state.name;
                            action_item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));
                            if (action.isMisusePoint)
                                action_item.Background = Brushes.OrangeRed;
                            // References are looked up by both the action and the state name,
                            // together with machineName_ and the cluster.
                            MitigationReferences references = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(action.name,state.name ,machineName_,MainWindow.clusterName);
                            if (!references.isEmpty)
                                action_item.Background = Brushes.Green;
                            // A height of 60 fits this menu's two items; the state menu below uses
                            // 110 for four.
                            ContextMenu menu = new ContextMenu();
                            menu.Height = 60;
                            menu.Width = 150;
                            MenuItem menu1 = new MenuItem();
                            menu1.Header = "misuse point";
                            menu1.Tag = action.name +","+ state.name;
                            // The checked state is preset before the handlers are attached, so
                            // building the menu does not fire misuse_point_state_action_clicked.
                            if (action.isMisusePoint)
                                menu1.IsChecked = true;
                            // Checked and Unchecked both go to one handler, which reads IsChecked
                            // after the toggle to decide between add and remove.
                            menu1.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_state_action_clicked));
                            menu1.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_state_action_clicked));
                            menu1.HorizontalAlignment = HorizontalAlignment.Left;
                            menu1.HorizontalContentAlignment = HorizontalAlignment.Right;
                            menu1.FontSize = 10;
                            menu1.IsCheckable = true;
                            MenuItem menu2 = new MenuItem();
                            menu2.Header = "Mitigation references";
                            menu2.Tag = action.name + "," + state.name;
                            // "Mitigation references" can be used only on actions marked as misuse
                            // points. It starts checked when references already exist, and again
                            // the handlers are attached only after that preset.
                            if (!action.isMisusePoint)
                                menu2.IsEnabled = false;
                            if (!references.isEmpty)
                                menu2.IsChecked = true;
                            menu2.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_state_action_clicked));
                            menu2.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_state_action_clicked));
                            menu2.HorizontalAlignment = HorizontalAlignment.Left;
                            menu2.HorizontalContentAlignment = HorizontalAlignment.Right;
                            menu2.FontSize = 10;
                            menu2.IsCheckable = true;
                            menu.Items.Add(menu1);
                            menu.Items.Add(menu2);
                            action_item.ContextMenu = menu;
                            state_item.Items.Add(action_item);
                            // Only this overload expands state nodes, and only those with at least
                            // one action, because the line sits inside the action loop.
                            state_item.IsExpanded = true;
                        }
                        // The state menu holds four items in this order: start state, end state,
                        // misuse point, mitigation references.
                        ContextMenu menu_ = new ContextMenu();
                        menu_.Height = 110;
                        menu_.Width = 150;
                        MenuItem startmenuitem = new MenuItem();
                        startmenuitem.Header = "start state";
                        startmenuitem.Tag = state.name;
                        // Start and end are plain click items, not checkable, so they carry no
                        // checked state to keep in step.
                        startmenuitem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(start_state_clicked));
                        startmenuitem.HorizontalAlignment = HorizontalAlignment.Left;
                        startmenuitem.HorizontalContentAlignment = HorizontalAlignment.Right;
                        startmenuitem.FontSize = 10;
                        startmenuitem.Foreground = Brushes.DarkSeaGreen;
                        // BeginInit and EndInit bracket the UriSource assignment so the bitmap
                        // initialises once with that source. The pack-style path reads the gif
                        // from the PMisuseAn assembly's resources.
                        BitmapImage logo1 = new BitmapImage();
                        logo1.BeginInit();
                        logo1.UriSource = new Uri("/PMisuseAn;component/images/startstate.gif", UriKind.RelativeOrAbsolute);
                        logo1.EndInit();

                        Image image1 = new Image();
                        image1.Source = logo1; 
                        startmenuitem.Icon = image1;
                        MenuItem endmenuitem = new MenuItem();
                        endmenuitem.Header = "end state";
                        endmenuitem.Tag = state.name;
                        endmenuitem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(end_state_clicked));
                        endmenuitem.HorizontalAlignment = HorizontalAlignment.Left;
                        endmenuitem.HorizontalContentAlignment = HorizontalAlignment.Right;
                        endmenuitem.FontSize = 10;
                        endmenuitem.Foreground = Brushes.DarkRed;
                        BitmapImage logo2 = new BitmapImage();
                        logo2.BeginInit();
                        logo2.UriSource = new Uri("/PMisuseAn;component/images/stopstate.gif", UriKind.RelativeOrAbsolute);
                        logo2.EndInit();

                        Image image2 = new Image();
                        image2.Source = logo2;
                        endmenuitem.Icon = image2;
                        MenuItem menuitem1 = new MenuItem();
                        menuitem1.Header = "misuse point";
                        menuitem1.Tag = state.name;
                        // As with actions, the check mark is set before the handlers are attached
                        // so the rebuild itself triggers no database write.
                        if (state.isMisusePoint)
                            menuitem1.IsChecked = true;
                        menuitem1.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_state_clicked));
                        menuitem1.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_state_clicked));
                        menuitem1.HorizontalAlignment = HorizontalAlignment.Left;
                        menuitem1.HorizontalContentAlignment = HorizontalAlignment.Right;
                        menuitem1.FontSize = 10;
                        menuitem1.IsCheckable = true;
                        MenuItem menuitem2 = new MenuItem();
                        menuitem2.Header = "Mitigation references";
                        menuitem2.Tag = state.name;
                        // References can be opened only on a misuse-point state. The refs loaded
                        // above for the node colour also decide the check mark here.
                        if (!state.isMisusePoint)
                            menuitem2.IsEnabled = false;
                        if (!refs.isEmpty)
                            menuitem2.IsChecked = true;
                        menuitem2.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_state_clicked));
                        menuitem2.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_state_clicked));
                        menuitem2.HorizontalAlignment = HorizontalAlignment.Left;
                        menuitem2.HorizontalContentAlignment = HorizontalAlignment.Right;
                        menuitem2.FontSize = 10;
                        menuitem2.IsCheckable = true;
                        menu_.Items.Add(startmenuitem);
                        menu_.Items.Add(endmenuitem);
                        menu_.Items.Add(menuitem1);
                        menu_.Items.Add(menuitem2);
                        // The menu is attached to the state node, so its Tags name the state only,
                        // unlike the action menus that carry "<action>,<state>".
                        state_item.ContextMenu = menu_;
                        states.Items.Add(state_item);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the same tree from the given machine, taking the start and end names from that
        /// object instead of the database. A null start or end state leaves its name empty instead
        /// of dereferencing null. This overload does not touch allExistingStates and does not
        /// expand nodes, and mitigation references are still read under machineName_.
        /// </summary>
        void loadStates(StateMachine machine)
        {
            states.Items.Clear();
			string startState= "";
			if (machine.startState != null)
				startState = machine.startState.name;
			string endState= "";
			if (machine.endState != null)
				endState = machine.endState.name;
            TreeViewItem newState = new TreeViewItem();
            newState.Header = "New..     ";
            newState.Tag = "";
            newState.FontStyle = FontStyles.Italic;
            newState.Foreground = Brushes.Blue;
            newState.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_TreeViewItem_Selected));
            states.Items.Add(newState);
            // Iterates machine.states directly, so the caller supplies a machine whose state list
            // is set.
            foreach (State state in machine.states)
            {
                if (!states.Items.Contains(state.name))
                {
                    TreeViewItem state_item = new TreeViewItem();
                    state_item.Header = state.name;
                    state_item.Tag = state.name;
                    state_item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_TreeViewItem_Selected));
                    if (state.name.Equals(startState))
                        state_item.Foreground = Brushes.DarkSeaGreen;
                    else if (state.name.Equals(endState))
                        state_item.Foreground = Brushes.DarkRed;
                    if(state.isMisusePoint)
                        state_item.Background=Brushes.OrangeRed;
                    // As in the other overload, the green of stored references overrides the
                    // orange-red misuse colour.
                    MitigationReferences refs = MisUseAnObjectsDB.loadStateMitigationReferencesDB(state.name, machineName_, MainWindow.clusterName);
                    if(!refs.isEmpty)
                        state_item.Background=Brushes.Green;
                    TreeViewItem new_action = new TreeViewItem();
                    new_action.Header = "New.. (action)";
                    new_action.FontStyle = FontStyles.Italic;
                    new_action.Foreground = Brushes.Blue;
                    new_action.Tag = "new," + state.name;
                    new_action.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));
                    state_item.Items.Add(new_action);
                    // Action nodes, their tags and their menus match the parameterless overload
                    // exactly.
                    foreach (behaviour.model.Action action in state.actions)
                    {
                        TreeViewItem action_item = new TreeViewItem();
                        action_item.Header = action.name;
                        action_item.Tag = action.name+","+state.name;
                        action_item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_action_TreeViewItem_Selected));
                        if (action.isMisusePoint)
                            action_item.Background = Brushes.OrangeRed;
                        MitigationReferences references = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(action.name,state.name ,machineName_,MainWindow.clusterName);
                        if (!references.isEmpty)
                            action_item.Background = Brushes.Green;
                        ContextMenu menu = new ContextMenu();
                        menu.Height = 60;
                        menu.Width = 150;
                        MenuItem menu1 = new MenuItem();
                        menu1.Header = "misuse point";
                        menu1.Tag = action.name +","+ state.name;
                        if (action.isMisusePoint)
                            menu1.IsChecked = true;
                        menu1.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_state_action_clicked));
                        menu1.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_state_action_clicked));
                        menu1.HorizontalAlignment = HorizontalAlignment.Left;
                        menu1.HorizontalContentAlignment = HorizontalAlignment.Right;
                        menu1.FontSize = 10;
                        menu1.IsCheckable = true;
                        MenuItem menu2 = new MenuItem();
                        menu2.Header = "Mitigation references";
                        menu2.Tag = action.name + "," + state.name;
                        if (!action.isMisusePoint)
                            menu2.IsEnabled = false;
                        if (!references.isEmpty)
                            menu2.IsChecked = true;
                        menu2.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_state_action_clicked));
                        menu2.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_state_action_clicked));
                        menu2.HorizontalAlignment = HorizontalAlignment.Left;
                        menu2.HorizontalContentAlignment = HorizontalAlignment.Right;
                        menu2.FontSize = 10;
                        menu2.IsCheckable = true;
                        menu.Items.Add(menu1);
                        menu.Items.Add(menu2);
                        action_item.ContextMenu = menu;
                        state_item.Items.Add(action_item);
                    }
                    // The state menu matches the parameterless overload: start, end, misuse point
                    // and references, in that order.
                    ContextMenu menu_ = new ContextMenu();
                    menu_.Height = 110;
                    menu_.Width = 150;
                    MenuItem startmenuitem = new MenuItem();
                    startmenuitem.Header = "start state";
                    startmenuitem.Tag = state.name;
                    startmenuitem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(start_state_clicked));
                    startmenuitem.HorizontalAlignment = HorizontalAlignment.Left;
                    startmenuitem.HorizontalContentAlignment = HorizontalAlignment.Right;
                    startmenuitem.FontSize = 10;
                    startmenuitem.Foreground = Brushes.DarkSeaGreen;
                    BitmapImage logo1 = new BitmapImage();
                    logo1.BeginInit();
                    logo1.UriSource = new Uri("/PMisuseAn;component/images/startstate.gif", UriKind.RelativeOrAbsolute);
                    logo1.EndInit();

                    Image image1 = new Image();
                    image1.Source = logo1;
                    startmenuitem.Icon = image1;
                    MenuItem endmenuitem = new MenuItem();
                    endmenuitem.Header = "end state";
                    endmenuitem.Tag = state.name;
                    endmenuitem.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(end_state_clicked));
                    endmenuitem.HorizontalAlignment = HorizontalAlignment.Left;
                    endmenuitem.HorizontalContentAlignment = HorizontalAlignment.Right;
                    endmenuitem.FontSize = 10;
                    endmenuitem.Foreground = Brushes.DarkRed;
                    BitmapImage logo2 = new BitmapImage();
                    logo2.BeginInit();
                    logo2.UriSource = new Uri("/PMisuseAn;component/images/stopstate.gif", UriKind.RelativeOrAbsolute);
                    logo2.EndInit();

                    Image image2 = new Image();
                    image2.Source = logo2;
                    endmenuitem.Icon = image2;
                    MenuItem menuitem1 = new MenuItem();
                    menuitem1.Header = "misuse point";
                    menuitem1.Tag = state.name;
                    if (state.isMisusePoint)
                        menuitem1.IsChecked = true;
                    menuitem1.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_state_clicked));
                    menuitem1.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_state_clicked));
                    menuitem1.HorizontalAlignment = HorizontalAlignment.Left;
                    menuitem1.HorizontalContentAlignment = HorizontalAlignment.Right;
                    menuitem1.FontSize = 10;
                    menuitem1.IsCheckable = true;
                    MenuItem menuitem2 = new MenuItem();
                    menuitem2.Header = "Mitigation references";
                    menuitem2.Tag = state.name;
                    if (!state.isMisusePoint)
                        menuitem2.IsEnabled = false;
                    if (!refs.isEmpty)
                        menuitem2.IsChecked = true;
                    menuitem2.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_state_clicked));
                    menuitem2.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_state_clicked));
                    menuitem2.HorizontalAlignment = HorizontalAlignment.Left;
                    menuitem2.HorizontalContentAlignment = HorizontalAlignment.Right;
                    menuitem2.FontSize = 10;
                    menuitem2.IsCheckable = true;
                    menu_.Items.Add(startmenuitem);
                    menu_.Items.Add(endmenuitem);
                    menu_.Items.Add(menuitem1);
                    menu_.Items.Add(menuitem2);
                    state_item.ContextMenu = menu_;
                    states.Items.Add(state_item);
                }
            }
        }
        /// <summary>
        /// Makes the clicked state the start state. The Tag holds the state name, getStateX
        /// resolves it within machine_, and the whole machine is saved with addStateMachineDB.
        /// </summary>
        private void start_state_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                machine_.startState=machine_.getStateX(tag);
				// The save must come before loadStates(), because that overload reads the start
				// name back from MisUseAnObjectsDB rather than from machine_.
				MisUseAnObjectsDB.addStateMachineDB(machine_,MainWindow.clusterName);
                loadStates();
                genStateMachineGraph();
            }
        }
        
        /// <summary>
        /// Mirrors start_state_clicked for the end state. Since loadStates() colours start before
        /// end, a state set as both keeps the start colour.
        /// </summary>
        private void end_state_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                machine_.endState = machine_.getStateX(tag);
				MisUseAnObjectsDB.addStateMachineDB(machine_,MainWindow.clusterName);
                loadStates();
                genStateMachineGraph();
            }
      }
        /// <summary>
        /// Adds or removes a state mitigation point named by the Tag. IsChecked after the toggle
        /// picks the branch, then the states tree and graph are rebuilt.
        /// </summary>
        private void mitigation_point_state_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                if (sel.IsChecked)
                    MisUseAnObjectsDB.addStateMitigationPointDB(tag, machineName_,MainWindow.clusterName);
                else if (!sel.IsChecked)
                    MisUseAnObjectsDB.removeStateMitigationPointDB(tag, machineName_, MainWindow.clusterName);
                loadStates();
                genStateMachineGraph();
            }
        }
        /// <summary>
        /// Follows the same pattern for an event named by the Tag, but rebuilds the events list
        /// instead of the states tree.
        /// </summary>
        private void mitigation_point_event_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                if (sel.IsChecked)
                    MisUseAnObjectsDB.addEventMitigationPointDB(tag, machineName_, MainWindow.clusterName);
                else if (!sel.IsChecked)
                    MisUseAnObjectsDB.removeEventMitigationPointDB(tag, machineName_, MainWindow.clusterName);
                loadEvents();
                genStateMachineGraph();
            }
        }
        /// <summary>
        /// Transition tags carry five comma-separated fields: source state, source event,
        /// destination state, destination action and past process, for example "A,e1,B,act,p". A
        /// tag with fewer fields throws on indexing.
        /// </summary>
        private void mitigation_point_transition_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            string[] tagsa = tag.Split(',');
            string srcState = tagsa[0];
            string srcEvent = tagsa[1];
            string dstState = tagsa[2];
            string dstAction = tagsa[3];
            string pastProcess = tagsa[4];
            if (tag != null)
            {
                // The store receives the fields in a different order from the tag (source state,
                // destination state, destination action, past process, source event) and is keyed
                // without machineName_.
                if (sel.IsChecked)
                    MisUseAnObjectsDB.addTransitionMitigationPointDB(srcState, dstState, dstAction, pastProcess, srcEvent, MainWindow.clusterName);
                else if (!sel.IsChecked)
                    MisUseAnObjectsDB.removeTransitionMitigationPointDB(srcState, dstState, dstAction, pastProcess, srcEvent, MainWindow.clusterName);
                loadTransitions();
                genStateMachineGraph();
            }
        }
        /// <summary>
        /// Handles the action-level mitigation point using an "&lt;action&gt;,&lt;state&gt;" tag,
        /// for example "login,Idle" gives action "login" and state "Idle". Afterwards it rebuilds
        /// the states tree and the graph.
        /// </summary>
        private void mitigation_point_state_action_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            string[] tagsa = tag.Split(',');
            
            string action = tagsa[0];
            string state = tagsa[1];
            if (state != null && action != null)
            {
				if (sel.IsChecked)
                    MisUseAnObjectsDB.addStateActionMitigationPointDB(action, state, machineName_, MainWindow.clusterName);
                else if (!sel.IsChecked)
                    MisUseAnObjectsDB.removeStateActionMitigationPointDB(action, state, machineName_, MainWindow.clusterName);
                loadStates();
                genStateMachineGraph();
            }
        }

        /// <summary>
        /// Marks or unmarks the state named by the Tag as a misuse point. The rebuild recreates
        /// every menu, so the enabled state of "Mitigation references" is worked out again from
        /// state.isMisusePoint. Here the graph is regenerated before the tree.
        /// </summary>
        private void misuse_point_state_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                if (sel.IsChecked)
                    MisUseAnObjectsDB.addStateMisusePointDB(tag, machineName_,MainWindow.clusterName);
                else if (!sel.IsChecked)
                    MisUseAnObjectsDB.removeStateMisusePointDB(tag, machineName_, MainWindow.clusterName);
                genStateMachineGraph();
                loadStates();
            }
        }
        /// <summary>
        /// Event counterpart of misuse_point_state_clicked, refreshing the events list instead of
        /// the states tree.
        /// </summary>
        private void misuse_point_event_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                if (sel.IsChecked)
                    MisUseAnObjectsDB.addEventMisusePointDB(tag, machineName_, MainWindow.clusterName);
                else if (!sel.IsChecked)
                    MisUseAnObjectsDB.removeEventMisusePointDB(tag, machineName_, MainWindow.clusterName);
                loadEvents();
                genStateMachineGraph();
            }
        }
        /// <summary>
        /// Uses the same five-field transition tag as the mitigation-point handler and passes the
        /// fields in the same reordered sequence.
        /// </summary>
        private void misuse_point_transition_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            string[] tagsa = tag.Split(',');
            string srcState = tagsa[0];
            string srcEvent = tagsa[1];
            string dstState = tagsa[2];
            string dstAction = tagsa[3];
            string pastProcess = tagsa[4];
            if (tag != null)
            {
                if (sel.IsChecked)
                    MisUseAnObjectsDB.addTransitionMisusePointDB(srcState, dstState, dstAction, pastProcess, srcEvent, MainWindow.clusterName);
                else if (!sel.IsChecked)
                    MisUseAnObjectsDB.removeTransitionMisusePointDB(srcState, dstState, dstAction, pastProcess, srcEvent, MainWindow.clusterName);
                genStateMachineGraph();
                loadTransitions();
            }
        }
        /// <summary>
        /// Marks or unmarks one action within a state as a misuse point, splitting the tag into
        /// field 0 for the action and field 1 for the state.
        /// </summary>
        private void misuse_point_state_action_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            string[] tagsa = tag.Split(',');
            
            string action = tagsa[0];
            string state = tagsa[1];
            if (state != null && action != null)
            {
                if (sel.IsChecked)
                    MisUseAnObjectsDB.addStateActionMisusePointDB(action, state, machineName_, MainWindow.clusterName);
                else if (!sel.IsChecked)
                    MisUseAnObjectsDB.removeStateActionMisusePointDB(action, state, machineName_, MainWindow.clusterName);
                genStateMachineGraph();
                loadStates();
            }
        }
		/// <summary>
		/// Opens the reference editor for one action. It loads that action's references within its
		/// state and shows MitigationReferenceWindow as a modal dialog. It then saves the same refs
		/// object and rebuilds the states tree, the transitions list and the graph.
		/// </summary>
		private void mitigation_references_state_action_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            string[] tagsa = tag.Split(',');
            string action = tagsa[0];
            string state = tagsa[1];
            if (state != null && action != null)
            {
                MitigationReferences refs = MisUseAnObjectsDB.loadStateActionMitigationReferencesDB(action,state ,machineName_, MainWindow.clusterName);
                // The dialog's context label reads "<state>(<action>)"; for the tag "login,Idle"
                // it is "Idle(login)".
                String context = (String)(state + "(" + action + ")");

                // ShowDialog blocks until the window closes, so the save on the next line writes
                // refs as the dialog left it.
                new MitigationReferenceWindow(this, refs,machineName_, context) { Owner = (Window)Parent }.ShowDialog();
                MisUseAnObjectsDB.addStateActionMitigationReferencesDB(action, state, refs,machineName_, MainWindow.clusterName);
                loadStates();
                loadTransitions();
                genStateMachineGraph();
            }
        }
        /// <summary>
        /// State version of the reference editor: the Tag is the state name and doubles as the
        /// dialog's context label.
        /// </summary>
        private void mitigation_references_state_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            if (tag != null)
            {
                // The load, the modal dialog and the save all use the same refs instance, in that
                // order.
                MitigationReferences refs = MisUseAnObjectsDB.loadStateMitigationReferencesDB(tag, machineName_, MainWindow.clusterName);
                new MitigationReferenceWindow(this, refs, machineName_, tag) { Owner = (Window)Parent }.ShowDialog();
                MisUseAnObjectsDB.addStateMitigationReferencesDB(tag, refs, machineName_, MainWindow.clusterName);
                loadStates();
                loadTransitions();
                genStateMachineGraph();
            }
        }
        /// <summary>
        /// Transition version of the reference editor, driven by the five-field transition tag.
        /// </summary>
        private void mitigation_references_transition_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem sel = (MenuItem)sender;
            string tag = (string)sel.Tag;
            string[] tagsa = tag.Split(',');
            string srcState = tagsa[0];
            string srcEvent = tagsa[1];
            string dstState = tagsa[2];
            string dstAction = tagsa[3];
            string pastProcess = tagsa[4];
            if (tag != null)
            {
                // References are loaded by source state and source event, and saved under the
                // source state with machineName_.
                MitigationReferences refs = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(srcState, srcEvent, MainWindow.clusterName);
                // For the tag "A,e1,B,act,p" the label is "A(B, act, p)"; the source event is left
                // out of it.
                String context = (String)(srcState + "(" + dstState+", "+dstAction+", "+pastProcess+")");
                new MitigationReferenceWindow(this, refs, machineName_, context) { Owner = (Window)Parent }.ShowDialog();
                MisUseAnObjectsDB.addTransitionMitigationReferencesDB(srcState, refs, machineName_, MainWindow.clusterName);
                loadStates();
                loadTransitions();
                genStateMachineGraph();
            }
        }
    }
}
