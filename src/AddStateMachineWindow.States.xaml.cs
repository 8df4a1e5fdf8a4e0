/*
 * Handlers for the partial AddStateMachineWindow that create, update and delete states of the
 * machine being edited, and that fill the agent and environment attribute check lists. The define
 * and update handlers read a name from new_ent_name_tb and reject a blank one. They check for
 * duplicates unless isStateUpdate is set, copy the form into the shared newState and hand it to
 * machine_. They then save the whole machine through MisUseAnObjectsDB.addStateMachineDB under
 * MainWindow.clusterName, reset newState, hide the editing controls and redraw the graph with
 * genStateMachineGraph. The four attribute loaders reload attributes from the database, clear both
 * list boxes and add one CheckBox per attribute wired to a state-action or event handler.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Msagl.Drawing;
using System.Xml.Linq;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using Node = Microsoft.Msagl.Drawing.Node;
using Edge = Microsoft.Msagl.Drawing.Edge;

namespace PMisuseAn
{
    public partial class AddStateMachineWindow : Window
    {
        /// <summary>
        /// Builds a new state from the form, adds it to machine_, saves the machine, and adds a
        /// matching tree view item with its own "New.. (action)" child and a context menu. The tree
        /// item is built here directly, whereas the update handler reloads the whole tree.
        /// </summary>
        private void define_state_b_Click(object sender, RoutedEventArgs e)
        {
            string entName = new_ent_name_tb.Text;
            // Trim strips leading and trailing whitespace, line breaks included, so an input of "
            // Idle\r\n" becomes "Idle" before the checks below.
            entName = entName.Trim();

            entName = entName.TrimEnd('\n'); //supporting language extension
            entName = entName.TrimEnd('\r'); //supporting language extension

            // Count() is LINQ over the characters, so zero means the box was empty or held only
            // whitespace; only a message is shown and no state is created or saved.
            if (entName.Count() == 0)
            {
                MessageBoxResult result = MessageBox.Show(this, "NULL state name...", "error", MessageBoxButton.OK,
                                                          MessageBoxImage.Asterisk);
            } else
            {
                    //check only of machine name is new
                    if (!isStateUpdate)
                    {
                        // The duplicate check runs only when not in update mode. An existing name
                        // here shows a conflict and returns with the form still filled, so the
                        // user can change the name and retry.
                        bool exists = this.existingState(entName);

                        if (exists)
                        {
                            MessageBoxResult messResult = MessageBox.Show(this, entName + " state already exist...", "Conflict",
                                                              MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;
                        }
                    }

                    // newState is normally the fresh object left by the reset at the end of a
                    // previous define, update or delete. When it is still null, a new State is
                    // created here and tagged with the current cluster.
                    if (newState == null)
                    {
                        newState = new State();
                        newState.clusterName = MainWindow.clusterName;
                    }

                    // Name, owning machine, description and callable flag are copied from the form
                    // onto newState before it is handed to machine_.
                    newState.name = entName;                        //add information to new cluster machine
                    newState.machineName = machineName_; //associated machine name
                    string entDescription = new_ent_desc_tb.Text;
                    newState.description = entDescription; //description
                    // IsChecked is a nullable bool; comparing with true maps both unchecked and
                    // indeterminate to false.
                    if (isCallableState_cb.IsChecked == true)                              //callable state
                    {
                        newState.isCallable = true;
                    } else
                    {
                        newState.isCallable = false;
                    }


                    //final check...
                    machine_.addState(newState);                    //add variable to cluster

                    // The save must follow addState so the machine written to the database already
                    // holds the new state. The whole machine is saved, not just this state.
                    MisUseAnObjectsDB.addStateMachineDB(machine_, MainWindow.clusterName);

                    //define state with action
                    TreeViewItem ent = new TreeViewItem();
                    // The tree item's Tag holds the state name; the delete handler later finds the
                    // item to remove by comparing Tag with the typed name.
                    ent.Tag = newState.name;
                    ent.Header = newState.name;
                    ent.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(state_TreeViewItem_Selected));

                    //start state
                    if (newState.name.Equals(startState))
                    {
                        // Start and end are tested with else-if. A state whose name equals both
                        // startState and endState therefore gets only the start colour.
                        ent.Foreground = Brushes.DarkSeaGreen;
                    }
                    //end state
                    else if (newState.name.Equals(endState))
                    {
                        ent.Foreground = Brushes.DarkRed;
                    }

                    // Misuse states get an orange-red background, which the mitigation check below
                    // may replace.
                    if (newState.isMisusePoint) //misuse state
                    {
                        ent.Background = Brushes.OrangeRed;
                    }

                    //mitigation references
                    MitigationReferences mitigationReferences = MisUseAnObjectsDB.loadStateMitigationReferencesDB(newState.name, this.machineName_, MainWindow.clusterName);
                    // When mitigation references exist, green overwrites any orange-red set above.
                    // A misuse state with references therefore shows green, and one without shows
                    // orange-red.
                    if (!mitigationReferences.isEmpty) //mitigation point activated
                    {
                        ent.Background = Brushes.Green; //judistinguish misuse state from mitigation references
                    }

                    // A placeholder child under each state opens the new-action form when
                    // selected. Its Tag joins a marker and the state name, e.g. state "Idle" gives
                    // "new,Idle", so the selection handler has both parts.
                    TreeViewItem ent_actions = new TreeViewItem();
                    ent_actions.Header = "New.. (action)";
                    ent_actions.FontStyle = FontStyles.Italic;
                    ent_actions.Foreground = Brushes.Blue;
                    ent_actions.Tag = "new," + newState.name;
                    ent_actions.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(this.state_action_TreeViewItem_Selected));
                    ent.Items.Add(ent_actions);
                    // The state item starts expanded so its action placeholder is visible at once.
                    ent.IsExpanded = true;

                    //misuse point (
                    ContextMenu cm = new ContextMenu();
                    // The context menu has a fixed size, sized here for its four entries.
                    cm.Height = 110;
                    cm.Width = 150;
                    //define start state
                    MenuItem start_state_mi = new MenuItem();
                    // Every menu entry carries the state name in Tag, so handlers shared by all
                    // states can tell which state was clicked.
                    start_state_mi.Header = "start state";
                    start_state_mi.Tag = newState.name;
                    start_state_mi.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(start_state_clicked));
                    start_state_mi.HorizontalAlignment = HorizontalAlignment.Left;
                    start_state_mi.HorizontalContentAlignment = HorizontalAlignment.Right;
                    start_state_mi.FontSize = 10;
                    start_state_mi.Foreground = Brushes.DarkSeaGreen;
                    // BitmapImage properties such as UriSource must be set between BeginInit and
                    // EndInit. The relative pack path loads the icon from the application's own
                    // resources.
                    var images = new BitmapImage(); //image
                    images.BeginInit();
                    images.UriSource = new Uri("/PMisuseAn;component/images/startstate.gif", UriKind.RelativeOrAbsolute);
                    images.EndInit();
                    System.Windows.Controls.Image imgest = new System.Windows.Controls.Image();
                    imgest.Source = images;
                    start_state_mi.Icon = imgest;

                    //end state
                    MenuItem end_state_mi = new MenuItem();
                    // The end-state entry mirrors the start-state entry, with its own handler, a
                    // dark red colour and a stop icon.
                    end_state_mi.Header = "end state";
                    end_state_mi.Tag = newState.name;
                    end_state_mi.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(end_state_clicked));
                    end_state_mi.HorizontalAlignment = HorizontalAlignment.Left;
                    end_state_mi.HorizontalContentAlignment = HorizontalAlignment.Right;
                    end_state_mi.FontSize = 10;
                    end_state_mi.Foreground = Brushes.DarkRed;
                    var imagem = new BitmapImage(); //image
                    imagem.BeginInit();
                    imagem.UriSource = new Uri("/PMisuseAn;component/images/stopstate.gif", UriKind.RelativeOrAbsolute);
                    imagem.EndInit();
                    System.Windows.Controls.Image imgem = new System.Windows.Controls.Image();
                    imgem.Source = imagem;
                    end_state_mi.Icon = imgem;

                    //misuse point
                    MenuItem misuse_point_mi = new MenuItem();
                    misuse_point_mi.Header = "misuse point";
                    misuse_point_mi.Tag = newState.name;
                    // The tick is set from the state's current flag before any handler is
                    // attached, so this initial setting does not run misuse_point_state_clicked.
                    if (newState.isMisusePoint)
                    {
                        misuse_point_mi.IsChecked = true;
                    }
                    // Checked and Unchecked both route to one handler, which therefore has to read
                    // the entry's state to tell which way it was toggled.
                    misuse_point_mi.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_state_clicked));
                    misuse_point_mi.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_state_clicked));
                    misuse_point_mi.HorizontalAlignment = HorizontalAlignment.Left;
                    misuse_point_mi.HorizontalContentAlignment = HorizontalAlignment.Right;
                    misuse_point_mi.FontSize = 10;
                    misuse_point_mi.IsCheckable = true;

                    //mitigation permission check box
                    MenuItem mitigation_point_mi = new MenuItem();
                    mitigation_point_mi.Header = "Mitigation references";
                    mitigation_point_mi.Tag = newState.name;
                    // The mitigation entry is usable only on states already marked as misuse
                    // points. It starts ticked when stored references exist, matching the green
                    // background above.
                    if (!newState.isMisusePoint)
                    {
                        mitigation_point_mi.IsEnabled = false;
                    }
                    if (!mitigationReferences.isEmpty)
                    {
                        mitigation_point_mi.IsChecked = true;
                    }
                    // As with the misuse entry, the handlers are attached after the initial tick,
                    // so loading does not run mitigation_references_state_clicked.
                    mitigation_point_mi.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_state_clicked));
                    mitigation_point_mi.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_state_clicked));
                    mitigation_point_mi.HorizontalAlignment = HorizontalAlignment.Left;
                    mitigation_point_mi.HorizontalContentAlignment = HorizontalAlignment.Right;
                    mitigation_point_mi.FontSize = 10;
                    mitigation_point_mi.IsCheckable = true;

                    // The menu order is start, end, misuse point, then mitigation references.
                    cm.Items.Add(start_state_mi);
                    cm.Items.Add(end_state_mi);
                    cm.Items.Add(misuse_point_mi);
                    cm.Items.Add(mitigation_point_mi);

                    // The menu is attached to the state's tree item, so right-clicking that state
                    // opens it.
                    ent.ContextMenu = cm;
                    //add state to treeview
                    states.Items.Add(ent);

                    //reset newTransition 

                    newState = new State();
                    // A fresh State replaces the one just added, which now belongs to machine_.
                    // Later edits to newState therefore cannot alter the stored state, and the
                    // next define starts clean.
                    newState.machineName = machineName_;
                    newState.clusterName = MainWindow.clusterName;
                    // Clearing both boxes also means an immediate second click fails the
                    // empty-name check.
                    new_ent_name_tb.Text = "";
                    new_ent_desc_tb.Text = "";

                    //visibility
                    new_ent_name_tb.Visibility = System.Windows.Visibility.Hidden;          //new event name
                    // Every editing control for events, states, actions and transitions is hidden,
                    // returning the panel to its idle layout until another tree item is selected.
                    // The graph is regenerated after this.
                    new_ent_Name_l.Visibility = System.Windows.Visibility.Hidden;
                    apply_new_event_b.Visibility = System.Windows.Visibility.Hidden;        //apply new event name
                    new_ent_desc_tb.Visibility = System.Windows.Visibility.Hidden;          //new event desc 
                    new_event_ppties_gb.Visibility = System.Windows.Visibility.Hidden;      //apply new event name
                    desc_l.Visibility = System.Windows.Visibility.Hidden;
                    update_event_b.Visibility = System.Windows.Visibility.Hidden;
                    delete_event_b.Visibility = System.Windows.Visibility.Hidden;
                    define_state_b.Visibility = System.Windows.Visibility.Hidden;           //visbility of state 
                    delete_state_b.Visibility = System.Windows.Visibility.Hidden;
                    update_state_b.Visibility = System.Windows.Visibility.Hidden;
                    operational_atts_gb.Visibility = System.Windows.Visibility.Hidden;
                    state_action_apply_b.Visibility = System.Windows.Visibility.Hidden;
                    state_action_update_b.Visibility = System.Windows.Visibility.Hidden;
                    state_action_delete_b.Visibility = System.Windows.Visibility.Hidden;
                    transitionPolicies_gb.Visibility = System.Windows.Visibility.Hidden;
                    update_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                    apply_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                    start_state_l.Visibility = System.Windows.Visibility.Hidden;
                    start_state_cb.Visibility = System.Windows.Visibility.Hidden;
                    ass_event_l.Visibility = System.Windows.Visibility.Hidden;
                    associated_event_cb.Visibility = System.Windows.Visibility.Hidden;
                    end_state_l.Visibility = System.Windows.Visibility.Hidden;
                    end_state_cb.Visibility = System.Windows.Visibility.Hidden;
                    delete_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                    isCallableState_cb.Visibility = System.Windows.Visibility.Hidden;
                    isCallableTransition_cb.Visibility = System.Windows.Visibility.Hidden;

                    //generate a state machinge view
                    genStateMachineGraph();
            }
        }

        /// <summary>
        /// Applies the form to the state being edited, replaces it in machine_ through updateState
        /// and saves the machine. It then rebuilds the tree from scratch with loadStates and
        /// loadTransitions instead of patching a single item.
        /// </summary>
        private void update_state_b_Click(object sender, RoutedEventArgs e)
        {
            if (newState == null)
            {
                // With no state object there is nothing to update, so the click is ignored without
                // a message.
                return;  //null operation!!
            }

            string entName = new_ent_name_tb.Text;
            entName = entName.Trim();

            entName = entName.TrimEnd('\n'); //supporting language extension
            entName = entName.TrimEnd('\r'); //supporting language extension

            // A blank or whitespace-only name only shows a message; nothing is changed or saved.
            if (entName.Count() == 0)
            {
                MessageBoxResult result = MessageBox.Show(this, "NULL state name...", "error", MessageBoxButton.OK,
                                                          MessageBoxImage.Asterisk);
            } else
            {
                    //check only of machine name is new
                    if (!isStateUpdate)
                    {
                        // The duplicate check is skipped in update mode, so keeping a state's
                        // existing name does not count as a conflict.
                        bool exists = this.existingState(entName);

                        if (exists)
                        {
                            MessageBoxResult messResult = MessageBox.Show(this, entName + " state already exist...", "Conflict",
                                                              MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            return;
                        }
                    }

                    // The fields are written onto the same newState object that is passed to
                    // updateState below.
                    newState.name = entName;                        //add information to new cluster machine
                    newState.machineName = machineName_; //associated machine name
                    string entDescription = new_ent_desc_tb.Text;
                    newState.description = entDescription; //description
                    if (isCallableState_cb.IsChecked == true)                              //callable state
                    {
                        newState.isCallable = true;
                    } else
                    {
                        newState.isCallable = false;
                    }


                    //final check...
                    machine_.updateState(newState);                    //add variable to cluster

                    // The whole machine is saved after updateState so the database holds the
                    // edited state.
                    MisUseAnObjectsDB.addStateMachineDB(machine_, MainWindow.clusterName);

                    //reload states and transition
                    loadStates();
                    // Transitions are reloaded after states, so both trees reflect the saved
                    // machine.
                    loadTransitions();

                    //reset newTransition 
                    newState = new State();
                    // newState is reset to a fresh object for the current machine and cluster, so
                    // the next edit does not reuse the instance just stored.
                    newState.machineName = machineName_;
                    newState.clusterName = MainWindow.clusterName;
                    new_ent_name_tb.Text = "";
                    new_ent_desc_tb.Text = "";

                    //visibility
                    new_ent_name_tb.Visibility = System.Windows.Visibility.Hidden;          //new event name
                    // The panel is returned to its idle layout, the same as after defining a
                    // state.
                    new_ent_Name_l.Visibility = System.Windows.Visibility.Hidden;
                    apply_new_event_b.Visibility = System.Windows.Visibility.Hidden;        //apply new event name
                    new_ent_desc_tb.Visibility = System.Windows.Visibility.Hidden;          //new event desc 
                    new_event_ppties_gb.Visibility = System.Windows.Visibility.Hidden;      //apply new event name
                    desc_l.Visibility = System.Windows.Visibility.Hidden;
                    update_event_b.Visibility = System.Windows.Visibility.Hidden;
                    delete_event_b.Visibility = System.Windows.Visibility.Hidden;
                    define_state_b.Visibility = System.Windows.Visibility.Hidden;           //visbility of state 
                    delete_state_b.Visibility = System.Windows.Visibility.Hidden;
                    update_state_b.Visibility = System.Windows.Visibility.Hidden;
                    operational_atts_gb.Visibility = System.Windows.Visibility.Hidden;
                    state_action_apply_b.Visibility = System.Windows.Visibility.Hidden;
                    state_action_update_b.Visibility = System.Windows.Visibility.Hidden;
                    state_action_delete_b.Visibility = System.Windows.Visibility.Hidden;
                    transitionPolicies_gb.Visibility = System.Windows.Visibility.Hidden;
                    update_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                    apply_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                    start_state_l.Visibility = System.Windows.Visibility.Hidden;
                    start_state_cb.Visibility = System.Windows.Visibility.Hidden;
                    ass_event_l.Visibility = System.Windows.Visibility.Hidden;
                    associated_event_cb.Visibility = System.Windows.Visibility.Hidden;
                    end_state_l.Visibility = System.Windows.Visibility.Hidden;
                    end_state_cb.Visibility = System.Windows.Visibility.Hidden;
                    delete_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                    isCallableState_cb.Visibility = System.Windows.Visibility.Hidden;
                    isCallableTransition_cb.Visibility = System.Windows.Visibility.Hidden;

                    //generate a state machinge view
                    genStateMachineGraph();
            }
        }

        /// <summary>
        /// Deletes the state named in the text box, not the selected tree item. A blank name skips
        /// the confirmation, removal and save, but the graph is still regenerated at the end.
        /// </summary>
        private void delete_state_b_Click(object sender, RoutedEventArgs e)
        {
            string entName = new_ent_name_tb.Text;
            entName = entName.Trim();

            entName = entName.TrimEnd('\n'); //supporting language extension
            entName = entName.TrimEnd('\r'); //supporting language extension

            if (entName.Count() > 0)
            {
                // Answering No returns with nothing removed; Yes continues to removal and save.
                MessageBoxResult result = MessageBox.Show(this, "confirm delete of " + entName + " state", "Confirm",
                                                      MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (result == MessageBoxResult.No)
                {
                    return;
                }

                if (machine_ != null)
                {
                    // Removal is by name; the machine is saved below with the state gone.
                    machine_.removeState(entName); //remove state from machine
                }

                //save msu object
                MisUseAnObjectsDB.addStateMachineDB(machine_, MainWindow.clusterName);

                //reload all existing states
                allExistingStates = MisUseAnObjectsDB.loadAllStates(machineName_, MainWindow.clusterName);

                //reset newTransition 
                newState = new State();
                // newState is reset, so the form no longer refers to the deleted state.
                newState.machineName = machineName_;
                newState.clusterName = MainWindow.clusterName;
                new_ent_name_tb.Text = "";
                new_ent_desc_tb.Text = "";

                //visibility
                new_ent_name_tb.Visibility = System.Windows.Visibility.Hidden;          //new event name
                // The panel is returned to its idle layout, as after define and update.
                new_ent_Name_l.Visibility = System.Windows.Visibility.Hidden;
                apply_new_event_b.Visibility = System.Windows.Visibility.Hidden;        //apply new event name
                new_ent_desc_tb.Visibility = System.Windows.Visibility.Hidden;          //new event desc 
                new_event_ppties_gb.Visibility = System.Windows.Visibility.Hidden;      //apply new event name
                desc_l.Visibility = System.Windows.Visibility.Hidden;
                update_event_b.Visibility = System.Windows.Visibility.Hidden;
                delete_event_b.Visibility = System.Windows.Visibility.Hidden;
                delete_state_b.Visibility = System.Windows.Visibility.Hidden;
                update_state_b.Visibility = System.Windows.Visibility.Hidden;
                define_state_b.Visibility = System.Windows.Visibility.Hidden;       //visibility of states
                operational_atts_gb.Visibility = System.Windows.Visibility.Hidden;
                state_action_apply_b.Visibility = System.Windows.Visibility.Hidden;
                state_action_update_b.Visibility = System.Windows.Visibility.Hidden;
                state_action_delete_b.Visibility = System.Windows.Visibility.Hidden;
                transitionPolicies_gb.Visibility = System.Windows.Visibility.Hidden;
                update_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                apply_new_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                start_state_l.Visibility = System.Windows.Visibility.Hidden;
                start_state_cb.Visibility = System.Windows.Visibility.Hidden;
                ass_event_l.Visibility = System.Windows.Visibility.Hidden;
                associated_event_cb.Visibility = System.Windows.Visibility.Hidden;
                end_state_l.Visibility = System.Windows.Visibility.Hidden;
                end_state_cb.Visibility = System.Windows.Visibility.Hidden;
                delete_state_transition_b.Visibility = System.Windows.Visibility.Hidden;
                isCallableState_cb.Visibility = System.Windows.Visibility.Hidden;
                isCallableTransition_cb.Visibility = System.Windows.Visibility.Hidden;

                //states and transitions
                foreach (TreeViewItem item in states.Items)
                {
                    // The typed name is matched against each state item's Tag, as set in
                    // define_state_b_Click. The loop breaks at the first match, so it does not
                    // continue over an Items collection it has just changed.
                    if (item.Tag.Equals(entName))
                    {
                        states.Items.Remove(item);
                        break;
                    }
                }

                // Only the one state item is removed by hand, while transitions are reloaded in
                // full.
                loadTransitions();
            }

            // The graph is regenerated on every path, including a blank name or a missing match.
            genStateMachineGraph();
        }

        /// <summary>
        /// Rebuilds both attribute list boxes with unticked check boxes whose toggles go to
        /// state_action_op_att_Checked. The agentAttributes and environmentalAttributes fields are
        /// overwritten with fresh database results on each call.
        /// </summary>
        public void loadAttributesToStateActionOperationalAttributes()
        {
            //operational attributes 
            List<string> attnames = new List<string>();
            List<string> agentAtts = new List<string>();
            List<string> environAtts = new List<string>();

            //get agent attributes from db
            agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            //get environment attributes from db
            environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);

            //clear states list
            agentAttributes_lb.Items.Clear();
            // Both boxes are cleared first, so each call replaces the lists instead of adding to
            // them.
            environmentAttributes_lb.Items.Clear();
            //reload all variables from db
            foreach (Attribute att in agentAttributes)
            {
                Attribute new_att = att;
                attnames.Add(new_att.name);

                //check whether it was already in the list
                bool exists = agentAttributes_lb.Items.Contains(new_att.name);
                if (!exists)
                {
                    // Tag and Content both hold the attribute name, so the one handler shared by
                    // every box has the name on the sender.
                    CheckBox new_att_cb = new CheckBox();
                    new_att_cb.Tag = new_att.name;
                    new_att_cb.Content = new_att.name;
                    // Checked and Unchecked go to the same handler, so both ticking and unticking
                    // reach it.
                    new_att_cb.AddHandler(ToggleButton.CheckedEvent,
                                          new RoutedEventHandler(state_action_op_att_Checked));
                    new_att_cb.AddHandler(ToggleButton.UncheckedEvent,
                                          new RoutedEventHandler(state_action_op_att_Checked));

                    agentAttributes_lb.Items.Add(new_att_cb);
                }
            }

            //reload all variables from db_key
            foreach (Attribute att_key in environmentalAttributes)
            {
                // Environment attributes are built exactly like agent attributes, but into
                // environmentAttributes_lb.
                Attribute new_key = att_key;
                environAtts.Add(new_key.name);

                //check whether it was already in the list
                bool exists = environmentAttributes_lb.Items.Contains(new_key.name);
                if (!exists)
                {
                    // Same check box layout as the agent list, with the name in both Tag and
                    // Content.
                    CheckBox new_att_cb = new CheckBox();
                    new_att_cb.Tag = new_key.name;
                    new_att_cb.Content = new_key.name;
                    // Toggles here also go to state_action_op_att_Checked.
                    new_att_cb.AddHandler(ToggleButton.CheckedEvent,
                                          new RoutedEventHandler(state_action_op_att_Checked));
                    new_att_cb.AddHandler(ToggleButton.UncheckedEvent,
                                          new RoutedEventHandler(state_action_op_att_Checked));

                    environmentAttributes_lb.Items.Add(new_att_cb);
                }
            }
        }
        /// <summary>
        /// Same rebuild as loadAttributesToStateActionOperationalAttributes, except that toggles go
        /// to event_op_att_Checked. Both fill the same two list boxes, so whichever loader ran last
        /// decides which handler the boxes feed.
        /// </summary>
        public void loadAttributesToEventOperationalAttributes()
        {
            //operational attributes 
            List<string> attnames = new List<string>();
            List<string> agentAtts = new List<string>();
            List<string> environAtts = new List<string>();

            //get agent attributes from db
            agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            //get environment attributes from db
            environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);

            //clear states list
            agentAttributes_lb.Items.Clear();
            // Clearing first means no check boxes wired to the state-action handler remain once
            // this runs.
            environmentAttributes_lb.Items.Clear();
            //reload all variables from db
            foreach (Attribute att in agentAttributes)
            {
                Attribute new_att = att;
                attnames.Add(new_att.name);

                //check whether it was already in the list
                bool exists = agentAttributes_lb.Items.Contains(new_att.name);
                if (!exists)
                {
                    // The name is kept in both Tag and Content, as in the state-action loader.
                    CheckBox new_att_cb = new CheckBox();
                    new_att_cb.Tag = new_att.name;
                    new_att_cb.Content = new_att.name;
                    // Both toggle directions route to event_op_att_Checked.
                    new_att_cb.AddHandler(ToggleButton.CheckedEvent,
                                          new RoutedEventHandler(event_op_att_Checked));
                    new_att_cb.AddHandler(ToggleButton.UncheckedEvent,
                                          new RoutedEventHandler(event_op_att_Checked));

                    agentAttributes_lb.Items.Add(new_att_cb);
                }
            }

            //reload all variables from db_key
            foreach (Attribute att_key in environmentalAttributes)
            {
                Attribute new_key = att_key;
                environAtts.Add(new_key.name);

                //check whether it was already in the list
                bool exists = environmentAttributes_lb.Items.Contains(new_key.name);
                if (!exists)
                {
                    // Environment boxes get the same name in Tag and Content.
                    CheckBox new_att_cb = new CheckBox();
                    new_att_cb.Tag = new_key.name;
                    new_att_cb.Content = new_key.name;
                    // The event handler is wired here as well.
                    new_att_cb.AddHandler(ToggleButton.CheckedEvent,
                                          new RoutedEventHandler(event_op_att_Checked));
                    new_att_cb.AddHandler(ToggleButton.UncheckedEvent,
                                          new RoutedEventHandler(event_op_att_Checked));

                    environmentAttributes_lb.Items.Add(new_att_cb);
                }
            }

        }

        /// <summary>
        /// Like the plain state-action loader, but it pre-ticks every attribute whose name appears
        /// in operationalAttributes. With ["role"] and agent attributes "role" and "location", only
        /// "role" starts ticked. An empty list leaves every box unticked.
        /// </summary>
        public void reloadAttributesToStateActionOperationalAttributes(List<string> operationalAttributes)
        {
            //get agent attributes from db
            agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            //get environment attributes from db
            environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);

            //clear states list
            agentAttributes_lb.Items.Clear();
            // Both lists are cleared so the ticks shown come only from operationalAttributes.
            environmentAttributes_lb.Items.Clear();
            //reload all variables from db
            foreach (Attribute att in agentAttributes)
            {
                Attribute new_att = att;

                //check whether it was already in the list
                bool exists = agentAttributes_lb.Items.Contains(new_att.name);
                if (!exists)
                {
                    CheckBox new_att_cb = new CheckBox();
                    new_att_cb.Tag = new_att.name;
                    new_att_cb.Content = new_att.name; //check wether it was already defined

                    // A linear scan with exact, case-sensitive string equality; the break stops at
                    // the first matching name.
                    foreach (string opatt in operationalAttributes)
                    {
                        string new_opatt = opatt;
                        if (new_att.name.Equals(new_opatt))
                        {
                            // The tick is set before any handler is attached, so restoring saved
                            // selections does not run state_action_op_att_Checked.
                            new_att_cb.IsChecked = true; //check it out
                            break;
                        }
                    }

                    // Handlers are attached only after the initial tick, so only later user
                    // toggles reach them.
                    new_att_cb.AddHandler(ToggleButton.CheckedEvent,
                                          new RoutedEventHandler(state_action_op_att_Checked));
                    new_att_cb.AddHandler(ToggleButton.UncheckedEvent,
                                          new RoutedEventHandler(state_action_op_att_Checked));

                    agentAttributes_lb.Items.Add(new_att_cb);
                }
            }

            //reload all variables from db_key
            foreach (Attribute att_key in environmentalAttributes)
            {
                Attribute new_key = att_key;

                //check whether it was already in the list
                bool exists = environmentAttributes_lb.Items.Contains(new_key.name);
                if (!exists)
                {
                    CheckBox new_att_cb = new CheckBox();
                    new_att_cb.Tag = new_key.name;
                    new_att_cb.Content = new_key.name; //check wether it was already defined

                    // The same tick restore is applied to environment attributes from the same
                    // operationalAttributes list, so one list can tick boxes in both list boxes.
                    foreach (string opatt in operationalAttributes)
                    {
                        string new_opatt = opatt;
                        if (new_key.name.Equals(new_opatt))
                        {
                            // Setting the tick here, before wiring, again keeps the restore from
                            // running the handler.
                            new_att_cb.IsChecked = true; //check it out
                            break;
                        }
                    }

                    // Environment boxes feed the state-action handler, like the agent boxes.
                    new_att_cb.AddHandler(ToggleButton.CheckedEvent,
                                          new RoutedEventHandler(state_action_op_att_Checked));
                    new_att_cb.AddHandler(ToggleButton.UncheckedEvent,
                                          new RoutedEventHandler(state_action_op_att_Checked));

                    environmentAttributes_lb.Items.Add(new_att_cb);
                }
            }
        }

        /// <summary>
        /// Event counterpart of reloadAttributesToStateActionOperationalAttributes. It applies the
        /// same tick restore from operationalAttributes, but wires toggles to event_op_att_Checked.
        /// </summary>
        public void reloadAttributesToEventOperationalAttributes(List<string> operationalAttributes)
        {
            //get agent attributes from db
            agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            //get environment attributes from db
            environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);

            //clear states list
            agentAttributes_lb.Items.Clear();
            // Both boxes are cleared so no check boxes wired to the state-action handler remain.
            environmentAttributes_lb.Items.Clear();
            //reload all variables from db
            foreach (Attribute att in agentAttributes)
            {
                Attribute new_att = att;

                //check whether it was already in the list
                bool exists = agentAttributes_lb.Items.Contains(new_att.name);
                if (!exists)
                {
                    CheckBox new_att_cb = new CheckBox();
                    new_att_cb.Tag = new_att.name;
                    new_att_cb.Content = new_att.name; //check wether it was already defined

                    // The same exact-match scan, stopping at the first name found.
                    foreach (string opatt in operationalAttributes)
                    {
                        string new_opatt = opatt;
                        if (new_att.name.Equals(new_opatt))
                        {
                            // The tick is set before wiring, so the restore does not run
                            // event_op_att_Checked.
                            new_att_cb.IsChecked = true; //check it out
                            break;
                        }
                    }

                    // User toggles on agent boxes reach the event handler from here on.
                    new_att_cb.AddHandler(ToggleButton.CheckedEvent,
                                          new RoutedEventHandler(event_op_att_Checked));
                    new_att_cb.AddHandler(ToggleButton.UncheckedEvent,
                                          new RoutedEventHandler(event_op_att_Checked));

                    agentAttributes_lb.Items.Add(new_att_cb);
                }
            }

            //reload all variables from db_key
            foreach (Attribute att_key in environmentalAttributes)
            {
                Attribute new_key = att_key;

                //check whether it was already in the list
                bool exists = environmentAttributes_lb.Items.Contains(new_key.name);
                if (!exists)
                {
                    CheckBox new_att_cb = new CheckBox();
                    new_att_cb.Tag = new_key.name;
                    new_att_cb.Content = new_key.name; //check wether it was already defined

                    // Environment boxes are ticked from the same list.
                    foreach (string opatt in operationalAttributes)
                    {
                        string new_opatt = opatt;
                        if (new_key.name.Equals(new_opatt))
                        {
                            // Ticking before wiring keeps the initial state silent.
                            new_att_cb.IsChecked = true; //check it out
                            break;
                        }
                    }

                    // Environment boxes also route their toggles to event_op_att_Checked.
                    new_att_cb.AddHandler(ToggleButton.CheckedEvent,
                                          new RoutedEventHandler(event_op_att_Checked));
                    new_att_cb.AddHandler(ToggleButton.UncheckedEvent,
                                          new RoutedEventHandler(event_op_att_Checked));

                    environmentAttributes_lb.Items.Add(new_att_cb);
                }
            }
        }
    }
}
