/*
 * Builds and edits the lists of a state machine editing window. It fills the transitions tree with
 * per-transition context menus, fills the events tree and the state/event combo boxes, and handles
 * the event editing panel. The checkbox handlers collect triggers and operational attributes on
 * the pending `newEvent` or `newAction`, creating either one on first use. The apply, update and
 * delete buttons then commit `newEvent` to `machine_` and save the whole machine with
 * `MisUseAnObjectsDB.addStateMachineDB`. After that they start a fresh pending event, clear the
 * inputs and collapse every editing control. Programmatic unchecking of trigger boxes is bracketed
 * by `loadingTriggers`, so the trigger handler does not count those changes as user toggles.
 */
using Microsoft.Win32;
using PMisuseAn.behaviour.model;
using PMisuseAn.io;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.Msagl.Core.Geometry;
using Microsoft.Msagl.Core.Geometry.Curves;
using Microsoft.Msagl.Core.Layout;
using Microsoft.Msagl.Drawing;
using Microsoft.Msagl.Layout.Incremental;
using Microsoft.Msagl.Layout.Layered;
using Action = PMisuseAn.behaviour.model.Action;

namespace PMisuseAn
{
    /// <summary>
    /// Interaction logic for AddStateMachineWindow.xaml
    /// </summary>
    public partial class AddStateMachineWindow : Window
    {
        


        /// <summary>
        /// Rebuilds the transitions tree from the given machine. The list is cleared first, so
        /// repeated calls do not pile up entries. A "New.." entry tagged "new" goes on top, then
        /// one entry per transition in the machine's own order. Each entry and both of its menu
        /// items carry the same comma-joined tag. The selection and menu handlers receive that tag
        /// to identify the transition.
        /// </summary>
        private void loadTransitions(StateMachine machine) {
            this.transitions.Items.Clear();
            TreeViewItem new_transition_H = new TreeViewItem();
            new_transition_H.Header = "New..   ";
            new_transition_H.FontStyle = FontStyles.Italic;
            new_transition_H.Foreground = Brushes.Blue;
            new_transition_H.Tag = "new";
            new_transition_H.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));
            this.transitions.Items.Add(new_transition_H);
            foreach (Transition trs in machine.transitions)
            {
                // The tag joins five fields with commas. For example, transition "t1" of machine
                // "m" from "s1" to "s2" on event "e" gives "t1,m,s1,s2,e".
                string transNameTag = trs.transitionName + "," +
                    trs.machineName + "," + trs.startState + "," + trs.endState + "," +
                    trs.associatedEevent;
                // For the same example the visible header is "t1(s1,s2,e)". It shows the name and
                // endpoints but not the machine name.
                string trans = trs.transitionName + "(" + trs.startState + "," +
                    trs.endState + "," + trs.associatedEevent + ")";
             
                if (!this.transitions.Items.Contains(trans)) {
                    TreeViewItem transItem = new TreeViewItem();
                    transItem.Header = trans;
                    transItem.Tag = transNameTag;
                    // The same selection handler serves the "New.." entry, so the handler tells
                    // them apart by Tag: "new" for the placeholder and the comma-joined tag
                    // otherwise.
                    transItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));
                    // check to show if it is a misuse point ...
                    if (trs.isMisusePoint == true)
                        transItem.Background = Brushes.OrangeRed;

                    // check to show if it has mitigations references...
                    MitigationReferences refs = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(trs.transitionName, machineName_, MainWindow.clusterName);
                    // This runs after the misuse-point colouring, so a transition with stored
                    // mitigation references is shown green even when it is also a misuse point.
                    // Red appears only for misuse points without references. The references are
                    // looked up by transition name, the window's `machineName_` and the current
                    // cluster.
                    if (refs.isEmpty != true)
                        transItem.Background = Brushes.Green;

                   
                    // adding context menus 
                    ContextMenu trtrMcRefCTM = new ContextMenu();
                    trtrMcRefCTM.Height = 60;
                    trtrMcRefCTM.Width = 150;

