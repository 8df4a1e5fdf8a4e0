/*
 * Drives the state-machine editing panel from tree selections: picking a state action, state,
 * event or root item loads the matching object from MisUseAnObjectsDB, or starts a blank one for a
 * "new" entry, then fills the name and description boxes and shows only the controls that apply.
 * The agent and environment attribute list boxes are rebuilt from the database on every action or
 * event selection. Their checkboxes are wired to either the action or the event toggle handler, so
 * the same two lists serve both kinds of object. For actions, each tick or untick is written to
 * the database at once rather than on apply. TreeViewItem.Selected is a bubbling routed event and
 * no handler here marks it handled, so a selection also reaches the handlers of enclosing items;
 * the shared is...Selection flags let those outer handlers see that an inner item already handled
 * it, and let the root handler clear them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using Action = PMisuseAn.behaviour.model.Action;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for EmulationEnvironmentWindow.xaml
    /// </summary>
    public partial class EmulationEnvironmentWindow : Window
    {
        /// <summary>
        /// Handles selection of a state action item. The Tag holds two comma-separated parts,
        /// action then owning state: a tag of "new,Idle" gives stateActionName "new" and stateName
        /// "Idle" and opens a blank action for Idle, while any other first part is looked up as a
        /// stored action of that state. The tag must contain a comma, since items[1] is read
        /// unconditionally.
        /// </summary>
        private void state_action_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            // Raised first so that, if this item sits inside a state item, the state handler
            // reached next by the bubbling event skips its own work and clears this flag.
            isStateActionSelection = true;
            TreeViewItem selected_tv = (TreeViewItem)sender;
            String selected_tv_tag = (String)selected_tv.Tag;
            String[] items = selected_tv_tag.Split(',');
            String stateActionName = items[0];
            String stateName = items[1];
            // stateName_ is the state that later attribute toggles and the duplicate check use, so
            // it must be set before any checkbox is clicked.
            stateName_ = stateName;
            if (stateActionName.Equals("new"))
            {
                isStateActionUpdate = false;
                // Clearing the cache makes existingStateAction reload the state's actions from the
                // database on its next call, so the duplicate check for this new action sees
                // actions stored since any earlier load.
                allExistingStateActions = null;
                newAction = new Action();
                // Rebuilds both attribute lists with every box unticked and wired to the action
                // toggle handler, matching a new Action that holds no attributes yet.
                loadAttributesToStateActionOperationalAttributes();
                newAction.machineName = source_agent.assignedMachine.machineName;
                newAction.stateName = stateName;
                newAction.clusterName = MainWindow.clusterName;
                // The name box is editable only for a new action, because the toggle handler reads
                // the name from it to address the action in its database calls.
                new_ent_name_tb.Text = "";
                new_ent_name_tb.IsReadOnly = false;
                new_ent_desc_tb.Text = "";
                state_action_apply_b.Visibility = Visibility.Visible;
                state_action_update_b.Visibility = Visibility.Hidden;
                state_action_delete_b.Visibility = Visibility.Hidden;
            }
            else
            {
                isStateActionUpdate = true;
                // Returns the stored action or null; on null the form fields and buttons keep
                // whatever the previous selection left, and only the layout below is applied.
                newAction = MisUseAnObjectsDB.loadStateActionDB(stateActionName, stateName, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                if (newAction != null)
                {
                    // Ticks the attributes this action already holds; the ticks are set before
                    // handlers are attached, so restoring them writes nothing back.
                    reloadAttributesToStateActionOperationalAttributes(newAction.operationalAttributes_);
                    new_ent_name_tb.Text = newAction.name;
                    // Read-only in update mode so that toggles keep addressing the stored action
                    // by its existing name.
                    new_ent_name_tb.IsReadOnly = true;
                    new_ent_desc_tb.Text = newAction.description;
                    state_action_apply_b.Visibility = Visibility.Hidden;
                    state_action_update_b.Visibility = Visibility.Visible;
                    state_action_delete_b.Visibility = Visibility.Visible;
                }
            }
            //* arrange all events, states and transitions settings
            new_ent_name_tb.Visibility = Visibility.Visible;
            new_ent_Name_l.Visibility = Visibility.Visible;
            apply_new_event_b.Visibility = Visibility.Hidden;
            new_ent_desc_tb.Visibility = Visibility.Visible;
            new_event_ppties_gb.Visibility = Visibility.Hidden;
            desc_l.Visibility = Visibility.Visible;
            update_event_b.Visibility = Visibility.Hidden;
            delete_event_b.Visibility = Visibility.Hidden;
            define_state_b.Visibility = Visibility.Hidden;
            delete_state_b.Visibility = Visibility.Hidden;
            update_state_b.Visibility = Visibility.Hidden;
            // Of the property groups only the operational attribute box is shown for an action;
            // event properties, transition policies and both callable checkboxes stay hidden.
            operational_atts_gb.Visibility = Visibility.Visible;
            transitionPolicies_gb.Visibility = Visibility.Hidden;
            update_new_state_transition_b.Visibility = Visibility.Hidden;
            apply_new_state_transition_b.Visibility = Visibility.Hidden;
            start_state_l.Visibility = Visibility.Hidden;
            start_state_cb.Visibility = Visibility.Hidden;
            ass_event_l.Visibility = Visibility.Hidden;
            associated_event_cb.Visibility = Visibility.Hidden;
            end_state_l.Visibility = Visibility.Hidden;
            end_state_cb.Visibility = Visibility.Hidden;
            delete_state_transition_b.Visibility = Visibility.Hidden;
            isCallableState_cb.Visibility = Visibility.Hidden;
            isCallableTransition_cb.Visibility = Visibility.Hidden;
            
        }
                
        /// <summary>
        /// Handles selection of a state item, and also receives selections bubbling up from items
        /// nested inside it. When isStateActionSelection is set, the action handler has already
        /// arranged the panel, so this handler only clears the flag; otherwise an empty Tag opens a
        /// blank state and any other Tag is read as the name of a stored state.
        /// </summary>
        private void state_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem selected_tv = (TreeViewItem)sender;
            // Recorded before the flag check, so it is updated whether the selection started here
            // or bubbled up from a nested item.
            stateActionSelected_tv = selected_tv;
            // Tells the root handler that a handler below it already ran for this selection, so
            // the root leaves the panel alone and resets the flags.
            isStateSelection = true;
            if (!isStateActionSelection)
            {
                String state_tag = (String)selected_tv.Tag;
                if (state_tag.Equals(""))
                {
                    isStateUpdate = false;
                    // All states of the machine are cached for this new-state session; the new
                    // State takes the machine and cluster of the source agent's assigned machine.
                    allExistingStates = MisUseAnObjectsDB.loadAllStates(source_agent.assignedMachine.machineName, MainWindow.clusterName);
                    newState = new State();
                    newState.machineName = source_agent.assignedMachine.machineName;
                    newState.clusterName = MainWindow.clusterName;
                    new_ent_name_tb.Text = "";
                    new_ent_name_tb.IsReadOnly = false;
                    new_ent_desc_tb.Text = "";
                    define_state_b.Visibility = Visibility.Visible;
                    delete_state_b.Visibility = Visibility.Hidden;
                    update_state_b.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Null when no stored state matches; the fields then keep their previous
                    // contents while the layout below still applies.
                    newState = MisUseAnObjectsDB.loadStateDB(state_tag, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                    if (newState != null)
                    {
                        isStateUpdate = true;
                        new_ent_name_tb.Text = newState.name;
                        new_ent_name_tb.IsReadOnly = true;
                        new_ent_desc_tb.Text = newState.description;
                        // The callable checkbox mirrors the stored flag; it is the only callable
                        // box shown for a state.
                        if (newState.isCallable)
                            isCallableState_cb.IsChecked = true;
                        else
                            isCallableState_cb.IsChecked = false;
                        define_state_b.Visibility = Visibility.Hidden;
                        delete_state_b.Visibility = Visibility.Visible;
                        update_state_b.Visibility = Visibility.Visible;
                    }
                }
                //* arrange all events, states and transitions settings
                new_ent_name_tb.Visibility = Visibility.Visible;
                new_ent_Name_l.Visibility = Visibility.Visible;
                apply_new_event_b.Visibility = Visibility.Hidden;
                new_ent_desc_tb.Visibility = Visibility.Visible;
                new_event_ppties_gb.Visibility = Visibility.Hidden;
                desc_l.Visibility = Visibility.Visible;
                update_event_b.Visibility = Visibility.Hidden;
                delete_event_b.Visibility = Visibility.Hidden;                
                // Attribute lists are hidden for states, so checkboxes left from an earlier action
                // or event selection cannot be toggled while a state is shown.
                operational_atts_gb.Visibility = Visibility.Hidden;
                state_action_apply_b.Visibility = Visibility.Hidden;
                state_action_update_b.Visibility = Visibility.Hidden;
                state_action_delete_b.Visibility = Visibility.Hidden;                
                transitionPolicies_gb.Visibility = Visibility.Hidden;
                update_new_state_transition_b.Visibility = Visibility.Hidden;
                apply_new_state_transition_b.Visibility = Visibility.Hidden;
                start_state_l.Visibility = Visibility.Hidden;
                start_state_cb.Visibility = Visibility.Hidden;
                ass_event_l.Visibility = Visibility.Hidden;
                associated_event_cb.Visibility = Visibility.Hidden;
                end_state_l.Visibility = Visibility.Hidden;
                end_state_cb.Visibility = Visibility.Hidden;
                delete_state_transition_b.Visibility = Visibility.Hidden;
                isCallableState_cb.Visibility = Visibility.Visible;
                isCallableTransition_cb.Visibility = Visibility.Hidden;
            }
            else
            {
                // The selection came from a nested action item; clearing the flag here lets the
                // next direct state selection run normally.
                isStateActionSelection = false;
            }            
        }

        /// <summary>
        /// Rebuilds both attribute list boxes from the cluster's agent and environment attributes
        /// and ticks each name found in operationalAttributes. Matching uses case-sensitive
        /// String.Equals, so saved names that are not among the cluster attributes are simply not
        /// shown. An empty list leaves every box unticked.
        /// </summary>
        public void reloadAttributesToStateActionOperationalAttributes(List<String> operationalAttributes)
        {
            // Both attribute lists are reloaded from the database on every call, replacing the
            // shared agentAttributes and environmentalAttributes fields.
            agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);
            // The list boxes are shared with the event editor, so clearing them drops checkboxes
            // wired to the event handler before new ones are bound to the action handler.
            agentAttributes_lb.Items.Clear();
            environmentAttributes_lb.Items.Clear();
            foreach (Attribute agentAtt in agentAttributes)
            {
                bool exists = agentAttributes_lb.Items.Contains(agentAtt.name);
                if (!exists)
                {
                    CheckBox currentAttribute = new CheckBox();
                    currentAttribute.Tag = agentAtt.name;
                    currentAttribute.Content = agentAtt.name;
                    // The inner loop stops at the first match; with n attributes and m saved names
                    // this is at most n times m comparisons.
                    foreach (String selectedAtt in operationalAttributes)
                    {
                        if (agentAtt.name.Equals(selectedAtt))
                        {
                            currentAttribute.IsChecked = true;
                            break;
                        }
                    }
                    // Handlers are attached only after IsChecked is set, so ticking a saved
                    // attribute here does not raise state_action_op_att_Checked or write to the
                    // database. Checked and Unchecked both go to the same handler, which decides
                    // by the action's own list rather than by the box state.
                    currentAttribute.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(state_action_op_att_Checked));
                    currentAttribute.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(state_action_op_att_Checked));
                    agentAttributes_lb.Items.Add(currentAttribute);
                }
            }
            // Environment attributes get the same treatment as agent attributes, filling the
            // second list box.
            foreach (Attribute envAtt in environmentalAttributes)
            {
                bool exists = environmentAttributes_lb.Items.Contains(envAtt.name);
                if (!exists)
                {
                    CheckBox currentAttribute = new CheckBox();
                    currentAttribute.Tag = envAtt.name;
                    currentAttribute.Content = envAtt.name;
                    foreach (String selectedAtt in operationalAttributes)
                    {
                        if (envAtt.name.Equals(selectedAtt))
                        {
                            currentAttribute.IsChecked = true;
                            break;
                        }
                    }
                    currentAttribute.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(state_action_op_att_Checked));
                    currentAttribute.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(state_action_op_att_Checked));
                    environmentAttributes_lb.Items.Add(currentAttribute);
                }

            }
        }

        /// <summary>
        /// Loader for a new action: rebuilds both lists from the database with every box unticked
        /// and wired to the action toggle handler.
        /// </summary>
        public void loadAttributesToStateActionOperationalAttributes()
        {
            List<String> selectedAgentAttributes = new List<String>();
            List<String> selectedEnvAttributes = new List<String>();
            List<String> selectedAttributes = new List<String>();
            // The attribute fields are replaced from the database, as in the reload variant.
            agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);
            agentAttributes_lb.Items.Clear();
            environmentAttributes_lb.Items.Clear();
            foreach (Attribute agentAtt in agentAttributes)
            {
                selectedAgentAttributes.Add(agentAtt.name);
                bool exists = agentAttributes_lb.Items.Contains(agentAtt.name);
                if (!exists)
                {
                    CheckBox currentAttribute = new CheckBox();
                    currentAttribute.Tag = agentAtt.name;
                    currentAttribute.Content = agentAtt.name;
                    // Boxes start unticked, so the first click on any box raises Checked and the
                    // handler adds that attribute.
                    currentAttribute.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(state_action_op_att_Checked));
                    currentAttribute.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(state_action_op_att_Checked));
                    agentAttributes_lb.Items.Add(currentAttribute);
                }
            }
            foreach (Attribute envAtt in environmentalAttributes)
            {
                selectedEnvAttributes.Add(envAtt.name);
                bool exists = environmentAttributes_lb.Items.Contains(envAtt.name);
                if (!exists)
                {
                    CheckBox currentAttribute = new CheckBox();
                    currentAttribute.Tag = envAtt.name;
                    currentAttribute.Content = envAtt.name;
                    currentAttribute.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(state_action_op_att_Checked));
                    currentAttribute.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(state_action_op_att_Checked));
                    environmentAttributes_lb.Items.Add(currentAttribute);
                }

            }

        }

        /// <summary>
        /// Handles both ticking and unticking of an action's attribute checkbox and stores the
        /// change immediately. It validates the name typed in new_ent_name_tb and creates the
        /// Action if none is held. It then toggles: if the action already lists the attribute, the
        /// attribute is removed from the object and the database; otherwise it is added to both.
        /// The decision rests on the action's list, not on the box's IsChecked value, so the two
        /// agree only while every change goes through here.
        /// </summary>
        private void state_action_op_att_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox att_selected = (CheckBox)sender;
            String selectedAtt = (String)att_selected.Tag;
            //* get new action name    
            String actionName = new_ent_name_tb.Text;
            // Trimming makes a whitespace-only name such as "  \r\n" count as empty, which leads
            // to the null-name message below.
            actionName = actionName.Trim();
            actionName = actionName.TrimEnd(new char[] { '\n' });
            actionName = actionName.TrimEnd(new char[] { '\r' });
            //* check whether or not the actionname is empty string
            if (actionName.Count() == 0)
            {
                MessageBoxResult result = MessageBox.Show(this, "NULL action name...", "error", MessageBoxButton.OK, MessageBoxImage.Information);
                // The box is forced off so it does not show an attribute that was not stored.
                att_selected.IsChecked = false;
                return;
            }
            //* check whether or not the action exist
            if (!isStateActionUpdate)
            {
                // Only new actions are checked for duplicates, because in update mode the
                // read-only name box holds the stored action's own name. The list is cached on
                // first load, before this handler stores anything, so the new action's own saved
                // attributes do not make later toggles for it report a conflict.
                bool existAction = existingStateAction(stateName_, actionName);
                if (existAction)
                {
                    MessageBoxResult result = MessageBox.Show(this, actionName + " action already exist...", "Conflict", MessageBoxButton.OK, MessageBoxImage.Information);
                    att_selected.IsChecked = false;
                    return;
                }
            }
            //* get the new action            
            if (newAction == null)
            {
                // Reached when the lookup for a selected action returned null; a blank Action
                // bound to the current machine, state and cluster lets the toggle proceed.
                newAction = new Action();
                newAction.machineName = source_agent.assignedMachine.machineName;
                newAction.stateName = stateName_;
                newAction.clusterName = MainWindow.clusterName;
            }
            // The name is copied from the box on every toggle, so in new mode, editing the name
            // between clicks changes which action later database calls address.
            newAction.name = actionName;
            //* check whether checked or not              
            bool chk = newAction.operationalAttributes_.Contains(selectedAtt);
            if (chk) //* whether is checked
            {
                // Removal updates the in-memory action first, then deletes the stored attribute
                // identified by machine, state, action name, attribute and cluster.
                newAction.removeOperationalAttribute(selectedAtt);
                //* remove the selected attribute
                MisUseAnObjectsDB.deleteStateActionOperationalAttributeDB(source_agent.assignedMachine.machineName, stateName_, actionName, selectedAtt, MainWindow.clusterName);
            }
            else //* not yet checked
            {
                // Adding goes to the object first, then to the database with the whole Action and
                // the attribute name.
                newAction.addOperationalAttribute(selectedAtt);
                //* save the newly selected  
                MisUseAnObjectsDB.addStateActionOperationalAttributeDB(newAction, selectedAtt, MainWindow.clusterName);
            }
        }

        /// <summary>
        /// Reports whether stateName already has an action named actionName, by exact
        /// case-sensitive match. The list is loaded once and reused until the action selection
        /// handler resets it to null, so actions stored after that load are not seen. An empty list
        /// yields false.
        /// </summary>
        private bool existingStateAction(String stateName, String actionName)
        {
            bool exist = false;
            if (allExistingStateActions == null)
            {
                allExistingStateActions = MisUseAnObjectsDB.loadAllStateActions(source_agent.assignedMachine.machineName, stateName, MainWindow.clusterName);
            }
            foreach (Action elt in allExistingStateActions)
            {
                if (elt.name.Equals(actionName))
                {
                    exist = true;
                    break;
                }
            }
            return exist;
        }

        /// <summary>
        /// Root-group handlers only raise their flag; the state machine root handler reads it as
        /// the selection bubbles up and then clears it.
        /// </summary>
        private void events_root_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            isEventRootSelection = true;
        }

        /// <summary>
        /// Same flag pattern as the events root, for the states group.
        /// </summary>
        private void states_root_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            isStateRootSelection = true;
        }
                
        /// <summary>
        /// Same flag pattern again, for the transitions group.
        /// </summary>
        private void transitions_root_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            isTransitionRootSelection = true;
        }

        /// <summary>
        /// Runs for the state machine root item and for every selection that bubbles up to it. With
        /// no flag raised, the selection was made on the root itself, and a Tag of "root" hides
        /// every editor control. With any flag raised, a handler below has already arranged the
        /// panel, and all seven flags are cleared so the next selection starts clean.
        /// </summary>
        private void state_machine_root_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            TreeViewItem selected_tv = (TreeViewItem)sender;
            String root = (String)selected_tv.Tag;
            if (!isStateActionSelection && !isStateSelection && !isTransitionSelection && !isEventSelection && !isEventRootSelection && !isStateRootSelection && !isTransitionRootSelection)
            {
                // A root Tag other than "root" leaves the panel unchanged.
                if (root.Equals("root"))
                {
                    new_ent_name_tb.Visibility = Visibility.Hidden;
                    new_ent_Name_l.Visibility = Visibility.Hidden;
                    apply_new_event_b.Visibility = Visibility.Hidden;
                    new_ent_desc_tb.Visibility = Visibility.Hidden;
                    new_event_ppties_gb.Visibility = Visibility.Hidden;
                    desc_l.Visibility = Visibility.Hidden;
                    update_event_b.Visibility = Visibility.Hidden;
                    delete_event_b.Visibility = Visibility.Hidden;
                    define_state_b.Visibility = Visibility.Hidden;
                    delete_state_b.Visibility = Visibility.Hidden;
                    update_state_b.Visibility = Visibility.Hidden;
                    operational_atts_gb.Visibility = Visibility.Hidden;
                    state_action_apply_b.Visibility = Visibility.Hidden;
                    state_action_update_b.Visibility = Visibility.Hidden;
                    state_action_delete_b.Visibility = Visibility.Hidden;
                    transitionPolicies_gb.Visibility = Visibility.Hidden;
                    update_new_state_transition_b.Visibility = Visibility.Hidden;
                    apply_new_state_transition_b.Visibility = Visibility.Hidden;
                    start_state_l.Visibility = Visibility.Hidden;
                    start_state_cb.Visibility = Visibility.Hidden;
                    ass_event_l.Visibility = Visibility.Hidden;
                    associated_event_cb.Visibility = Visibility.Hidden;
                    end_state_l.Visibility = Visibility.Hidden;
                    end_state_cb.Visibility = Visibility.Hidden;
                    delete_state_transition_b.Visibility = Visibility.Hidden;
                    isCallableState_cb.Visibility = Visibility.Hidden;
                    isCallableTransition_cb.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // Clearing every flag, not just the one that was set, keeps a stale flag from a
                // previous selection from suppressing the next root or state handling.
                isStateActionSelection = false;
                isStateSelection = false;
                isEventSelection = false;
                isTransitionSelection = false;
                isTransitionRootSelection = false;
                isStateRootSelection = false;
                isEventRootSelection = false;
            }           
        }

        /// <summary>
        /// Rebuilds the events group from machine.events. It adds a "New.." entry first, whose
        /// empty Tag puts event_TreeViewItem_Selected into create mode, then one item per event
        /// with the event name as both header and Tag, which that handler uses to load the stored
        /// event. Every item is wired to the same selection handler.
        /// </summary>
        private void loadEvents(StateMachine machine)
        {
            events.Items.Clear();
            //* add New events
            TreeViewItem newEvent = new TreeViewItem();
            newEvent.Header = "New..     ";
            newEvent.Tag = "";
            newEvent.FontStyle = FontStyles.Italic;
            newEvent.Foreground = Brushes.Blue;
            newEvent.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(event_TreeViewItem_Selected));
            events.Items.Add(newEvent);
            foreach (Event elt in machine.events)
            {
                if (!events.Items.Contains(elt.name))
                {
                    TreeViewItem newEvent_ = new TreeViewItem();
                    newEvent_.Header = elt.name;
                    newEvent_.Tag = elt.name;
                    newEvent_.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(event_TreeViewItem_Selected));
                    events.Items.Add(newEvent_);
                }
            }
        }

        /// <summary>
        /// Handles selection of an event item. An empty Tag starts a new Event for the source
        /// agent's machine with cleared name, description, attributes and triggers. Any other Tag
        /// loads the stored event of that name, fills the form from it and switches to the update
        /// and delete buttons. Either way the event property and attribute groups are shown and the
        /// state and transition controls are hidden.
        /// </summary>
        private void event_TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            isEventSelection = true;
            TreeViewItem selected_tv = (TreeViewItem)sender;
            String event_tag = (String)selected_tv.Tag;
            if (event_tag.Equals(""))
            {
                isEventUpdate = false;
                // All events of the machine are cached in allExisitngEvents for this new-event
                // session.
                allExisitngEvents = MisUseAnObjectsDB.loadAllEvents(source_agent.assignedMachine.machineName, MainWindow.clusterName);
                newEvent = new Event();
                newEvent.machineName = source_agent.assignedMachine.machineName;
                newEvent.clusterName = MainWindow.clusterName;
                new_ent_name_tb.Text = "";
                new_ent_name_tb.IsReadOnly = false;
                new_ent_desc_tb.Text = "";
                loadAttributesToEventOperationalAttributes();
                // loadingTriggers is held true only while the four trigger boxes are set from
                // code, and is lowered right after.
                loadingTriggers = true;
                time_event_cb.IsChecked = false;
                call_event_cb.IsChecked = false;
                signal_event_cb.IsChecked = false;
                change_event_cb.IsChecked = false;
                loadingTriggers = false;
                apply_new_event_b.Visibility = Visibility.Visible;
                update_event_b.Visibility = Visibility.Hidden;
                delete_event_b.Visibility = Visibility.Hidden;
            }
            else
            {
                // Null when no event matches; the form then keeps the previous selection's
                // contents while the layout below still applies.
                newEvent = MisUseAnObjectsDB.loadEventDB(event_tag, source_agent.assignedMachine.machineName, MainWindow.clusterName);
                if (newEvent != null)
                {
                    isEventUpdate = true;
                    new_ent_name_tb.Text = newEvent.name;
                    new_ent_name_tb.IsReadOnly = true;
                    new_ent_desc_tb.Text = newEvent.description;
                    // Ticks the saved attributes before wiring the event toggle handler, so
                    // loading writes nothing back.
                    reloadAttributesToEventOperationalAttributes(newEvent.operationalAttributes_);
                    // Only the exact string "request" selects the request button; any other type
                    // selects response.
                    if (newEvent.type.Equals("request"))
                        request_event_rb.IsChecked = true;
                    else
                        response_event_rb.IsChecked = true;
                    loadingTriggers = true;
                    // All four boxes are cleared first so triggers from a previously shown event
                    // do not remain; each stored trigger then ticks its own box.
                    time_event_cb.IsChecked = false;
                    call_event_cb.IsChecked = false;
                    signal_event_cb.IsChecked = false;
                    change_event_cb.IsChecked = false;
                    foreach (String elt in newEvent.triggers)
                    {
                        // The recognised trigger names are "timed", "call", "signal" and "change";
                        // any other string is ignored, and a repeated name just ticks the same box
                        // again.
                        if (elt.Equals("timed"))
                            time_event_cb.IsChecked = true;
                        else if (elt.Equals("call"))
                            call_event_cb.IsChecked = true;
                        else if (elt.Equals("signal"))
                            signal_event_cb.IsChecked = true;
                        else if (elt.Equals("change"))
                            change_event_cb.IsChecked = true;
                    }
                    loadingTriggers = false;
                    apply_new_event_b.Visibility = Visibility.Hidden;
                    update_event_b.Visibility = Visibility.Visible;
                    delete_event_b.Visibility = Visibility.Visible;
                }
            }
            //* arrange all events, states and transitions settings
            new_ent_name_tb.Visibility = Visibility.Visible;
            new_ent_Name_l.Visibility = Visibility.Visible;
            new_ent_desc_tb.Visibility = Visibility.Visible;
            // Unlike actions, events show the property group with type and triggers as well as the
            // attribute group.
            new_event_ppties_gb.Visibility = Visibility.Visible;
            desc_l.Visibility = Visibility.Visible;
            define_state_b.Visibility = Visibility.Hidden;
            update_state_b.Visibility = Visibility.Hidden;
            delete_state_b.Visibility = Visibility.Hidden;            
            operational_atts_gb.Visibility = Visibility.Visible;
            state_action_apply_b.Visibility = Visibility.Hidden;
            state_action_update_b.Visibility = Visibility.Hidden;
            state_action_delete_b.Visibility = Visibility.Hidden;
            transitionPolicies_gb.Visibility = Visibility.Hidden;
            update_new_state_transition_b.Visibility = Visibility.Hidden;
            apply_new_state_transition_b.Visibility = Visibility.Hidden;
            start_state_l.Visibility = Visibility.Hidden;
            start_state_cb.Visibility = Visibility.Hidden;
            ass_event_l.Visibility = Visibility.Hidden;
            associated_event_cb.Visibility = Visibility.Hidden;
            end_state_l.Visibility = Visibility.Hidden;
            end_state_cb.Visibility = Visibility.Hidden;
            delete_state_transition_b.Visibility = Visibility.Hidden;
            isCallableState_cb.Visibility = Visibility.Hidden;
            isCallableTransition_cb.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Event counterpart of reloadAttributesToStateActionOperationalAttributes. It does the
        /// same database rebuild and case-sensitive ticking of saved names, but wires the
        /// checkboxes to event_op_att_Checked.
        /// </summary>
        public void reloadAttributesToEventOperationalAttributes(List<String> operationalAttributes)
        {
            agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);
            agentAttributes_lb.Items.Clear();
            environmentAttributes_lb.Items.Clear();
            foreach (Attribute agentAtt in agentAttributes)
            {
                bool exists = agentAttributes_lb.Items.Contains(agentAtt.name);
                if (!exists)
                {
                    CheckBox currentAttribute = new CheckBox();
                    currentAttribute.Tag = agentAtt.name;
                    currentAttribute.Content = agentAtt.name;
                    foreach (String selectedAtt in operationalAttributes)
                    {
                        if (agentAtt.name.Equals(selectedAtt))
                        {
                            currentAttribute.IsChecked = true;
                            break;
                        }
                    }
                    // Attached after the saved ticks are applied, so restoring them does not raise
                    // the event toggle handler.
                    currentAttribute.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(event_op_att_Checked));
                    currentAttribute.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(event_op_att_Checked));
                    agentAttributes_lb.Items.Add(currentAttribute);
                }
            }
            foreach (Attribute envAtt in environmentalAttributes)
            {
                bool exists = environmentAttributes_lb.Items.Contains(envAtt.name);
                if (!exists)
                {
                    CheckBox currentAttribute = new CheckBox();
                    currentAttribute.Tag = envAtt.name;
                    currentAttribute.Content = envAtt.name;
                    foreach (String selectedAtt in operationalAttributes)
                    {
                        if (envAtt.name.Equals(selectedAtt))
                        {
                            currentAttribute.IsChecked = true;
                            break;
                        }
                    }
                    currentAttribute.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(event_op_att_Checked));
                    currentAttribute.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(event_op_att_Checked));
                    environmentAttributes_lb.Items.Add(currentAttribute);
                }
               
            }
        }

        /// <summary>
        /// Event counterpart of the blank action loader, used when a new event is started: every
        /// box unticked and wired to event_op_att_Checked.
        /// </summary>
        public void loadAttributesToEventOperationalAttributes()
        {
            List<String> selectedAgentAttributes = new List<String>();
            List<String> selectedEnvAttributes = new List<String>();
            List<String> selectedAttributes = new List<String>();
            agentAttributes = MisUseAnObjectsDB.loadAgentAttributes(MainWindow.clusterName);
            environmentalAttributes = MisUseAnObjectsDB.loadEnvironmentAttributes(MainWindow.clusterName);
            // Clearing drops any checkboxes bound to the action handler by an earlier action
            // selection.
            agentAttributes_lb.Items.Clear();
            environmentAttributes_lb.Items.Clear();
            foreach (Attribute agentAtt in agentAttributes)
            {
                selectedAgentAttributes.Add(agentAtt.name);
                bool exists = agentAttributes_lb.Items.Contains(agentAtt.name);
                if (!exists)
                {
                    CheckBox currentAttribute = new CheckBox();
                    currentAttribute.Tag = agentAtt.name;
                    currentAttribute.Content = agentAtt.name;
                    currentAttribute.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(event_op_att_Checked));
                    currentAttribute.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(event_op_att_Checked));
                    agentAttributes_lb.Items.Add(currentAttribute);
                }                
            }
            foreach (Attribute envAtt in environmentalAttributes)
            {
                selectedEnvAttributes.Add(envAtt.name);
                bool exists = environmentAttributes_lb.Items.Contains(envAtt.name);
                if (!exists)
                {
                    CheckBox currentAttribute = new CheckBox();
                    currentAttribute.Tag = envAtt.name;
                    currentAttribute.Content = envAtt.name;
                    currentAttribute.AddHandler(CheckBox.CheckedEvent, new RoutedEventHandler(event_op_att_Checked));
                    currentAttribute.AddHandler(CheckBox.UncheckedEvent, new RoutedEventHandler(event_op_att_Checked));                                        
                    environmentAttributes_lb.Items.Add(currentAttribute);
                }
                
            }
        }
    }
}
