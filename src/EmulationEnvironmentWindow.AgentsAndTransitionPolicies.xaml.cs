/*
 * Builds and maintains the transition part of an agent's state machine editor: the user picks an
 * agent, the transitions tree is filled with one item per transition, and choosing an item fills
 * the transition form and a checklist of policy statements. Each tree item and each of its
 * context-menu entries carries a comma-joined tag of transitionName, machineName, startState,
 * endState and associatedEevent, and every handler splits that tag back into its parts. The form
 * edits the shared newStateTransition object, while policy checkboxes add and remove ids on it
 * through transition_policy_Checked. The flags f_empty_p and f_cont_p, together with the donillcb
 * field, keep the DO[NILL] statement as a placeholder whenever no real policy is chosen.
 * allExistingStateTransitions caches the machine's transitions for existingStateTransition
 * lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Microsoft.Win32;

using System.Dynamic;
using System.Data.Linq;

using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using PMisuseAn.util;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;


namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for EmulationEnvironmentWindow.xaml
    /// </summary>
    public partial class EmulationEnvironmentWindow : Window
    {
        /// <summary>
        /// Fills the agent combo box with every agent name stored for MainWindow.clusterName, and
        /// keeps the same list in agentNames.
        /// </summary>
        public void loadAllAgents_cb()
        {
            agentNames = MisUseAnObjectsDB.loadAllAgentNames(MainWindow.clusterName);
            agent_names_cb.ItemsSource = agentNames;
        }

        /// <summary>
        /// Runs when another agent is chosen or typed. It redraws the graph, reloads the events,
        /// states and transitions trees, hides every editing control, and shows the attribute and
        /// policy controls.
        /// </summary>
        private void agent_names_cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // selected agent name
            if (agent_names_cb.SelectedItem != null)
            {
                source_agent_name = agent_names_cb.SelectedItem.ToString();
            }
            else
            {// if the text is entered in the combo box
                // With no selected item, the typed text is used as the agent name, so a name not
                // in the list still reaches genStateMachineGraph.
                source_agent_name = agent_names_cb.Text;

            }
            sourceAgentName = source_agent_name;
            // The transitions cached for existingStateTransition belong to the previous agent's
            // machine.
            allExistingStateTransitions = null;

            // The graph is regenerated from the name before source_agent is read below. When
            // source_agent is null, the whole block is skipped and the panels keep their previous
            // state.
            genStateMachineGraph(source_agent_name);

            agentIntnet_lab.Visibility = Visibility.Visible;


            if (source_agent != null)
            {
                // These loaders use the in-memory machine object. The transitions overload called
                // here does not refill allExistingStateTransitions.
                loadEvents(source_agent.assignedMachine);
                loadStates(source_agent.assignedMachine);
                loadTransitions(source_agent.assignedMachine);
                // For example, agent "A1" with machine "M" gives the root header "A1[M]".
                state_machine_root.Header = source_agent.agentName + "[" + source_agent.assignedMachine.machineName + "]";

                // Fresh attribute lists are made for the new agent, so values from the previous
                // agent are not carried over.
                agentAttributes = new List<Attribute>();
                environmentalAttributes = new List<Attribute>();

                // Every event, state and transition editor is hidden until an item in the tree is
                // selected. The selection handlers then make their own panel visible.
                new_ent_name_tb.Visibility = Visibility.Hidden;
                new_ent_Name_l.Visibility = Visibility.Hidden;
                apply_new_event_b.Visibility = Visibility.Hidden;
                new_ent_desc_tb.Visibility = Visibility.Hidden;
                new_event_ppties_gb.Visibility = Visibility.Hidden;

                desc_l.Visibility = Visibility.Hidden;
                update_event_b.Visibility = Visibility.Hidden;
                delete_event_b.Visibility = Visibility.Hidden;

                define_state_b.Visibility   = Visibility.Hidden;
                update_state_b.Visibility   = Visibility.Hidden;
                delete_state_b.Visibility   = Visibility.Hidden;
                operational_atts_gb.Visibility = Visibility.Hidden;

                state_action_apply_b.Visibility = Visibility.Hidden;
                state_action_update_b.Visibility = Visibility.Hidden;
                state_action_delete_b.Visibility = Visibility.Hidden;


                transitionPolicies_gb.Visibility = Visibility.Hidden;
                apply_new_state_transition_b.Visibility = Visibility.Hidden;
                update_new_state_transition_b.Visibility = Visibility.Hidden;

                start_state_l.Visibility = Visibility.Hidden;
                start_state_cb.Visibility = Visibility.Hidden;
           
                ass_event_l.Visibility = Visibility.Hidden;
                associated_event_cb.Visibility = Visibility.Hidden;

                end_state_l.Visibility = Visibility.Hidden;
                end_state_cb.Visibility = Visibility.Hidden;

                delete_state_transition_b.Visibility = Visibility.Hidden;


                state_machine_tv.Visibility = Visibility.Visible;
                isCallableState_cb.Visibility = Visibility.Hidden;
                isCallableTransition_cb.Visibility = Visibility.Hidden;


                // Attributes and existing policies are loaded only after the machine trees, and
                // only when an agent was resolved.
                loadDomainAttributes();

                loadExistingPolicies();





                attributes_lb.Visibility = Visibility.Visible;
                add_att_b.Visibility = Visibility.Visible;
                refresh_att_b.Visibility = Visibility.Visible;
                policies_lb.Visibility = Visibility.Visible;
                new_policy_b.Visibility = Visibility.Visible;
                new_aggregationrule_b.Visibility = Visibility.Visible;






            }

        }





        /// <summary>
        /// Rebuilds the transitions tree from the transitions held on the given machine, without
        /// going to the database for the transitions themselves. The first item is always the
        /// "New.." entry, and each transition gets a coloured item with a two-entry context menu.
        /// </summary>
        private void loadTransitions(StateMachine machine)
        {

            // Clearing first means repeated calls replace the tree instead of appending
            // duplicates.
            transitions.Items.Clear();
            //add empty item
            TreeViewItem empty_item = new TreeViewItem();
            empty_item.Header = "New..   ";
            empty_item.FontStyle = FontStyles.Italic;
            empty_item.Foreground = Brushes.Blue;
            // The "new" tag is the sentinel that transition_TreeViewItem_Selected checks to start
            // a blank transition rather than splitting a tag.
            empty_item.Tag = "new";

            empty_item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));
            transitions.Items.Add(empty_item);
            
           

            // For transition "t1" on machine "M" from "S0" to "S1" on event "go", the tag is
            // "t1,M,S0,S1,go" and the label is "t1(S0,S1,go)". The handlers split on commas, so
            // each field must be free of commas for the five parts to line up.
            foreach (Transition transition in machine.transitions)
            {

                // transitionName,machineName,startState,endState,associatedEevent

                string tag = transition.transitionName + "," +
                             transition.machineName + "," +
                             transition.startState + "," +
                             transition.endState + "," +
                             transition.associatedEevent;

                string label = transition.transitionName + "(" +
                              transition.startState + "," +
                              transition.endState + "," +
                              transition.associatedEevent + ")";


                if (!transitions.Items.Contains(label))
                {
                    TreeViewItem t_item = new TreeViewItem();
                    t_item.Header = label;
                    t_item.Tag = tag;
                    t_item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));

                    // Colour rule: OrangeRed marks a misuse point. The Green set below replaces it
                    // when mitigation references exist, so a misuse point with references shows
                    // green.
                    if (transition.isMisusePoint)
                    {
                        t_item.Background = Brushes.OrangeRed;
                    }

                      // One database query is made per transition. It is keyed by the agent's
                      // machine name and the cluster.
                      MitigationReferences mrefs = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(transition.transitionName,
                                                                                                          source_agent.assignedMachine.machineName,
                                                                                                          MainWindow.clusterName);

                        if (!mrefs.isEmpty)
                        {
                             t_item.Background = Brushes.Green;
                        }

                    //add context menu

                    ContextMenu context_menu = new ContextMenu();
                    context_menu.Height = 60;
                    context_menu.Width = 150;
                   

                    MenuItem mspoint_mitem = new MenuItem();
                    mspoint_mitem.Header = "misuse point";
                    mspoint_mitem.Tag = tag;

                    // IsChecked is set before the handlers are attached below, so showing the
                    // current state does not call misuse_point_transition_clicked.
                    if (transition.isMisusePoint)
                    {
                        mspoint_mitem.IsChecked = true;
                    }

                    mspoint_mitem.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                    mspoint_mitem.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                    mspoint_mitem.HorizontalAlignment = HorizontalAlignment.Left;
                    mspoint_mitem.HorizontalContentAlignment = HorizontalAlignment.Right;
                    mspoint_mitem.FontSize = 10;
                    mspoint_mitem.IsCheckable = true;
                   

                    MenuItem mref_mitem = new MenuItem();
                    mref_mitem.Header = "Mitigation references";
                    mref_mitem.Tag = tag;

                    // Mitigation references can be edited only on a transition marked as a misuse
                    // point.
                    if (!transition.isMisusePoint)
                    {
                        mref_mitem.IsEnabled = false;
                    }

                    // The check mirrors whether references are stored. It is also set before the
                    // handler is attached, so it does not open the window.
                    if (!mrefs.isEmpty)
                    {
                            mref_mitem.IsChecked = true;
                    }

                    // Checked and Unchecked both go to the same handler, so every click opens the
                    // references window, whichever way the check flips.
                    mref_mitem.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                    mref_mitem.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                    mref_mitem.HorizontalAlignment = HorizontalAlignment.Left;
                    mref_mitem.HorizontalContentAlignment = HorizontalAlignment.Right;
                    mref_mitem.FontSize = 10;
                    mref_mitem.IsCheckable = true;


                    context_menu.Items.Add(mspoint_mitem);
                    context_menu.Items.Add(mref_mitem);

                    t_item.ContextMenu = context_menu;

                    transitions.Items.Add(t_item);

                }
            }



        }

        /// <summary>
        /// Same rendering as the overload that takes a machine, but the transitions come from the
        /// database and are stored in allExistingStateTransitions. This makes it the call that
        /// refreshes the cache used by existingStateTransition. It needs source_agent to be set.
        /// </summary>
        private void loadTransitions()
        {
            transitions.Items.Clear();
            //add empty item
            TreeViewItem empty_item = new TreeViewItem();
            empty_item.Header = "New..   ";
            empty_item.FontStyle = FontStyles.Italic;
            empty_item.Foreground = Brushes.Blue;
            empty_item.Tag = "new";

            empty_item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));
            transitions.Items.Add(empty_item);


            // The query result replaces the cache before the loop, so the tree and later
            // existingStateTransition lookups see the same data.
            allExistingStateTransitions = MisUseAnObjectsDB.loadAllStateTransitions(source_agent.assignedMachine.machineName, MainWindow.clusterName);

            foreach (Transition transition in allExistingStateTransitions)
            {

                // transitionName,machineName,startState,endState,associatedEevent

                string tag = transition.transitionName + "," +
                             transition.machineName + "," +
                             transition.startState + "," +
                             transition.endState + "," +
                             transition.associatedEevent;

                string label = transition.transitionName + "(" +
                              transition.startState + "," +
                              transition.endState + "," +
                              transition.associatedEevent + ")";


                if (!transitions.Items.Contains(label))
                {
                    TreeViewItem t_item = new TreeViewItem();
                    t_item.Header = label;
                    t_item.Tag = tag;
                    t_item.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));

                    if (transition.isMisusePoint)
                    {
                        t_item.Background = Brushes.OrangeRed;
                    }

                    MitigationReferences mrefs = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(transition.transitionName,
                                                                                                        source_agent.assignedMachine.machineName,
                                                                                                         MainWindow.clusterName);
                    // As in the other overload, green for stored references overrides the
                    // OrangeRed misuse-point colour.
                    if (!mrefs.isEmpty)
                    {
                        t_item.Background = Brushes.Green;
                    }

                    //add context menu

                    ContextMenu context_menu = new ContextMenu();
                    context_menu.Height = 60;
                    context_menu.Width = 150;


                    MenuItem mspoint_mitem = new MenuItem();
                    mspoint_mitem.Header = "misuse point";
                    mspoint_mitem.Tag = tag;

                    if (transition.isMisusePoint)
                    {
                        mspoint_mitem.IsChecked = true;
                    }

                    mspoint_mitem.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                    mspoint_mitem.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                    mspoint_mitem.HorizontalAlignment = HorizontalAlignment.Left;
                    mspoint_mitem.HorizontalContentAlignment = HorizontalAlignment.Right;
                    mspoint_mitem.FontSize = 10;
                    mspoint_mitem.IsCheckable = true;


                    MenuItem mref_mitem = new MenuItem();
                    mref_mitem.Header = "Mitigation references";
                    mref_mitem.Tag = tag;

                    if (!transition.isMisusePoint)
                    {
                        mref_mitem.IsEnabled = false;
                    }

                    if (!mrefs.isEmpty)
                    {
                        mref_mitem.IsChecked = true;
                    }

                    mref_mitem.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                    mref_mitem.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                    mref_mitem.HorizontalAlignment = HorizontalAlignment.Left;
                    mref_mitem.HorizontalContentAlignment = HorizontalAlignment.Right;
                    mref_mitem.FontSize = 10;
                    mref_mitem.IsCheckable = true;


                    context_menu.Items.Add(mspoint_mitem);
                    context_menu.Items.Add(mref_mitem);

                    t_item.ContextMenu = context_menu;

                    transitions.Items.Add(t_item);

                }
            }



        }




        /// <summary>
        /// Opens the mitigation references window for the transition named in the menu item's tag,
        /// saves what it holds afterwards, and redraws the trees and graph.
        /// </summary>
        private void mitigation_references_transition_clicked(object sender, RoutedEventArgs e)
        {
            MenuItem m_item = (MenuItem)sender;
            string tag = (string)m_item.Tag;
            // Parts are read by position: 0 name, 1 machine, 2 start, 3 end, 4 event.
            string[] args = tag.Split(',');
            string transitionName = args[0];
            string machineName = args[1];
            string startState = args[2];
            string endState = args[3];
            string assEvent = args[4];

            if (tag != null)
            {

                // References are loaded with the machine name from the tag, but they are saved
                // below under source_agent's machine name.
                MitigationReferences mrefs = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(transitionName,
                                                                                                    machineName,
                                                                                                    MainWindow.clusterName);

                // With the earlier example this label is "t1(S0, S1, go)", with spaces after the
                // commas, unlike the tree label.
                string textLabel = transitionName+"("+startState+", "+endState+", "+assEvent+")";

                MitigationReferenceWindow refsWindow = new MitigationReferenceWindow(mrefs, 
                                                                                        source_agent.assignedMachine.machineName, 
                                                                                        textLabel);

                refsWindow.Owner = (Window)this.Parent;

                // ShowDialog blocks until the window closes. The save on the next statement
                // therefore runs afterwards and stores the same mrefs object that was handed to
                // the window.
                refsWindow.ShowDialog();

                MisUseAnObjectsDB.addTransitionMitigationReferencesDB(transitionName, mrefs, 
                                                                            source_agent.assignedMachine.machineName, 
                                                                            MainWindow.clusterName);

                // Reloading rebuilds every context menu, so the check marks and colours follow the
                // stored references rather than the click that was just made.
                loadStates();
                loadTransitions();
                genStateMachineGraph(source_agent.agentName);

            }
        }


        /// <summary>
        /// Adds or removes the misuse-point mark on the transition named in the menu item's tag,
        /// then rebuilds the tree and graph.
        /// </summary>
        private void misuse_point_transition_clicked(object sender, RoutedEventArgs e)
        {

            MenuItem m_item = (MenuItem)sender;
            string tag = (string)m_item.Tag;
            string[] args = tag.Split(',');
            string transitionName = args[0];
            string machineName = args[1];
            string startState = args[2];
            string endState = args[3];
            string assEvent = args[4];

            if (tag != null)
            {



                // WPF has already flipped IsChecked when Checked or Unchecked fires. A checked
                // item therefore means the mark was just added, and an unchecked one means it was
                // removed.
                if (m_item.IsChecked)
                {
                    MisUseAnObjectsDB.addTransitionMisusePointDB(transitionName,
                                                                 startState,
                                                                 endState,
                                                                 assEvent,
                                                                 machineName,
                                                                 MainWindow.clusterName);
                }
                else if (!m_item.IsChecked)
                {
                    MisUseAnObjectsDB.removeTransitionMisusePointDB(transitionName,
                                                                    startState,
                                                                    endState,
                                                                    assEvent,
                                                                    machineName,
                                                                    MainWindow.clusterName);
                }


                // The parameterless overload rereads the database, so the new mark shows in the
                // colours, enables or disables the references entry, and also updates the
                // existingStateTransition cache.
                loadTransitions();
                genStateMachineGraph(source_agent.agentName);
            }

        }



        /// <summary>
        /// Fills the transition form for the selected tree item. The "New.." item starts a blank
        /// editable transition; any other item loads its stored transition as read-only keys with
        /// its policies ticked.
        /// </summary>
        private void transition_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {

            // Records that the form now holds a transition, as opposed to an event or state.
            this.isTransitionSelection = true;
            TreeViewItem t_item = (TreeViewItem)sender;
            string tag = (string)t_item.Tag;

            // The combo boxes are refilled before their Text is set, so the choices always come
            // from the current agent's machine.
            reloadEntsInComboBox();

            if (tag.Equals("new"))
            {
                // A blank transition for the current machine and cluster becomes the object that
                // policy checkboxes and the apply button work on.
                newStateTransition = new Transition();
                newStateTransition.machineName = source_agent.assignedMachine.machineName;
                newStateTransition.clusterName = MainWindow.clusterName;

                new_ent_name_tb.Text = "";
                new_ent_name_tb.IsReadOnly = false;

                start_state_cb.Text = "";
                start_state_cb.IsEnabled = true;

                end_state_cb.Text = "";
                end_state_cb.IsEnabled = true;

                associated_event_cb.Text = "";
                associated_event_cb.IsEnabled = true;


                // Builds the full policy checklist. In that method, ticking DO[NILL] runs
                // transition_policy_Checked, which adds the DO[NILL] id to this new transition.
                this.loadStateTransitionsPolicyStatementList();

                apply_new_state_transition_b.Visibility = Visibility.Visible;
                update_new_state_transition_b.Visibility = Visibility.Hidden;

                delete_state_transition_b.Visibility = Visibility.Hidden;

            }
            else
            {
                // Tag order is transitionName, machineName, startState, endState,
                // associatedEevent, matching the string built in loadTransitions.
                string[] args = tag.Split(',');
                //transitionName,machineName,startState,endState,associatedEevent

                string transitionName = args[0];
                string machineName = args[1];
                string startState = args[2];
                string endState = args[3];
                string associatedEevent = args[4];


                // The stored transition is looked up by all five key fields plus the cluster, and
                // replaces newStateTransition. Later policy toggles edit this loaded object.
                newStateTransition = MisUseAnObjectsDB.loadStateTransitionDB(machineName,
                                                                            transitionName,
                                                                            startState,
                                                                            endState,
                                                                            associatedEevent,
                                                                            MainWindow.clusterName);


               
                //very important to assign this 

                new_ent_name_tb.Text = transitionName;
                // The key fields are locked because they identify the stored record. Only the
                // callable flag and the policies are editable for an existing transition.
                new_ent_name_tb.IsReadOnly = true;

                start_state_cb.Text = startState;
                start_state_cb.IsEnabled = false;

                end_state_cb.Text = endState;
                end_state_cb.IsEnabled = false;

                associated_event_cb.Text = associatedEevent;
                associated_event_cb.IsEnabled = false;


                if (newStateTransition.isCallable)
                {
                    this.isCallableTransition_cb.IsChecked = true;
                }
                else
                {
                    this.isCallableTransition_cb.IsChecked = false;
                }


                // When policyIDs is null, the checklist is not rebuilt and keeps whatever it
                // showed before.
                if (newStateTransition.policyIDs!=null)
                    this.reloadStateTransitionsPolicyStatementList(newStateTransition.policyIDs);

                // Existing transitions get update and delete. New ones get apply only.
                apply_new_state_transition_b.Visibility = Visibility.Hidden;
                update_new_state_transition_b.Visibility = Visibility.Visible;
                delete_state_transition_b.Visibility = Visibility.Visible;


            }

            // These visibility settings apply in both branches: event and state editors are
            // hidden, and the transition fields and policies group are shown.
            new_ent_name_tb.Visibility = Visibility.Visible;
            new_ent_Name_l.Visibility = Visibility.Visible;
            apply_new_event_b.Visibility = Visibility.Hidden;
            new_ent_desc_tb.Visibility = Visibility.Hidden;
            new_event_ppties_gb.Visibility = Visibility.Hidden;

            desc_l.Visibility = Visibility.Hidden;
            update_event_b.Visibility = Visibility.Hidden;
            delete_event_b.Visibility = Visibility.Hidden;

            define_state_b.Visibility   = Visibility.Hidden;
            delete_state_b.Visibility   = Visibility.Hidden;
            update_state_b.Visibility   = Visibility.Hidden;

            operational_atts_gb.Visibility = Visibility.Hidden;
            state_action_apply_b.Visibility = Visibility.Hidden;
            state_action_update_b.Visibility = Visibility.Hidden;
            state_action_delete_b.Visibility = Visibility.Hidden;

            transitionPolicies_gb.Visibility = Visibility.Visible;

            start_state_l.Visibility = Visibility.Visible;
            start_state_cb.Visibility = Visibility.Visible;
           
            ass_event_l.Visibility = Visibility.Visible;
            associated_event_cb.Visibility = Visibility.Visible;

            end_state_l.Visibility = Visibility.Visible;
            end_state_cb.Visibility = Visibility.Visible;

            isCallableState_cb.Visibility = Visibility.Hidden;
            // Only the transition callable checkbox is shown; the state one belongs to the state
            // editor.
            isCallableTransition_cb.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The start and end combo boxes are filled from the agent machine's states, the event
        /// combo box from its events.
        /// </summary>
        private void reloadEntsInComboBox()
        {
            // Also refreshes the cached allExisitngEvents and allExistingStates fields from the
            // machine. Each box is cleared first, so repeated selections do not add duplicates,
            // and a null list leaves its boxes empty.
            allExisitngEvents = source_agent.assignedMachine.events;
            this.start_state_cb.Items.Clear();
            this.end_state_cb.Items.Clear();
            this.associated_event_cb.Items.Clear();

            allExistingStates = source_agent.assignedMachine.states;
            if (allExistingStates != null)
            {
                foreach (State st in allExistingStates)
                {
                    start_state_cb.Items.Add(st.name);
                    end_state_cb.Items.Add(st.name);
                }
            }
            if (allExisitngEvents != null)
            {
                foreach (Event evn in allExisitngEvents)
                {
                    associated_event_cb.Items.Add(evn.name);
                }
            }
        }





        /// <summary>
        /// Rebuilds the policy checklist for a new transition from every policy in the cluster.
        /// Only DO[NILL] is ticked, and it is kept at the top.
        /// </summary>
        private void loadStateTransitionsPolicyStatementList()
        {
            // Rows are numbered 1, 2, 3 in load order. DO[NILL] keeps the number of its load
            // position even after being moved to the top.
            int ii = 1;

            policy_statements = PMisuseAn.io.MisUseAnObjectsDB.loadAllPolicyStatementsFull(MainWindow.clusterName);

            if (policy_statements != null)
            {
                // When the query returns null, the list is left untouched instead of being
                // emptied.
                transition_policies_lb.Items.Clear();

                foreach (Policy policy in policy_statements)
                {
                    ListBoxItem lb1_item = new ListBoxItem();

                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;


                    ContentPresenter cp = new ContentPresenter();
                    cp.Content = ii;
                    ii++;

                    CheckBox cb = new CheckBox();
                    cb.Tag = policy.id;
                   
                   
                    // DO[NILL] is shown as plain dark-red text, and its checkbox Content stays the
                    // statement string. transition_policy_Checked relies on this to recognise it.
                    if (policy.statement.Equals("DO[NILL]"))
                    {
                        cb.Content = policy.statement;
                        lb1_item.Foreground = Brushes.DarkRed;
                        cb.Foreground = Brushes.DarkRed;
                    }
                    else
                    {
                        //break down and set the coloring   
                        ListBox list_b = new ListBox();
                        list_b.FontSize = 10.5;

                        PolicyStatementAnalyser psa = new PolicyStatementAnalyser();
                        // The statement is split into IF, THEN and optional UNLESS parts. Each
                        // part is appended straight after its keyword, with no separator added
                        // here.
                        psa.ifThenUnlessTokenisation(policy.statement);

                        ListBoxItem if_item = new ListBoxItem();
                        string if_label = "IF" + psa.if_content;
                        if_item.Content = if_label;
                        list_b.Items.Add(if_item);

                        ListBoxItem then_item = new ListBoxItem();
                        string then_label = "   THEN" + psa.then_content;
                        then_item.Content = then_label;
                        list_b.Items.Add(then_item);


                        if (psa.unless_content != null)
                        {
                            ListBoxItem unless_item = new ListBoxItem();
                            string unless_label = "   UNLESS" + psa.unless_content;
                            unless_item.Content = unless_label;
                            list_b.Items.Add(unless_item);
                        }


                        // Shading depends on how many rows exist so far. With 0 or 2 rows already
                        // added, the row is AliceBlue; with 1 or 3, only a white border is set.
                        if (transition_policies_lb.Items.Count % 2 == 0)
                        {
                            list_b.Background = System.Windows.Media.Brushes.AliceBlue;
                            list_b.BorderBrush = Brushes.AliceBlue;
                        }
                        else
                        {
                            list_b.BorderBrush = Brushes.White;
                        }
                        cb.Content = list_b;

                    }




                    if (transition_policies_lb.Items.Count % 2 == 0)
                    {
                        lb1_item.Background = System.Windows.Media.Brushes.AliceBlue;
                    }

                    // Handlers are attached before DO[NILL] is ticked below, so that tick already
                    // runs transition_policy_Checked.
                    cb.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(transition_policy_Checked));
                    cb.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(transition_policy_Checked));



                    ContentPresenter cp1 = new ContentPresenter();
                    cp1.Content = cb;
                    cp.Width = 15;
                    // The statement column is sized to the list width less 60, beside the 15-wide
                    // number column.
                    cp1.Width = transition_policies_lb.Width - 60;


                    sp.Children.Add(cp);
                    sp.Children.Add(cp1);
                    lb1_item.Content = sp;

                    if (policy.statement.Equals("DO[NILL]"))
                    {
                        // donillcb must be assigned before IsChecked is set, because the handler
                        // fired by the tick reads donillcb.
                        donillcb = cb;
                        // This raises Checked. With a new transition whose policyIDs lacks the
                        // DO[NILL] id, the handler adds it, leaving one id, and nothing is
                        // removed, because its removal step needs more than one id.
                        cb.IsChecked = true;
                        donillcb.IsEnabled = false;
                        // Insert at 0 keeps DO[NILL] as the first row whatever its load position.
                        transition_policies_lb.Items.Insert(0,lb1_item);
                    }
                    else
                    transition_policies_lb.Items.Add(lb1_item);

                }
            }
        }


        /// <summary>
        /// Rebuilds the checklist for an existing transition, ticking each policy whose id is in
        /// policyIDs. The rows are built the same way as in
        /// loadStateTransitionsPolicyStatementList.
        /// </summary>
        private void reloadStateTransitionsPolicyStatementList(List<string> policyIDs)
        {
            int ii = 1;

            policy_statements = PMisuseAn.io.MisUseAnObjectsDB.loadAllPolicyStatementsFull(MainWindow.clusterName);

            if (policy_statements != null)
            {
                transition_policies_lb.Items.Clear();

                foreach (Policy policy in policy_statements)
                {
                    ListBoxItem lb1_item = new ListBoxItem();

                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;

                    ContentPresenter cp = new ContentPresenter();
                    cp.Content = ii;
                    ii++;

                    CheckBox cb = new CheckBox();

                    //stated the policyID here
                    cb.Tag = policy.id;
                    //check whether the policy statement is already checked. 
                  


                    if (policy.statement.Equals("DO[NILL]"))
                    {
                        cb.Content = policy.statement;
                        lb1_item.Foreground = Brushes.DarkRed;
                        cb.Foreground = Brushes.DarkRed;
                    }
                    else
                    {
                        //break down and set the coloring   
                        ListBox list_b = new ListBox();
                        list_b.FontSize = 10.5;

                        PolicyStatementAnalyser psa = new PolicyStatementAnalyser();
                        psa.ifThenUnlessTokenisation(policy.statement);

                        ListBoxItem if_item = new ListBoxItem();
                        string if_label = "IF" + psa.if_content;
                        if_item.Content = if_label;
                        list_b.Items.Add(if_item);

                        ListBoxItem then_item = new ListBoxItem();
                        string then_label = "   THEN" + psa.then_content;
                        then_item.Content = then_label;
                        list_b.Items.Add(then_item);


                        if (psa.unless_content != null)
                        {
                            ListBoxItem unless_item = new ListBoxItem();
                            string unless_label = "   UNLESS" + psa.unless_content;
                            unless_item.Content = unless_label;
                            list_b.Items.Add(unless_item);
                        }


                        if (transition_policies_lb.Items.Count % 2 == 0)
                        {
                            list_b.Background = System.Windows.Media.Brushes.AliceBlue;
                            list_b.BorderBrush = Brushes.AliceBlue;
                        }
                        else
                        {
                            list_b.BorderBrush = Brushes.White;
                        }
                        cb.Content = list_b;

                    }




                    if (transition_policies_lb.Items.Count % 2 == 0)
                    {
                        lb1_item.Background = System.Windows.Media.Brushes.AliceBlue;
                    }


                    // Ticks are applied before the handlers are attached below, so restoring
                    // stored ids does not toggle them again. For example, policyIDs ["3"] ticks
                    // only the policy whose id is "3".
                    foreach (string id in policyIDs)
                    {
                        if (policy.id.Equals(id))
                        {
                            cb.IsChecked = true;
                            break;
                        }
                    }


                    cb.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(transition_policy_Checked));
                    cb.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(transition_policy_Checked));



                    ContentPresenter cp1 = new ContentPresenter();
                    cp1.Content = cb;
                    cp.Width = 15;
                    cp1.Width = transition_policies_lb.Width - 60;


                    sp.Children.Add(cp);
                    sp.Children.Add(cp1);
                    lb1_item.Content = sp;


                    // Unlike the new-transition list, DO[NILL] is not forced on here; it is ticked
                    // only if its id is stored on the transition.
                    if (policy.statement.Equals("DO[NILL]"))
                    {
                        donillcb = cb;
                        donillcb.IsEnabled = false;
                        transition_policies_lb.Items.Insert(0, lb1_item);
                    }
                    else
                        transition_policies_lb.Items.Add(lb1_item);




                }
            }

            

        }

        private void transition_policy_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox tmp_cb = (CheckBox)sender;
            string selectedPolicyID = (string)tmp_cb.Tag;

            // When no transition is being edited, one is created holding only the machine name.
            if (newStateTransition == null)
            {
                newStateTransition = new Transition();
                newStateTransition.machineName = source_agent.assignedMachine.machineName;
            }
            // Each firing toggles the id, so Checked and Unchecked both flip membership.
            if (newStateTransition.policyIDs.Contains(selectedPolicyID))
            {
                newStateTransition.removePolicyPD(selectedPolicyID);
            }
            else
            {
                newStateTransition.addPolicyID(selectedPolicyID);
            }

            // When the last id is removed, DO[NILL] is ticked again once, guarded by f_empty_p.
            // That tick raises this handler for the DO[NILL] box, which adds its id back.
            if (newStateTransition.policyIDs.Count() == 0)
            {
                if (!f_empty_p)
                {
                    f_empty_p = true;
                    donillcb.IsEnabled = false;
                    donillcb.IsChecked = true;
                }
            }
            // Other statements carry a ListBox as Content, so only the DO[NILL] box matches this
            // string. Unticking donillcb here also raises this handler for it. Example: policyIDs
            // [nill], tick policy A gives [nill, A]; the nested call for DO[NILL] removes nill,
            // leaving [A].
            if (!(tmp_cb.Content.Equals("DO[NILL]")))
            {
                f_cont_p = false;
                f_empty_p = false;
                donillcb.IsChecked = false;
                donillcb.IsEnabled = false;
            }
            else if (tmp_cb.Content.Equals("DO[NILL]") && newStateTransition.policyIDs.Count() > 0)
            {
                // With DO[NILL] plus other ids, the DO[NILL] id is removed once, guarded by
                // f_cont_p, so that it does not sit alongside real policies.
                if (!f_cont_p)
                {
                    f_cont_p = true;
                    foreach (Policy p in policy_statements)
                    {
                        if (p.statement.Equals("DO[NILL]"))
                        {
                            // The DO[NILL] id is dropped only when at least one other id would
                            // remain, so it is never removed when it is the sole entry.
                            if (newStateTransition.policyIDs.Count() > 1)
                            {
                                newStateTransition.policyIDs.Remove(p.id);
                                donillcb.IsEnabled = false;
                                donillcb.IsChecked = false;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when a transition of the agent's machine with the same name, start, end and
        /// event already lists policyID. It is read from the cached allExistingStateTransitions.
        /// </summary>
        private bool existingStateTransition(string transitionName, string startState, string endState, string assEventName, int policyID)
        {
            bool found = false;

            // The cache is loaded only when empty; after that it is refreshed only by the
            // parameterless loadTransitions, and cleared when another agent is chosen.
            if (allExistingStateTransitions == null)
            {
                allExistingStateTransitions = MisUseAnObjectsDB.loadAllStateTransitions(source_agent.assignedMachine.machineName,
                                                                                        MainWindow.clusterName);
            }

            foreach (Transition trans in allExistingStateTransitions)
            {
                // All five fields must match exactly with case-sensitive Equals. A transition that
                // differs in any field is ignored.
                if (trans.machineName.Equals (source_agent.assignedMachine.machineName))
                    if(trans.transitionName.Equals(transitionName))
                        if(trans.startState.Equals(startState))
                            if(trans.endState.Equals(endState))
                                if(trans.associatedEevent.Equals(assEventName))
                                {
                                    foreach (string id in trans.policyIDs)
                                    {
                                        // The int is compared as text, so policyID 7 matches the
                                        // stored id "7" but not "07".
                                        if (id.Equals(policyID.ToString()))
                                        {
                                            found = true;
                                            // The break leaves only the id loop. The outer loop
                                            // keeps scanning, but found cannot return to false.
                                            break;
                                        }
                                    }
                                }
            }

            return found;
        }
    }
}