                    MenuItem trs_misuse_point = new MenuItem();
                    trs_misuse_point.Header = "misuse point";
                    trs_misuse_point.Tag = transNameTag;
                    // `IsChecked` is set before the Checked handler is attached on the next line.
                    // Because of that, building the menu does not call
                    // `misuse_point_transition_clicked`. Attaching first would fire it for every
                    // misuse point on every reload.
                    if(trs.isMisusePoint==true)trs_misuse_point.IsChecked = true;
                    trs_misuse_point.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                    // Checked and Unchecked both route to one handler, so that handler must read
                    // `IsChecked` or the model to know which way the toggle went.
                    trs_misuse_point.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                    trs_misuse_point.HorizontalAlignment = HorizontalAlignment.Left;
                    trs_misuse_point.HorizontalContentAlignment = HorizontalAlignment.Right;
                    trs_misuse_point.FontSize = 10;
                    // `IsCheckable` lets a click flip the check mark itself, which is what raises
                    // the Checked/Unchecked events wired above.
                    trs_misuse_point.IsCheckable = true;
                    MenuItem trs_mitigation_references = new MenuItem();
                    trs_mitigation_references.Header = "Mitigation references";
                    trs_mitigation_references.Tag = transNameTag;
                    // The mitigation references item can only be used on a transition already
                    // marked as a misuse point. For any other transition it is greyed out.
                    if (trs.isMisusePoint == false) trs_mitigation_references.IsEnabled = false;
                    // As with the misuse-point item, the checked state comes from the stored
                    // references before the handlers are attached, so initial setup does not call
                    // `mitigation_references_transition_clicked`.
                    if (refs.isEmpty != true) trs_mitigation_references.IsChecked = true;
                                trs_mitigation_references.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                                trs_mitigation_references.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                                trs_mitigation_references.HorizontalAlignment = HorizontalAlignment.Left;
                                trs_mitigation_references.HorizontalContentAlignment = HorizontalAlignment.Right;
                                trs_mitigation_references.FontSize = 10;
                                trs_mitigation_references.IsCheckable = true;
                                
                                trtrMcRefCTM.Items.Add(trs_misuse_point);
                                trtrMcRefCTM.Items.Add(trs_mitigation_references);
                                // Each transition gets its own menu instance, so the two menu
                                // items' tags always match this entry.
                                transItem.ContextMenu = trtrMcRefCTM;
                
                                this.transitions.Items.Add(transItem);
                }
            }
        }


        /// <summary>
        /// Does the same rebuild as the overload above, but reads the window's `machine_`. It also
        /// stores that machine's transition list in `allExistingStateTransitions`. A null list
        /// leaves only the "New.." entry in the tree.
        /// </summary>
        private void loadTransitions()
        {
            this.transitions.Items.Clear();
            TreeViewItem new_transition_H = new TreeViewItem();
            new_transition_H.Header = "New..   ";
            new_transition_H.FontStyle = FontStyles.Italic;
            new_transition_H.Foreground = Brushes.Blue;
            new_transition_H.Tag = "new";
            new_transition_H.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));
            this.transitions.Items.Add(new_transition_H);
            // This cached reference is refreshed on every reload, so other code reading
            // `allExistingStateTransitions` sees the list `machine_` currently holds.
            allExistingStateTransitions = machine_.transitions;
            if (allExistingStateTransitions != null) {
                foreach (Transition trs in allExistingStateTransitions)
                {
                    string transNameTag = trs.transitionName + "," + 
                        trs.machineName + "," + trs.startState + "," + trs.endState + "," +
                        trs.associatedEevent;
                    // The header takes the form name(start,end,event), for example "t1(s1,s2,e)".
                    // The tag built above carries the machine name in addition.
                    string trans = trs.transitionName + "(" + trs.startState + "," +
                        trs.endState + "," + trs.associatedEevent + ")";

                    if (!this.transitions.Items.Contains(trans))
                    {
                        TreeViewItem transItem = new TreeViewItem();
                        transItem.Header = trans;
                        transItem.Tag = transNameTag;
                        transItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(transition_TreeViewItem_Selected));
                        // check to show if it is a misuse point ...
                        if (trs.isMisusePoint == true)
                            transItem.Background = Brushes.OrangeRed;

                        // check to show if it has mitigations references...
                        MitigationReferences refs = MisUseAnObjectsDB.loadTransitionMitigationReferencesDB(trs.transitionName, machineName_, MainWindow.clusterName);
                        // Green for stored mitigation references overrides the red misuse-point
                        // colour set just above.
                        if (refs.isEmpty != true)
                            transItem.Background = Brushes.Green;


                        // adding context menus 
                        ContextMenu trtrMcRefCTM = new ContextMenu();
                        trtrMcRefCTM.Height = 60;
                        trtrMcRefCTM.Width = 150;

                        MenuItem trs_misuse_point = new MenuItem();
                        trs_misuse_point.Header = "misuse point";
                        trs_misuse_point.Tag = transNameTag;
                        // The check state is set before the handlers are attached, so reloading
                        // the list does not fire `misuse_point_transition_clicked`.
                        if (trs.isMisusePoint == true) trs_misuse_point.IsChecked = true;
                        trs_misuse_point.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                        trs_misuse_point.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(misuse_point_transition_clicked));
                        trs_misuse_point.HorizontalAlignment = HorizontalAlignment.Left;
                        trs_misuse_point.HorizontalContentAlignment = HorizontalAlignment.Right;
                        trs_misuse_point.FontSize = 10;
                        trs_misuse_point.IsCheckable = true;
                        MenuItem trs_mitigation_references = new MenuItem();
                        trs_mitigation_references.Header = "Mitigation references";
                        trs_mitigation_references.Tag = transNameTag;
                        // Transitions that are not misuse points get a disabled references item.
                        if (trs.isMisusePoint == false) trs_mitigation_references.IsEnabled = false;
                        if (refs.isEmpty != true) trs_mitigation_references.IsChecked = true;
                        trs_mitigation_references.AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                        trs_mitigation_references.AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(mitigation_references_transition_clicked));
                        trs_mitigation_references.HorizontalAlignment = HorizontalAlignment.Left;
                        trs_mitigation_references.HorizontalContentAlignment = HorizontalAlignment.Right;
                        trs_mitigation_references.FontSize = 10;
                        trs_mitigation_references.IsCheckable = true;

                        trtrMcRefCTM.Items.Add(trs_misuse_point);
                        trtrMcRefCTM.Items.Add(trs_mitigation_references);
                        transItem.ContextMenu = trtrMcRefCTM;

                        this.transitions.Items.Add(transItem);
                    }
                
                }
            }
        }

        /// <summary>
        /// Rebuilds the events tree from the given machine, with a "New.." placeholder on top. The
        /// placeholder's Tag is an empty string, unlike the "new" used for transitions.
        /// `event_TreeViewItem_Selected` therefore sees "" for the placeholder and an event name
        /// for every other entry.
        /// </summary>
        private void loadEvents(StateMachine machine) {
            this.events.Items.Clear();
            TreeViewItem new_event = new TreeViewItem();
            new_event.Header = "New..     ";
            new_event.Tag = "";
            new_event.FontStyle = FontStyles.Italic;
            new_event.Foreground = Brushes.Blue;
            new_event.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(event_TreeViewItem_Selected));
            this.events.Items.Add(new_event);
            foreach (Event evn in machine.events) {
                if (!this.events.Items.Contains(evn.name))
                {
                    TreeViewItem eventItem = new TreeViewItem();
                    eventItem.Header = evn.name;
                    eventItem.Tag = evn.name;
                    eventItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(event_TreeViewItem_Selected));
                    this.events.Items.Add(eventItem);
                }
            }
        }



        /// <summary>
        /// Refills the start-state, end-state and associated-event combo boxes from `machine_`. It
        /// also refreshes the cached `allExisitngEvents` and `allExistingStates`. Each box is
        /// cleared first so repeated calls do not duplicate entries. A null state or event list
        /// leaves the matching boxes empty.
        /// </summary>
        private void reloadEntsInComboBox() { 
            allExisitngEvents = machine_.events;
            this.start_state_cb.Items.Clear();
            this.end_state_cb.Items.Clear();
                    this.associated_event_cb.Items.Clear();

                    allExistingStates = machine_.states;
                    if (allExistingStates != null)
                    {
                        foreach (State st in allExistingStates)
                        {
                            // Every state name goes into both the start and the end box, so any
                            // state, the same one included, can be chosen for either end of a
                            // transition.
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
        /// Tests whether `machine_` already holds an event with exactly this name. The scan is
        /// linear and stops at the first match. `string.Equals` is ordinal and case-sensitive, so
        /// "Login" and "login" count as different events.
        /// </summary>
        private bool existingEvent(string eventName) {
            bool isExisting = false;
            foreach (Event ev in machine_.events) {
                if (ev.name.Equals(eventName)) {
                    isExisting = true;
                    break;
                }
            }
            return isExisting;
        }

        /// <summary>
        /// Same exact, case-sensitive linear test against the names of `machine_`'s states.
        /// </summary>
        private bool existingState(string stateName){
            bool isExisting = false;
            foreach (State st in machine_.states){
                if (st.name.Equals(stateName)){
                    isExisting = true;
                    break;
                }
            }

            return isExisting;
        }
        /// <summary>
        /// Tests whether a state named `stateName` in `machine_` has an action named `actionName`.
        /// The `break` leaves only the action loop, so the outer loop keeps scanning any further
        /// states with the same name. The result is true if any of them holds the action.
        /// </summary>
        private bool existingStateAction(string stateName, string  actionName)
        {
            bool isExisting = false;
            
            foreach (State st in machine_.states)
            {
                if (st.name.Equals(stateName))
                {
                    foreach (Action action in st.actions) {
                        if (action.name.Equals(actionName))
                        {
                            isExisting = true;
                            break;
                        }
                    }
                }
            }

            return isExisting;
        }


        /// <summary>
        /// Handles a trigger checkbox on the event panel. Each call toggles the box's Tag string in
        /// the pending event's triggers. Along the way it copies the current name and
        /// request/response type onto that event.
        /// </summary>
        private void new_event_trigger_CheckedUnchecked(object sender, RoutedEventArgs e) {
            // While `loadingTriggers` is true the handler does nothing. The reset code sets it
            // around its programmatic unchecking so those changes are not counted as user toggles.
            if (loadingTriggers != true)
            {
                CheckBox newEventPpti = (CheckBox)sender;
                string name = "";
                name = this.new_ent_name_tb.Text;
                name = name.Trim();
                name = name.TrimEnd('\n');
                name = name.TrimEnd('\r');
                // `Trim` has already removed surrounding whitespace, so a name of only spaces or
                // line breaks counts as empty. The box is then unchecked again and nothing is
                // recorded.
                if (name.Count() == 0)
                {
                    MessageBoxResult result = MessageBox.Show(this, "NULL event name...", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    newEventPpti.IsChecked = false;
                }
                else {
                
                    // The duplicate check applies only when creating an event. While updating, the
                    // event's own existing name must be allowed.
                    if (isEventUpdate != true)
                    {// new event
                        if (existingEvent(name))
                        {
                            MessageBoxResult result = MessageBox.Show(this, name + " event already exist...", "Conflict", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            newEventPpti.IsChecked = false;
                            return;
                        }
                    }
                    // The pending event is created on the first toggle and bound to this machine
                    // and the current cluster. Later toggles keep adding to the same object.
                    if (newEvent == null)
                    {
                        newEvent = new Event();
                        newEvent.machineName = machineName_;
                        newEvent.clusterName = MainWindow.clusterName;
                    }
                    newEvent.name = name;
                    string type = "";
                    // `IsChecked` is a nullable bool, so a null state is treated the same as false
                    // and gives "response".
                    if(this.request_event_rb.IsChecked==true){
                        type = "request";
                    }else{
                        type = "response";
                    }
                    newEvent.type = type;
                    string trigger = (string)newEventPpti.Tag;
                    // The handler toggles membership instead of following `IsChecked`. So the
                    // triggers list matches the checkboxes only if every user check and uncheck
                    // passes through here exactly once, which is why resets use the
                    // `loadingTriggers` guard.
                    if (newEvent.triggers.Contains(trigger))
                    {
                        newEvent.removeTrigger(trigger);
                    }
                    else
                    {
                        newEvent.addTrigger(trigger);
                    }
                }
            }
        }





        /// <summary>
        /// Handles an operational attribute checkbox for a state action. It toggles the box's Tag
        /// string in the pending action after the same name and duplicate checks as for events.
        /// There is no `loadingTriggers` guard here, so any programmatic change to these boxes also
        /// toggles the attribute.
        /// </summary>
        private void state_action_op_att_Checked(object sender, RoutedEventArgs e) {
            CheckBox actionPpti = (CheckBox)sender;
            string opAtt = (string)actionPpti.Tag;
            string name = this.new_ent_name_tb.Text;
            name = name.Trim();
            name = name.TrimEnd('\n');
            name = name.TrimEnd('\r');
            if (name.Count() == 0)
            {
                MessageBoxResult result = MessageBox.Show(this, "NULL action name...", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                actionPpti.IsChecked = false;
            }
            else {
                if (isStateActionUpdate != true)
                { // new action
                    // For a new action, duplicates are looked up only within the current state
                    // `stateName_`. The same action name may exist under other states.
                    if (existingStateAction(stateName_, name))
                    {
                        MessageBoxResult result = MessageBox.Show(this, name + " action already exist...", "Conflict", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        actionPpti.IsChecked = false;
                        return;
                    }
                }

                // The pending action is created on first use and bound to the machine, the current
                // state and the cluster.
                if (newAction == null)
                {
                    newAction = new Action();
                    newAction.machineName = machineName_;
                    newAction.stateName = stateName_;
                    newAction.clusterName = MainWindow.clusterName;

                }
                newAction.name = name;
                // Toggle semantics: a second call with the same attribute removes it again.
                if (newAction.operationalAttributes_.Contains(opAtt))
                {
                    this.newAction.removeOperationalAttribute(opAtt);
                }
                else
                {
                    this.newAction.addOperationalAttribute(opAtt);
                }
            }
        }


        /// <summary>
        /// Handles an operational attribute checkbox for an event. Validation matches the trigger
        /// handler. In addition it copies the description text, then toggles the box's Tag string
        /// in the pending event's operational attributes.
        /// </summary>
        private void event_op_att_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox eventPpti = (CheckBox)sender;
            string opAtt = (string)eventPpti.Tag;
            string name = this.new_ent_name_tb.Text;
            name = name.Trim();
            name = name.TrimEnd('\n');
            name = name.TrimEnd('\r');
            if (name.Count() == 0)
            {
                MessageBoxResult result = MessageBox.Show(this, "NULL event name...", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                eventPpti.IsChecked = false;
            }
            else
            {
                if (isEventUpdate != true)
                { // new event
                    // For a new event, a name already in `machine_` is rejected and the box is
                    // unchecked again.
                    if (existingEvent(name))
                    {
                        MessageBoxResult result = MessageBox.Show(this, name + " event already exist...", "Conflict", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        eventPpti.IsChecked = false;
                        return;
                    }
                }

                // act according to event properties...
                if (newEvent == null)
                {
                    newEvent = new Event();
                    newEvent.machineName = machineName_;
                    newEvent.clusterName = MainWindow.clusterName;

                }
                // The description is copied as typed, without trimming.
                string description = new_ent_desc_tb.Text;
                newEvent.name = name;
                newEvent.description = description;
                string type = "";
                if (this.request_event_rb.IsChecked == true)
                {
                    type = "request";
                }
                else
                {
                    type = "response";
                }
                newEvent.type = type;
                // Adding an attribute already present removes it instead, so each checkbox state
                // change flips membership once.
                if (newEvent.operationalAttributes_.Contains(opAtt))
                {
                    this.newEvent.removeOperationalAttribute(opAtt);
                }
                else
                {
                    this.newEvent.addOperationalAttribute(opAtt);
                }
            }
        }


        /// <summary>
        /// Commits the pending event as a new event of `machine_`. It carries whatever triggers and
        /// attributes the checkbox handlers collected, plus the final name, description and type
        /// read here. It then saves, adds the tree entry and resets the panel.
        /// </summary>
        private void apply_new_event_b_Click(object sender, RoutedEventArgs e) {
            string name = this.new_ent_name_tb.Text;
            name = name.Trim();
            name = name.TrimEnd('\n');
            name = name.TrimEnd('\r');
            if (name.Count() == 0)
            {
                MessageBoxResult result = MessageBox.Show(this, "NULL event name...", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                // Duplicate names are refused only in create mode, matching the checks in the
                // checkbox handlers.
                if (isEventUpdate != true)
                { // new event
                    if (existingEvent(name))
                    {
                        MessageBoxResult result = MessageBox.Show(this, name + " event already exist...", "Conflict", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }

                // act according to event properties...
                if (newEvent == null)
                {
                    newEvent = new Event();
                    newEvent.machineName = machineName_;
                    newEvent.clusterName = MainWindow.clusterName;
                }
                string description = new_ent_desc_tb.Text;
                newEvent.name = name;
                newEvent.description = description;
                string type = "";
                if (this.request_event_rb.IsChecked == true)
                {
                    type = "request";
                }
                else
                {
                    type = "response";
                }
                newEvent.type = type;

                // add the Event
                machine_.addEvent(newEvent);
                // The whole machine is saved, including the new event. The update and delete
                // buttons use the same call.
                MisUseAnObjectsDB.addStateMachineDB(machine_, MainWindow.clusterName);
                    // The new entry is appended to the events tree directly rather than rebuilding
                    // it with `loadEvents`. Its Tag is the event name, which delete later matches
                    // against.
                    TreeViewItem eventItem = new TreeViewItem();
                    eventItem.Tag = newEvent.name;
                    eventItem.Header = newEvent.name;
                    eventItem.AddHandler(TreeViewItem.SelectedEvent, new RoutedEventHandler(event_TreeViewItem_Selected));
                    this.events.Items.Add(eventItem);
                allExisitngEvents = machine_.events;
                

                // reset variables
                this.newEvent = new Event();
                // A fresh pending event, already bound to machine and cluster, replaces the one
                // just added. Later checkbox toggles then start from empty lists instead of
                // editing the committed event.
                newEvent.machineName = machineName_;
                newEvent.clusterName = MainWindow.clusterName;
                this.new_ent_name_tb.Text = "";
                this.new_ent_desc_tb.Text = "";
                // The guard is raised before the four trigger boxes are unchecked and lowered
                // after. Without it, each uncheck would toggle that trigger on the fresh pending
                // event.
                loadingTriggers = true;
                this.time_event_cb.IsChecked = false;
                this.call_event_cb.IsChecked = false;
                this.signal_event_cb.IsChecked = false;
                this.change_event_cb.IsChecked = false;
                loadingTriggers = false;
                // set buttons visibility
                this.new_ent_name_tb.Visibility = Visibility.Collapsed;
                // Every editing control across the event, state, action and transition panels is
                // collapsed, leaving only the lists until the user selects an entry again.
                this.new_ent_Name_l.Visibility = Visibility.Collapsed;
                this.apply_new_event_b.Visibility = Visibility.Collapsed;
                this.new_ent_desc_tb.Visibility = Visibility.Collapsed;
                this.new_event_ppties_gb.Visibility = Visibility.Collapsed;
                this.desc_l.Visibility = Visibility.Collapsed;
                this.update_event_b.Visibility = Visibility.Collapsed;
                this.delete_event_b.Visibility = Visibility.Collapsed;
                this.define_state_b.Visibility = Visibility.Collapsed;
                this.update_state_b.Visibility = Visibility.Collapsed;
                this.delete_state_b.Visibility = Visibility.Collapsed;
                this.operational_atts_gb.Visibility = Visibility.Collapsed;
                this.state_action_apply_b.Visibility = Visibility.Collapsed;
                this.state_action_update_b.Visibility = Visibility.Collapsed;
                this.state_action_delete_b.Visibility = Visibility.Collapsed;
                this.transitionPolicies_gb.Visibility = Visibility.Collapsed;
                this.update_new_state_transition_b.Visibility = Visibility.Collapsed;
                this.apply_new_state_transition_b.Visibility = Visibility.Collapsed;
                this.start_state_l.Visibility = Visibility.Collapsed;
                this.start_state_cb.Visibility = Visibility.Collapsed;
                this.ass_event_l.Visibility = Visibility.Collapsed;
                this.associated_event_cb.Visibility = Visibility.Collapsed;
                this.end_state_l.Visibility = Visibility.Collapsed;
                this.end_state_cb.Visibility = Visibility.Collapsed;                    
                this.delete_state_transition_b.Visibility = Visibility.Collapsed;
                this.isCallableTransition_cb.Visibility = Visibility.Collapsed;
            }
        }




        /// <summary>
        /// Commits edits to an existing event. The pending event gets the current name, description
        /// and type, and `machine_.updateEvent` receives it. The machine is saved, the event cache
        /// is reloaded, and the panel is reset and the graph redrawn.
        /// </summary>
        private void update_event_b_Click(object sender, RoutedEventArgs e)
        {
            string name = this.new_ent_name_tb.Text;
            name = name.Trim();
            name = name.TrimEnd('\n');
            name = name.TrimEnd('\r');
            if (name.Count() == 0)
            {
                MessageBoxResult result = MessageBox.Show(this, "NULL event name...", "error", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else
            {
                // This duplicate check runs only when `isEventUpdate` is false, in the same way as
                // for a new event.
                if (isEventUpdate != true)
                { // new event
                    if (existingEvent(name))
                    {
                        MessageBoxResult result = MessageBox.Show(this, name + " event already exist...", "Conflict", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                }

                // act according to event properties...
                
                if (newEvent == null)
                {
                    // If there is no pending event, a blank one is created and the click ends
                    // there. Nothing is updated, saved or redrawn in that case.
                    newEvent = new Event();
                    newEvent.clusterName = MainWindow.clusterName;
                }
                else
                {
                    string description = new_ent_desc_tb.Text;
                    newEvent.name = name;
                    newEvent.description = description;
                    string type = "";
                    if (this.request_event_rb.IsChecked == true)
                    {
                        type = "request";
                    }
                    else
                    {
                        type = "response";
                    }
                    newEvent.type = type;
                    // The pending event carries the triggers and attributes collected by the
                    // checkbox handlers together with the fields set just above.
                    machine_.updateEvent(newEvent);
                    MisUseAnObjectsDB.addStateMachineDB(machine_, MainWindow.clusterName);

                    // Unlike apply and delete, the cache is reloaded from the database. This comes
                    // after the save on the previous line, so it reads the state just written.
                    allExisitngEvents = MisUseAnObjectsDB.loadAllEvents(machineName_, MainWindow.clusterName);

                    // reset variables
                    this.newEvent = new Event();
                    newEvent.machineName = machineName_;
                    newEvent.clusterName = MainWindow.clusterName;
                    this.new_ent_name_tb.Text = "";
                    this.new_ent_desc_tb.Text = "";
                    // The guard keeps the trigger handler from toggling triggers while the boxes
                    // are reset.
                    loadingTriggers = true;
                    this.time_event_cb.IsChecked = false;
                    this.call_event_cb.IsChecked = false;
                    this.signal_event_cb.IsChecked = false;
                    this.change_event_cb.IsChecked = false;
                    loadingTriggers = false;
                    // set buttons visibility
                    this.new_ent_name_tb.Visibility = Visibility.Collapsed;
                    this.new_ent_Name_l.Visibility = Visibility.Collapsed;
                    this.apply_new_event_b.Visibility = Visibility.Collapsed;
                    this.new_ent_desc_tb.Visibility = Visibility.Collapsed;
                    this.new_event_ppties_gb.Visibility = Visibility.Collapsed;
                    this.desc_l.Visibility = Visibility.Collapsed;
                    this.update_event_b.Visibility = Visibility.Collapsed;
                    this.delete_event_b.Visibility = Visibility.Collapsed;
                    this.define_state_b.Visibility = Visibility.Collapsed;
                    
                    this.delete_state_b.Visibility = Visibility.Collapsed;
                    this.update_state_b.Visibility = Visibility.Collapsed;
                    this.operational_atts_gb.Visibility = Visibility.Collapsed;
                    this.state_action_apply_b.Visibility = Visibility.Collapsed;
                    this.state_action_update_b.Visibility = Visibility.Collapsed;
                    this.state_action_delete_b.Visibility = Visibility.Collapsed;
                    this.transitionPolicies_gb.Visibility = Visibility.Collapsed;
                    this.update_new_state_transition_b.Visibility = Visibility.Collapsed;
                    this.apply_new_state_transition_b.Visibility = Visibility.Collapsed;
                    this.start_state_l.Visibility = Visibility.Collapsed;
                    this.start_state_cb.Visibility = Visibility.Collapsed;
                    this.ass_event_l.Visibility = Visibility.Collapsed;
                    this.associated_event_cb.Visibility = Visibility.Collapsed;
                    this.end_state_l.Visibility = Visibility.Collapsed;
                    this.end_state_cb.Visibility = Visibility.Collapsed;
                    this.delete_state_transition_b.Visibility = Visibility.Collapsed;
                    this.isCallableState_cb.Visibility = Visibility.Collapsed;
                    this.isCallableTransition_cb.Visibility = Visibility.Collapsed;
                   
                    // The machine graph is regenerated so the drawing reflects the updated event.
                    genStateMachineGraph();

                }
            }
        }

        /// <summary>
        /// Deletes the event named in the name box after a Yes/No confirmation. It saves the
        /// machine, resets the panel and removes the tree entry. It then rebuilds the transitions
        /// list from `machine_` and redraws the graph.
        /// </summary>
        private void delete_event_b_Click(object sender, RoutedEventArgs e)
        {
            string name = this.new_ent_name_tb.Text;
            name = name.Trim();
            name = name.TrimEnd('\n');
            name = name.TrimEnd('\r');
            // An empty name skips the confirmation and removal, but the graph is still regenerated
            // below.
            if (name.Count() > 0)
            {
                MessageBoxResult mbr = MessageBox.Show(this, "confirm delete of "+
                    name+" event", "Confirm", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                // Only an explicit No cancels. Everything after this line runs on Yes.
                if (mbr == MessageBoxResult.No) {
                    return;
                }
              
                    
                    if (machine_ != null) {
                        // The event is removed by name from the in-memory machine, and the machine
                        // is saved straight after, so memory and storage stay in step.
                        machine_.removeEvent(name);
                        MisUseAnObjectsDB.addStateMachineDB(machine_, MainWindow.clusterName);
                    }
                allExisitngEvents = machine_.events;

                // reset variables
                this.newEvent = new Event();
                newEvent.machineName = machineName_;
                newEvent.clusterName = MainWindow.clusterName;
                this.new_ent_name_tb.Text = "";
                this.new_ent_desc_tb.Text = "";
                // The same guard as in apply and update keeps the trigger handler from toggling
                // triggers during the reset.
                loadingTriggers = true;
                this.time_event_cb.IsChecked = false;
                this.call_event_cb.IsChecked = false;
                this.signal_event_cb.IsChecked = false;
                this.change_event_cb.IsChecked = false;
                loadingTriggers = false;
                // set buttons visibility
                this.new_ent_name_tb.Visibility = Visibility.Collapsed;
                this.new_ent_Name_l.Visibility = Visibility.Collapsed;
                this.apply_new_event_b.Visibility = Visibility.Collapsed;
                this.new_ent_desc_tb.Visibility = Visibility.Collapsed;
                this.new_event_ppties_gb.Visibility = Visibility.Collapsed;
                this.desc_l.Visibility = Visibility.Collapsed;
                this.update_event_b.Visibility = Visibility.Collapsed;
                this.delete_event_b.Visibility = Visibility.Collapsed;
                this.delete_state_b.Visibility = Visibility.Collapsed;
                this.update_state_b.Visibility = Visibility.Collapsed;
                this.define_state_b.Visibility = Visibility.Collapsed;
                this.operational_atts_gb.Visibility = Visibility.Collapsed;
                this.state_action_apply_b.Visibility = Visibility.Collapsed;
                this.state_action_update_b.Visibility = Visibility.Collapsed;
                this.state_action_delete_b.Visibility = Visibility.Collapsed;
                this.transitionPolicies_gb.Visibility = Visibility.Collapsed;
                this.update_new_state_transition_b.Visibility = Visibility.Collapsed;
                this.apply_new_state_transition_b.Visibility = Visibility.Collapsed;
                this.start_state_l.Visibility = Visibility.Collapsed;
                this.start_state_cb.Visibility = Visibility.Collapsed;
                this.ass_event_l.Visibility = Visibility.Collapsed;
                this.associated_event_cb.Visibility = Visibility.Collapsed;
                this.end_state_l.Visibility = Visibility.Collapsed;
                this.end_state_cb.Visibility = Visibility.Collapsed;
                this.delete_state_transition_b.Visibility = Visibility.Collapsed;
                this.isCallableState_cb.Visibility = Visibility.Collapsed;
                this.isCallableTransition_cb.Visibility = Visibility.Collapsed;
                
                // The `break` right after `Remove` matters. Removing from `Items` while `foreach`
                // enumerates it would make the next step of the loop throw
                // `InvalidOperationException`. The "New.." entry's Tag is "", so it never matches
                // a non-empty name. The loop variable type assumes the tree holds only
                // `TreeViewItem`s, as `loadEvents` and apply add.
                foreach (TreeViewItem evntItem in this.events.Items) {
                    if (evntItem.Tag.Equals(name))
                    {
                        this.events.Items.Remove(evntItem);
                        break;
                    }
                }
                // reload transitions...
                loadTransitions();
            }
                // This line sits outside the name check, so the graph is regenerated on every
                // click that gets past the confirmation, including when the name box is empty.
                genStateMachineGraph();
            
        }




    }
}
